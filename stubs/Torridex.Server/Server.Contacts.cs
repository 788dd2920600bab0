// Stand-in for the Torridex server: contacts (list, search, add request relayed and answered, delete, group, comment,
// profile, status) and contact messages (relayed, or kept for the receiver's offline fetch).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torridex.Client;
using Torridex.Service.Data;

namespace Torridex.Server
{
    public partial class Server
    {
        /// <summary>
        /// The client's Constants.DEFAULT_CONTACT_GROUP.
        /// </summary>
        const string DefaultGroup = "我的好友";

        /// <summary>
        /// Asker's group and comment for each contact it asked for, until the answer comes.
        /// </summary>
        readonly Dictionary<Tuple<int, int>, ContactEntry> _asked = new Dictionary<Tuple<int, int>, ContactEntry>();

        /// <summary>
        /// CONTACT_LIST: I32 n × {ID, Name, DisplayName, Sex, GroupName, Comment, ContactStatusEnum, Stranger, avatar}.
        /// A contact signed in shows as Published, otherwise Offline.
        /// </summary>
        void SendContactList(Account a)
        {
            if (a.Session == null) return;
            var entries = a.Contacts.Values.ToList();
            a.Session.Send(ModuleType.CONTACT_LIST, w =>
            {
                w.Write(entries.Count);
                foreach (var e in entries)
                {
                    var c = _accounts[e.Id];
                    w.Write(c.Id);
                    w.WriteUTF8(c.Name);
                    w.WriteUTF8("");
                    w.Write(c.Sex);
                    w.WriteUTF8(e.Group);
                    w.WriteUTF8(e.Comment);
                    w.Write((int)(c.IsOnline ? ContactStatusEnum.Published : ContactStatusEnum.Offline));
                    w.WriteBool(false);
                    w.Write(c.Avatar);
                }
            });
        }

        /// <summary>
        /// Status changes (sign-in, sign-out, SetContactStatus) reach the signed-in users who have the account as a contact.
        /// </summary>
        void TellContacts(Account a)
        {
            foreach (var other in _accounts.Values.Where(o => o.Session != null && o.Contacts.ContainsKey(a.Id)))
                SendContactList(other);
        }

        void ContactSearch(Session s, Account a, ContactSearchRequest request)
        {
            var name = request == null ? null : request.Name;
            var chambers = string.IsNullOrEmpty(name) ? new List<ChamberRoom>() : _chambers.Values.Where(c => c.Name.Contains(name)).ToList();
            var users = _accounts.Values.Where(u => request != null &&
                ((request.Id != 0 && u.Id == request.Id) ||
                 (!string.IsNullOrEmpty(name) && u.Name.Contains(name)) ||
                 (!string.IsNullOrEmpty(request.EmailAddress) && u.Email == request.EmailAddress))).ToList();
            s.Send(ModuleType.CONTACT_SEARCH, w =>
            {
                w.WriteCollection(chambers, c => { w.Write(c.Id); w.WriteUTF8(c.Name); w.WriteASCII(c.Icon); });
                w.WriteCollection(users, u => { w.Write(u.Id); w.WriteUTF8(u.Name); w.Write(u.Sex); w.Write((byte)(u.IsOnline ? 1 : 0)); });
            });
        }

        /// <summary>
        /// ADD_CONTACT: Request → the asker gets WAIT (0 sent, 1 no such user) or DUPLICATE, the other user ALL (id, name),
        /// now or at its next sign-in; Allow (or Confirm) → both become contacts, the asker gets HANDLE (name, id), both their
        /// lists; Refuse → the asker gets REFUSE.
        /// </summary>
        void AddContact(Session s, Account a, AddContactState state, AddContactData data)
        {
            if (data == null) return;
            var otherId = data.AskerId != a.Id ? data.AskerId : data.AnswerId;
            Account other;
            _accounts.TryGetValue(otherId, out other);
            if (state == AddContactState.Request)
            {
                if (other == null || other == a)
                    s.Send(ModuleType.ADD_CONTACT, w => { w.WriteUTF8(MessageEnum.WAIT); w.Write(1); });
                else if (a.Contacts.ContainsKey(other.Id))
                    s.Send(ModuleType.ADD_CONTACT, w => w.WriteUTF8(MessageEnum.DUPLICATE));
                else
                {
                    _asked[Tuple.Create(a.Id, other.Id)] = new ContactEntry { Id = other.Id, Group = data.AskerGroupName ?? DefaultGroup, Comment = data.AskerComment ?? "" };
                    if (!other.AddRequests.Contains(a.Id)) other.AddRequests.Add(a.Id);
                    s.Send(ModuleType.ADD_CONTACT, w => { w.WriteUTF8(MessageEnum.WAIT); w.Write(0); });
                    SendAddRequest(other, a);
                }
                return;
            }
            // an answer: only to a request that waits
            if (other == null || !a.AddRequests.Remove(other.Id)) return;
            ContactEntry asked;
            var key = Tuple.Create(other.Id, a.Id);
            if (!_asked.TryGetValue(key, out asked)) asked = new ContactEntry { Id = a.Id, Group = DefaultGroup };
            _asked.Remove(key);
            if (state == AddContactState.Refuse)
            {
                if (other.Session != null) other.Session.Send(ModuleType.ADD_CONTACT, w => w.WriteUTF8(MessageEnum.REFUSE));
                return;
            }
            other.Contacts[a.Id] = asked;
            a.Contacts[other.Id] = new ContactEntry { Id = other.Id, Group = data.AnswerGroupName ?? DefaultGroup, Comment = data.AnswerComment ?? "" };
            if (other.Session != null)
                other.Session.Send(ModuleType.ADD_CONTACT, w => { w.WriteUTF8(MessageEnum.HANDLE); w.WriteUTF8(a.Name); w.Write(a.Id); });
            SendContactList(other);
            SendContactList(a);
        }

        void SendAddRequest(Account to, Account asker)
        {
            if (to.Session != null)
                to.Session.Send(ModuleType.ADD_CONTACT, w => { w.WriteUTF8(MessageEnum.ALL); w.Write(asker.Id); w.WriteUTF8(asker.Name); });
        }

        void DeleteContact(Session s, Account a, int id)
        {
            a.Contacts.Remove(id);
            s.Send(ModuleType.CONTACT_GET, w => w.Write(id));
        }

        void UpdateContact(Account a, int id, string group, string comment)
        {
            ContactEntry e;
            if (!a.Contacts.TryGetValue(id, out e)) return;
            if (group != null) e.Group = group;
            if (comment != null) e.Comment = comment;
        }

        void RenameContactGroup(Account a, string oldName, string newName)
        {
            foreach (var e in a.Contacts.Values.Where(e => e.Group == oldName))
                e.Group = newName ?? DefaultGroup;
        }

        void GetContactStatus(Session s, Account a, int id)
        {
            Account c;
            if (!_accounts.TryGetValue(id, out c))
                s.Send(ModuleType.GET_CONTACT_STATUS, w => w.Write(1));
            else
                s.Send(ModuleType.GET_CONTACT_STATUS, w => { w.Write(0); w.Write((int)(c.IsOnline ? ContactStatusEnum.Published : ContactStatusEnum.Offline)); });
        }

        /// <summary>
        /// GET_CONTACT_PROFILE: Msg&lt;Contact&gt;, then the chambers the user created (Collection of Msg&lt;ChamberView&gt;).
        /// </summary>
        void GetContactProfile(Session s, int id)
        {
            Account c;
            if (!_accounts.TryGetValue(id, out c)) return;
            var contact = new Contact
            {
                ID = c.Id,
                AccountID = c.Id,
                Name = c.Name,
                EmailAddress = c.Email,
                Sex = c.Sex,
                CountryRegion = c.CountryRegion,
                State = c.State,
                City = c.City,
                Signature = c.Signature,
                Status = c.IsOnline ? c.Status : ContactStatus.Offline,
                ContactDialogContent = c.Avatar,
                ContactState = c.IsOnline ? ContactStatusEnum.Published : ContactStatusEnum.Offline,
                DisplayName = "",
            };
            var views = _chambers.Values.Where(x => x.OwnerId == c.Id).Select(x => ToView(x, c.Id)).ToList();
            s.Send(ModuleType.GET_CONTACT_PROFILE, w =>
            {
                w.WriteMessage(contact);
                w.WriteCollection(views, w.WriteMessage);
            });
        }

        /// <summary>
        /// SendContactMessage: I32 to, time, name and text under the sender's key, pictures. The receiver, if signed in, gets
        /// it as the client reads another user's message (GET_OFFLINE_MESSAGE, one entry, its name under the receiver's key,
        /// no pictures), else it is kept for its offline fetch. The sender gets CONTACT_CHAT: Published and its message
        /// (its echo), or Offline when the receiver is not signed in.
        /// </summary>
        void SendContactMessage(Session s, Account a, BinaryReader r)
        {
            var to = r.ReadInt32();
            var time = r.ReadDateTime();
            var name = Decrypt(s, r.ReadUTF8());
            var text = Decrypt(s, r.ReadUTF8());
            var pictures = r.ReadCollection(() => Tuple.Create(r.ReadUTF8(), r.ReadBytes(r.ReadInt32())));

            Account target;
            if (!_accounts.TryGetValue(to, out target))
            {
                s.Send(ModuleType.CONTACT_CHAT, w => w.WriteMessage(new ContactStatusMessage { State = ContactStatusEnum.Offline }));
                return;
            }
            var message = new OfflineMessage { Time = time, Sender = a.Id, Name = name, Text = text };
            if (target.Session == null)
            {
                target.OfflineMessages.Add(message);
                s.Send(ModuleType.CONTACT_CHAT, w => w.WriteMessage(new ContactStatusMessage { State = ContactStatusEnum.Offline }));
                return;
            }
            SendOfflineMessages(target, new List<OfflineMessage> { message });
            s.Send(ModuleType.CONTACT_CHAT, w =>
            {
                w.WriteMessage(new ContactStatusMessage { State = ContactStatusEnum.Published });
                w.WriteDateTime(time);
                w.Write(to);
                w.WriteUTF8(Encrypt(s, name));
                w.WriteUTF8(Encrypt(s, text));
                w.WriteCollection(pictures, p => { w.WriteUTF8(p.Item1); w.Write(p.Item2.Length); w.Write(p.Item2); });
            });
        }

        void SendOfflineMessages(Account a)
        {
            var messages = a.OfflineMessages.ToList();
            a.OfflineMessages.Clear();
            SendOfflineMessages(a, messages);
        }

        /// <summary>
        /// GET_OFFLINE_MESSAGE: I32 n × {time, sender, Bool blacklisted, I32 len + ChatMessageContent.GetBytes()}; in the
        /// content only the name is encrypted (under the receiver's key), the text is plain.
        /// </summary>
        void SendOfflineMessages(Account a, List<OfflineMessage> messages)
        {
            var s = a.Session;
            s.Send(ModuleType.GET_OFFLINE_MESSAGE, w => w.WriteCollection(messages, m =>
            {
                var bytes = new ChatMessageContent
                {
                    Id = m.Sender,
                    Name = Encrypt(s, m.Name),
                    TextContentStyle = new TextContentStyle(),
                    Content = m.Text,
                }.GetBytes();
                w.WriteDateTime(m.Time);
                w.Write(m.Sender);
                w.WriteBool(false);
                w.Write(bytes.Length);
                w.Write(bytes);
            }));
        }

        /// <summary>
        /// FileTransfer: I32 to, then the operation; the receiver gets FILE_TRANSFER with the sender's id in place of its own.
        /// </summary>
        void RelayFileTransfer(Account a, BinaryReader r, int length)
        {
            var to = r.ReadInt32();
            var rest = r.ReadBytes(length - 4);
            Account target;
            if (_accounts.TryGetValue(to, out target) && target.Session != null)
                target.Session.Send(ModuleType.FILE_TRANSFER, w => { w.Write(a.Id); w.Write(rest); });
        }
    }
}
