/*
 * Feeds server frames to Net through NetTests.Run and checks what its handlers stored: chat rows
 * per speaker, the CHAMBER_CHANNEL table, the recommended chamber list, the gallery and the
 * contact tables. Each test instance gets its own temporary folder for the database through
 * Manager.local_connection_setting, and the results Net raises through SuccessOperation are
 * collected in a queue. ClearChambers empties the in-memory chamber and channel state on
 * construction, on Dispose and in the middle of some tests, so anything read back after it has to
 * come from the database. The constructor and Dispose pair the event subscription and the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torridex.Client;
using Torridex.Service.Data;
using Xunit;

// The client's local database (DataAccessEmbeddedDB, SqlCe* over the stand-in), filled and read by Net's own handlers
// from the frames the server sends: CHAMBER_CHANNEL by the channel list and channel change replies, read back with the gallery the server sends.
[Collection("Manager.local_connection_setting")]
public class LocalDatabaseTests : IDisposable
{
    /// <summary>
    /// A folder named with a fresh Guid, so repeated or parallel runs do not share a database file.
    /// </summary>
    readonly string folder;

    public void Dispose()
    {
        // SuccessOperation is static; a handler left attached would keep filling this instance's
        // queue during later tests.
        Net.SuccessOperation -= OnOperation;
        ClearChambers();
        // An IOException on delete, such as a file still held open, is ignored so cleanup does not
        // fail the test.
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    /// <summary>
    /// Every operation Net raises while the test runs, in order, with its arguments.
    /// </summary>
    readonly ConcurrentQueue<(SuccessOperationType, object[])> operations = new ConcurrentQueue<(SuccessOperationType, object[])>();
    void OnOperation(SuccessOperationType type, object[] args) => operations.Enqueue((type, args));
    /// <summary>
    /// Single throws when the operation was raised zero times or more than once, so each lookup
    /// also checks that Net reported it exactly once.
    /// </summary>
    object[] Result(SuccessOperationType type) => operations.Single(o => o.Item1 == type).Item2;

    public LocalDatabaseTests()
    {
        folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
        // Set before any DataAccessEmbeddedDB is opened, so every data access object in the test
        // works on the file inside this folder.
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "LocalData", "Torridex.db"));
        // Frames in this class are built with key 0 and are only readable if Net's shared key
        // matches.
        Manager.m.configuration.SharedKey = 0;
        // The account id names the chat table, CHAT1001 below.
        LoginAccount.Instance.Id = 1001;
        ClearChambers();
        Net.SuccessOperation += OnOperation;
    }

    // the chambers entered and the channels kept in memory (as at a new start of the program)
    static void ClearChambers()
    {
        ChamberManager.ChamberDataList.Clear();
        Cache.TemporaryChamber.ChamberList.Clear();
        ChamberChannelManager.GetInstance().DataDictionary.Clear();
        ChamberChannelManager.GetInstance().ChamberChannels.Clear();
    }

    /// <summary>
    /// Names and texts in chat frames travel DES-encrypted with key 0; Enc gives that form, so the
    /// stored columns come out as the plain text.
    /// </summary>
    static string Enc(string text) => Torridex.Security.RealExperienceSecurityService.EncryptionDesCbc(0, 0, text);

    [Fact]
    public void ChatsAreKeptNumberedPerSpeakerAndTime()
    {
        // offline messages (a contact's, a chamber's, a stranger's), then a contact chat at the same time
        // (the CHAMBER_CHAT reply carries the client's own ChamberMessage, which DataContract reads only where WPF loads)
        GlobalDataSingleton.GetInstance().ContactList = new List<Contact> { new Contact { ID = 3 } };
        var t = new DateTime(2024, 5, 1, 10, 0, 0);
        // Each entry is (time, sender): three from contact 3 (two at the same time), one whose
        // sender carries the IsChamber bit over chamber 5, and one from 4, who is not in
        // ContactList.
        var offline = new[] { (t, 3), (t, 3), (t.AddSeconds(1), 3), (t, (int)ChamberMessageFlag.IsChamber | 5), (t, 4) };
        // A chunk of int.MaxValue lets every read take all that is available, so no frame is
        // split.
        NetTests.Run(new Net(), int.MaxValue,
            NetTests.Frame(0, (ushort)ModuleType.GET_OFFLINE_MESSAGE, w =>
            {
                w.Write(offline.Length);
                foreach (var (time, userId) in offline)
                {
                    var content = new ChatMessageContent { Id = 3, Name = Enc("n"), Content = "hi" }.GetBytes();
                    // An offline record: time, sender, a bool, then the content bytes prefixed by
                    // their length.
                    w.WriteDateTime(time); w.Write(userId); w.WriteBool(false); w.Write(content.Length); w.Write(content);
                }
            }),
            NetTests.Frame(0, (ushort)ModuleType.CONTACT_CHAT, w =>
            {
                w.WriteMessage(new ContactStatusMessage { State = ContactStatusEnum.Published });
                // The chat frame: a status message, the time, sender 3, the encrypted name and
                // text, and a trailing int.
                w.WriteDateTime(t); w.Write(3); w.WriteUTF8(Enc("me")); w.WriteUTF8(Enc("yo")); w.Write(0);
            }));

        using (var dao = new DataAccessEmbeddedDB())
        {
            // group_concat over an ordered subquery returns one comma-separated string, so the
            // assertion fixes both the numbers and their order.
            Assert.Equal("1,2,3,1", dao.GetData("select group_concat(number) from (select number from CHAT1001 where speaker = 3 order by createTime, number)"));
            Assert.Equal("hi,hi,yo,hi", dao.GetData("select group_concat(content) from (select content from CHAT1001 order by createTime, number)"));
            // The IsChamber bit is taken off the sender, leaving chamber 5 with one message
            // numbered 1.
            Assert.Equal("1", dao.GetData("select group_concat(number) from CHAMBERCHAT where chamberId = 5"));
            // Sender 4 is not in ContactList, so the message is stored as a stranger's, with its
            // name decrypted.
            Assert.Equal("n", dao.GetData("select group_concat(nickname) from STRANGERCHAT where speaker = 4"));
        }
    }

    /// <summary>
    /// Every frame built here uses key 0, matching the SharedKey the constructor sets.
    /// </summary>
    static byte[] Frame(ModuleType module, Action<BinaryWriter> body) => NetTests.Frame(0, (ushort)module, body);

    // The server's answers to entering a chamber (in its first channel): the chamber, its users (so many in each channel), its channel list.
    static IEnumerable<byte[]> Chamber(int id, string name, string icon, params (int channel, string channelName, int users)[] channels)
    {
        // ENTERCHAMBER places the client in the first channel listed.
        yield return Frame(ModuleType.ENTERCHAMBER, w => { w.WriteMessage(new ChamberView { ID = id, Name = name, Icon = icon }); w.Write(channels[0].channel); });
        // User ids are channel * 100 + index; the number of users per chamber is what the
        // recommended list is ordered by.
        yield return Frame(ModuleType.CHAMBER_USER_PROFILES, w => w.WriteMessage(new SerializedChamberUser { C = id,
            U = channels.SelectMany(c => Enumerable.Range(0, c.users).Select(i => new ChamberUserView { ID = c.channel * 100 + i, ChannelID = c.channel })).ToList() }));
        yield return Frame(ModuleType.GET_CHAMBER_CHANNEL_LIST, w =>
        {
            w.Write(channels.Length);
            foreach (var c in channels) { w.Write(c.channel); w.WriteASCII(c.channelName); w.WriteBool(false); }
        });
    }

    // The server lets one into a channel entered with a password.
    static byte[] Change(int chamberId, int channelId, string password)
    {
        // The change reply carries no password, so the one saved on CHAMBER_CHANNEL has to come
        // from this list, filled before the frame is read.
        ChamberManager.ChannelPasswordList[channelId] = password;
        return Frame(ModuleType.CHANGE_CHAMBER_CHANNEL, w => { w.Write(chamberId); w.Write(channelId); w.Write((byte)0); });
    }

    [Fact]
    public void ChamberShowMessageListsChambersByChannelsAndKeepsPasswords()
    {
        // Chamber 1 with one channel, chamber 2 with two channels of one user each, then the
        // change into channel 21 that saves its password.
        NetTests.Run(new Net(), int.MaxValue, Chamber(1, "A", "a.png", (10, "a10", 1))
            .Concat(Chamber(2, "B", "b.png", (20, "b20", 1), (21, "b21", 1))).Append(Change(2, 21, "pw21")).ToArray());
        ClearChambers();                                    // read back from CHAMBER_CHANNEL only
        // A carousel entry is the image and the URL joined by ';'; the message carries them split,
        // as the assertion below reads them.
        Manager.m.BufferedData.ChamberCarouseObject.CHAMBER_CAROUSE_RESOUCES_LIST = new List<string> { "c.png;http://127.0.0.1/c" };
        GlobalDataSingleton.GetInstance().OtherData.ChamberCommend = "cmd";

        // The result is raised through SuccessOperation, and Result takes it out of the queue.
        new Net().GetChamberShowMessage(0);

        var message = (ChamberShowMessage)Result(SuccessOperationType.GetChamberShowMessage)[0];
        Assert.Same(Manager.m.BufferedData.ChamberShowMessage, message);
        Assert.Equal(Constants.CHAMBER_NOTICE, message.ChamberNotice);
        Assert.Equal("c.png http://127.0.0.1/c cmd", message.ChamberCarouse.Single().Image + " " + message.ChamberCarouse.Single().Url + " " + message.ChamberCommand);
        // Chamber 2 comes first with two users against chamber 1's one, and each entry names its
        // chamber's first channel.
        Assert.Equal(new[] { "2/20/B/b20/b.png", "1/10/A/a10/a.png" }, message.RecommendedChamber.Select(r => r.Id + "/" + r.ChannelId + "/" + r.Name + "/" + r.ChannelName + "/" + r.Icon));
        // The password outlived ClearChambers, so it was read back from CHAMBER_CHANNEL.
        Assert.Equal("pw21", ChamberChannelManager.GetInstance().ChamberChannels[21].Password);
    }

    [Fact]
    public void RecommendedChambersComeByCount()
    {
        // Chambers with 3, 9 and 5 users.
        NetTests.Run(new Net(), int.MaxValue, Chamber(1, "A", "a.png", (10, "a", 3)).Concat(Chamber(2, "B", "b.png", (20, "b", 9)))
            .Concat(Chamber(3, "C", "c.png", (30, "c", 5))).ToArray());
        var net = new Net();
        var stream = new MemoryStream();
        net.Start(stream);

        // Net is started on a stream only so that any request it sent would be seen.
        net.GetRecommendedChamberList();

        Assert.Equal(0, stream.Length);                     // read locally: nothing to acknowledge
        var list = (List<RecommendedChamberView>)Result(SuccessOperationType.GetRecommendedChamberList)[0];
        // Ordered by users, 9, 5, 3: B, C, A.
        Assert.Equal(new[] { "2/20/B/b.png", "3/30/C/c.png", "1/10/A/a.png" }, list.Select(r => r.Id + "/" + r.ChannelId + "/" + r.Name + "/" + r.Icon));
        // The list raised is the same object kept in BufferedData.
        Assert.Same(list, Manager.m.BufferedData.RecommendedChambers);
    }

    [Fact]
    public void GalleryIsAskedOfTheServerAndReadFromItsReply()
    {
        // chamber 5 entered, then its channel 2 with its password; the server says picture 7 changed (no slices): Net asks
        // for the channel's gallery, and the reply is the gallery (7 set, 8 deleted or cleared: dated 2048, no picture)
        var sent = NetTests.Run(new Net(), int.MaxValue, Chamber(5, "E", "e.png", (3, "e3", 1), (2, "e2", 0)).Append(Change(5, 2, "secret"))
            .Append(Frame(ModuleType.UPDATE_GALLERY_DATA, w => { w.Write(7); w.Write(0); }))
            .Append(Frame(ModuleType.GET_GALLERY_ELEMENTS, w =>
            {
                w.Write(2);
                // Each element: its number, the three Focus components, then its time as text.
                w.Write(7); w.Write(1); w.Write(1); w.Write(0); w.WriteUTF8("2024-05-01 10:00:00.000");
                w.Write(8); w.Write(1); w.Write(2); w.Write(0); w.WriteUTF8("2048-01-01 00:00:00.000");
            })).ToArray());

        // Reading the code inside the predicate moves the matched reader past it, so the next
        // reads get the chamber and the channel.
        var request = sent.Single(r => r.ReadUInt16() == (ushort)MessageCode.GetGalleryElements);
        // Chamber 5 and channel 2, the channel entered by the change and not the first one listed
        // (3).
        Assert.Equal((5, 2), (request.ReadInt32(), request.ReadInt32()));
        var gallery = (List<SpecialGallery>)Result(SuccessOperationType.GetGalleryElements)[0];
        Assert.Equal(new[] { 7 }, gallery.Where(g => g.HasImage).Select(g => g.Number));
        // The first element's ints 1, 1, 0 make its Focus.
        Assert.Equal(Float3.Value(1, 1, 0), gallery[0].Focus);
        var saved = ChamberChannelManager.GetInstance().ChamberChannels[2];
        Assert.Equal("secret", saved.Password);
        // The same gallery list is stored on the channel next to its password.
        Assert.Same(gallery, saved.SpecialGallery);
    }

    [Fact]
    public void ContactsRequestsAndChambersAreReplacedAndDeleted()
    {
        // One contact, id 3, with the nickname given; the two lists differ only in that name, so
        // the second has to replace the row, not add one.
        Func<string, byte[]> contactList = nickName => NetTests.Frame(0, (ushort)ModuleType.CONTACT_LIST, w =>
        {
            w.Write(1);
            w.Write(3); w.WriteUTF8(nickName); w.WriteUTF8("d"); w.Write(0); w.WriteUTF8("g"); w.WriteUTF8("");
            w.Write((int)ContactStatusEnum.Published); w.WriteBool(true); w.Write(5L);
        });
        // Add-contact requests from 9; only the second requester's name is left afterwards.
        Func<string, byte[]> request = name => NetTests.Frame(0, (ushort)ModuleType.ADD_CONTACT, w => { w.WriteUTF8(MessageEnum.ALL); w.Write(9); w.WriteUTF8(name); });
        NetTests.Run(new Net(), int.MaxValue, contactList("old"), contactList("new"), request("first"), request("second"),
            NetTests.Frame(0, (ushort)ModuleType.CREATE_CHAMBER, w => w.WriteMessage(new ChamberView { ID = 4, Name = "room" })));

        using (var dao = new DataAccessEmbeddedDB())
        {
            Assert.Equal("new", dao.GetData("select group_concat(NickName) from CONTACT where Id = 3"));
            Assert.Equal((int)ContactStatusEnum.Published, dao.GetData("select ContactState from CONTACT"));
            Assert.Equal(true, dao.GetData("select Stranger from CONTACT"));
            Assert.Equal("second", dao.GetData("select group_concat(RequesterName) from ADD_CONTACT_REQUEST"));
        }
        // The created chamber is stored as JSON in the server database, not in the embedded one.
        using (var dao = new DataAccessServerDB())
            Assert.Contains("\"room\"", (string)dao.GetData("select json from CHAMBER where id = 4"));

        // CONTACT_GET for id 3 in a later run leaves the CONTACT table and ContactList empty.
        NetTests.Run(new Net(), int.MaxValue, NetTests.Frame(0, (ushort)ModuleType.CONTACT_GET, w => w.Write(3)));
        using (var dao = new DataAccessEmbeddedDB())
            Assert.Null(dao.GetData("select Id from CONTACT"));
        Assert.Empty(GlobalDataSingleton.GetInstance().ContactList);
    }
}
