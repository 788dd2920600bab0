using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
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
            UpdateContactComment.Instance = this;
        }

        #endregion
        #region Methods

        private void TextBoxComment_KeyDown(object sender, KeyEventArgs e)
        {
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
            Contact contact = this.DataContext as Contact;
            if (TextBoxComment.Text != contact.Comment)
            {
                contact.Comment = TextBoxComment.Text;

                NetworkMonitor.Send(contact.GetUpdateRequest(), (r, s, fault) =>
                {
                    if (!fault)
                    {
                        MessageBox.Show(Strings.CommitSuccessful);
                    }
                    else
                    {
                        MessageBox.Show(Strings.MessageReadFalse);
                    }

                    UpdateContactComment.Close();
                });
            }
            else
            {
                UpdateContactComment.Close();
            }
        }

        private static void Close()
        {
            SmoothWindowStateChangeManager.OnAfterClose(delegate
            {
                UserControlMediated um = UserControlMediated.Instance;
                um.Children.Clear();
                um.Container.RootWindow = null;
            },
            0.5);
        }

        public static void Show(Contact contact)
        {
            SmoothWindowStateChangeManager.OnAfterClose(delegate
            {
                UserControlMediated um = UserControlMediated.Instance;
                um.Children.Clear();
                um.Container.RootWindow = Instance;
                Instance.DataContext = contact;
                Instance.TextBoxComment.Text = contact.Comment;
                Instance.TextBoxComment.Focus();

                TransformationPanel tp = UserControlMediated.PanelWindow;
                tp.ShadowColor = Colors.White;
                tp.WindowTitle = Strings.StringAccord;
                tp.Width = Instance.Width;
                tp.Height = Instance.Height;
                tp.ParentInfo = new TransformInfo
                {
                    SlopeType = SlopeType.RightToLeft,
                    Duration = 0.5,
                    DRatio = 0.9,
                    DeltaX = -50,
                    Opacity = 0.9,
                };
                tp.ChildInfo = new TransformInfo
                {
                    SlopeType = SlopeType.LeftToRight,
                    Duration = 0.5,
                    DRatio = 0.5,
                    DeltaX = 50,
                    Opacity = 0.9,
                };
                UserControlMediated.PanelWindow.WindowTitleChanged(tp.WindowTitle);
                UserControlMediated.Show();
            });
        }

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }
        #endregion
    }
}
