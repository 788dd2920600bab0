/*
 * Runs Net against ServerStream, a MemoryStream that serves prepared server frames and records
 * what Net writes, and checks framing, encryption, dispatch and the results Net raises. Frame
 * builds the wire form of one server frame; Run starts Net, lets PollHandle go through every
 * frame, then splits the recorded output back into decrypted requests. The constructor points Net
 * at a temporary database, sets key and account, and subscribes to the static SuccessOperation,
 * SystemMessageRaised and OnDisconnection events; Dispose removes the handlers and the folder, so
 * what one test gathers does not carry into the next.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;
using Xunit;

// Net over a stream in place of the socket: what it writes is read as the server reads it,
// and frames are fed to it as the server sends them (4-byte big-endian length, DES body).
[Collection("Manager.local_connection_setting")]
public class NetTests : IDisposable
{
    // Reads come from the frames given, at most Chunk bytes a time; writes are kept.
    class ServerStream : MemoryStream
    {
        /// <summary>
        /// Everything Net writes collects here, apart from the frames that Read serves.
        /// </summary>
        public readonly MemoryStream Sent = new MemoryStream();
        /// <summary>
        /// Capping each Read at Chunk bytes makes Net reassemble frames split over several reads;
        /// int.MaxValue leaves reads uncapped.
        /// </summary>
        public int Chunk = int.MaxValue;
        public ServerStream(byte[] frames) : base(frames) { }
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, Chunk));
        public override void Write(byte[] buffer, int offset, int count) => Sent.Write(buffer, offset, count);
    }

    readonly ConcurrentQueue<(SuccessOperationType, object[])> operations = new ConcurrentQueue<(SuccessOperationType, object[])>();
    readonly ConcurrentQueue<uint> notices = new ConcurrentQueue<uint>();
    /// <summary>
    /// Counted by OnDisconnection; each Run reaching the end of its frames counts one, as the
    /// split-frame test expects.
    /// </summary>
    int disconnections;
    readonly string folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));

    public NetTests()
    {
        Manager.local_connection_setting = new LocalConnectionSetting(Path.Combine(folder, "Torridex.db"));
        Manager.m.configuration.SharedKey = 0;
        LoginAccount.Instance.Id = 1001;
        LoginAccount.Instance.LoginName = "1001";
        Net.SuccessOperation += OnOperation;
        Net.SystemMessageRaised += OnNotice;
        Net.OnDisconnection += OnDisconnection;
    }

    public void Dispose()
    {
        Net.SuccessOperation -= OnOperation;
        Net.SystemMessageRaised -= OnNotice;
        Net.OnDisconnection -= OnDisconnection;
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    void OnOperation(SuccessOperationType type, object[] args) => operations.Enqueue((type, args));
    void OnNotice(uint code, string text) => notices.Enqueue(code);
    void OnDisconnection() => disconnections++;

    /// <summary>
    /// key encrypts only the body, which starts with the module code; the length prefix stays
    /// plain.
    /// </summary>
    internal static byte[] Frame(int key, ushort module, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(module);
        body(w);
        var data = RealExperienceSecurityService.EncryptionDesCbc(key, 0, ms.ToArray());
        // The prefix counts the encrypted body only and is big-endian through HostToNetworkOrder:
        // a 16-byte body makes a 20-byte frame.
        return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length)).Concat(data).ToArray();
    }

    // SIGNIN as the server accepts it: password, queue states, own chambers.
    internal static byte[] SigninReply()
    {
        // The password in the reply is DES-encrypted with CacheKeyDes; the sign-in test expects
        // Net to hand it on as "pw".
        var password = RealExperienceSecurityService.EncryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, System.Text.Encoding.UTF8.GetBytes("pw"));
        return Frame(0, (ushort)ModuleType.SIGNIN, w =>
        {
            // The leading result byte; the refused reply in the sign-in test puts a SigninResult
            // here instead.
            w.Write((byte)0);
            w.Write(password.Length);
            w.Write(password);
            // Two queue states: the test expects Ready as InLineType and MessageQueuedIsNotEmpty
            // to be true.
            w.Write(new byte[] { (byte)InLineTypeEnum.Ready, (byte)InLineTypeEnum.InLine });
            // One own chamber as id;icon;channel, read back as chamber 5 in channel 7.
            w.WriteLines(new List<string> { "5;room.png;7" });
        });
    }

    /// <summary>
    /// AlertCode2 is always TIP_MESSAGE; tests vary only AlertCode1 and the key the frame is
    /// encrypted with.
    /// </summary>
    static byte[] Notice(int key, uint code) => Frame(key, (ushort)ModuleType.SYSTEM_MESSAGE,
        w => w.WriteMessage(new SystemMessage { AlertCode1 = code, AlertCode2 = (uint)OfflineNoticeMap.TIP_MESSAGE }));

    // Runs Net's receive loop over the frames to their end; returns what Net sent, as the server reads it.
    internal static List<BinaryReader> Run(Net net, int chunk, params byte[][] frames)
    {
        // The frames are joined into one buffer, so only Chunk decides where reads cut them.
        var stream = new ServerStream(frames.SelectMany(f => f).ToArray()) { Chunk = chunk };
        net.Start(stream);
        // The tests assert right after Run, so every handler's effect has to be in place once
        // PollHandle returns.
        net.PollHandle();
        return Run(stream);
    }

    // What Net sent on the stream, request by request, as the server reads it.
    static List<BinaryReader> Run(ServerStream stream)
    {
        var sent = new BinaryReader(new MemoryStream(stream.Sent.ToArray()));
        var requests = new List<BinaryReader>();
        while (sent.BaseStream.Position < sent.BaseStream.Length)
        {
            // Requests are decrypted with key 0, the SharedKey the constructor sets.
            var data = sent.ReadBytes(IPAddress.NetworkToHostOrder(sent.ReadInt32()));
            requests.Add(new BinaryReader(new MemoryStream(RealExperienceSecurityService.DecryptionDesCbc(0, 0, data))));
        }
        return requests;
    }

    [Fact]
    public void SigninRequestIsFramedAndEncrypted()
    {
        // Stored form; the request has to carry it encrypted with CacheKeyDes, which the last
        // assertion decrypts back to "secret".
        LoginAccount.Instance.Password = SecurityPassword.Convert("secret"); // stored form, as LoginPage keeps it
        var net = new Net();
        var stream = new ServerStream(new byte[0]);
        net.Start(stream);
        net.Signin();

        var sent = new BinaryReader(new MemoryStream(stream.Sent.ToArray()));
        var length = IPAddress.NetworkToHostOrder(sent.ReadInt32());
        var body = new BinaryReader(new MemoryStream(RealExperienceSecurityService.DecryptionDesCbc(0, 0, sent.ReadBytes(length))));
        // Exactly one frame: the 4-byte prefix plus the body it announces.
        Assert.Equal(stream.Sent.Length, 4 + length);
        Assert.Equal((ushort)MessageCode.Signin, body.ReadUInt16());
        Assert.Equal("1001", body.ReadUTF8());
        Assert.Equal("secret", RealExperienceSecurityService.DecryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, body.ReadUTF8()));
    }

    [Fact]
    public void SigninOnAnOpenConnectionIsSentOnIt()
    {
        // After register or a refused sign-in the connection stays open: Login sends on it, opens no second one.
        var stream = new ServerStream(new byte[0]);
        new Net().Start(stream);
        LoginAccount.Instance.Login();
        // No ConnectFail and bytes written: the sign-in went out on the stream started above.
        Assert.DoesNotContain(operations, o => o.Item1 == SuccessOperationType.ConnectFail);
        Assert.NotEqual(0, stream.Sent.Length);
    }

    [Fact]
    public void RequestThatCouldNotBeSentLeavesNothingForTheNext()
    {
        // e.g. the personal panel asks for the own profile after the connection was lost, then the user signs in again
        var net = new Net();
        // Asked before Start, with no connection at all.
        net.GetContactProfile(5);
        var stream = new ServerStream(new byte[0]);
        net.Start(stream);
        net.Signin();
        var sent = new BinaryReader(new MemoryStream(stream.Sent.ToArray()));
        var body = new BinaryReader(new MemoryStream(RealExperienceSecurityService.DecryptionDesCbc(0, 0, sent.ReadBytes(IPAddress.NetworkToHostOrder(sent.ReadInt32())))));
        // The first frame written is the sign-in, so the earlier profile request was not kept for
        // it.
        Assert.Equal((ushort)MessageCode.Signin, body.ReadUInt16());
        Assert.Equal("1001", body.ReadUTF8());
    }

    [Fact]
    public void SigninReplyIsHandedOnAsResultOrFailure()
    {
        Run(new Net(), int.MaxValue, SigninReply(),
            Frame(0, (ushort)ModuleType.SIGNIN, w => { w.Write((byte)Torridex.Service.Data.SigninResult.Kicked); w.Write(0); }));

        var result = (Torridex.Client.SigninResult)operations.Single(o => o.Item1 == SuccessOperationType.Signin).Item2[0];
        Assert.Equal("pw", result.Account.Password);
        Assert.Equal(InLineTypeEnum.Ready, result.InLineType);
        Assert.True(result.MessageQueuedIsNotEmpty);
        // From the "5;room.png;7" line of SigninReply.
        Assert.Equal(new[] { 5, 7 }, new[] { result.MyChamberList[0].Id, result.MyChamberList[0].ChannelId });
        var failed = operations.Single(o => o.Item1 == SuccessOperationType.SigninFailed).Item2;
        Assert.Equal((byte)Torridex.Service.Data.SigninResult.Kicked, failed[0]);
    }

    [Fact]
    public void AnotherAccountsSigninKeepsNotThePreviousNickName()
    {
        Run(new Net(), int.MaxValue, SigninReply());
        LoginAccount.Instance.NickName = "ann";
        // Adding the process id makes a clash with an account file left by another run unlikely.
        LoginAccount.Instance.Id = 1003 + Environment.ProcessId; // an account with no file of its own yet
        Run(new Net(), int.MaxValue, SigninReply());
        // The sign-in for a different account drops the nickname set in between.
        Assert.Null(LoginAccount.Instance.NickName);
        // File.Delete does nothing when the file is missing, so this cleanup holds either way.
        File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalData", LoginAccount.Instance.Id + ".config"));
    }

    [Fact]
    public void FramesSplitAcrossReadsAreDispatched()
    {
        // A chunk of 3 splits even the 4-byte length prefix across reads.
        Run(new Net(), 3, Notice(0, 0x10), Notice(0, 0x11));
        Assert.Equal(new uint[] { 0x1010, 0x1011 }, notices);
        // Only the end of the stream disconnects; the split frames do not.
        Assert.Equal(1, disconnections);
    }

    [Fact]
    public void KeyAgreementSetsTheKeyTheFramingUses()
    {
        // 1: the server's (user 0) public key comes; Net answers with its shared key encrypted by that key.
        var peer = RsaKeyPair.Create();
        var requests = Run(new Net(), int.MaxValue, Frame(0, (ushort)ModuleType.KEY_AGREEMENT,
            w => w.WriteMessage(new KeyAgreementMessage { UserId = 0, State = KeyAgreementStateEnum.PublicKey, Key = new RsaKeyPair { PublicKey = peer.PublicKey } })));
        var reply = requests.Single();
        Assert.Equal((ushort)MessageCode.KeyAgreement, reply.ReadUInt16());
        Assert.Equal(KeyAgreementStateEnum.EncryptedSharedKey, reply.ReadMessage<KeyAgreementMessage>().State);
        // The shared key Net sent, encrypted with the peer's public key, decrypts to the SharedKey
        // Net now uses.
        var shared = RealExperienceSecurityService.DecryptionRsaPkcs8(peer, reply.ReadMessage<BinaryDataMessage>().Data).ToAsInt32();
        Assert.Equal(shared, Manager.m.configuration.SharedKey);

        // 2: a new connection (a second sign-in) starts at key 0; the server's shared key comes encrypted by our public key,
        // then again (the repeated agreement replaces the first); frames after it use the last key. A contact's (user 10)
        // agreement leaves the connection's key.
        Func<int, int, int, byte[]> sharedKey = (user, key, next) => Frame(key, (ushort)ModuleType.KEY_AGREEMENT, w =>
        {
            w.WriteMessage(new KeyAgreementMessage { UserId = user, State = KeyAgreementStateEnum.EncryptedSharedKey });
            w.WriteMessage(new BinaryDataMessage { Data = LoginAccount.Instance.RsaKeyPair.Encrypt(next.ToBytes()) });
        });
        // The first frame (key 0) sets shared+1; the second, encrypted with shared+1, sets
        // shared+2; the third, from user 10, is encrypted with shared+2 and leaves it; the notice
        // under shared+2 is read, so that key is the one in use.
        Run(new Net(), int.MaxValue, sharedKey(0, 0, shared + 1), sharedKey(0, shared + 1, shared + 2), sharedKey(10, shared + 2, shared + 3), Notice(shared + 2, 0x10));
        Assert.Equal(shared + 2, Manager.m.configuration.SharedKey);
        Assert.Equal(new uint[] { 0x1010 }, notices);
    }

    [Fact]
    public void ContactAesChainsEqualBlocks()
    {
        // NetCryptography's Aes (InitializeAes needs the RSA that GetPublicKey makes): equal plaintext blocks
        // encrypt to unequal blocks, and Decrypt reads them back.
        var crypto = new NetCryptography(RsaKeyPair.Create());
        crypto.GetPublicKey();
        crypto.InitializeAes();
        var data = new byte[32];
        var cipher = crypto.Encrypt(data);
        // 32 zero bytes are two equal 16-byte blocks; equal cipher blocks would mean each block
        // was encrypted on its own.
        Assert.NotEqual(cipher.Take(16), cipher.Skip(16).Take(16));
        Assert.Equal(data, crypto.Decrypt(cipher));
    }

    [Fact]
    public void UnknownModuleIsSkippedAndWrongLengthDropsTheConnection()
    {
        // Module 0x7777 has no handler: its frame is skipped and the notice after it still
        // arrives.
        Run(new Net(), int.MaxValue, Frame(0, 0x7777, w => w.Write(1)), Notice(0, 0x10));
        Assert.Equal(new uint[] { 0x1010 }, notices);

        var net = new Net();
        // A bare length prefix of -8 makes Net drop the connection, so the notice after it is
        // never dispatched.
        Run(net, int.MaxValue, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(-8)), Notice(0, 0x11));
        Assert.Equal(new uint[] { 0x1010 }, notices);
        Assert.False(net.IsConnected);
        // One disconnection per Run: the end of the stream in the first and the dropped connection
        // in the second.
        Assert.Equal(2, disconnections);
    }

    [Fact]
    public void ContactProfileReplyIsKeptAndTheOwnSetsTheMood()
    {
        Run(new Net(), int.MaxValue,
            Frame(0, (ushort)ModuleType.GET_CONTACT_PROFILE, w =>
            {
                w.WriteMessage(new Contact { ID = 7 });
                // Two chambers; only 3 is kept for contact 7, the one with Configuration 1 is not.
                w.WriteCollection(new[] { new ChamberView { ID = 3 }, new ChamberView { ID = 4, Configuration = 1 } }, c => w.WriteMessage(c));
            }),
            Frame(0, (ushort)ModuleType.GET_CONTACT_PROFILE, w => { w.WriteMessage(new Contact { ID = 1001, Name = "me", Signature = "away" }); w.Write(0); }));

        Assert.Equal(7, Manager.m.BufferedData.Contacts[7].ID);
        Assert.Equal(new[] { 3 }, Manager.m.BufferedData.ContactChambers[7].Select(c => c.ID));
        Assert.Equal(new[] { 7, 1001 }, operations.Where(o => o.Item1 == SuccessOperationType.GetContactProfile).Select(o => ((Contact)o.Item2[0]).ID));
        Assert.Equal("away", LoginAccount.Instance.Mood);
        Assert.Equal("me", LoginAccount.Instance.NickName);
    }

    [Fact]
    public void SignupCarriesThePasswordAndARefusalItsNumber()
    {
        var net = new Net();
        // The server's refusal, a number as text.
        var stream = new ServerStream(Frame(0, (ushort)ModuleType.USER_REGISTER, w => w.WriteUTF8("3")));
        net.Start(stream);
        net.Signup(new RegigsterData { Email = "a@b.c", Name = "n", Password = "pw" });
        net.PollHandle();

        var body = Run(stream)[0];
        Assert.Equal((ushort)MessageCode.Signup, body.ReadUInt16());
        Assert.Equal("pw", RealExperienceSecurityService.DecryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, body.ReadMessage<RegigsterData>().SecurityPassword));
        // The refusal is raised both as a notice and as ConnectFail carrying the number's text.
        Assert.Equal(new uint[] { 0x2003 }, notices);
        Assert.Equal("3", operations.Single(o => o.Item1 == SuccessOperationType.ConnectFail).Item2[0]);
    }

    [Fact]
    public void PasswordChangeSendsTheNewPasswordAndItsReplyUpdatesTheRememberedOne()
    {
        // PasswordModifier keeps the new password in the stored form; the reply updates the account history and saves it.
        GApp.ApplicationPath = folder;
        GApp.ApplicationLocalDataFolderName = "LocalData";
        // A remembered account still holding the old password.
        Settings.Instance.Accounts = new List<LoginAccount> { new LoginAccount { LoginName = "1001", Password = SecurityPassword.Convert("old"), IsRememberPassword = true } };
        LoginAccount.Instance.Password = SecurityPassword.Convert("new1");
        var net = new Net();
        var stream = new ServerStream(Frame(0, (ushort)ModuleType.CHANGE_PASSWORD, w => { }));
        net.Start(stream);
        // ModifyPassword only sends the request; the reply is handled in PollHandle.
        Assert.True(LoginAccount.Instance.ModifyPassword());
        net.PollHandle();

        var body = Run(stream)[0];
        Assert.Equal((ushort)MessageCode.ChangePassword, body.ReadUInt16());
        Assert.Equal("new1", RealExperienceSecurityService.DecryptionDesCbc(RealExperienceSecurityService.CacheKeyDes, 0, body.ReadUTF8()));
        // Clearing and then loading Settings shows the new password was saved to disk, not only
        // changed in memory.
        Settings.Instance.Accounts = null;
        Settings.Load();
        Assert.Equal("new1", SecurityPassword.Convert(Settings.Instance.Accounts.Single().Password));
        // A fresh Settings, so later tests do not see this account list.
        Settings.Instance = new Settings();
    }
}
