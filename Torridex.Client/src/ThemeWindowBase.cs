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
        private FrameworkElement _placementTarget;
        private TextBlock _tBlockTitle;
        #endregion

        #region Dependency Properties
        public static readonly DependencyProperty CannedWidthProperty =
            DependencyProperty.Register("CannedWidth", typeof(double), typeof(ThemeWindowBase), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty IsMaximizedProperty =
            DependencyProperty.Register("IsMaximized", typeof(bool), typeof(ThemeWindowBase), new PropertyMetadata(false));

        public static readonly DependencyProperty CanMaximizeProperty =
            DependencyProperty.Register("CanMaximize", typeof(bool), typeof(ThemeWindowBase), new PropertyMetadata(true));

        public static readonly DependencyProperty CanMinimizeProperty =
            DependencyProperty.Register("CanMinimize", typeof(bool), typeof(ThemeWindowBase), new PropertyMetadata(true));

        public static readonly DependencyProperty CanResizeProperty =
            DependencyProperty.Register("CanResize", typeof(bool), typeof(ThemeWindowBase), new PropertyMetadata(true));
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

        /// <summary>
        /// The element the resize grip keeps the window inside: the owner window unless set.
        /// </summary>
        public FrameworkElement PlacementTarget
        {
            get { return _placementTarget ?? Owner; }
            set { _placementTarget = value; }
        }

        /// <summary>
        /// The title text block of the window template.
        /// </summary>
        protected TextBlock TBlockTitle
        {
            get { return _tBlockTitle; }
        }
        #endregion

        /// <summary>
        /// Every themed window takes its chrome from the ThemeWindowBase style in Themes/Generic.xaml.
        /// </summary>
        static ThemeWindowBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ThemeWindowBase), new FrameworkPropertyMetadata(typeof(ThemeWindowBase)));
        }

        /// <summary>
        /// Defauilt constructor for the ThemeWindowBase Class
        /// Cannot be static as loads occur for each window and can therefore confuse which one to load
        /// </summary>
        public ThemeWindowBase()
        {
            _themeBase = new ThemeBase(ThemeWindowMode.Default);
            //for attaching the resizegrip
            LocationChanged += new EventHandler(CustomWindow_LocationChanged);
            Loaded += new RoutedEventHandler(LoadedHandle);
        }
        public ThemeWindowBase(ThemeWindowMode mode)
        {
            _themeBase = new ThemeBase(mode);
            if (mode == ThemeWindowMode.DisallowsTransparency)
                DisableTransparency();
            LocationChanged += new EventHandler(CustomWindow_LocationChanged);
            Loaded += new RoutedEventHandler(LoadedHandle);
        }

        #region Private Methods
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Keeps the placement of a normal (not maximized) window, so ThemeManager restores it.
        /// </summary>
        private void CustomWindow_LocationChanged(object sender, EventArgs e)
        {
            if (!_isLoaded || IsMaximized || WindowState != System.Windows.WindowState.Normal)
                return;

            ThemeWindowProperties properties = ThemeManager.ThemeWindowProperties(this.GetType());
            properties.Left = Left;
            properties.Top = Top;
            properties.Width = ActualWidth;
            properties.Height = ActualHeight;
        }

        /// <summary>
        /// Windows that host native content (web pages, the 3D view) cannot be layered.
        /// </summary>
        private void DisableTransparency()
        {
            AllowsTransparency = false;
        }

        /// <summary>
        /// Wires the title section, the min/max/close buttons and the resize grip of the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _layoutRoot = GetTemplateChild("PART_LayoutRoot") as Grid;
            _tBlockTitle = GetTemplateChild("PART_Title") as TextBlock;

            UIElement title = GetTemplateChild("PART_TitleSection") as UIElement;
            if (title != null)
                title.MouseLeftButtonDown += TitleSection_MouseLeftButtonDown;
            ButtonBase minimize = GetTemplateChild("PART_Minimize") as ButtonBase;
            if (minimize != null)
                minimize.Click += ButtonMinimize_Click;
            ButtonBase maximize = GetTemplateChild("PART_Maximize") as ButtonBase;
            if (maximize != null)
                maximize.Click += ButtonMaximize_Click;
            ButtonBase close = GetTemplateChild("PART_Close") as ButtonBase;
            if (close != null)
                close.Click += ButtonClose_Click;
            Thumb resize = GetTemplateChild("PART_ResizeSection") as Thumb;
            if (resize != null)
                resize.DragDelta += ResizeSection_DragDelta;
        }
        /// <summary>
        /// Loads the window into view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadedHandle(object sender, RoutedEventArgs e)
        {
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
            CustomWindow_LocationChanged(this, null);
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
            // This acts as a toggle. Restoring takes size and position from ThemeManager, which
            // keeps the last normal placement.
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
                            // edge stays inside PlacementTarget; the grip grows or shrinks the window.
                            if (newWidth >= MinWidth
                                && PlacementTarget != null
                                && ((newWidth + this.Left) < (PlacementTarget.ActualWidth + PlacementTarget.PointToScreen(new Point(0, 0)).X))
                                && newWidth <= MaxWidth)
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
                                && newHeight <= MaxHeight)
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
            // An already maximized window stays maximized.
            if (!IsMaximized)
                ButtonMaximize_Click(null, null);
        }

        #endregion
    }
}
