/*
 * Contact actions behind the main window: lookups over the global contact list, profile and delete
 * requests sent through Net.Current, and a blacklist flag kept in the per-account personal
 * settings file.
 */
using System.Collections.Generic;
using System.Linq;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 主窗口上的联系人操作（联系人行的菜单、会话窗口调用）。
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 当前的联系人，以号码为键（Net 维护的联系人列表）。
        /// </summary>
        public Dictionary<int, Contact> ContactDictionary
        {
            // A new dictionary is built on every read, so edits to it change nothing; ToDictionary
            // throws if two contacts share an ID.
            get { return GlobalDataSingleton.GetInstance().ContactList.ToDictionary(c => c.ID); }
        }

        /// <summary>
        /// 查看联系人的资料：向服务器请求（回复存入 Manager.m.BufferedData）。
        /// </summary>
        public void JumpContactProfile(Contact contact)
        {
            Net.Current.GetContactProfile(contact.ID);
        }

        /// <summary>
        /// 加入或移出黑名单（本机的状态，保存在个人设置中，载入好友列表时恢复）。
        /// </summary>
        public void SetContactMoveBlacklist(Contact contact)
        {
            // Toggles the status: BlackList becomes Normal, and any other status becomes
            // BlackList.
            contact.UserStatus = contact.UserStatus == MessengerStatus.BlackList ? MessengerStatus.Normal : MessengerStatus.BlackList;
            // Removing first and adding only when blacklisted keeps the ID listed at most once;
            // after Normal to BlackList it appears once, and after BlackList to Normal it is gone.
            AppData.PersonalSettings.ContactBlacklist.Remove(contact.ID);
            if (contact.UserStatus == MessengerStatus.BlackList)
                AppData.PersonalSettings.ContactBlacklist.Add(contact.ID);
            AppData.PersonalSettings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
        }

        public void SetContactGroup(Contact contact)
        {
            UpdateContactGroup.Show(contact);
        }

        public void SetContactComment(Contact contact)
        {
            UpdateContactComment.Show(contact);
        }

        public void DeleteContact(Contact contact)
        {
            Net.Current.DeleteContact(contact.ID);
        }
    }
}
