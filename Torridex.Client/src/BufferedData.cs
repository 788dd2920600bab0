/*
 * Caches server data on the client, keyed mostly by chamber, user or contact ID. Most setters
 * replace a whole entry or list, so the last write wins. SetContactList also hands the list to
 * GlobalDataSingleton and rebuilds the grouped, sorted contact tree in AppData.ContactList.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 服务器数据在客户端的缓存。
    /// </summary>
    public class BufferedData
    {
        public ChamberCarouseObject ChamberCarouseObject = new ChamberCarouseObject();

        public ChamberShowMessage ChamberShowMessage { get; private set; }

        public Dictionary<int, long> Avatars { get; set; }

        public List<Contact> ContactList { get; private set; }

        public Dictionary<int, List<ChamberUserView>> ChamberUserProfiles = new Dictionary<int, List<ChamberUserView>>();

        public Dictionary<int, byte[]> ChamberUserPortraits = new Dictionary<int, byte[]>();

        public List<RecommendedChamberView> RecommendedChambers { get; private set; }

        public Dictionary<int, ChamberView> ChamberViews = new Dictionary<int, ChamberView>();

        public Dictionary<int, List<ChamberView>> ContactChambers = new Dictionary<int, List<ChamberView>>();

        public Dictionary<int, Contact> Contacts = new Dictionary<int, Contact>();

        /// <summary>
        /// 加好友请求的对方名字（按用户号）。
        /// </summary>
        public Dictionary<int, string> RequestReasonAlert = new Dictionary<int, string>();

        public List<LoginAccount> Accounts = new List<LoginAccount>();

        public void SetChamberShowMessage(ChamberShowMessage message)
        {
            ChamberShowMessage = message;
        }

        public void SetChamberUserProfiles(int chamberId, List<ChamberUserView> users)
        {
            ChamberUserProfiles[chamberId] = users;
        }

        public void SetChamberUserPortrait(int userId, byte[] portrait)
        {
            ChamberUserPortraits[userId] = portrait;
        }

        public void SetRecommendedChambers(List<RecommendedChamberView> chambers)
        {
            RecommendedChambers = chambers;
        }

        /// <summary>
        /// Despite the name, this stores one view under its ID, replacing any earlier one.
        /// </summary>
        public void SetChamberViewListStable(ChamberView chamberView)
        {
            ChamberViews[chamberView.ID] = chamberView;
        }

        public void SetContactChamberDictionary(int contactId, List<ChamberView> chambers)
        {
            ContactChambers[contactId] = chambers;
        }

        public void SetContact(Contact contact)
        {
            Contacts[contact.ID] = contact;
        }

        /// <summary>
        /// 缓存好友列表，它也是当前的好友列表；联系人树的分组（AppData.ContactList）随之重建。
        /// </summary>
        public void SetContactList(List<Contact> contacts)
        {
            ContactList = contacts;
            GlobalDataSingleton.GetInstance().ContactList = contacts;
            // 每个分组名一个 ContactGroup，在线（Published）的计入 OnlineNumber；本机添加的空分组保留
            var groups = contacts.GroupBy(c => c.GroupName).Select(g => new ContactGroup
            {
                Name = g.Key,
                Contacts = new ObservableCollection<Contact>(g.OrderBy(c => c, ContactComparer.Instance)),
                TotalNumber = g.Count(),
                OnlineNumber = g.Count(c => c.ContactState == ContactStatusEnum.Published)
            }).ToList();
            // From the previous tree, only groups that are empty and whose name is absent from the
            // new list survive. A group that had contacts but has none in the new list is dropped.
            if (AppData.ContactList != null)
                groups.AddRange(AppData.ContactList.Where(g => (g.Contacts == null || g.Contacts.Count == 0) && !groups.Any(n => n.Name == g.Name)));
            // Sorting after the merge places the kept empty groups by ContactGroupComparer rather
            // than at the end.
            groups.Sort(ContactGroupComparer.Instance);
            // A new collection replaces the old one instead of editing it in place.
            AppData.ContactList = new ObservableCollection<ContactGroup>(groups);
        }

        public void SetContactListStable(List<Contact> contacts)
        {
            SetContactList(contacts);
        }

        public string GetRequestReasonAlert(int userId)
        {
            string name;
            // Returns null for a user with no stored request name.
            return RequestReasonAlert.TryGetValue(userId, out name) ? name : null;
        }

        public void StoreAccount(LoginAccount account)
        {
            // Removing by Id first keeps at most one account per Id, and the newly stored account
            // moves to the end.
            Accounts.RemoveAll(a => a.Id == account.Id);
            Accounts.Add(account);
        }
    }

    /// <summary>
    /// 聊天室轮播资源，每项为 "图片;链接"。
    /// </summary>
    public class ChamberCarouseObject
    {
        public List<string> CHAMBER_CAROUSE_RESOUCES_LIST = new List<string>();
    }
}
