/*
 * Tracks one conversation window per contact, keyed by contact ID in ContactContent.InstanceList.
 * OpenContactWindow asks GetContactWindow for an existing entry and activates it; otherwise it
 * builds a ContactContent, hosts it in a ThemeWindow, registers it and shows it. Both ExsitWindow
 * overloads use that lookup.
 */
using Torridex.Service.Data;
using System.Windows;

namespace Torridex.Client
{
    public static class ContactWindowManager
    {
        /// <summary>
        /// 联系人 id 的会话窗口及其内容；没有打开时返回 null。
        /// </summary>
        public static Window GetContactWindow(int id, out ContactContent cc)
        {
            cc = null;
            if (!ContactContent.InstanceList.TryGetValue(id, out cc))
                return null;
            return Window.GetWindow(cc);

        }

        /// <summary>
        /// 打开与联系人的会话窗口（已打开时激活它）。
        /// </summary>
        public static ContactContent OpenContactWindow(Contact contact)
        {
            ContactContent cc;
            Window window = GetContactWindow(contact.ID, out cc);
            if (window != null)
            {
                window.Activate();
                return cc;
            }

            cc = new ContactContent();
            ThemeWindow host = new ThemeWindow();
            host.ShowWindow(cc);
            cc.Contact = contact;
            // Registering under the ID lets later calls for this contact reuse this window instead
            // of opening another.
            ContactContent.InstanceList[contact.ID] = cc;
            host.Show();
            return cc;
        }

        /// <summary>
        /// 联系人的会话窗口是否打开着。
        /// </summary>
        public static bool ExsitWindow(Contact contact)
        {
            ContactContent cc;
            // A null contact yields false without a lookup.
            return contact != null && GetContactWindow(contact.ID, out cc) != null;
        }

        /// <summary>
        /// 联系人的会话窗口是否打开着；item 为联系人列表中它的行（不在列表中时为 null）。
        /// </summary>
        public static bool ExsitWindow(Contact contact, out ContactItem item)
        {
            // The list row is looked up on its own, so item can be set even when the method
            // returns false.
            item = ContactListView.Instance == null ? null : ContactListView.Instance.FindContactItem(contact);
            return ExsitWindow(contact);
        }
    }
}
