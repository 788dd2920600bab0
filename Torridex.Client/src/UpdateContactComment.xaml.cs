/*
 * Dialog for editing a contact's comment, hosted in a ThemeWindow. Show creates a fresh control,
 * binds it to the Contact, fills the text box and focuses it. Enter or OK runs Apply, while Escape
 * or Cancel closes. The static Instance is shared state: Close always acts on whichever control
 * Instance last pointed to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Torridex.Service;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// Interaction logic for UpdateContactComment.xaml
    /// </summary>
    public partial class UpdateContactComment : UserControl, IWindowContent
    {
        public static UpdateContactComment Instance;

        #region Constructors

        public UpdateContactComment()
        {
            InitializeComponent();
            // The constructor also registers the control, so even one created from XAML becomes
            // the control that Close targets.
            UpdateContactComment.Instance = this;
        }

        #endregion
        #region Methods

        private void TextBoxComment_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape and Enter are acted on, and e.Handled is not set, so other keys reach
            // the text box as usual.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Escape:
                    {
                        UpdateContactComment.Close();
                    } break;
                case System.Windows.Input.Key.Enter:
                    {
                        this.Apply();
                    } break;
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            UpdateContactComment.Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Apply();
        }

        private void Apply()
        {
            // DataContext must be a Contact, as Show sets it. Otherwise contact is null and
            // reading its Comment throws.
            Contact contact = this.DataContext as Contact;
            // An unchanged comment only closes the dialog, without contacting the server.
            if (TextBoxComment.Text != contact.Comment)
            {
                // The local Contact is updated before the connection check, so it keeps the new
                // text even when nothing is sent.
                contact.Comment = TextBoxComment.Text;

                // The update goes to the server through Net (which also keeps it in the CONTACT
                // table); without a connection it fails. The server sends no reply, so no success
                // is reported; the contact's row shows the new comment.
                if (Net.Current != null && Net.Current.IsConnected)
                {
                    Net.Current.UpdateContactComment(contact.ID, contact.Comment);
                }
                else
                {
                    // Without a connection a message box is shown, and the dialog still closes
                    // below.
                    MessageBox.Show(StringResources.Instance.MessageReadFalse);
                }

                UpdateContactComment.Close();
            }
            else
            {
                UpdateContactComment.Close();
            }
        }

        private static void Close()
        {
            // Finds the ThemeWindow hosting the current Instance and closes it.
            ThemeWindow.GetCurrentAccessWindow(Instance).CloseWindow(Instance);
        }

        public static void Show(Contact contact)
        {
            Instance = new UpdateContactComment();
            Instance.DataContext = contact;
            Instance.TextBoxComment.Text = contact.Comment;

            ThemeWindow window = new ThemeWindow();
            window.Title = StringResources.Instance.StringAccord;
            window.ShowWindow(Instance);
            window.Show();
            // Focus is set after the window is shown, so the text box is visible and can take
            // keyboard input.
            Instance.TextBoxComment.Focus();
        }

        /// <summary>
        /// LoadContent and UnloadContent satisfy IWindowContent and do no work.
        /// </summary>
        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }
        #endregion
    }
}
