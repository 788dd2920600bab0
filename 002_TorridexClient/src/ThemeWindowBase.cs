using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Controls;
namespace Torridex.Client
{
    public partial class ThemeWindowBase:System.Windows.Window
    {
        #region Private variable declarations
        private double _left;
        private double _top;
        private double _width;
        private double _height;
        private bool _isMaximize;


        private Grid _layoutRoot;

        private bool _isLoaded;
        private bool _isCloseClicked;
        private bool _leftMouseDown;
        private ThemeBase _themeBase;
        #endregion


        #region Public Properties
        /// <summary>
        /// Gets and sets the grid which is a child of a border that sits in the content presenter(this class).
        /// </summary>
        public Grid LayoutRoot
        {
            get { return _layoutRoot; }
            set { _layoutRoot = value; }
        }

        /// <summary>
        /// Gets and sets the default full screen width.
        /// </summary>
        public double CannedWidth
        {
            get { return (double)GetValue(CannedWidthProperty); }
            set { SetValue(CannedWidthProperty, value); }
        }
        
        /// <summary>
        /// Gets and sets boolean to determine whether the window is maximized.
        /// </summary>
        public bool IsMaximized
        {
            get { return (bool)GetValue(IsMaximizedProperty); }
            set { SetValue(IsMaximizedProperty, value); }
        }

        /// <summary>
        /// Gets and sets boolean to determine whether the window can be maximized.
        /// </summary>
        public bool CanMaximize
        {
            get { return (bool)GetValue(CanMaximizeProperty); }
            set { SetValue(CanMaximizeProperty, value); }
        }

        /// <summary>
        /// Gets and sets boolean to determine whether the window can be minimized.
        /// </summary>
        public bool CanMinimize
        {
            get { return (bool)GetValue(CanMinimizeProperty); }
            set { SetValue(CanMinimizeProperty, value); }
        }

        /// <summary>
        /// Gets and sets boolean to determine whether the window can be resized.
        /// </summary>
        public bool CanResize
        {
            get { return (bool)GetValue(CanResizeProperty); }
            set { SetValue(CanResizeProperty, value); }
        }

        public ThemeBase ThemeBase
        {
            get { return _themeBase; }
            set { _themeBase = value; }
        }
        #endregion

        /// <summary>
        /// The static constructor does nothing.
        /// </summary>
        static ThemeWindowBase()
        {
        }

        /// <summary>
        /// Defauilt constructor for the ThemeWindowBase Class
        /// Cannot be static as loads occur for each window and can therefore confuse which one to load
        /// </summary>
        public ThemeWindowBase()
        {
            //for attaching the resizegrip
            LocationChanged += new EventHandler(CustomWindow_LocationChanged);
            Loaded += new RoutedEventHandler(LoadedHandle);
        }
        public ThemeWindowBase(ThemeWindowMode twm)
        {
            LocationChanged += new EventHandler(CustomWindow_LocationChanged);
            Loaded += new RoutedEventHandler(LoadedHandle);
        }

        #region Private Methods
        /// <summary>
        /// This override does not call the base method, so LocationChanged is not raised through it
        /// and the CustomWindow_LocationChanged handler may never run.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
        }

        private void DisableTransparency()
        {
        }
        /// <summary>
        /// Loads the window into view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadedHandle(object sender, RoutedEventArgs e)
        {
            // _themeBase must be assigned before the window loads, otherwise this line throws a
            // NullReferenceException.
            if (_themeBase.MainWindowManaged)
                Topmost = true;

            // Position and the maximized state come from ThemeManager's settings for the concrete
            // window type, so each subclass keeps its own placement.
            Left = ThemeManager.ThemeWindowProperties(this.GetType()).Left;
            Top = ThemeManager.ThemeWindowProperties(this.GetType()).Top;
            if (ThemeManager.ThemeWindowProperties(this.GetType()).IsMaximize == true)
            {
                Maximize();
            }

            // Show checks this flag to reapply the saved placement when the window is shown again.
            _isLoaded = true;
        }
        /// <summary>
        /// Handles the clicking of the minimise button in the resource dictionary.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// How to handle the maximising of the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            // This acts as a toggle. Restoring takes size and position from ThemeManager, not from
            // the values kept below.
            if (IsMaximized)
            {
                IsMaximized = false;

                WindowState = System.Windows.WindowState.Normal;
 
                Width = ThemeManager.ThemeWindowProperties(this.GetType()).Width;
                Height = ThemeManager.ThemeWindowProperties(this.GetType()).Height;

                Left = ThemeManager.ThemeWindowProperties(this.GetType()).Left;
                Top = ThemeManager.ThemeWindowProperties(this.GetType()).Top;

            }
            else
            {
                IsMaximized = true;

                // These fields keep the size and position before maximizing, but nothing in this
                // file reads them back.
                _width = Width;
                _height = Height;
                _left = Left;
                _top = Top;
                

                WindowState = System.Windows.WindowState.Maximized;
                // Width is set to CannedWidth even while the window state is Maximized.
                Width = CannedWidth;
            }

        }

        /// <summary>
        /// Resizing the window with the resize grip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResizeSection_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double newWidth = 0;
            double newHeight = 0;
            // The cast throws when the source is not a Thumb, so the null check below only catches
            // a null source.
            Thumb t = (Thumb)e.OriginalSource;
            if (null != t)
            {
                switch (t.HorizontalAlignment)
                {
                    case HorizontalAlignment.Right:
                        {
                            newWidth = ActualWidth + e.HorizontalChange;
                            // The width changes only within MinWidth and MaxWidth, while the right
                            // edge stays inside PlacementTarget, and only when the new width is at
                            // least Width. In practice the grip can only grow the window.
                            if (newWidth >= MinWidth
                                && PlacementTarget != null
                                && ((newWidth + this.Left) < (PlacementTarget.ActualWidth + PlacementTarget.PointToScreen(new Point(0, 0)).X))
                                && newWidth <= MaxWidth
                                && newWidth >=Width)
                            {
                                Width = newWidth;
                            }
                        }
                        break;
                }
                switch (t.VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        {
                            newHeight = ActualHeight + e.VerticalChange;
                            if (newHeight >= MinHeight
                                && PlacementTarget != null
                                && ((newHeight +3+ this.Top) < (PlacementTarget.ActualHeight + PlacementTarget.PointToScreen(new Point(0, 0)).Y))
                                && newHeight <= MaxHeight
                                && newHeight >= Height)
                            {
                                Height = newHeight;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Allows dragging of the custom form from the title bar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleSection_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is held down, which is true in a
            // MouseLeftButtonDown handler.
            this.DragMove();
        }
        /// <summary>
        /// Close the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Records that the close came from the button, not from another path, before closing.
            _isCloseClicked = true;
            this.Close();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Used to make the form appear, initialise and then show.
        /// </summary>
        public new void Show()
        {
            // The saved placement is applied again only once the window has loaded before. The
            // first Show leaves it to LoadedHandle.
            if (_isLoaded)
            {
                Visibility = Visibility.Visible;
                Left = ThemeManager.ThemeWindowProperties(this.GetType()).Left;
                Top = ThemeManager.ThemeWindowProperties(this.GetType()).Top;
                Height = ThemeManager.ThemeWindowProperties(this.GetType()).Height;
                Width = ThemeManager.ThemeWindowProperties(this.GetType()).Width;
                
                if (ThemeManager.ThemeWindowProperties(this.GetType()).IsMaximize == true)
                {
                    Maximize();
                }
            }

            base.Show();
        }

        public void SetTitle(string title)
        {
            TBlockTitle.Text = title;
        }
        /// <summary>
        /// How to handle the maximising of the form.
        /// </summary>
        public void Maximize()
        {
            // This goes through the toggle, so calling Maximize on a window that is already
            // maximized restores it instead.
            ButtonMaximize_Click(null, null);
        }

        #endregion
    }
}
