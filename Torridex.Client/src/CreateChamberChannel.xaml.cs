/*
 * A dialog that asks for a name and sends a request to create a channel in the chamber given to
 * Show. The static Instance holds the single open dialog. Show either opens it in a new
 * ThemeWindow or, if it is already open, closes it. Close clears Instance before closing the host,
 * and UnloadContent clears it when the window is closed some other way. The next Show therefore
 * always builds a fresh dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torridex.Renderer;

namespace Torridex.Client
{
    public partial class CreateChamberChannel : UserControl, IWindowContent
    {
        private int _chamberId;
        public int ChamberId
        {
            get { return _chamberId; }
            set { _chamberId = value; }
        }
        /// <summary>
        /// Either the open dialog or null. Show toggles on this value and Close reads it, so it
        /// must be cleared whenever the dialog goes away.
        /// </summary>
        public static CreateChamberChannel Instance = null;
        public CreateChamberChannel()
        {
            InitializeComponent();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void ButtonCreate_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }

        private void Apply()
        {
            // With an empty name nothing is sent and the dialog stays open.
            if (EditName.Text != "")
            {
                Net.Current.CreateChamberChannel(ChamberId, EditName.Text);
                GlobalDataSingleton.GetInstance().CreateChamberWaiter = EditName.Text;
                Close();
            }
        }

        private static void Close()
        {
            var content = Instance;
            // Cleared before the window closes, so UnloadContent's check fails harmlessly and a
            // later Show opens a new dialog.
            Instance = null;
            ThemeWindow.GetCurrentAccessWindow(content).CloseWindow(content);
        }


        public static void Show(int chamberId)
        {
            if (Instance == null)
            {
                Instance = new CreateChamberChannel();
                ThemeWindow host = new ThemeWindow();
                host.ShowWindow(Instance);
                Instance.ChamberId = chamberId;
                host.Show();
            }
            else
            {
                // A second Show while the dialog is open closes it, and the new chamberId is
                // ignored.
                Close();
            }
        }
        public void LoadContent()
        {

        }
        public void UnloadContent()
        {
            // 从标题栏关闭时也清空，下次 Show 重新打开
            if (Instance == this)
                Instance = null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            EditName.Focus();
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                case Key.Return:
                    // Escape and Return only drop keyboard focus; they neither create nor cancel.
                    Keyboard.Focus(null);
                    break;
            }
        }
    }
}
