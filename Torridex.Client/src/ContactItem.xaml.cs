using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Torridex.Service.Data;
using System.Windows;
using System.Windows.Media.Animation;
using Torridex.Client.Converter;

namespace Torridex.Client {
    public partial class ContactItem : UserControl {
        private Contact _contact;
        private string _contactPortrait;

        /// <summary>
        /// 这一行的联系人；没有设置时为行的数据（DataContext）。
        /// </summary>
        public Contact Contact {
            get { return _contact ?? DataContext as Contact; }
            set { _contact = value; }
        }

        /// <summary>
        /// 初始化一个新的联系人项。
        /// </summary>
        public ContactItem() {
            InitializeComponent();

            ContextMenuOpening += new ContextMenuEventHandler(ContactItem_ContextMenuOpening);
        }

        /// <summary>
        /// An ID of zero disables every entry except sending a message, which stays
        /// available for any contact.
        /// </summary>
        private void ContactItem_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
            _contact = Contact;
            MenuDeleteContact.IsEnabled = _contact.ID != 0;
            MenuEditMessage.IsEnabled = true;
            MenuContactProfile.IsEnabled = _contact.ID != 0;
            MenuUpdateContactGroup.IsEnabled = _contact.ID != 0;
            MenuUpdateContactComment.IsEnabled = _contact.ID != 0;
            MenuMoveBlacklist.IsEnabled = _contact.ID != 0;
            // The header is recomputed on each opening so it follows the contact's current
            // blacklist status.
            MenuMoveBlacklist.Header = _contact.UserStatus == MessengerStatus.BlackList ? "从黑名单移除..." : "加入黑名单...";
        }

        private void MenuMoveBlacklist_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.SetContactMoveBlacklist(_contact);
        }

        private void MenuUpdateContactGroup_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.SetContactGroup(_contact);
        }

        private void MenuUpdateContactComment_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.SetContactComment(_contact);
        }

        /// <summary>
        /// Opens a new chat panel for this contact and makes this item the selected one; the
        /// selection is only set when it differs, avoiding a redundant change notification.
        /// </summary>
        private void MenuEditMessage_Click(object sender, RoutedEventArgs e) {
            Graphics.AudioManager.Singleton.uiSoundSound(Sounds.Message.ToString());
            ContactWindowManager.OpenContactWindow(_contact);

            if(ContactListView.Instance.SelectedItem != this)
                ContactListView.Instance.SelectedItem = this;
        }

        private void MenuContactProfile_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.JumpContactProfile(_contact);
        }

        /// <summary>
        /// Reads the portrait path on load, so the contact must be assigned before the control
        /// enters the visual tree. Without a portrait it is asked of the server; the reply keeps it
        /// under AppPath.Portrait and sets Contact.Portrait, which the row shows.
        /// </summary>
        private void ContactItem_Loaded(object sender, RoutedEventArgs e) {
            _contact = Contact;
            contactportrait = _contact.Portrait;
            if (contactportrait == null)
                Net.Current.GetPortrait(_contact.ID);
            // 新建的行（联系人树重建后）标出还没有看的消息
            if (ContactContent.UnreadContacts.Contains(_contact.ID))
                ContactContent.SetUnreadMark(_contact.ID, true);
        }


        /// <summary>
        /// 在删除之前清理资源。
        /// </summary>
        public void DeleteContact(object state) {
            _contact = null;
        }

        #region 元素操作

        private void MenuDeleteContact_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.DeleteContact(_contact);
        }

        public string contactportrait {
            get { return this._contactPortrait; }
            set { this._contactPortrait = value; }
        }

        #endregion
    }

}
