/*
 * Drives Net through in-memory streams: outgoing requests are read back from a MemoryStream and
 * decrypted frame by frame, while server frames built with NetTests.Frame are replayed through
 * NetTests.Run. Net raises its results through the static SuccessOperation event, often from pool
 * threads, so they are collected in a queue and awaited by Raised. Each test gets a fresh temp
 * folder that holds its embedded database, and that path is put into the static
 * Manager.local_connection_setting before anything runs. The collection attribute keeps these
 * tests from running alongside others that change the same static state. Dispose unhooks the
 * handler and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;
using Xunit;

// One-to-one chat, offline messages and file transfer through Net (NetTests' frames and stream),
// the local database and the chat window's non-WPF parts.
[Collection("Manager.local_connection_setting")]
public class ChatTests : IDisposable
{
    /// <summary>
    /// Filled by OnOperation from whichever thread Net raises on. Entries are never removed, so
    /// Raised sees every result of a type since this instance subscribed.
    /// </summary>
    readonly ConcurrentQueue<(SuccessOperationType type, object[] args)> operations = new ConcurrentQueue<(SuccessOperationType, object[])>();
    readonly string folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// One fixed timestamp, so that echoes, stored rows and queue markers can be compared exactly.
    /// </summary>
    static readonly DateTime Time = new DateTime(2026, 12, 13, 8, 0, 0);

    /// <summary>
    /// Everything set here is process-wide static state, so each instance overwrites what the
    /// previous test left. The login id 1001 names the CHAT1001 table queried below, and the single
    /// contact with ID 7 is why messages from 7 count as a contact's and messages from 9 as a
    /// stranger's.
    /// </summary>
    public ChatTests()
    {
        Directory.CreateDirectory(folder);
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "Torridex.db"));
        Manager.m.configuration.SharedKey = 0;
        LoginAccount.Instance.Id = 1001;
        LoginAccount.Instance.NickName = "me";
        GlobalDataSingleton.GetInstance().ContactList = new List<Contact> { new Contact { ID = 7 } };
        // The handler is attached last, after the static state is in place; results that arrive
        // before this are not seen.
        Net.SuccessOperation += OnOperation;
    }

    public void Dispose()
    {
        Net.SuccessOperation -= OnOperation;
        // An IOException, such as a file still held open, is swallowed so that cleanup never fails
        // a test; in that case the folder stays in the temp path.
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    void OnOperation(SuccessOperationType type, object[] args) => operations.Enqueue((type, args));

    // Net raises most results on the thread pool.
    List<object[]> Raised(SuccessOperationType type, int count = 1)
    {
        // Waits up to five seconds for at least count results of this type; on timeout the
        // assertion fails rather than returning a short list. The list also holds any earlier
        // results of the same type.
        Assert.True(SpinWait.SpinUntil(() => operations.Count(o => o.type == type) >= count, 5000));
        return operations.Where(o => o.type == type).Select(o => o.args).ToList();
    }

    /// <summary>
    /// Encrypts text the way the server would, so that names and messages in the echo frames read
    /// like real ones.
    /// </summary>
    static string Des(string text) => RealExperienceSecurityService.EncryptionDesCbc(0, 0, text);

    // The server's echo of one's own message to a contact (CONTACT_CHAT), with its pictures.
    static byte[] Echo(int receiver, DateTime time, string content, params (string name, byte[] data)[] pictures) =>
        NetTests.Frame(0, (ushort)ModuleType.CONTACT_CHAT, w =>
        {
            // The status message comes first. Published makes the frame a delivered message, while
            // Offline on its own yields the no-reply result in ContactOfflineResultIsRaised.
            w.WriteMessage(new ContactStatusMessage { State = ContactStatusEnum.Published });
            w.WriteDateTime(time);
            w.Write(receiver);
            w.WriteUTF8(Des("me"));
            w.WriteUTF8(Des(content));
            // Each picture is a name followed by length-prefixed bytes, the same layout the sent
            // request is checked for below.
            w.WriteCollection(pictures, p => { w.WriteUTF8(p.name); w.Write(p.data.Length); w.Write(p.data); });
        });

    [Fact]
    public void MessageIsSentAndItsEchoStoredWithItsPictures()
    {
        var picture = Path.Combine(folder, "p.png");
        File.WriteAllBytes(picture, new byte[] { 1, 2, 3 });
        var net = new Net();
        // The parts are joined with CRLF into Content, as the assertion on the sent text shows:
        // three parts become one string with two line breaks.
        var cmc = new ChatMessageContent { Name = "me", Message = new List<string> { "<html/>hi", "<emot/>", "smile.gif" } };
        var stream = new MemoryStream();
        // The MemoryStream collects every frame Net writes, in order.
        net.Start(stream);
        net.SendContactMessage(7, Time, cmc, new List<string> { picture });
        // The trailing false turns encryption of the name and text off, so the second request
        // carries them as they are.
        net.SendContactMessage(7, Time, cmc, new List<string>(), false);

        var sent = new BinaryReader(new MemoryStream(stream.ToArray()));
        // Each request is a 4-byte big-endian length followed by that many DES-CBC encrypted
        // bytes. The decrypted body starts with the 16-bit message code.
        BinaryReader Request() => new BinaryReader(new MemoryStream(RealExperienceSecurityService.DecryptionDesCbc(0, 0, sent.ReadBytes(System.Net.IPAddress.NetworkToHostOrder(sent.ReadInt32())))));
        var request = Request();
        Assert.Equal((ushort)MessageCode.SendContactMessage, request.ReadUInt16());
        Assert.Equal(7, request.ReadInt32());
        Assert.Equal(Time, request.ReadDateTime());
        Assert.Equal("me", RealExperienceSecurityService.DecryptionDesCbc(0, 0, request.ReadUTF8()));
        Assert.Equal("<html/>hi\r\n<emot/>\r\nsmile.gif", RealExperienceSecurityService.DecryptionDesCbc(0, 0, request.ReadUTF8()));
        // One picture follows: its count, its file name without the folder, then its
        // length-prefixed bytes.
        Assert.Equal(1, request.ReadInt32());
        Assert.Equal("p.png", request.ReadUTF8());
        Assert.Equal(new byte[] { 1, 2, 3 }, request.ReadBytes(request.ReadInt32()));
        // encrypted chat off (ContactContent passes PersonalSettings.CryptoMessage): name and text go as they are
        var plain = Request();
        // Skips the code (2 bytes), the receiver (4) and the time (8) to reach the name and the
        // text.
        plain.ReadBytes(2 + 4 + 8);
        Assert.Equal(("me", cmc.Content), (plain.ReadUTF8(), plain.ReadUTF8()));

        NetTests.Run(new Net(), int.MaxValue, Echo(7, Time, cmc.Content, ("p.png", new byte[] { 1, 2, 3 })));
        // The echo of one's own message is stored with sender 1001 (the login) and receiver 7. Its
        // picture is written to a file, and that file's path is kept in Pictures.
        var chat = ((List<ContactChat>)Raised(SuccessOperationType.GetContactMessage)[0][0]).Single();
        Assert.Equal((1001, 7, cmc.Content), (chat.SenderId, chat.ReceiverId, chat.Content));
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(chat.Pictures.Single()));
        using (var dao = new DataAccessEmbeddedDB())
            Assert.Equal(cmc.Content, dao.GetData("SELECT content FROM CHAT1001 WHERE speaker = 7 AND nickname = 'me'"));

        // IncomingDispatch hands it to the contact's chat window queue (ContactContent.MessageCacheQueue, a WPF type):
        // a time marker, then the message with the picture it came with
        var queue = new Queue<Tuple<int, DateTime, ChatMessageContent, List<string>>>();
        IncomingDispatch.ContactMessage(chat, 7, queue);
        // The order of the two dequeues is the rule: the marker must come before the message.
        var (marker, message) = (queue.Dequeue(), queue.Dequeue());
        // The marker has no content (Item3 is null); its time travels as text in Item4[0] and is
        // turned back with ToDateTime.
        Assert.Equal((7, null, Time), (marker.Item1, marker.Item3, marker.Item4[0].ToDateTime()));
        Assert.Equal((7, Time), (message.Item1, message.Item2));
        // The stored picture is added after the original parts as an <img/> tag followed by its
        // full path.
        Assert.Equal(cmc.Message.Concat(new[] { "<img/>", Path.GetFullPath(chat.Pictures.Single()) }), message.Item3.Message);
    }

    [Fact]
    public void ContactOfflineResultIsRaised()
    {
        // A CONTACT_CHAT frame that holds only an Offline status, with no time or text, is enough
        // to raise SendMessageTimeOut with the no-reply prompt.
        NetTests.Run(new Net(), int.MaxValue, NetTests.Frame(0, (ushort)ModuleType.CONTACT_CHAT,
            w => w.WriteMessage(new ContactStatusMessage { State = ContactStatusEnum.Offline })));
        Assert.Equal(Constants.PROMOTE_NOREPLY, ((ContactGetMessageObject)Raised(SuccessOperationType.SendMessageTimeOut)[0][0]).PromoteMessage);
    }

    [Fact]
    public void OfflineMessagesAreSplitIntoTheirTablesAndAcknowledged()
    {
        // Builds one serialized ChatMessageContent. The name is DES-encrypted, and the result is
        // expected to carry it decrypted ("n7").
        byte[] Content(int id, string text) => new ChatMessageContent { Id = id, Name = Des("n" + id), Message = new List<string> { "<html/>" + text } }.GetBytes();
        var requests = NetTests.Run(new Net(), int.MaxValue, NetTests.Frame(0, (ushort)ModuleType.GET_OFFLINE_MESSAGE, w =>
        {
            // Four records: one from contact 7, one from stranger 9, a blacklisted one from 9 with
            // no content, and a chamber message. For the chamber message the user field is chamber
            // 5 ORed with the IsChamber flag, and the content's Id 3 names the speaker.
            var messages = new[] { (7, false, Content(7, "contact")), (9, false, Content(9, "stranger")), (9, true, new byte[0]),
                (5 | (int)ChamberMessageFlag.IsChamber, false, Content(3, "chamber")) };
            w.Write(messages.Length);
            foreach (var (user, blacklisted, content) in messages)
            {
                w.WriteDateTime(Time);
                w.Write(user);
                w.WriteBool(blacklisted);
                // A blacklisted record leaves out the length and content entirely, so the reader
                // must skip them to stay aligned with the next record.
                if (!blacklisted) { w.Write(content.Length); w.Write(content); }
            }
        }));

        // Exactly one request goes out: the acknowledgement with VALIDATE_OK.
        var ack = requests.Single();
        Assert.Equal(((ushort)MessageCode.GetOfflineMessage, (uint)Result.VALIDATE_OK), (ack.ReadUInt16(), ack.ReadUInt32()));
        var contact = ((List<ContactChat>)Raised(SuccessOperationType.GetContactMessage)[0][0]).Single();
        // The blacklisted record from 9 adds no second stranger message; Single would fail on two.
        var stranger = ((List<ContactChat>)Raised(SuccessOperationType.GetStrangerMessage)[0][0]).Single();
        var chamber = ((List<ChamberChat>)Raised(SuccessOperationType.GetChamberMessage)[0][0]).Single();
        Assert.Equal((7, "<html/>contact", "n7"), (contact.SenderId, contact.Content, contact.Sender_NickName));
        Assert.Equal((9, "<html/>stranger"), (stranger.SenderId, stranger.Content));
        // The flag bit is stripped, so ChamberId is 5. UserId 3 comes from the content, not from
        // the frame.
        Assert.Equal((5, 3, "<html/>chamber"), (chamber.ChamberId, chamber.UserId, chamber.Message));
        using (var dao = new DataAccessEmbeddedDB())
        {
            // Each kind goes to its own table: contacts to the login's CHAT table, strangers to
            // STRANGERCHAT, and chambers to CHAMBERCHAT by chamber id.
            Assert.Equal("<html/>contact", dao.GetData("SELECT content FROM CHAT1001 WHERE speaker = 7"));
            Assert.Equal("<html/>stranger", dao.GetData("SELECT content FROM STRANGERCHAT WHERE speaker = 9"));
            Assert.Equal("<html/>chamber", dao.GetData("SELECT content FROM CHAMBERCHAT WHERE chamberid = 5"));
        }
    }

    [Fact]
    public void ChatMessageContentBytesAndTextKeepItsParts()
    {
        var cmc = new ChatMessageContent
        {
            Id = 7, Name = "n",
            TextContentStyle = new TextContentStyle { FontFamily = "SimSun", FontSize = 12, FontBold = true, Foreground = "#FF0000" },
            Message = new List<string> { "<html/>a", "<img/>", "x.png", "" }
        };
        // Round trip through the Base64 text from ToDataString and back through FromBytes.
        var back = ChatMessageContent.FromBytes(Convert.FromBase64String(cmc.ToDataString()));
        Assert.Equal((7, "n"), (back.Id, back.Name));
        // The trailing empty part survives the round trip too.
        Assert.Equal(cmc.Message, back.Message);
        // FontItalic was never set and comes back false. FontSize is compared as a double, 12.0.
        Assert.Equal(("SimSun", 12.0, false, true, "#FF0000"), (back.TextContentStyle.FontFamily, back.TextContentStyle.FontSize,
            back.TextContentStyle.FontItalic, back.TextContentStyle.FontBold, back.TextContentStyle.Foreground));
        // the wire and the database carry the parts as one text
        Assert.Equal(cmc.Message, new ChatMessageContent { Content = cmc.Content }.Message);
        // An empty name and no parts give back an empty Message list, not one that holds a single
        // empty string.
        Assert.Empty(ChatMessageContent.FromBytes(new ChatMessageContent { Name = "", Message = new List<string>() }.GetBytes()).Message);
    }

    [Fact]
    public void HistoryPagesReadTheContactsChatTableInTimeOrder()
    {
        // Thirty echoes to contact 7, timed from 30 down to 1 minutes past Time, so they arrive
        // newest first. One more goes to contact 8 and must not be counted. Waiting for all 31
        // results makes sure every row is stored before the pages are read.
        NetTests.Run(new Net(), int.MaxValue, Enumerable.Range(0, 30).Select(i => Echo(7, Time.AddMinutes(30 - i), "<html/>" + (30 - i)))
            .Concat(new[] { Echo(8, Time, "<html/>other") }).ToArray());
        Raised(SuccessOperationType.GetContactMessage, 31);

        int count;
        // With 30 rows, page 2 starts at the 26th-oldest row and holds the last 5. Pages therefore
        // run oldest first in ascending time, whatever order the rows arrived in, and count is the
        // contact's total number of rows.
        var last = ChatInterfaceHandler.GetHistoryPage(7, 2, PageViewData.HistoryPageSize, out count);
        Assert.Equal(30, count);
        Assert.Equal(Enumerable.Range(26, 5).Select(i => "<html/>" + i), last.Select(c => c.Content));
        Assert.Equal(Time.AddMinutes(26), last[0].ChatTime);
        Assert.Equal("<html/>1", ChatInterfaceHandler.GetHistoryPage(7, 1, PageViewData.HistoryPageSize, out count)[0].Content);
        // A contact with no rows gives an empty page and a count of 0.
        Assert.Empty(ChatInterfaceHandler.GetHistoryPage(6, 1, PageViewData.HistoryPageSize, out count));
        Assert.Equal(0, count);
    }

    // A FILE_TRANSFER frame as the server relays it: the peer, the operation, the transfer, then its fields.
    static byte[] Transfer(int peer, FileTransferNetOperate op, Guid id, Action<BinaryWriter> fields = null) =>
        NetTests.Frame(0, (ushort)ModuleType.FILE_TRANSFER, w =>
        {
            // The peer's id comes first, then the operation byte and the 16-byte transfer id; the
            // operation decides which fields follow.
            w.Write(peer);
            w.Write((byte)op);
            w.Write(id.ToByteArray());
            fields?.Invoke(w);
        });

    /// <summary>
    /// A Send frame carries one chunk as a length and then its bytes; an empty chunk ends the
    /// transfer.
    /// </summary>
    static byte[] Chunk(int peer, Guid id, byte[] data) =>
        Transfer(peer, FileTransferNetOperate.Send, id, w => { w.Write(data.Length); w.Write(data); });

    [Fact]
    public void IncomingFileIsRequestedThenReceivedChunkByChunk()
    {
        var id = Guid.NewGuid();
        // A Request frame carries the file name and its size as a 64-bit value, hence 4L.
        NetTests.Run(new Net(), int.MaxValue, Transfer(7, FileTransferNetOperate.Request, id, w => { w.WriteUTF8("b.txt"); w.Write(4L); }));
        // The request is raised as a new download waiting for an answer (RequestReceive).
        var info = (FileTransferInfo)Raised(SuccessOperationType.FileTransferRequest)[0][0];
        Assert.Equal((7, id, "b.txt", 4L, TransferDirection.Download, FileTransferState.RequestReceive),
            (info.UserId, info.Id, info.Filename, info.FileSize, info.Direction, info.State));

        // accepted (FileTransferInfoItem: save dialog, then StartReceive); another peer's chunk is not taken
        info.FilePath = folder;
        // StartReceive opens the target file under FilePath, and later chunks are written there.
        info.StartReceive();
        // The chunk from peer 8 has the same transfer id but is ignored, so the file gets 1,2 then
        // 3,4. The empty chunk completes the transfer, and the only request it causes is the
        // Receive acknowledgement.
        var requests = NetTests.Run(new Net(), int.MaxValue, Chunk(7, id, new byte[] { 1, 2 }), Chunk(8, id, new byte[] { 9 }),
            Chunk(7, id, new byte[] { 3, 4 }), Chunk(7, id, new byte[0]));

        Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(folder, "b.txt")));
        Assert.Equal(FileTransferState.CompletedReceive, info.State);
        var ack = requests.Single();
        Assert.Equal((ushort)MessageCode.FileTransfer, ack.ReadUInt16());
        // The acknowledgement repeats the peer, the Receive operation and the transfer id.
        Assert.Equal((7, (byte)FileTransferNetOperate.Receive, id), (ack.ReadInt32(), ack.ReadByte(), new Guid(ack.ReadBytes(16))));
    }

    [Fact]
    public void UploadStartsWhenThePeerAcceptsAndEndsOnRefusalOrCancel()
    {
        // 300 bytes is more than one 255-byte chunk, so sending takes several steps.
        var content = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(Path.Combine(folder, "a.bin"), content);
        FileTransferInfo Upload()
        {
            var info = new FileTransferInfo { Id = Guid.NewGuid(), UserId = 7, FilePath = folder, Filename = "a.bin", FileSize = content.Length, Direction = TransferDirection.Upload };
            // Registering the transfer in the static Net.FileTransfers is what lets a relayed
            // frame find it by id.
            return Net.FileTransfers[info.Id] = info;
        }
        var accepted = Upload();
        // The peer's Receive starts sending without any further call. Sending finishes off the
        // test thread, hence the wait on State; Position equals the file length once every byte is
        // out.
        NetTests.Run(new Net(), int.MaxValue, Transfer(7, FileTransferNetOperate.Receive, accepted.Id));
        Assert.True(SpinWait.SpinUntil(() => accepted.State == FileTransferState.CompletedSend, 5000));
        Assert.Equal(content.Length, accepted.Position);

        var refused = Upload();
        var canceled = Upload();
        // Only this transfer is started, so the Cancel frame has an open file stream to close, as
        // the ObjectDisposedException below shows.
        canceled.StartSend();
        NetTests.Run(new Net(), int.MaxValue, Transfer(7, FileTransferNetOperate.Refuse, refused.Id), Transfer(7, FileTransferNetOperate.Cancel, canceled.Id));
        // A Refuse for a transfer that was never started still marks it RefuseSent.
        Assert.Equal(FileTransferState.RefuseSent, refused.State);
        Assert.Equal(FileTransferState.SendCanceled, canceled.State);
        Assert.Throws<ObjectDisposedException>(() => canceled.Stream.ReadByte());

        var own = Upload();
        // Stopping one's own send with true ends in the same SendCanceled state as a peer's
        // Cancel.
        own.StopSend(true);
        Assert.Equal(FileTransferState.SendCanceled, own.State);
    }
}
