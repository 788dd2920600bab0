using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;
using Xunit;

// File transfer through Net, a stream in place of the socket: the frames the server reads.
[Collection("Manager.local_connection_setting")]
public class ContactTests : IDisposable
{
    class SentStream : MemoryStream
    {
        public readonly MemoryStream Sent = new MemoryStream();
        public override int Read(byte[] buffer, int offset, int count) => 0;
        public override void Write(byte[] buffer, int offset, int count) => Sent.Write(buffer, offset, count);
    }

    readonly string folder = Path.Combine(Path.GetTempPath(), "torridex-" + Guid.NewGuid().ToString("N"));
    readonly SentStream stream = new SentStream();

    public ContactTests()
    {
        Directory.CreateDirectory(folder);
        Manager.m.configuration.SharedKey = 0;
        new Net().Start(stream);
    }

    public void Dispose()
    {
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    // Each FILE_TRANSFER request: user, operation, transfer id, then the operation's fields.
    List<(int user, byte op, Guid id, BinaryReader rest)> Requests()
    {
        var sent = new BinaryReader(new MemoryStream(stream.Sent.ToArray()));
        var requests = new List<(int, byte, Guid, BinaryReader)>();
        while (sent.BaseStream.Position < sent.BaseStream.Length)
        {
            var body = new BinaryReader(new MemoryStream(RealExperienceSecurityService.DecryptionDesCbc(0, 0, sent.ReadBytes(IPAddress.NetworkToHostOrder(sent.ReadInt32())))));
            Assert.Equal((ushort)MessageCode.FileTransfer, body.ReadUInt16());
            requests.Add((body.ReadInt32(), body.ReadByte(), new Guid(body.ReadBytes(16)), body));
        }
        return requests;
    }

    [Fact]
    public void SendingAFileStreamsItsChunksThenAnEmptyOne()
    {
        var content = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(Path.Combine(folder, "a.bin"), content);
        var info = new FileTransferInfo { UserId = 7, Id = Guid.NewGuid(), FilePath = folder, Filename = "a.bin", FileSize = content.Length };

        info.StartSend();
        while (info.State == FileTransferState.Sending)
            info.SendData();

        Assert.Equal(FileTransferState.CompletedSend, info.State);
        Assert.Equal(1.0, info.TransferProgress);
        var requests = Requests();
        Assert.All(requests, r => Assert.Equal((7, (byte)3, info.Id), (r.user, r.op, r.id)));
        var chunks = requests.Select(r => r.rest.ReadBytes(r.rest.ReadInt32())).ToList();
        Assert.Equal(new[] { 255, 255, 90, 0 }, chunks.Select(c => c.Length));
        Assert.Equal(content, chunks.SelectMany(c => c));
    }

    [Fact]
    public void ReceivedFileIsKeptAndAcknowledgedOrCanceled()
    {
        var received = new FileTransferInfo { UserId = 7, Id = Guid.NewGuid(), FilePath = folder, Filename = "peer/b.txt", FileSize = 4 };
        received.StartReceive();
        received.ReceiveData(new byte[] { 1, 2 });
        received.ReceiveData(new byte[] { 3, 4 });
        received.StopReceive();

        var canceled = new FileTransferInfo { UserId = 8, Id = Guid.NewGuid(), FilePath = folder, Filename = "c.txt", FileSize = 4 };
        canceled.StartReceive();
        canceled.StopReceive(true);

        Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(folder, "b.txt")));
        Assert.Equal(FileTransferState.CompletedReceive, received.State);
        Assert.Equal(FileTransferState.ReceiveCanceled, canceled.State);
        Assert.Equal(new[] { (7, (byte)4, received.Id), (8, (byte)1, canceled.Id) }, Requests().Select(r => (r.user, r.op, r.id)));
    }
}
