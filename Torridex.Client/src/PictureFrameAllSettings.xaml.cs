/*
 * A modal dialog that shows and sets the lock state of picture frames. Show creates the single
 * Instance, hands it the SpecialEntityManager and opens it in a ThemeWindow. On Loaded, the radio
 * buttons are set from the selected frame's ImageController state. OK sends the chosen
 * PictureFrameState as an integer, with the current chamber's Id and ChannelId, through
 * Net.Current. Both buttons close the host window through the static Instance.
 */
using System.Windows;

using Torridex.Renderer.SpecialEntity;
using Torridex.Renderer.SpecialEntity.State;

namespace Torridex.Client
{
    public partial class PictureFrameAllSettings : System.Windows.Controls.UserControl, IWindowContent
    {
        /// <summary>
        /// _sem is set by Show before the content is displayed. Loaded reads it, so Show must be
        /// the entry point.
        /// </summary>
        private SpecialEntityManager _sem;

        ////////////////////////////////////////////////////////////////////
        // Singleton
        public static PictureFrameAllSettings Instance;

        //****************************************************************
        // Computed Properties
        //****************************************************************
        #region Computed Properties
        #endregion Computed Properties

        //****************************************************************
        // Constructors
        //****************************************************************
        #region Constructors

        public PictureFrameAllSettings()
        {
            // InitializeComponent must run before the Loaded handler touches the radio buttons.
            InitializeComponent();

            // Loaded fires only once the host window displays the control, which is after Show has
            // set _sem.
            this.Loaded += PictureFrameAllSettings_Loaded;
        }
        #endregion Constructors

        //****************************************************************
        // Event Handlers
        //****************************************************************
        #region Event Handlers
        private void PictureFrameAllSettings_Loaded(object sender, RoutedEventArgs e)
        {
            PictureFrame pf = _sem.SelectedPictureFrame;

            if (pf == null)
            {
                // Unless the XAML checks another button, clearing Clear leaves none checked, and
                // OK then falls through to the else branch and sends CLEAR.
                RadioButtonClear.IsChecked = false;
                return;
            }

            // Without an ImageController, no state can be read, so the dialog only clears the
            // Clear option.
            var imageIController = pf.IController as ImageController;

            if (imageIController == null)
            {
                RadioButtonClear.IsChecked = false;
                return;
            }

            // Any state other than Locked or Unlocked is shown as Clear.
            if (imageIController.CurState is PictureFrameLocked)
            {
                // States are matched by type with is, so a subclass of PictureFrameLocked also
                // shows as Lock.
                RadioButtonLock.IsChecked = true;
            }
            else if (imageIController.CurState is PictureFrameUnlocked)
            {
                RadioButtonUnlock.IsChecked = true;
            }
            else
            {
                RadioButtonClear.IsChecked = true;
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Both OK and Cancel close the dialog.
            Close();

            // IsChecked is a nullable bool, so == true treats null (indeterminate) as unchecked.
            if (RadioButtonLock.IsChecked == true)
            {
                // The state is sent for the current chamber and channel from GlobalDataSingleton,
                // not for the frame selected in _sem.
                Net.Current.SetSpecialGalleryGlobal(GlobalDataSingleton.GetInstance().CurrentChamber.Id,
                    GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId,
                    (int)PictureFrameState.LOCKED);
            }
            else if (RadioButtonUnlock.IsChecked == true)
            {
                Net.Current.SetSpecialGalleryGlobal(GlobalDataSingleton.GetInstance().CurrentChamber.Id,
                    GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId,
                    (int)PictureFrameState.UNLOCKED);
            }
            else
            {
                Net.Current.SetSpecialGalleryGlobal(GlobalDataSingleton.GetInstance().CurrentChamber.Id,
                    GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId,
                    (int)PictureFrameState.CLEAR);
            }
        }

        /// <summary>
        /// Cancel sends nothing to the server and only closes the window.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion Event Handlers

        //****************************************************************
        // Private Methods
        //****************************************************************
        #region Private Methods

        private static void Close()
        {
            // Close is static and works on Instance, so it closes the dialog opened by the latest
            // Show.
            ThemeWindow.GetCurrentAccessWindow(Instance).CloseWindow(Instance);
        }
        #endregion Private Methods

        //****************************************************************
        // Public Methods
        //****************************************************************
        #region Public Methods
        public static void Show(SpecialEntityManager sem)
        {
            // _sem is set before the window shows it so that Loaded sees it.
            Instance = new PictureFrameAllSettings();
            Instance._sem = sem;
            ThemeWindow host = new ThemeWindow();
            host.ShowWindow(Instance);
            // ShowDialog blocks Show until the window closes, and ShowWindow runs first so the
            // content is in place before the modal loop starts.
            host.ShowDialog();
        }

        /// <summary>
        /// The IWindowContent hooks are empty, because the dialog has nothing to load or unload.
        /// </summary>
        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }
        #endregion Public Methods
    }
}
