// Stand-in for the Torridex server: the requests Net sends (MessageCode) and the replies its handlers read (ModuleType),
// per notes/server-protocol.md and the client's Net*.cs. Every request is handled under one lock; a frame whose fields
// cannot be read is dropped. Requests whose reply the client's handler does not read, or that have no reply code, get none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;
using SigninResult = Torridex.Service.Data.SigninResult;

namespace Torridex.Server
{
    public partial class Server
    {
        readonly object _sync = new object();
        readonly Dictionary<int, Account> _accounts = new Dictionary<int, Account>();
        int _nextAccountId = 10001;

        public static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + text);
        }

        /// <summary>
        /// One decrypted request body: UInt16 code, then the fields.
        /// </summary>
        public void Handle(Session s, byte[] body)
        {
            lock (_sync)
            {
                var code = (MessageCode)BitConverter.ToUInt16(body, 0);
                var length = body.Length - 2;
                try
                {
                    if (code == MessageCode.Signin && !s.KeyAgreed)
                    {
                        s.BeginKeyAgreement(body);
                        return;
                    }
                    var r = new BinaryReader(new MemoryStream(body, 2, length));
                    if (code == MessageCode.KeyAgreement) KeyAgreement(s, r.ReadMessage<KeyAgreementMessage>(), r, length);
                    else if (code == MessageCode.Signin) Signin(s, r);
                    else if (code == MessageCode.Signup) Signup(s, r);
                    else if (s.Account != null) Dispatch(s, s.Account, code, r, length);
                }
                catch (Exception e)
                {
                    // a request whose fields cannot be read (or that names what is not there) is dropped, the session goes on
                    Log("request 0x" + ((int)code).ToString("X4") + " dropped: " + e.Message);
                }
            }
        }

        void Dispatch(Session s, Account a, MessageCode code, BinaryReader r, int length)
        {
            switch (code)
            {
                // 基本
                case MessageCode.GetSystemTime:
                    if (length == 0) s.Send(ModuleType.GET_SYSTEM_TIME, w => w.WriteDateTime(DateTime.Now));
                    break; // 4 bytes: the client's acknowledgement
                case MessageCode.RecordingGold:
                    s.Send(ModuleType.RECORDING_GOLD, w => w.Write(0));
                    break;
                case MessageCode.ChangePassword:
                    a.Secret = FromCacheKey(r.ReadUTF8());
                    s.Send(ModuleType.CHANGE_PASSWORD, null);
                    break;
                case MessageCode.FileTransfer:
                    RelayFileTransfer(a, r, length);
                    break;
                // 账户
                case MessageCode.Signout:
                    Signout(s);
                    break;
                // 联系人
                case MessageCode.GetContactList:
                    if (length == 0) SendContactList(a);
                    break;
                case MessageCode.ContactSearch:
                    ContactSearch(s, a, r.ReadMessage<ContactSearchRequest>());
                    break;
                case MessageCode.AddContact:
                    AddContact(s, a, (AddContactState)r.ReadInt32(), r.ReadMessage<AddContactData>());
                    break;
                case MessageCode.DeleteContact:
                    DeleteContact(s, a, r.ReadInt32());
                    break;
                case MessageCode.GetContactStatus:
                    GetContactStatus(s, a, r.ReadInt32());
                    break;
                case MessageCode.SetContactStatus:
                    a.Status = (ContactStatus)r.ReadInt32();
                    s.Send(ModuleType.SET_CONTACT_STATUS, w => w.Write(0));
                    TellContacts(a);
                    TellChamberStatus(a);
                    break;
                case MessageCode.GetContactProfile:
                    GetContactProfile(s, r.ReadInt32());
                    break;
                case MessageCode.SetPersonalProfile:
                    var portrait = r.ReadBytes(r.ReadInt32());
                    if (portrait.Length == 0) break; // the acknowledgement looks like an empty portrait
                    a.Portrait = portrait;
                    s.Send(ModuleType.SET_PERSONAL_PROFILE, w => { w.Write(portrait.Length); w.Write(portrait); });
                    break;
                case MessageCode.GetPortrait:
                    Account owner;
                    if (_accounts.TryGetValue(r.ReadInt32(), out owner))
                        s.Send(ModuleType.PORTRAIT_REQUEST, w => { w.Write(owner.Id); w.Write(owner.Portrait.Length); w.Write(owner.Portrait); });
                    break;
                case MessageCode.SendContactMessage:
                    SendContactMessage(s, a, r);
                    break;
                case MessageCode.UpdateContactComment:
                    UpdateContact(a, r.ReadInt32(), null, r.ReadUTF8());
                    break;
                case MessageCode.UpdateContactGroup:
                    UpdateContact(a, r.ReadInt32(), r.ReadUTF8(), null);
                    break;
                case MessageCode.RenameContactGroup:
                    RenameContactGroup(a, r.ReadUTF8(), r.ReadUTF8());
                    break;
                case MessageCode.GetOfflineMessage:
                    if (length == 0) SendOfflineMessages(a);
                    break;
                // 聊天室
                default:
                    DispatchChamber(s, a, code, r, length);
                    break;
            }
        }

        #region 注册、登录

        void Signup(Session s, BinaryReader r)
        {
            var data = r.ReadMessage<RegigsterData>();
            if (data == null)
            {
                s.Send(ModuleType.USER_REGISTER, w => w.WriteUTF8("1"));
                return;
            }
            var account = new Account
            {
                Id = _nextAccountId++,
                Name = data.Name ?? "",
                Email = data.Email ?? "",
                Secret = data.SecurityPassword == null ? null : FromCacheKey(data.SecurityPassword),
                Sex = data.Sex,
                CountryRegion = data.CountryRegion,
                State = data.State,
                City = data.City,
            };
            _accounts.Add(account.Id, account);
            Log("sign-up " + account.Id + " " + account.Name);
            s.Send(ModuleType.USER_REGISTER, w => { w.WriteUTF8(((uint)ActionResultEnum.OK).ToString()); w.Write(account.Id); });
        }

        /// <summary>
        /// KeyAgreement: UserId 0 answers the connection's own agreement; another UserId is one user's agreement with another
        /// (ContactContent's encrypted messages): relayed to that user as KEY_AGREEMENT with the sender's id, the rest as sent.
        /// </summary>
        void KeyAgreement(Session s, KeyAgreementMessage message, BinaryReader r, int length)
        {
            Account target;
            if (message == null || message.UserId == 0)
                s.EndKeyAgreement(message, r);
            else if (s.Account != null && _accounts.TryGetValue(message.UserId, out target) && target.Session != null)
            {
                var rest = r.ReadBytes(length); // what follows the message (EncryptedSharedKey: the BinaryDataMessage)
                target.Session.Send(ModuleType.KEY_AGREEMENT, w =>
                {
                    w.WriteMessage(new KeyAgreementMessage { UserId = s.Account.Id, State = message.State, Key = message.Key });
                    w.Write(rest);
                });
            }
        }

        void Signin(Session s, BinaryReader r)
        {
            var loginName = r.ReadUTF8();
            var password = FromCacheKey(r.ReadUTF8());
            var status = (ContactStatus)r.ReadInt32();
            r.ReadUTF8(); // version

            int id;
            Account a;
            if (!int.TryParse(loginName, out id) || !_accounts.TryGetValue(id, out a))
            {
                SigninFailed(s, SigninResult.InvalidAccount);
                return;
            }
            // the password arrives in its SecurityPassword form; sign-up and password change may carry either form
            if (a.Secret == null || (password != a.Secret && password != SecurityPassword.Convert(a.Secret)))
            {
                SigninFailed(s, SigninResult.InvalidPassword);
                return;
            }
            if (s.Account != null && s.Account != a) Signout(s);
            if (a.Session != null && a.Session != s)
            {
                var old = a.Session;
                SignedOff(a);
                old.Account = null;
                SigninFailed(old, SigninResult.Kicked);
                Log("kicked " + a.Id);
            }
            a.Session = s;
            a.Status = status == ContactStatus.Offline ? ContactStatus.Online : status;
            s.Account = a;
            Log("sign-in " + a.Id);

            // the client keeps the returned password as the one it signs in with next
            var content = RealExperienceSecurityService.EncryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, Encoding.UTF8.GetBytes(SecurityPassword.Convert(password)));
            var myChambers = _chambers.Values.Where(c => c.Roles.ContainsKey(a.Id) && c.Channels.Count > 0)
                .Select(c => c.Id + ";" + c.Icon + ";" + c.Channels[0].Id).ToList();
            s.Send(ModuleType.SIGNIN, w =>
            {
                w.Write((byte)0);
                w.Write(content.Length);
                w.Write(content);
                w.Write((byte)InLineTypeEnum.Default);
                w.Write((byte)(a.OfflineMessages.Count > 0 ? InLineTypeEnum.InLine : InLineTypeEnum.Default));
                w.WriteLines(myChambers);
            });
            SendContactList(a);
            foreach (var asker in a.AddRequests)
                SendAddRequest(a, _accounts[asker]);
            TellContacts(a);
        }

        void SigninFailed(Session s, SigninResult result)
        {
            s.Send(ModuleType.SIGNIN, w => { w.Write((byte)result); w.Write(0); });
        }

        void Signout(Session s)
        {
            var a = s.Account;
            if (a == null) return;
            s.Account = null;
            SignedOff(a);
            Log("sign-out " + a.Id);
        }

        /// <summary>
        /// The account's session ends (sign-out, kick, lost connection): it leaves its chambers and its contacts are told.
        /// </summary>
        void SignedOff(Account a)
        {
            a.Session = null;
            foreach (var chamber in _chambers.Values.Where(c => c.Users.ContainsKey(a.Id)).ToList())
                LeaveChamber(a, chamber);
            TellContacts(a);
        }

        public void Disconnected(Session s)
        {
            lock (_sync)
            {
                if (s.Account != null && s.Account.Session == s) Signout(s);
            }
        }

        static string FromCacheKey(string text)
        {
            return RealExperienceSecurityService.DecryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, text);
        }

        /// <summary>
        /// A chat field the client encrypted under its session key (or under the previous one while it switched); a field
        /// it sent plain (a contact message with its encrypted chat off) is taken as it is.
        /// </summary>
        static string Decrypt(Session s, string text)
        {
            if (text == null) return "";
            try
            {
                return RealExperienceSecurityService.DecryptionDesCbc(s.Key, 0, text);
            }
            catch (Exception)
            {
                try
                {
                    return RealExperienceSecurityService.DecryptionDesCbc(s.PreviousKey, 0, text);
                }
                catch (Exception)
                {
                    return text;
                }
            }
        }

        static string Encrypt(Session s, string text)
        {
            return RealExperienceSecurityService.EncryptionDesCbc(s.Key, 0, text ?? "");
        }

        #endregion
    }
}
