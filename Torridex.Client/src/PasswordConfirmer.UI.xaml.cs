/*
 * Asks for a password in a modal dialog and hands it to a caller's callback. Show hosts a new
 * control in a ThemeWindow, sizes it from an owner window or a default, then blocks in ShowDialog.
 * OK or Enter checks the entry, runs Apply, then closes the host captured when the control loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torridex.Service;

namespace Torridex.Client
{
    public partial class PasswordConfirmer : UserControl
    {
        /// <summary>
        /// Set by Confirmer_Loaded; both closing paths go through it, so they rely on Loaded having
        /// run first.
        /// </summary>
        private ThemeWindow _host;

        public Action<object> Callback
        {
            get
            {
                return _Callback;
            }
            set
            {
                _Callback = value;
            }
        }

        private Action<object> _Callback;

        public object CallbackState
        {
            get
            {
                return _CallbackState;
            }
            set
            {
                _CallbackState = value;
            }
        }

        private object _CallbackState;

        /// <summary>
        /// Read from the box on each access, so it holds the text as it is when Apply runs.
        /// </summary>
        public string Password
        {
            get
            {
                return PasswordBox.Password;
            }
        }

        public PasswordConfirmer()
        {
            InitializeComponent();
        }

        #region Buttons
        private void PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter runs the same checks as the OK button.
            if (e.Key == Key.Return)
            {
                // Null sender and args are passed because the OK handler reads neither.
                ButtonOk_Click(null, null);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            _host.Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Empty and shorter than six characters are rejected separately so each gets its own
            // message.
            if (string.IsNullOrEmpty(PasswordBox.Password))
            {
                MessageBox.Show(StringResources.Instance.NeedToInputPassword);
                return;
            }

            if (PasswordBox.Password.Length < 6)
            {
                MessageBox.Show(StringResources.Instance.PasswordTooShort);
                return;
            }

            Apply();
            // Closes through the cancel path once the callback has run.
            ButtonCancel_Click(null, null);
        }

        /// <summary>
        /// A non-null state takes precedence over the password. Show sets only Callback, so a
        /// dialog it builds hands the typed password to the callback.
        /// </summary>
        private void Apply()
        {
            if (Callback != null)
            {
                Callback(CallbackState ?? Password);
            }
        }
        #endregion

        private void Confirmer_Loaded(object sender, RoutedEventArgs e)
        {
            _host = Parent as ThemeWindow;
        }

        public static void Show(Action<object> callback, DependencyObject dependencyObject)
        {
            ThemeWindow c = new ThemeWindow
            {
                Content = new PasswordConfirmer { Callback = callback },
                HideButtons = true
            };
            c.ShowWindow(c.Content as IWindowContent);

            // Default width used when no owner object is given.
            int width = StringResources.Instance.ShowWidth(500, 550);

            if (dependencyObject != null)
            {
                Window win = Window.GetWindow(dependencyObject);
                // ActualWidth is truncated by the cast, so an owner 1000.6 wide gives 1000 and
                // then a dialog 500 wide.
                width = (int) win.ActualWidth;
            }

            // The dialog gets half the width, using integer division, so 550 gives 275.
            c.Width = width / 2;

            c.ShowDialog();
        }
    }
}
