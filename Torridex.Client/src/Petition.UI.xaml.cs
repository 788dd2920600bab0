/*
 * Runs a modal petition dialog inside a ThemeWindow. Show stores the dialog in the static
 * Instance, wires Submit to send the entered reason through PetitionManager and close when that
 * call reports back, and then blocks in ShowDialog. Cancel closes the dialog directly.
 */
using System.Windows;
using System.Windows.Controls;
using Torridex.Service;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ChamberPetition : UserControl, IWindowContent
    {
        public static ChamberPetition Instance;

        public ChamberPetition()
        {
            InitializeComponent();
        }

        #region Initialize
        private void ChamberPetition_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Parent as ThemeWindow;
            win.Title = StringResources.Instance.Petition;

            // Closing is disabled, so the dialog is left only through Submit or Cancel.
            win.AllowClose = false;
            // Each call shrinks the window to 40% of its current size.
            win.Width = win.Width * 0.4;
            win.Height = win.Height * 0.4;
        }
        #endregion

        #region Methods
        private static void Close()
        {
            ((ThemeWindow) Instance.Parent).CloseWindow(Instance);
        }
        #endregion

        public static void Show(ChamberView cv)
        {
            ThemeWindow c = new ThemeWindow();
            var content = Instance = new ChamberPetition();
            c.Content = content;

            c.ShowWindow(c.Content as IWindowContent);

            // Submit is wired after ShowWindow and before ShowDialog, while Instance still refers
            // to this dialog.
            Instance.ButtonSubmit.Click += (sender, e) =>
            {
                // The callback closes the dialog and does not use its argument.
                PetitionManager.Submit(cv, Instance.tbReason.Text, reason =>
                {
                    Close();
                });
            };

            c.ShowDialog();
        }

        #region IWindowContentManager Members
        public void LoadContent()
        {
            base.Loaded += new RoutedEventHandler(ChamberPetition_Loaded);
            // Cancel closes through the static Instance, which is the dialog from the latest Show.
            ButtonCancel.Click += (s, e) => Close();
        }

        public void UnloadContent()
        {
        }
        #endregion
    }
}
