/*
 * Feeds scripted server frames to the client's Net through NetTests.Run, then checks what lands in
 * ChamberManager, the chamber caches, the local database and the raised events. The requests the
 * client sends back come out as readers that start with their 16-bit message code. The constructor
 * gives every test its own database folder, account 1001 and emptied chamber lists, and Dispose
 * deletes the folder. Entered builds the shared opening: chamber 5 entered in channel 2, followed
 * by its user list. The xUnit collection keeps these tests from running in parallel with others
 * that set Manager.local_connection_setting.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;
using Xunit;

// Chamber messages kept by ChamberManager and written to the local database by AppResourceManager.
[Collection("Manager.local_connection_setting")]
public class ChamberTests : IDisposable
{
    /// <summary>
    /// Per-instance temporary folder that holds the local database; Dispose removes it.
    /// </summary>
    readonly string folder;

    /// <summary>
    /// xUnit creates a new instance for every test, so each test starts with a fresh database path
    /// and emptied chamber lists. Without this, chamber 5 left over from an earlier test would show
    /// up in the assertions. Cache.Chamber.OwnerChambers is not cleared here.
    /// </summary>
    public ChamberTests()
    {
        // A new Guid in "N" form (32 hex digits, no dashes) keeps repeated or concurrent runs from
        // sharing a database file.
        folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
        // SaveChamberMessages, Password and the CHAMBER_CHANNEL writes all use this file.
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "LocalData", "Torridex.db"));
        Manager.m.configuration.SharedKey = 0;
        // Matches the first entry of the user list in Entered, so the client treats that entry as
        // its own user.
        LoginAccount.Instance.Id = 1001;
        ChamberManager.ChamberDataList.Clear();
        Cache.TemporaryChamber.ChamberList.Clear();
        Cache.Chamber.ChamberList.Clear();
    }

    /// <summary>
    /// Builds a server frame for a module code by passing 0 and the code to NetTests.Frame.
    /// </summary>
    static byte[] Frame(ModuleType module, Action<BinaryWriter> body) => NetTests.Frame(0, (ushort)module, body);

    // The server's answer to entering chamber 5 (channel 2), then its users: oneself (1001) and 7 in channel 2, 8 in channel 3.
    static byte[][] Entered(short ownRole, params int[] others) => new[]
    {
        Frame(ModuleType.ENTERCHAMBER, w => { w.WriteMessage(new ChamberView { ID = 5, Name = "hall" }); w.Write(2); }),
        Frame(ModuleType.CHAMBER_USER_PROFILES, w => w.WriteMessage(new SerializedChamberUser { C = 5, U =
            new[] { new ChamberUserView { ID = 1001, ChannelID = 2, Role = ownRole } }.Concat(others.Select(id => new ChamberUserView { ID = id, ChannelID = id == 8 ? 3 : 2, Role = (short)ChamberUserRole.Member })).ToList() })),
    };

    /// <summary>
    /// Reads the stored password of one of chamber 5's channels from CHAMBER_CHANNEL. The deletion
    /// check expects null here for a row that is gone, and an empty string for a channel without a
    /// kept password.
    /// </summary>
    static string Password(int channelId)
    {
        using (var dao = new DataAccessEmbeddedDB())
            return dao.GetData("SELECT password FROM CHAMBER_CHANNEL WHERE chamberId = 5 AND ChannelId = @channelId", new SqlParameterEx("@channelId", channelId)) as string;
    }

    /// <summary>
    /// Removes chamber 5 from OwnerChambers first, because the constructor doesn't clear that map;
    /// the later assertion then shows the entry was written by this run.
    /// </summary>
    [Fact]
    public void EnteredChamberAndItsUsersAreFiledAndItsChannelsAsked()
    {
        Cache.Chamber.OwnerChambers.Remove(5);
        // Own role is Creator; user 7 sits in channel 2 and user 8 in channel 3.
        var sent = NetTests.Run(new Net(), int.MaxValue, Entered((short)ChamberUserRole.Creator, 7, 8));

        var cd = ChamberManager.ChamberDataList[5];
        // The entered chamber becomes the current one, and its data records channel 2 from the
        // ENTERCHAMBER frame.
        Assert.Equal((5, 2), (GlobalDataSingleton.GetInstance().CurrentChamber.Id, cd.ChannelId));
        Assert.Equal("hall", Cache.TemporaryChamber.ChamberList[5].Name);
        // The list keeps the frame's order and holds users of every channel, not only the entered
        // one.
        Assert.Equal(new[] { 1001, 7, 8 }, cd.UserViewerSource.Select(u => u.ID));
        // The own entry (id 1001) is kept apart as the retained chamber user.
        Assert.Equal(1001, Cache.Retention.ChamberUser.ID);
        Assert.True(Cache.Chamber.OwnerChambers[5]); // the owner's own role is recorded (petitions and blacklist menu)
        // Single fails if the channel list was requested zero times or twice. ReadUInt16 moves
        // each reader past the code, so the next ReadInt32 reads the chamber id.
        var request = sent.Single(r => r.ReadUInt16() == (ushort)MessageCode.GetChamberChannelList);
        Assert.Equal(5, request.ReadInt32());
    }

    [Fact]
    public void ChannelListIsKeptWithItsPasswordAndAChannelChangeTakesEffectOnlyWhenAllowed()
    {
        // Channel 3 arrives before channel 2, and the Bool after each name is true only for 3.
        // This is the layout the server's SendChannelList writes, with the Bool meaning "has a
        // password".
        var frames = Entered((short)ChamberUserRole.Member, 7, 8).Concat(new[] { Frame(ModuleType.GET_CHAMBER_CHANNEL_LIST, w =>
        {
            w.Write(2);
            foreach (var (id, name) in new[] { (3, "b"), (2, "a") }) { w.Write(id); w.WriteASCII(name); w.Write(id == 3); }
        }) }).ToArray();
        NetTests.Run(new Net(), int.MaxValue, frames);
        var cd = ChamberManager.ChamberDataList[5];
        // The channels keep the order they were sent in.
        Assert.Equal(new[] { 3, 2 }, cd.ChannelViewerSource.Select(c => c.ID));
        // Only channel 2 is marked as entered, and it lists the users in it (1001 and 7); user 8
        // stays out because he is in channel 3.
        Assert.Equal(new[] { 1001, 7 }, cd.ChannelViewerSource.Single(c => c.Entered).Users.Select(u => u.ID));
        // A later user list with only oneself and 8 replaces the earlier one, leaving one user
        // online in each channel.
        NetTests.Run(new Net(), int.MaxValue, Entered((short)ChamberUserRole.Member, 8));
        Assert.Equal(new[] { 1, 1 }, cd.ChannelViewerSource.Select(c => c.OnlineNumber));

        // full, then a wrong password: still in channel 2, no password kept; then allowed: the password is kept
        GlobalDataSingleton.GetInstance().CurrentChamber.Id = 1;           // another chamber entered since
        // The bytes are the server's results for CHANGE_CHAMBER_CHANNEL: 1 full, 2 wrong password,
        // 0 changed. The current chamber was set to 1 just before the loop to check that an
        // accepted change still sets it back to 5.
        foreach (byte result in new byte[] { 1, 2, 0 })
        {
            // The password the client would have sent is put back on every pass; the empty list
            // asserted after the loop shows that each reply takes it out.
            ChamberManager.ChannelPasswordList[3] = "pw";
            NetTests.Run(new Net(), int.MaxValue, Frame(ModuleType.CHANGE_CHAMBER_CHANNEL, w => { w.Write(5); w.Write(3); w.Write(result); }));
            // Only result 0 moves chamber 5 from channel 2 to channel 3 and stores "pw". A refused
            // change leaves the empty string that the channel list's row already held.
            Assert.Equal(result == 0 ? 3 : 2, cd.ChannelId);
            Assert.Equal(result == 0 ? "pw" : "", Password(3));
        }
        Assert.Empty(ChamberManager.ChannelPasswordList);
        // The accepted change also makes chamber 5, channel 3 the current chamber and channel
        // again.
        Assert.Equal((5, 3), (GlobalDataSingleton.GetInstance().CurrentChamber.Id, GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId));

        // channel 2 deleted: its row goes (the lists are the window's, WPF)
        Net.Current.DeleteChamberChannel(5, 2);
        // The DELETE_CHAMBER_CHANNEL reply has no body, so the client applies it to the channel
        // named by the DeleteChamberChannel(5, 2) call just before. Row 2 goes and row 3 keeps its
        // password.
        NetTests.Run(new Net(), int.MaxValue, Frame(ModuleType.DELETE_CHAMBER_CHANNEL, w => { }));
        Assert.Null(Password(2));
        Assert.Equal("pw", Password(3));

        // the kept password refused (changed since): it is forgotten, so the next change asks for it
        NetTests.Run(new Net(), int.MaxValue, Frame(ModuleType.CHANGE_CHAMBER_CHANNEL, w => { w.Write(5); w.Write(3); w.Write((byte)2); }));
        // A "wrong password" result for a channel whose password was kept clears it both in the
        // database and in ChamberChannelManager's entry.
        Assert.Equal("", Password(3));
        Assert.Equal("", ChamberChannelManager.GetInstance().ChamberChannels[3].Password);
    }

    [Fact]
    public void UserRoleAndStatusRepliesReachTheUserList()
    {
        // The role frame makes user 7 a Manager, SET_CHAMBER_USER adds user 9 in channel 2, and
        // the status frame sets 7 to Busy; its trailing I32 0 follows the server's
        // SET_CHAMBER_USER_STATUS layout.
        NetTests.Run(new Net(), int.MaxValue, Entered((short)ChamberUserRole.Member, 7).Concat(new[]
        {
            Frame(ModuleType.CHAMBER_ROLE_ADD, w => { w.Write(5); w.Write(7); w.Write((int)ChamberUserRole.Manager); }),
            Frame(ModuleType.SET_CHAMBER_USER, w => { w.Write(5); w.WriteMessage(new ChamberUserView { ID = 9, ChannelID = 2 }); }),
            Frame(ModuleType.SET_CHAMBER_USER_STATUS, w => { w.Write(7); w.Write((int)ContactStatus.Busy); w.Write(0); }),
        }).ToArray());
        var users = ChamberManager.ChamberDataList[5].UserViewerSource;
        var user = users.Single(u => u.ID == 7);
        Assert.Equal(((short)ChamberUserRole.Manager, ContactStatus.Busy), (user.Role, user.Status));
        Assert.Contains(users, u => u.ID == 9);

        // CHAMBER_ROLE_REMOVE carries no role field. The assertion reads the object captured
        // above, so it expects the entry to be reset to Member in place rather than replaced.
        NetTests.Run(new Net(), int.MaxValue, Frame(ModuleType.CHAMBER_ROLE_REMOVE, w => { w.Write(5); w.Write(7); }));
        Assert.Equal((short)ChamberUserRole.Member, user.Role);
    }

    [Fact]
    public void PetitionRepliesReachTheirReceivers()
    {
        var texts = new List<string>();
        var petitions = new List<int>();
        Action<uint, string> notice = (code, text) => texts.Add(text);
        // The lock, together with the polling loop below, allows for this event being raised on
        // another thread than the test's.
        Action<SuccessOperationType, object[]> operation = (type, args) => { if (type == SuccessOperationType.GetChamberPetition) lock (petitions) petitions.AddRange((List<int>)args[0]); };
        // These are static events, so the handlers are removed in finally even when Run throws;
        // otherwise they would keep collecting from later tests.
        Net.SystemMessageRaised += notice;
        Net.SuccessOperation += operation;
        try
        {
            NetTests.Run(new Net(), int.MaxValue,
                Frame(ModuleType.CHAMBER_PETITION, w => w.WriteMessage(new ChamberPetitionMessage { State = ApplyingStateEnum.Applying })),
                Frame(ModuleType.GET_CHAMBER_PETITION, w => { w.Write(2); w.Write(7); w.Write(8); }));
            // Waits at most 100 × 20 ms = 2 s for the petition list to arrive.
            for (int i = 0; i < 100 && petitions.Count == 0; i++) System.Threading.Thread.Sleep(20);
        }
        finally { Net.SystemMessageRaised -= notice; Net.SuccessOperation -= operation; }

        // An Applying state raises the "submitted" notice exactly once.
        Assert.Equal(Constants.CHAMBER_PETITION__SUBMITED, texts.Single());
        // The GET_CHAMBER_PETITION body is a count of 2 followed by ids 7 and 8.
        Assert.Equal(new[] { 7, 8 }, petitions);
    }

    [Fact]
    public void ComparersOrderChambersUsersAndChannels()
    {
        var users = new List<ChamberUserView>
        {
            new ChamberUserView { ID = 1, Name = "b", Role = (short)ChamberUserRole.Member, Status = ContactStatus.Online },
            new ChamberUserView { ID = 2, Name = "z", Role = (short)ChamberUserRole.Creator, Status = ContactStatus.Offline },
            new ChamberUserView { ID = 3, Name = "a", Role = (short)ChamberUserRole.Member, Status = ContactStatus.Busy },
            new ChamberUserView { ID = 4, Name = "c", Role = (short)ChamberUserRole.Manager, Status = ContactStatus.Online },
        };
        // The expected order puts Manager 4 first and the offline Creator 2 last, with member 3
        // ("a", Busy) ahead of member 1 ("b", Online).
        users.Sort(ChamberUserComparer.Instance);
        Assert.Equal(new[] { 4, 3, 1, 2 }, users.Select(u => u.ID));

        var channels = new List<ChamberChannel> { new ChamberChannel { ID = 1, SortID = 2 }, new ChamberChannel { ID = 9, SortID = 0 }, new ChamberChannel { ID = 4, SortID = 0 } };
        channels.Sort(ChamberChannelComparer.Instance);
        // Lower SortID comes first, and the two channels with SortID 0 are ordered by ID: 4, then
        // 9, then 1.
        Assert.Equal(new[] { 4, 9, 1 }, channels.Select(c => c.ID));

        var chambers = new List<ChamberView> { new ChamberView { ID = 2, Name = "b" }, new ChamberView { ID = 3, Name = "a" }, new ChamberView { ID = 1, Name = "b" } };
        chambers.Sort(ChamberComparer.Instance);
        // Chambers are ordered by name, and the two named "b" by ID: 3, then 1, then 2.
        Assert.Equal(new[] { 3, 1, 2 }, chambers.Select(c => c.ID));
    }

    public void Dispose()
    {
        // Only an IOException, such as a file still held open, is swallowed, so a failed cleanup
        // doesn't fail the test; any other exception still propagates.
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    [Fact]
    public void PendingChamberMessagesAreSavedOnceAndCleared()
    {
        var sent = new DateTime(2024, 5, 1, 10, 0, 0);
        // A shared static list that earlier runs may have filled, hence the Clear.
        var pending = ApplicationManager.AppStore.DataRecord.ChamberMessages;
        pending.Clear();
        // the same message recorded twice (cache replay and arrival), and another speaker at the same time
        foreach (var userId in new[] { 3, 3, 4 })
            pending.Add(new ChamberMessage { BallTarget = 5, CreateTime = sent, Source = userId, Content = new ChatMessageContent { Id = userId, Name = "n", Content = "hi" } });

        // The first save must write user 3's message once and user 4's message once, then empty
        // the pending list.
        AppResourceManager.SaveChamberMessages();
        // The same message, added again after it was saved, must not produce a second row on the
        // next save.
        pending.Add(new ChamberMessage { BallTarget = 5, CreateTime = sent, Source = 3, Content = new ChatMessageContent { Id = 3, Name = "n", Content = "hi" } });
        AppResourceManager.SaveChamberMessages();

        Assert.Empty(pending);
        using (var cnn = Manager.local_connection_setting.getSqlCeConnection())
        {
            cnn.Open();
            var count = new SqlCeCommand("SELECT COUNT(*) FROM CHAMBER_CHAT WHERE ChamberId = 5", cnn).ExecuteScalar();
            // Two rows in total: user 3's duplicates collapse across both saves. COUNT(*) has no
            // declared type, so it comes back as Sqlite's Int64, and Convert.ToInt64 keeps the
            // comparison from depending on that type.
            Assert.Equal(2L, Convert.ToInt64(count));
            var message = new SqlCeCommand("SELECT Message FROM CHAMBER_CHAT WHERE UserId = 3", cnn).ExecuteScalar();
            // Checks that the text is stored as given.
            Assert.Equal("hi", message);
        }
    }
}
