/*
 * Edits a chamber channel's profile in a dialog hosted by a ThemeWindow, either for a new channel
 * (Id 0) or for an existing one. Show reuses the static Instance, sets the channel as DataContext
 * and shows the host, and the Loaded handler then copies an existing channel's values into the
 * controls. On OK the form is written back into that same ChamberChannel object. A new channel is
 * first created by name on the server, and the rest of its profile is sent through the one-shot
 * Created callback once the new Id arrives; an existing channel is updated directly. The two
 * converters map nullable stored values to combo box indices and back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// ChamberChannelProfile.xaml 的交互逻辑
    /// </summary>
    public partial class ChamberChannelProfile : UserControl, IWindowContent
    {
        /// <summary>
        /// Holds the most recently constructed dialog; Show reuses it, and the static Close closes
        /// whichever window hosts it.
        /// </summary>
        public static ChamberChannelProfile Instance;

        /// <summary>
        /// 新频道的号码到来时（CREATE_CHAMBER_CHANNEL 的回复）发送创建时填写的其余资料。
        /// </summary>
        public static Action<int> Created;

        public ChamberChannelProfile()
        {
            Instance = this;

            InitializeComponent();

            // 加载界面
            LoadContent();

            // 事件侦听
            this.Loaded += new RoutedEventHandler(ChamberChannelProfile_Loaded);
            // Both combo boxes list the shared AppData items, so a color's position in the list is
            // its stored Color value, and a scene's position is the basis of the scene value
            // computed in ButtonOk_Click.
            this.tScene.ItemsSource = AppData.ChamberSceneName.Items;
            this.tColor.ItemsSource = AppData.ChamberChannelColor.Items;

            this.ButtonClose.Click += new RoutedEventHandler(ButtonClose_Click);
            this.ButtonOk.Click += new RoutedEventHandler(ButtonOk_Click);

            // All three access options share the same two handlers. Because they act as radio
            // buttons, a switch fires Unchecked on the old option and Checked on the new one, so
            // both sounds play; setting IsChecked in the Loaded handler plays them as well.
            this.cAccessMember.Checked += new RoutedEventHandler(cAccess_Checked);
            this.cAccessMember.Unchecked += new RoutedEventHandler(cAccess_Unchecked);
            this.cAccessPassword.Checked += new RoutedEventHandler(cAccess_Checked);
            this.cAccessPassword.Unchecked += new RoutedEventHandler(cAccess_Unchecked);
            this.cAccessPublic.Checked += new RoutedEventHandler(cAccess_Checked);
            this.cAccessPublic.Unchecked += new RoutedEventHandler(cAccess_Unchecked);
        }

        void cAccess_Checked(object sender, RoutedEventArgs e)
        {
            Graphics.AudioManager.Singleton.uiSoundSound("鼠标_按下");
        }
        void cAccess_Unchecked(object sender, RoutedEventArgs e)
        {
            Graphics.AudioManager.Singleton.uiSoundSound("鼠标_抬起");
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            ChamberChannel _cc = this.DataContext as ChamberChannel;
            // An empty limit is 0 (no limit); one that is not a number leaves the dialog open,
            // with the channel unchanged.
            int userLimit;
            // int.TryParse sets userLimit to 0 when it fails, so a box that holds only whitespace
            // also passes with a limit of 0.
            if (!int.TryParse(this.cUserLimit.Text, out userLimit) && this.cUserLimit.Text.Trim().Length > 0) return;

            // An Id of 0 marks a channel not yet created; the server gives the new channel its Id.
            if (_cc.ID == 0)
            {
                #region 发送创建密室频道网络请求
                // The create path writes every field, Scene included, into the bound object, so
                // the Created callback can read them later.
                _cc.Name = this.tName.Text;
                _cc.Comment = this.tComment.Text;
                // Adding 1 and taking the remainder by the item count turns the last list entry
                // into 0 and moves the others up by one before ConvertSceneValue folds the result;
                // for example, the first entry gives 1 and then Util.mod(0, 6).
                _cc.Scene = ConvertSceneValue((tScene.SelectedIndex + 1) % AppData.ChamberSceneName.Items.Length);
                _cc.Color = this.tColor.SelectedIndex;
                // Public is chosen when it is checked, then Password; when neither is checked, the
                // channel gets Member access.
                _cc.Access = (int)((bool)this.cAccessPublic.IsChecked ? ChamberAccess.Public : ((bool)this.cAccessPassword.IsChecked ? ChamberAccess.Password : ChamberAccess.Member)); // Public|Member 都是非私有频道
                // A password is kept only for Password access; every other level stores an empty
                // string, which also replaces an earlier password.
                _cc.Password = (bool)this.cAccessPassword.IsChecked ? this.cPassword.Password : "";
                _cc.UserLimit = userLimit;

                // Only the chamber Id and the name go with the create request; the other fields
                // wait for the new channel Id.
                Net.Current.CreateChamberChannel(_cc.ChamberID, _cc.Name); // 创建新密室频道
                // Assigning the callback replaces any one still pending. It clears itself before
                // sending, so it runs once, and because it captures _cc, the values written above
                // are sent even though the dialog closes at once.
                Created = channelId =>
                {
                    Created = null;
                    Net.Current.UpdateChamberChannelProfile(channelId, _cc.Name, _cc.Comment, _cc.Scene ?? 0, _cc.Color ?? 0, _cc.Access ?? 0, _cc.UserLimit ?? 0, _cc.Password);
                };
                #endregion
            }
            else
            {
                #region 发送修改密室频道网络请求
                // The edit path never writes Scene, matching the locked scene box in the Loaded
                // handler; the stored value, or 0 when it is null, is sent again.
                _cc.Name = this.tName.Text;
                _cc.Comment = this.tComment.Text;
                _cc.Color = this.tColor.SelectedIndex;
                _cc.Access = (int)((bool)this.cAccessPublic.IsChecked ? ChamberAccess.Public : ((bool)this.cAccessPassword.IsChecked ? ChamberAccess.Password : ChamberAccess.Member));
                _cc.Password = (bool)this.cAccessPassword.IsChecked ? this.cPassword.Password : "";
                _cc.UserLimit = userLimit;

                Net.Current.UpdateChamberChannelProfile(_cc.ID, _cc.Name, _cc.Comment, _cc.Scene ?? 0, _cc.Color ?? 0, _cc.Access ?? 0, _cc.UserLimit ?? 0, _cc.Password);
                #endregion
            }

            Close();
        }

        /// <summary>
        /// A list position p becomes Util.mod(p - 1, 6), so positions 1 to 6 give 0 to 5 and
        /// position 7 gives 0 again.
        /// </summary>
        private int ConvertSceneValue(int sceneIndex)
        {
            // 1-16 6 ~ r6 = 0 ~ 5
            // 17 6 ~ r6 = 5
            // 0 6 ~ r6 = 0
            return Util.mod(sceneIndex - 1, 6);
        }

        void ChamberChannelProfile_Loaded(object sender, RoutedEventArgs e)
        {
            ChamberChannel _cc = this.DataContext as ChamberChannel;

            // The form is filled only for an existing channel; a null DataContext or an Id of 0
            // leaves the defaults for a new channel.
            if (_cc != null && _cc.ID != 0)
            {
                // 修改频道
                this.tName.Text = _cc.Name;
                this.tComment.Text = _cc.Comment;
                // A null Color shows no selection (-1), the same mapping that ColorIndexConverter
                // uses.
                this.tColor.SelectedIndex = _cc.Color ?? -1;
                RadioButton rb;
                if (_cc.Access == (int)ChamberAccess.Public)
                {
                    rb = this.cAccessPublic;
                }
                else if (_cc.Access == (int)ChamberAccess.Password)
                {
                    rb = this.cAccessPassword;
                    // The password box is filled only for Password access, so a channel saved
                    // under another level ends up with an empty password.
                    this.cPassword.Password = _cc.Password;
                }
                else
                {
                    rb = this.cAccessMember;
                }
                rb.IsChecked = true;
                // A null limit shows as 0, which ButtonOk_Click reads back as no limit.
                this.cUserLimit.Text = (_cc.UserLimit ?? 0).ToString();

                // 场景
                this.tScene.SelectedIndex = Util.mod((_cc.Scene ?? 0) - 1, 17);
                // The scene index is the stored scene minus one, folded by Util.mod with 17 as in
                // SceneIndexConverter; the box is then locked because the edit path never writes
                // Scene.
                this.tScene.IsEnabled = false;
            }

            // 延迟加载
            LoadChamberChannelColor();
        }

        private void LoadChamberChannelColor()
        {
        }

        /// <summary>
        /// Static, so it acts on Instance: it closes the window that currently hosts that dialog.
        /// </summary>
        private static void Close()
        {
            ThemeWindow.GetCurrentAccessWindow(ChamberChannelProfile.Instance).CloseWindow(ChamberChannelProfile.Instance);
        }

        public static void Show(ChamberChannel cc)
        {
            // DataContext is set before the window is shown, so the Loaded handler sees the new
            // channel.
            ThemeWindow host = new ThemeWindow();
            // The dialog is constructed only on the first call; later calls hand the existing
            // Instance to the new host.
            host.ShowWindow(ChamberChannelProfile.Instance ?? new ChamberChannelProfile());
            Instance.DataContext = cc;
            host.Show();
        }

        #region IWindowContent
        public void LoadContent()
        {
        }
        public void UnloadContent()
        {
        }
        #endregion
    }

    /// <summary>
    /// Converts a stored scene number to a combo box index and back. Convert maps null to -1 (no
    /// selection) and otherwise folds value - 1 by 17; ConvertBack adds 1, so index 0 becomes scene
    /// 1.
    /// </summary>
    [ValueConversion(typeof(int?), typeof(System.Int32))]
    public class SceneIndexConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            // 场景值（1 起）到下拉框的序号，同 Loaded 中的换算
            return value == null ? -1 : Util.mod((int)value - 1, 17);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return (int)value + 1;
        }
    }
    /// <summary>
    /// Stored color values are combo box indices, so Convert passes them through and maps null to
    /// -1, while ConvertBack turns any negative index, such as -1 for no selection, back into null.
    /// </summary>
    [ValueConversion(typeof(int?), typeof(System.Int32))]
    public class ColorIndexConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            // 颜色值即下拉框的序号
            return value ?? -1;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return (int)value < 0 ? null : value;
        }
    }
}
