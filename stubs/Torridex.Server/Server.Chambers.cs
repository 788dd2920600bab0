// Stand-in for the Torridex server: chambers (create, list, search, profile, enter and leave with the users told,
// channels with password and user limit, roles, petitions, invitations, kicks), chamber messages and avatar behaviours
// relayed to the chamber's users, and the gallery requests the chamber window sends.
//
// Each reply carries what the client's handler reads (Net.cs), among them:
//   ENTERCHAMBER 0x0303: Msg<ChamberView>, I32 channel (the client then asks for the channel list); then everyone in the
//     chamber gets CHAMBER_USER_PROFILES. Entry refused (a members-only channel, wrong password, full): ENTERCHAMBERCHECK
//     0x051A Bool false (the client offers a petition); so is a change to a members-only channel. Channel 0 is the first
//     channel the user may enter.
//   CHANGE_CHAMBER_CHANNEL 0x0325: I32 chamber, I32 channel, byte result (0 changed, 1 full, 2 wrong password).
//   REQUEST_ENTER_CHAMBER 0x0328: I32 chamber.   CHAMBER_KICK 0x032C (to the kicked user and the kicker): I32 chamber, I32 user.
//   CHAMBER_ROLE_ADD 0x0310: I32 chamber, I32 user, I32 role; CHAMBER_ROLE_REMOVE 0x0311: I32 chamber, I32 user (to the
//     requester and the user concerned).   SET_CHAMBER_USER_STATUS 0x0308: I32 user, I32 status, I32 0 (all chambers).
//   SENDACTORBEHAVIOR 0x0322: I32 chamber, I32 user, then the request's behaviour, position, Bool, [direction].
//   GET_GALLERY_ELEMENTS 0x0402: I32 25, then per frame I32 number, I32 x, I32 y, I32 z, UTF8 date the picture was set
//     ("2048-01-01 00:00:00.000": none; a deleted picture, or all of the channel's by SET_GALLERY_ALL's clear, go back to it).
//   DELETE_GP 0x0405: I32 number.   SET_GALLERY_ALL 0x0404 (to the channel's users): I32 PictureFrameState.
//   UPDATE_GALLERY_DATA 0x0403: I32 number, I32 0 (the picture stays on the client that set it; no parts are sent).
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
        /// Keeps every chamber in memory in _chambers, keyed by ids from the two counters. Channel
        /// ids are unique across all chambers, which is why UpdateChannel and SwapChannels can
        /// search every chamber by channel id alone. DispatchChamber reads each request's fields in
        /// the order the client writes them, and for an unknown chamber or account it mostly sends
        /// no reply at all. Each room holds Roles (membership and rank, Visitor when absent), Users
        /// (who is inside and in which channel) and Petitions. Most changes end in
        /// SendChamberUsers, which re-stamps every user's role from Roles before it broadcasts. A
        /// channel's gallery maps picture number to the time it was set, and chat text is decrypted
        /// with the sender's session and re-encrypted for each recipient's session.
        /// </summary>
        readonly Dictionary<int, ChamberRoom> _chambers = new Dictionary<int, ChamberRoom>();
        int _nextChamberId = 1;
        int _nextChannelId = 1;

        void DispatchChamber(Session s, Account a, MessageCode code, BinaryReader r, int length)
        {
            ChamberRoom chamber;
            switch (code)
            {
                case MessageCode.CreateChamber:
                    CreateChamber(s, a, r.ReadMessage<Chamber>());
                    break;
                case MessageCode.GetChamberList:
                    SendChamberViews(s, ModuleType.GET_CHAMBER_LIST, a, _chambers.Values.Where(c => c.Roles.ContainsKey(a.Id)));
                    break;
                case MessageCode.ChamberSearch:
                    var search = r.ReadMessage<ChamberSearchRequest>();
                    var name = search == null ? null : search.Name ?? "";
                    SendChamberViews(s, ModuleType.CHAMBER_SEARCH, a, _chambers.Values.Where(c => name != null && c.Name.Contains(name)));
                    break;
                case MessageCode.EnterChamber:
                    EnterChamber(s, a, r.ReadInt32(), r.ReadInt32(), r.ReadUTF8(), false);
                    break;
                case MessageCode.ChangeChamberChannel:
                    EnterChamber(s, a, r.ReadInt32(), r.ReadInt32(), r.ReadUTF8(), true);
                    break;
                case MessageCode.LeaveChamber:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber)) LeaveChamber(a, chamber);
                    break;
                case MessageCode.RequestEnterChamber:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                        s.Send(ModuleType.REQUEST_ENTER_CHAMBER, w => w.Write(chamber.Id));
                    break;
                case MessageCode.GetChamberProfile:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                        s.Send(ModuleType.GET_CHAMBER_PROFILE, w => w.WriteMessage(ToView(chamber, a.Id)));
                    break;
                case MessageCode.UpdateChamberProfile:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                    {
                        chamber.Name = r.ReadUTF8() ?? "";
                        chamber.Comment = r.ReadUTF8() ?? "";
                        chamber.Category0 = r.ReadInt32();
                        chamber.Category1 = r.ReadInt32();
                        chamber.Category2 = r.ReadInt32();
                        chamber.Icon = r.ReadASCII() ?? "";
                        s.Send(ModuleType.UPDATE_CHAMBER_PROFILE, null);
                    }
                    break;
                case MessageCode.DisbandChamber:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber) && chamber.OwnerId == a.Id)
                    {
                        foreach (var userId in chamber.Users.Keys.ToList())
                            LeaveChamber(_accounts[userId], chamber);
                        _chambers.Remove(chamber.Id);
                        s.Send(ModuleType.DISBAND_CHAMBER, null);
                    }
                    break;
                case MessageCode.GetChamberCreator:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                        s.Send(ModuleType.GET_CHAMBER_CREATOR, w => { w.Write(chamber.OwnerId); w.WriteUTF8(_accounts[chamber.OwnerId].Name); });
                    break;
                case MessageCode.GetChamberUserProfile:
                    // I32 0 is the client's acknowledgement of CHAMBER_USER_PROFILES
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                        SendChamberUsers(chamber, s);
                    break;
                case MessageCode.GetChamberUserPortrait:
                    Account user;
                    if (_accounts.TryGetValue(r.ReadInt32(), out user))
                        s.Send(ModuleType.GET_CHAMBER_USER_PORTRAIT, w => { w.Write(user.Id); w.Write(user.Portrait.Length); w.Write(user.Portrait); });
                    break;
                // 频道
                case MessageCode.GetChamberChannelList:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber)) SendChannelList(s, chamber);
                    break;
                case MessageCode.CreateChamberChannel:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                    {
                        var channel = new Channel { Id = _nextChannelId++, Name = r.ReadUTF8() ?? "" };
                        chamber.Channels.Add(channel);
                        s.Send(ModuleType.CREATE_CHAMBER_CHANNEL, w => w.WriteMessage(new ChamberChannelMessage { ChannelId = channel.Id }));
                    }
                    break;
                case MessageCode.UpdateChamberChannelProfile:
                    UpdateChannel(s, r);
                    break;
                case MessageCode.DeleteChamberChannel:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                    {
                        var id = r.ReadInt32();
                        // the client's handler removes the channel on any reply: none when it stays (the last one, or in use)
                        if (chamber.Channels.Count > 1 && !chamber.Users.Values.Any(u => u.ChannelID == id) && chamber.Channels.RemoveAll(c => c.Id == id) > 0)
                            s.Send(ModuleType.DELETE_CHAMBER_CHANNEL, null);
                    }
                    break;
                case MessageCode.ChangeChamberChannelSort:
                    SwapChannels(r.ReadInt32(), r.ReadInt32());
                    break;
                // 角色、申请、邀请
                case MessageCode.AddChamberRole:
                case MessageCode.RemoveChamberRole:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                    {
                        r.ReadInt32(); // channel
                        var userId = r.ReadInt32();
                        var add = code == MessageCode.AddChamberRole;
                        var role = add ? (ChamberUserRole)r.ReadInt32() : ChamberUserRole.Member;
                        if (add) chamber.Roles[userId] = role;
                        else if (userId != chamber.OwnerId) chamber.Roles[userId] = role;
                        Account target;
                        _accounts.TryGetValue(userId, out target);
                        foreach (var session in new[] { s, target == null ? null : target.Session }.Where(x => x != null).Distinct())
                            session.Send(add ? ModuleType.CHAMBER_ROLE_ADD : ModuleType.CHAMBER_ROLE_REMOVE, w => { w.Write(chamber.Id); w.Write(userId); if (add) w.Write((int)role); });
                        SendChamberUsers(chamber, null);
                    }
                    break;
                case MessageCode.DisjoinChamber:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber) && a.Id != chamber.OwnerId)
                        chamber.Roles.Remove(a.Id);
                    break;
                case MessageCode.ChamberKick:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                    {
                        Account kicked;
                        if (_accounts.TryGetValue(r.ReadInt32(), out kicked) && chamber.Users.ContainsKey(kicked.Id) && RoleOf(chamber, a.Id) <= ChamberUserRole.Manager)
                        {
                            LeaveChamber(kicked, chamber);
                            foreach (var session in new[] { kicked.Session, s }.Where(x => x != null).Distinct())
                                session.Send(ModuleType.CHAMBER_KICK, w => { w.Write(chamber.Id); w.Write(kicked.Id); });
                        }
                    }
                    break;
                case MessageCode.ChamberPetition:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                    {
                        var admin = chamber.Roles.ContainsKey(a.Id);
                        if (!admin && !chamber.Petitions.Contains(a.Id)) chamber.Petitions.Add(a.Id);
                        s.Send(ModuleType.CHAMBER_PETITION, w => w.WriteMessage(new ChamberPetitionMessage { State = admin ? ApplyingStateEnum.Admin : ApplyingStateEnum.Applying }));
                    }
                    break;
                case MessageCode.GetChamberPetition:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                        s.Send(ModuleType.GET_CHAMBER_PETITION, w => w.WriteCollection(chamber.Petitions, w.Write));
                    break;
                case MessageCode.AllowChamberPetition:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                        foreach (var id in r.ReadCollection(r.ReadInt32))
                            if (chamber.Petitions.Remove(id)) chamber.Roles[id] = ChamberUserRole.Member;
                    break;
                case MessageCode.GetChamberBlacklist:
                    r.ReadInt32();
                    s.Send(ModuleType.GET_CHAMBER_BLACKLIST, w => w.Write(0));
                    break;
                case MessageCode.ChamberInvite:
                    var invitation = r.ReadMessage<ChamberInvitationMessage>();
                    Account invited;
                    if (invitation != null && _accounts.TryGetValue(invitation.UserId, out invited) && invited.Session != null)
                        invited.Session.Send(ModuleType.CHAMBER_INVITE, w => w.WriteMessage(invitation));
                    break;
                // 聊天室聊天、形象
                case MessageCode.SendChamberMessage:
                    SendChamberMessage(s, a, r.ReadMessage<ChamberMessage>());
                    break;
                case MessageCode.SendActorBehavior:
                    SendActorBehavior(a, r, length);
                    break;
                case MessageCode.UpdateAvatar:
                    if (length != 8) break; // 4 bytes: the client's acknowledgement
                    a.Avatar = r.ReadInt64();
                    s.Send(ModuleType.UPDATE_AVATAR, w => w.WriteBool(true));
                    foreach (var c in _chambers.Values.Where(c => c.Users.ContainsKey(a.Id)))
                    {
                        c.Users[a.Id].Avatar = a.Avatar;
                        SendChamberUsers(c, null);
                    }
                    break;
                // 图厅
                case MessageCode.GetGalleryElements:
                    var frames = GalleryOf(r.ReadInt32(), r.ReadInt32());
                    s.Send(ModuleType.GET_GALLERY_ELEMENTS, w =>
                    {
                        w.Write(25);
                        for (int i = 1; i <= 25; i++)
                        {
                            DateTime when;
                            w.Write(i); w.Write((i - 1) / 5); w.Write((i - 1) % 5); w.Write(0);
                            w.WriteUTF8((frames.TryGetValue(i, out when) ? when : new DateTime(2048, 1, 1)).ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                        }
                    });
                    break;
                case MessageCode.DeleteGalleryPicture:
                    var deletedIn = GalleryOf(r.ReadInt32(), r.ReadInt32());
                    var number = r.ReadInt32();
                    deletedIn.Remove(number);
                    s.Send(ModuleType.DELETE_GP, w => w.Write(number));
                    break;
                case MessageCode.UpdateGalleryData:
                    var updatedIn = GalleryOf(r.ReadInt32(), r.ReadInt32());
                    var updated = r.ReadInt32();
                    updatedIn[updated] = DateTime.Now;
                    s.Send(ModuleType.UPDATE_GALLERY_DATA, w => { w.Write(updated); w.Write(0); });
                    break;
                case MessageCode.SetGalleryAll:
                    if (_chambers.TryGetValue(r.ReadInt32(), out chamber))
                    {
                        var channelId = r.ReadInt32();
                        var state = r.ReadInt32();
                        if (state == 2) GalleryOf(chamber.Id, channelId).Clear(); // PictureFrameState.CLEAR
                        foreach (var session in chamber.Users.Values.Where(u => u.ChannelID == channelId).Select(u => _accounts[u.ID].Session).Where(x => x != null).ToList())
                            session.Send(ModuleType.SET_GALLERY_ALL, w => w.Write(state));
                    }
                    break;
                case MessageCode.UploadMicroblogImage:
                    var image = r.ReadMessage<ImageMessage>();
                    if (image != null) s.Send(ModuleType.UPLOAD_MICROBLOG_IMAGE, w => w.WriteMessage(image));
                    break;
            }
        }

        /// <summary>
        /// The channel's gallery (a new, unkept one when there is no such channel).
        /// </summary>
        Dictionary<int, DateTime> GalleryOf(int chamberId, int channelId)
        {
            ChamberRoom chamber;
            var channel = _chambers.TryGetValue(chamberId, out chamber) ? chamber.Channels.FirstOrDefault(c => c.Id == channelId) : null;
            return channel == null ? new Dictionary<int, DateTime>() : channel.Gallery;
        }

        void CreateChamber(Session s, Account a, Chamber request)
        {
            if (request == null) return;
            var chamber = new ChamberRoom
            {
                Id = _nextChamberId++,
                Name = request.Name ?? "",
                Comment = request.Comment ?? "",
                Category0 = request.Category0,
                Category1 = request.Category1,
                Category2 = request.Category2,
                OwnerId = a.Id,
            };
            chamber.Channels.Add(new Channel { Id = _nextChannelId++, Name = chamber.Name });
            chamber.Roles[a.Id] = ChamberUserRole.Creator;
            _chambers.Add(chamber.Id, chamber);
            Log("chamber " + chamber.Id + " created by " + a.Id);
            s.Send(ModuleType.CREATE_CHAMBER, w => w.WriteMessage(ToView(chamber, a.Id)));
        }

        ChamberView ToView(ChamberRoom chamber, int userId)
        {
            return new ChamberView
            {
                ID = chamber.Id,
                Name = chamber.Name,
                Comment = chamber.Comment,
                Icon = chamber.Icon,
                Category0 = chamber.Category0,
                Category1 = chamber.Category1,
                Category2 = chamber.Category2,
                AccountID = chamber.OwnerId,
                Role = (short)RoleOf(chamber, userId),
                ChamberStatus = ChamberStatus.Active,
            };
        }

        static ChamberUserRole RoleOf(ChamberRoom chamber, int userId)
        {
            ChamberUserRole role;
            return chamber.Roles.TryGetValue(userId, out role) ? role : ChamberUserRole.Visitor;
        }

        void SendChamberViews(Session s, ModuleType code, Account a, IEnumerable<ChamberRoom> chambers)
        {
            var views = chambers.Select(c => ToView(c, a.Id)).ToList();
            s.Send(code, w => w.WriteCollection(views, w.WriteMessage));
        }

        /// <summary>
        /// EnterChamber / ChangeChamberChannel: channel 0 is the chamber's first channel the user may enter; a members-only
        /// channel (Access Member) admits the chamber's members, the channel's password and user limit are checked.
        /// </summary>
        void EnterChamber(Session s, Account a, int chamberId, int channelId, string password, bool change)
        {
            ChamberRoom chamber;
            if (!_chambers.TryGetValue(chamberId, out chamber)) return;
            Func<Channel, int> check = c =>
                c.Access == (int)ChamberAccess.Member && !chamber.Roles.ContainsKey(a.Id) ? 3
                : !string.IsNullOrEmpty(c.Password) && c.Password != password ? 2
                : c.UserLimit > 0 && chamber.Users.Values.Count(u => u.ChannelID == c.Id && u.ID != a.Id) >= c.UserLimit ? 1 : 0;
            var channel = channelId == 0 ? chamber.Channels.FirstOrDefault(c => check(c) == 0) : chamber.Channels.FirstOrDefault(c => c.Id == channelId);
            var result = channel == null ? 3 : check(channel);
            if (change && channel == null) return;
            if (result == 3 || (result != 0 && !change))
                s.Send(ModuleType.ENTERCHAMBERCHECK, w => w.WriteBool(false));
            else if (change)
                s.Send(ModuleType.CHANGE_CHAMBER_CHANNEL, w => { w.Write(chamberId); w.Write(channel.Id); w.Write((byte)result); });
            else
                s.Send(ModuleType.ENTERCHAMBER, w => { w.WriteMessage(ToView(chamber, a.Id)); w.Write(channel.Id); });
            if (result != 0) return;

            ChamberUserView user;
            if (!chamber.Users.TryGetValue(a.Id, out user))
            {
                user = ChamberUserView.CreateChamberUserView(chamber.Id, a.Id, a.Name, 0, channel.Id);
                chamber.Users.Add(a.Id, user);
            }
            user.ChannelID = channel.Id;
            user.Avatar = a.Avatar;
            user.Status = a.Status;
            SendChamberUsers(chamber, null);
            Log(a.Id + " in chamber " + chamber.Id + " channel " + channel.Id);
        }

        void LeaveChamber(Account a, ChamberRoom chamber)
        {
            if (!chamber.Users.Remove(a.Id)) return;
            SendChamberUsers(chamber, null);
        }

        /// <summary>
        /// CHAMBER_USER_PROFILES: Msg&lt;SerializedChamberUser{C, U}&gt;, to one session, or (null) to everyone in the chamber.
        /// </summary>
        void SendChamberUsers(ChamberRoom chamber, Session to)
        {
            foreach (var user in chamber.Users.Values)
                user.Role = (short)RoleOf(chamber, user.ID);
            var message = new SerializedChamberUser { C = chamber.Id, U = chamber.Users.Values.ToList() };
            var sessions = to != null ? new List<Session> { to } : ChamberSessions(chamber).ToList();
            foreach (var session in sessions)
                session.Send(ModuleType.CHAMBER_USER_PROFILES, w => w.WriteMessage(message));
        }

        /// <summary>
        /// SET_CHAMBER_USER_STATUS: the account's new status to the users who share a chamber with it.
        /// </summary>
        void TellChamberStatus(Account a)
        {
            var rooms = _chambers.Values.Where(c => c.Users.ContainsKey(a.Id)).ToList();
            rooms.ForEach(c => c.Users[a.Id].Status = a.Status);
            foreach (var session in rooms.SelectMany(ChamberSessions).Where(x => x.Account != a).Distinct().ToList())
                session.Send(ModuleType.SET_CHAMBER_USER_STATUS, w => { w.Write(a.Id); w.Write((int)a.Status); w.Write(0); });
        }

        IEnumerable<Session> ChamberSessions(ChamberRoom chamber)
        {
            return chamber.Users.Keys.Select(id => _accounts[id].Session).Where(session => session != null);
        }

        void SendChannelList(Session s, ChamberRoom chamber)
        {
            s.Send(ModuleType.GET_CHAMBER_CHANNEL_LIST, w => w.WriteCollection(chamber.Channels, c =>
            {
                w.Write(c.Id);
                w.WriteASCII(c.Name);
                w.WriteBool(!string.IsNullOrEmpty(c.Password));
            }));
        }

        void UpdateChannel(Session s, BinaryReader r)
        {
            var id = r.ReadInt32();
            var channel = _chambers.Values.SelectMany(c => c.Channels).FirstOrDefault(c => c.Id == id);
            if (channel == null) return;
            channel.Name = r.ReadUTF8() ?? "";
            channel.Comment = r.ReadUTF8() ?? "";
            channel.Scene = r.ReadInt32();
            channel.Color = r.ReadInt32();
            channel.Access = r.ReadInt32();
            channel.UserLimit = r.ReadInt32();
            channel.Password = r.ReadUTF8();
            s.Send(ModuleType.UPDATE_CHAMBER_CHANNEL, null);
        }

        void SwapChannels(int id1, int id2)
        {
            foreach (var chamber in _chambers.Values)
            {
                var i = chamber.Channels.FindIndex(c => c.Id == id1);
                var j = chamber.Channels.FindIndex(c => c.Id == id2);
                if (i < 0 || j < 0) continue;
                var channel = chamber.Channels[i];
                chamber.Channels[i] = chamber.Channels[j];
                chamber.Channels[j] = channel;
            }
        }

        /// <summary>
        /// SendChamberMessage: Msg&lt;ChamberMessage&gt; (name and text under the sender's key), I32 place. Everyone in the
        /// chamber, the sender too, gets CHAMBER_CHAT with the name and text under its own key, and no pictures.
        /// </summary>
        void SendChamberMessage(Session s, Account a, ChamberMessage message)
        {
            ChamberRoom chamber;
            if (message == null || message.Content == null || !_chambers.TryGetValue(message.BallTarget, out chamber) || !chamber.Users.ContainsKey(a.Id)) return;
            var name = Decrypt(s, message.Content.Name);
            var text = Decrypt(s, message.Content.Content);
            foreach (var session in ChamberSessions(chamber).ToList())
            {
                var copy = new ChamberMessage
                {
                    CreateTime = message.CreateTime,
                    Source = a.Id,
                    BallTarget = chamber.Id,
                    Content = new ChatMessageContent
                    {
                        Id = message.Content.Id,
                        Name = Encrypt(session, name),
                        Content = Encrypt(session, text),
                        TextContentStyle = message.Content.TextContentStyle,
                    },
                };
                session.Send(ModuleType.CHAMBER_CHAT, w => { w.WriteMessage(copy); w.Write(0); });
            }
        }

        /// <summary>
        /// SendActorBehavior: I32 chamber, I32 behaviour, F32×3 position, Bool, [F32×3 direction]; kept on the user's
        /// profile and relayed to the chamber's other users.
        /// </summary>
        void SendActorBehavior(Account a, BinaryReader r, int length)
        {
            ChamberRoom chamber;
            if (!_chambers.TryGetValue(r.ReadInt32(), out chamber) || !chamber.Users.ContainsKey(a.Id)) return;
            var rest = r.ReadBytes(length - 4);
            var fields = new BinaryReader(new MemoryStream(rest));
            var user = chamber.Users[a.Id];
            user.Behavior = (byte)fields.ReadInt32();
            user.Position = new Float3 { X = fields.ReadSingle(), Y = fields.ReadSingle(), Z = fields.ReadSingle() };
            if (fields.ReadBool())
                user.Direction = new Float3 { X = fields.ReadSingle(), Y = fields.ReadSingle(), Z = fields.ReadSingle() };
            foreach (var session in ChamberSessions(chamber).Where(x => x.Account != a).ToList())
                session.Send(ModuleType.SENDACTORBEHAVIOR, w => { w.Write(chamber.Id); w.Write(a.Id); w.Write(rest); });
        }
    }
}
