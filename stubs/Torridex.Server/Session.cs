// Stand-in for the Torridex server: one client connection, in the framing and key agreement the client's Net expects
// (notes/server-protocol.md §1): a frame is an Int32 big-endian length and a DES body under the connection's shared key
// (0 until key agreement); the body is a UInt16 code and the fields. A frame it cannot decrypt is dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Torridex.Client;
using Torridex.Security;
using Torridex.Service.Data;

namespace Torridex.Server
{
    public class Session
    {
        readonly Server _server;
        readonly Socket _socket;
        readonly NetworkStream _stream;
        readonly object _sendLock = new object();
        int _key;
        int _previousKey;
        RsaKeyPair _rsa;
        List<byte[]> _held;

        public Session(Server server, Socket socket)
        {
            _server = server;
            _socket = socket;
            _stream = new NetworkStream(socket, true);
        }

        /// <summary>
        /// The account signed in on this connection (null before sign-in and after sign-out or a kick).
        /// </summary>
        public Account Account { get; set; }

        /// <summary>
        /// The connection's shared key; the client encrypts its chat fields under it too.
        /// </summary>
        public int Key { get { return _key; } }

        public int PreviousKey { get { return _previousKey; } }

        /// <summary>
        /// Key agreement is done once per connection.
        /// </summary>
        public bool KeyAgreed { get; private set; }

        public void Run()
        {
            _rsa = RsaKeyPair.Create(); // made here, on the connection's thread, not under the server's lock
            var pb = new PacketBuffer();
            var resolver = new PacketResolver();
            var buffer = new byte[8192];
            try
            {
                int count;
                while ((count = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pb.Append(buffer, count);
                    while (true)
                    {
                        if (resolver.State == PacketResolverState.GetLength)
                        {
                            if (pb.Count < 4) break;
                            var length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(pb.Take(4), 0));
                            if (length <= 0 || length > PacketBuffer.MaxLength) throw new InvalidDataException("wrong packet length " + length);
                            resolver.Length = length;
                            resolver.State = PacketResolverState.GetData;
                        }
                        else if (pb.Count >= resolver.Length)
                        {
                            resolver.State = PacketResolverState.GetLength;
                            Receive(pb.Take(resolver.Length));
                        }
                        else break;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidDataException e) { Server.Log(e.Message); }
            Close();
            _server.Disconnected(this);
        }

        void Receive(byte[] data)
        {
            byte[] body = Decrypt(_key, data) ?? Decrypt(_previousKey, data);
            if (body == null || body.Length < 2)
            {
                Server.Log("frame dropped (not decrypted)");
                return;
            }
            if (_held != null && BitConverter.ToUInt16(body, 0) != (ushort)MessageCode.KeyAgreement)
            {
                // nothing is sent between KEY_AGREEMENT and the client's answer: later requests wait for the new key
                _held.Add(body);
                return;
            }
            _server.Handle(this, body);
        }

        static byte[] Decrypt(int key, byte[] data)
        {
            try
            {
                return RealExperienceSecurityService.DecryptionDesCbc(key, 0, data);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// The server starts key agreement (the client never does): KEY_AGREEMENT with its RSA public key; the request
        /// that started it and whatever follows wait for the client's answer.
        /// </summary>
        public void BeginKeyAgreement(byte[] heldBody)
        {
            _held = new List<byte[]> { heldBody };
            Send(ModuleType.KEY_AGREEMENT, w => w.WriteMessage(new KeyAgreementMessage
            {
                UserId = 0,
                State = KeyAgreementStateEnum.PublicKey,
                Key = new RsaKeyPair { PublicKey = _rsa.PublicKey },
            }));
        }

        /// <summary>
        /// The client's answer (EncryptedSharedKey + the key under the server's public key): both directions switch to it,
        /// the previous key stays as a fallback for requests the client encrypted while it switched.
        /// </summary>
        public void EndKeyAgreement(KeyAgreementMessage message, BinaryReader reader)
        {
            if (_held == null || message == null || (message.State & KeyAgreementStateEnum.EncryptedSharedKey) == 0) return;
            var data = reader.ReadMessage<BinaryDataMessage>();
            _previousKey = _key;
            _key = RealExperienceSecurityService.DecryptionRsaPkcs8(_rsa, data.Data).ToAsInt32();
            KeyAgreed = true;
            var held = _held;
            _held = null;
            foreach (var body in held)
                _server.Handle(this, body);
        }

        /// <summary>
        /// Sends one reply: the module code, the fields written by <paramref name="write"/>, under the current key.
        /// </summary>
        public void Send(ModuleType code, Action<BinaryWriter> write)
        {
            using (var ms = new MemoryStream())
            {
                var writer = new BinaryWriter(ms);
                writer.Write((ushort)code);
                if (write != null) write(writer);
                lock (_sendLock)
                {
                    try
                    {
                        var data = RealExperienceSecurityService.EncryptionDesCbc(_key, 0, ms.ToArray());
                        var frame = new byte[4 + data.Length];
                        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length)).CopyTo(frame, 0);
                        data.CopyTo(frame, 4);
                        _stream.Write(frame, 0, frame.Length);
                    }
                    catch (IOException) { }
                    catch (ObjectDisposedException) { }
                }
            }
        }

        public void Close()
        {
            try { _socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { } catch (ObjectDisposedException) { }
            _stream.Close();
        }
    }
}
