/*
 * Runs contact, group, search and file-transfer handling through one Net per test, started on a
 * SentStream that never gives input and records everything written to it. Sent splits that record
 * into decrypted request bodies. Server replies are replayed through separate Net instances by
 * Reply, so their effects show in the shared static lists (GlobalDataSingleton contacts, AppData
 * groups), in the database and in raised events. The constructor resets that static state and
 * points the database at a fresh temp folder; Dispose removes the handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;
using Xunit;

// Contacts and file transfer through Net, a stream in place of the socket: the frames the server reads,
// and the replies fed as the server sends them (NetTests.Frame/Run) into the lists the screens show.
[Collection("Manager.local_connection_setting")]
public class ContactTests : IDisposable
{
    /// <summary>
    /// Read returns 0 at once, so Net sees end of input and only the writes matter. Writes go to
    /// Sent rather than to the MemoryStream itself.
    /// </summary>
    class SentStream : MemoryStream
    {
        public readonly MemoryStream Sent = new MemoryStream();
        public override int Read(byte[] buffer, int offset, int count) => 0;
        public override void Write(byte[] buffer, int offset, int count) => Sent.Write(buffer, offset, count);
    }

    readonly string folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
    readonly SentStream stream = new SentStream();
    readonly Net net = new Net();
    // Net raises some results from tasks (also a previous test's, late): thread-safe queues
    readonly ConcurrentQueue<(SuccessOperationType type, object[] args)> operations = new ConcurrentQueue<(SuccessOperationType, object[])>();
    /// <summary>
    /// The texts of system notices, such as the refusal message.
    /// </summary>
    readonly ConcurrentQueue<string> notices = new ConcurrentQueue<string>();

    public ContactTests()
    {
        Directory.CreateDirectory(folder);
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "Torridex.db"));
        Manager.m.configuration.SharedKey = 0;
        // A fresh BufferedData and a null AppData.ContactList keep one test's cached contacts out
        // of the next.
        Manager.m.BufferedData = new BufferedData();
        GlobalDataSingleton.GetInstance().ContactList = new List<Contact>();
        AppData.ContactList = null;
        LoginAccount.Instance.Id = 1001;
        net.Start(stream);
        Net.SuccessOperation += OnOperation;
        Net.SystemMessageRaised += OnNotice;
    }

    public void Dispose()
    {
        Net.SuccessOperation -= OnOperation;
        Net.SystemMessageRaised -= OnNotice;
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    void OnOperation(SuccessOperationType type, object[] args) => operations.Enqueue((type, args));
    void OnNotice(uint code, string text) => notices.Enqueue(text);

    // Each request Net wrote, as the server reads it (code first).
    List<BinaryReader> Sent()
    {
        var sent = new BinaryReader(new MemoryStream(stream.Sent.ToArray()));
        var requests = new List<BinaryReader>();
        // Frames are length-prefixed in network byte order. The loop reads one length and its body
        // at a time until the recorded bytes run out, then decrypts each body.
        while (sent.BaseStream.Position < sent.BaseStream.Length)
            requests.Add(new BinaryReader(new MemoryStream(RealExperienceSecurityService.DecryptionDesCbc(0, 0, sent.ReadBytes(IPAddress.NetworkToHostOrder(sent.ReadInt32()))))));
        return requests;
    }

    // Each FILE_TRANSFER request: user, operation, transfer id, then the operation's fields.
    List<(int user, byte op, Guid id, BinaryReader rest)> Requests()
    {
        return Sent().Select(body =>
        {
            Assert.Equal((ushort)MessageCode.FileTransfer, body.ReadUInt16());
            // Each reader is returned positioned after the id, so the caller reads that
            // operation's fields.
            return (body.ReadInt32(), body.ReadByte(), new Guid(body.ReadBytes(16)), body);
        }).ToList();
    }

    /// <summary>
    /// Replies go through a fresh Net, so the stream of the sending Net records only the requests
    /// the test itself makes.
    /// </summary>
    static void Reply(params byte[][] frames) => NetTests.Run(new Net(), int.MaxValue, frames);

    // CONTACT_LIST as the server sends it: id, name, display name, sex, group, comment, state, stranger, avatar.
    static byte[] ContactList(params (int id, string name, string group, ContactStatusEnum state)[] contacts) =>
        NetTests.Frame(0, (ushort)ModuleType.CONTACT_LIST, w =>
        {
            w.Write(contacts.Length);
            foreach (var c in contacts)
            {
                // Every contact gets an empty display name, sex 1, the comment "note", stranger
                // false and avatar 0.
                w.Write(c.id); w.WriteUTF8(c.name); w.WriteUTF8(""); w.Write(1); w.WriteUTF8(c.group); w.WriteUTF8("note");
                w.Write((int)c.state); w.WriteBool(false); w.Write(0L);
            }
        });

    static byte[] AddContactReply(string kind, Action<BinaryWriter> rest) =>
        NetTests.Frame(0, (ushort)ModuleType.ADD_CONTACT, w => { w.WriteUTF8(kind); rest(w); });

    /// <summary>
    /// Each group renders as its name, its member names in list order, then online/total; a group
    /// of three with one online ends in "1/3".
    /// </summary>
    static string[] Groups() => AppData.ContactList.Select(g => g.Name + ":" + string.Join(",", (g.Contacts ?? new ObservableCollection<Contact>()).Select(c => c.Name)) + " " + g.OnlineNumber + "/" + g.TotalNumber).ToArray();

    [Fact]
    public void ContactListReplyIsGroupedAndSortedAndAnEmptyOneKeepsTheAccountsList()
    {
        // An empty list right after signing in leaves both lists empty.
        Reply(NetTests.SigninReply(), ContactList());
        Assert.Empty(GlobalDataSingleton.GetInstance().ContactList);
        Assert.Empty(AppData.ContactList);

        AppData.ContactList.Add(new ContactGroup { Name = "empty" }); // added here, not yet on the server
        Reply(ContactList((7, "zoe", "work", ContactStatusEnum.Offline), (8, "bob", "work", ContactStatusEnum.Offline),
            (9, "yan", "work", ContactStatusEnum.Published), (10, "al", "friends", ContactStatusEnum.Offline)));
        // Groups come in name order, and the locally added empty group stays as 0/0. Within a
        // group the online contacts come first, and each part is in name order.
        Assert.Equal(new[] { "empty: 0/0", "friends:al 0/1", "work:yan,bob,zoe 1/3" }, Groups());
        Assert.Contains(operations, o => o.type == SuccessOperationType.GetContactList);

        // the status reply is for the contact asked about (CurrentContact); the counts follow
        GlobalDataSingleton.GetInstance().CurrentContact = GlobalDataSingleton.GetInstance().ContactList[0];
        // The reply's first int is 0, not a contact id, yet the Published state is applied to
        // CurrentContact (list position 0, id 7). That contact joins the online ones, which stay
        // in name order, and the count becomes 2/3.
        Reply(NetTests.Frame(0, (ushort)ModuleType.GET_CONTACT_STATUS, w => { w.Write(0); w.Write((int)ContactStatusEnum.Published); }));
        Assert.Equal("work:yan,zoe,bob 2/3", Groups()[2]);

        // an empty reply keeps the cached list, also after the same account signs in again; another account's is empty
        Reply(NetTests.SigninReply(), ContactList());
        // The cached 4 contacts and 3 groups survive an empty reply after the same account signs
        // in again.
        Assert.Equal(4, GlobalDataSingleton.GetInstance().ContactList.Count);
        Assert.Equal(3, AppData.ContactList.Count);
        // With another login id, the same empty reply clears both lists.
        LoginAccount.Instance.Id = 1002;
        Reply(NetTests.SigninReply(), ContactList());
        Assert.Empty(GlobalDataSingleton.GetInstance().ContactList);
        Assert.Empty(AppData.ContactList);
    }

    [Fact]
    public void PortraitReplyIsKeptWhereTheRowReadsIt()
    {
        var portraits = AppPath.Portrait;
        AppPath.Portrait = Path.Combine(folder, "Portrait");
        // A PORTRAIT_REQUEST reply carries the user id, a byte count, then the bytes.
        var portrait = NetTests.Frame(0, (ushort)ModuleType.PORTRAIT_REQUEST, w => { w.Write(7); w.Write(3); w.Write(new byte[] { 1, 2, 3 }); });
        try
        {
            // an account with no picture answers 0 bytes: no file, the row keeps its default
            Reply(ContactList((7, "zoe", "work", ContactStatusEnum.Offline), (8, "yan", "work", ContactStatusEnum.Offline)), portrait,
                NetTests.Frame(0, (ushort)ModuleType.PORTRAIT_REQUEST, w => { w.Write(8); w.Write(0); }));
            // The picture is saved as the id plus ".png" under AppPath.Portrait, and that path is
            // set on the contact.
            Assert.Equal(Path.Combine(AppPath.Portrait, "7.png"), GlobalDataSingleton.GetInstance().ContactList[0].Portrait);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(AppPath.Portrait, "7.png")));
            Assert.False(File.Exists(Path.Combine(AppPath.Portrait, "8.png")));
            Assert.NotEqual(Path.Combine(AppPath.Portrait, "8.png"), GlobalDataSingleton.GetInstance().ContactList.Find(c => c.ID == 8).Portrait);

            // the rebuilt row asks again: the same picture is not written over the file the shown row holds
            var written = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // An old write time marks the file; rewriting it with the same bytes would change that
            // time.
            File.SetLastWriteTimeUtc(Path.Combine(AppPath.Portrait, "7.png"), written);
            Reply(ContactList((7, "zoe", "work", ContactStatusEnum.Offline)), portrait);
            Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(AppPath.Portrait, "7.png")));
            Assert.Equal(Path.Combine(AppPath.Portrait, "7.png"), GlobalDataSingleton.GetInstance().ContactList[0].Portrait);
        }
        finally { AppPath.Portrait = portraits; }
    }

    [Fact]
    public void GroupMoveRenameAndDeleteFollowInTheListTableAndGroups()
    {
        Reply(ContactList((7, "zoe", "work", ContactStatusEnum.Offline), (8, "bob", "work", ContactStatusEnum.Offline)));

        net.UpdateContactGroup(7, "home");
        net.UpdateContactComment(8, "old friend");
        net.RenameContactGroup("home", "house");
        // A CONTACT_GET frame carrying 8 removes that contact from the list, from the groups and
        // from the CONTACT table, leaving one row.
        Reply(NetTests.Frame(0, (ushort)ModuleType.CONTACT_GET, w => w.Write(8)));

        var sent = Sent();
        Assert.Equal(new[] { MessageCode.UpdateContactGroup, MessageCode.UpdateContactComment, MessageCode.RenameContactGroup }, sent.Select(r => (MessageCode)r.ReadUInt16()));
        Assert.Equal((7, "home"), (sent[0].ReadInt32(), sent[0].ReadUTF8()));
        // The moved contact's group is renamed locally as well, and "work" disappears once it is
        // empty.
        Assert.Equal(new[] { "house:zoe 0/1" }, Groups());
        using (var cnn = Manager.local_connection_setting.getSqlCeConnection())
        {
            cnn.Open();
            // The group move and the rename are written to the local CONTACT table too.
            Assert.Equal("house", new System.Data.SqlServerCe.SqlCeCommand("SELECT ContactGroup FROM CONTACT WHERE Id = 7", cnn).ExecuteScalar());
            Assert.Equal(1L, Convert.ToInt64(new System.Data.SqlServerCe.SqlCeCommand("SELECT COUNT(*) FROM CONTACT", cnn).ExecuteScalar()));
        }
    }

    [Fact]
    public void AddRequestReceivedIsAnsweredAndARefusalNamesWhoRefused()
    {
        // The ALL kind carries the asker's id and name and is raised as AddContactRequst.
        Reply(AddContactReply(MessageEnum.ALL, w => { w.Write(7); w.WriteUTF8("zoe"); }));
        var request = (AddContactData)operations.Single(o => o.type == SuccessOperationType.AddContactRequst).args[0];
        Assert.Equal((7, "zoe"), (request.AskerId, request.AskerName));

        net.AddContact(AddContactState.Allow, request);
        net.AddContact(AddContactState.Request, new AddContactData { AnswerId = 9, AnswerName = "bob" });
        var sent = Sent();
        // Only the first request is checked here: the Allow answer carries the state, then the
        // request data with the asker's id.
        Assert.Equal((MessageCode.AddContact, (int)AddContactState.Allow, 7), ((MessageCode)sent[0].ReadUInt16(), sent[0].ReadInt32(), sent[0].ReadMessage<AddContactData>().AskerId));

        // REFUSE carries no fields; the notice names the contact last asked with Request
        // (AnswerName). HANDLE, with a name and an id, adds the contact to the default group as
        // online.
        Reply(AddContactReply(MessageEnum.REFUSE, w => { }),
            AddContactReply(MessageEnum.HANDLE, w => { w.WriteUTF8("zoe"); w.Write(7); }));
        Assert.Contains(Constants.USERPLEASE + "bob" + Constants.REFUSED, notices);
        Assert.Equal(new[] { Constants.DEFAULT_CONTACT_GROUP + ":zoe 1/1" }, Groups());
    }

    [Fact]
    public void SearchReplyHoldsTheChambersAndOnlyUsersNotYetContacts()
    {
        Reply(ContactList((7, "zoe", "work", ContactStatusEnum.Offline)));
        net.ContactSearch(new ContactSearchRequest { Name = "z" });
        Reply(NetTests.Frame(0, (ushort)ModuleType.CONTACT_SEARCH, w =>
        {
            // Search reply: a chamber count, then each chamber's id, name and an ASCII field; then
            // a user count, then each user's id, name, an int and a byte.
            w.Write(1); w.Write(3); w.WriteUTF8("hall"); w.WriteASCII("1");
            w.Write(3);
            foreach (var id in new[] { 7, 1001, 12 }) { w.Write(id); w.WriteUTF8("u" + id); w.Write(1); w.Write((byte)1); }
        }));

        var request = Sent().Single();
        Assert.Equal((MessageCode.ContactSearch, "z"), ((MessageCode)request.ReadUInt16(), request.ReadMessage<ContactSearchRequest>().Name));
        var found = (ContactSearchResult)operations.Single(o => o.type == SuccessOperationType.ContactSearch).args[0];
        // Of users 7 (already a contact), 1001 (the login) and 12, only 12 is kept.
        Assert.Equal(new[] { 12 }, found.ContactList.Select(c => c.ID));
        Assert.Equal(new[] { "hall" }, found.ChamberSearchResult.Select(c => c.Name));
    }

    [Fact]
    public void SendingAFileStreamsItsChunksThenAnEmptyOne()
    {
        var content = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(Path.Combine(folder, "a.bin"), content);
        var info = new FileTransferInfo { UserId = 7, Id = Guid.NewGuid(), FilePath = folder, Filename = "a.bin", FileSize = content.Length };

        info.StartSend();
        // Each SendData call sends one chunk, and the state leaves Sending once the final empty
        // chunk is out. Driving it by hand keeps the test on one thread.
        while (info.State == FileTransferState.Sending)
            info.SendData();

        Assert.Equal(FileTransferState.CompletedSend, info.State);
        Assert.Equal(1.0, info.TransferProgress);
        var requests = Requests();
        // Every chunk request carries user 7, operation byte 3 and the transfer id.
        Assert.All(requests, r => Assert.Equal((7, (byte)3, info.Id), (r.user, r.op, r.id)));
        var chunks = requests.Select(r => r.rest.ReadBytes(r.rest.ReadInt32())).ToList();
        // 600 bytes go as 255 + 255 + 90, followed by an empty chunk that marks the end.
        Assert.Equal(new[] { 255, 255, 90, 0 }, chunks.Select(c => c.Length));
        Assert.Equal(content, chunks.SelectMany(c => c));
    }

    [Fact]
    public void ReceivedFileIsKeptAndAcknowledgedOrCanceled()
    {
        // A name with a folder part is saved under FilePath by its file name only, so "peer/b.txt"
        // ends up as "b.txt".
        var received = new FileTransferInfo { UserId = 7, Id = Guid.NewGuid(), FilePath = folder, Filename = "peer/b.txt", FileSize = 4 };
        received.StartReceive();
        received.ReceiveData(new byte[] { 1, 2 });
        received.ReceiveData(new byte[] { 3, 4 });
        // StopReceive with no argument completes and acknowledges the transfer; with true it
        // cancels it.
        received.StopReceive();

        var canceled = new FileTransferInfo { UserId = 8, Id = Guid.NewGuid(), FilePath = folder, Filename = "c.txt", FileSize = 4 };
        canceled.StartReceive();
        canceled.StopReceive(true);

        Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(folder, "b.txt")));
        Assert.Equal(FileTransferState.CompletedReceive, received.State);
        Assert.Equal(FileTransferState.ReceiveCanceled, canceled.State);
        // The completed receive sends operation byte 4 and the canceled one sends 1, each with its
        // transfer's user and id.
        Assert.Equal(new[] { (7, (byte)4, received.Id), (8, (byte)1, canceled.Id) }, Requests().Select(r => (r.user, r.op, r.id)));
    }
}
