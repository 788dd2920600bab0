// Stand-in for the Torridex server: what it keeps, in memory only (accounts, contacts, offline messages, chambers).
using System;
using System.Collections.Generic;
using Torridex.Service.Data;

namespace Torridex.Server
{
    public class Account
    {
        public int Id;
        public string Name = "";
        public string Email = "";
        /// <summary>
        /// The password as the client sends it under CacheKeyDes, decrypted (null: sign-up carried none).
        /// </summary>
        public string Secret;
        public int Sex;
        public string CountryRegion, State, City;
        public string Signature = "";
        public ContactStatus Status;
        public long Avatar;
        public byte[] Portrait = new byte[0];
        public Session Session;
        /// <summary>
        /// Contacts by id, with this account's group and comment for each.
        /// </summary>
        public Dictionary<int, ContactEntry> Contacts = new Dictionary<int, ContactEntry>();
        /// <summary>
        /// Ids of the users whose add request waits for this account's answer.
        /// </summary>
        public List<int> AddRequests = new List<int>();
        public List<OfflineMessage> OfflineMessages = new List<OfflineMessage>();

        public bool IsOnline { get { return Session != null && Status != ContactStatus.Offline && Status != ContactStatus.Hide; } }
    }

    public class ContactEntry
    {
        public int Id;
        public string Group;
        public string Comment = "";
    }

    /// <summary>
    /// A contact message kept for the receiver's offline fetch (name and text in plain, encrypted when sent).
    /// </summary>
    public class OfflineMessage
    {
        public DateTime Time;
        public int Sender;
        public string Name;
        public string Text;
    }

    public class ChamberRoom
    {
        public int Id;
        public string Name = "";
        public string Comment = "";
        public string Icon = "";
        public int? Category0, Category1, Category2;
        public int OwnerId;
        public List<Channel> Channels = new List<Channel>();
        /// <summary>
        /// The users in the chamber (the account ids, each with its channel and what its avatar last did).
        /// </summary>
        public Dictionary<int, ChamberUserView> Users = new Dictionary<int, ChamberUserView>();
        public Dictionary<int, ChamberUserRole> Roles = new Dictionary<int, ChamberUserRole>();
        public List<int> Petitions = new List<int>();
    }

    public class Channel
    {
        public int Id;
        public string Name = "";
        public string Comment = "";
        public int Scene, Color, Access;
        /// <summary>
        /// 0: no limit.
        /// </summary>
        public int UserLimit;
        /// <summary>
        /// Null or empty: no password.
        /// </summary>
        public string Password;
        /// <summary>
        /// The gallery's frames that hold a picture: number, when it was set (deleted or cleared ones are removed).
        /// </summary>
        public Dictionary<int, DateTime> Gallery = new Dictionary<int, DateTime>();
    }
}
