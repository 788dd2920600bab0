/*
 * Receives length-framed, encrypted packets from the connection stream and routes each one to a
 * handler by its leading module code. PollHandle reads raw bytes into _packetBuffer and switches
 * _resolver between waiting for a 4-byte big-endian length and waiting for that many body bytes.
 * Each complete body is decrypted with the configured shared key and passed to ProcessMessage.
 * ProcessMessage reads a UInt16 module code, stores it in _module and calls the matching handler,
 * which reads the rest of the body from the same BinaryReader. Connect opens the socket and starts
 * the receive loop. Close, or the end of that loop, ends the session.
 */
using System;
using System.Collections.Generic;
using Torridex.Service.Data;
using System.IO;
using System.Windows.Forms;
using Torridex.Util;
using System.Windows;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Net;
using System.Security.Cryptography;
using Torridex.Security;
namespace Torridex.Client {
    public partial class Net {
        #region 处理消息

        /// <summary>
        /// Any exception a handler throws while reading the body is swallowed by the outer catch,
        /// so one malformed packet does not stop the receive loop in PollHandle. A code with no
        /// case here, and TEST_SEND, is dropped without its body being read. _module keeps the most
        /// recently dispatched code after the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessMessage(BinaryReader reader) {
            try {
                // The module code is the first two bytes of the decrypted body. BinaryReader reads
                // it little-endian, unlike the big-endian frame length.
                switch (_module = (ModuleType)(reader.ReadUInt16())) {
                    /* 基本模块 */
                    case ModuleType.KEY_AGREEMENT:
                        // KeyAgreementHandle can replace configuration.SharedKey when the peer id
                        // is 0. ResolveReceivedData then uses the new key for every later packet.
                        KeyAgreementHandle(reader);
                        break;
                    /* 文件传输模块 */
                    case ModuleType.FILE_TRANSFER:
                        // FileTransferHandle peeks at the operation byte and rewinds, so each
                        // operation handler reads the whole transfer header itself.
                        FileTransferHandle(reader);
                        break;
                    case ModuleType.UPLOADALLGIF:
                        UploadAllGIFStateHandle(reader);
                        break;
                    case ModuleType.DELETEGIFLIST:
                        DeleteGIFListHandle(reader);
                        break;
                    //110525 聊天表情自定义框
                    case ModuleType.UPLOADSINGLEGIF:
                        UploadSingleGIFStateHandle(reader);
                        break;

                    /* 聊天室模块 */
                    //110525 聊天表情自定义框
                    case ModuleType.UPLOADCUSTOM:
                        UploadCustomStateHandle(reader);
                        break;

                    //110526 大图片显示框
                    case ModuleType.PICTURESHOWINCONTACT:
                        PictureShowInContactHandle(reader);
                        break;
                    case ModuleType.PICTURESHOWINCHAMBER:
                        PictureShowInChamberHandle(reader);
                        break;

                    // 上传单张图片
                    case ModuleType.UPLOADIMAGE:
                        UploadImageStateHandle(reader);
                        break;

                    // 服务器返回的被裁剪聊天室图片
                    case ModuleType.CAPTURECHAMBER:
                        CaptureChamberStateHandle(reader);
                        break;

                    case ModuleType.ADD_CHAMBER_AUTO:
                        // AddChamberAutoHandle has an empty body, so an ADD_CHAMBER_AUTO packet is
                        // read no further and has no effect.
                        AddChamberAutoHandle(reader);
                        break;


                    // 专用工具
                    case ModuleType.PERMISSION_OBTAIN:
                        PermissionObtainHandle(reader);
                        break;

                    case ModuleType.PERMISSIONQUERY:
                        PermissionQueryHandle(reader);
                        break;

                    case ModuleType.SETTINGPERMISSION:
                        SettingPermissionHandle(reader);
                        break;


                    case ModuleType.FINISHSHAREEMBEDDEDMEDIA:
                        // The reply carries a single Int32, which is raised with
                        // FinishShareEmbeddedMedia.
                        FinishShareEmbeddedMediaHandle(reader);
                        break;

                    // 图厅相关
                    case ModuleType.SHARE_GALLERY_EMBEDDEDMEDIA:
                        // The reply reads four Int32 values, an Int64 and a bool, in that order. A
                        // short body throws, and the handler's own catch discards it.
                        ShareGalleryEmbeddedMediaHandle(reader);
                        break;
                    case ModuleType.UPLOAD_MICROBLOG_IMAGE:
                        UploadMicroblogImageHandle(reader);
                        break;
                    case ModuleType.UPDATE_GALLERY_DATA:
                        // Besides saving the received image pieces, this handler sends a
                        // GetGalleryElements request for the current chamber and channel.
                        UpdateGalleryDataHandle(reader);
                        break;

                    case ModuleType.DELETE_GP:
                        // The reply carries only a picture number. Chamber and channel come from
                        // GlobalDataSingleton.CurrentChamber, so that value must still point at
                        // the gallery the delete was for.
                        DeleteGalleryPictureHandle(reader);
                        break;
                    case ModuleType.SET_GALLERY_ALL:
                        SetSpecialGalleryGlobalHandle(reader);
                        break;


                    case ModuleType.CHAMBER_PAPER:
                        ChamberPaperHandle(reader);
                        break;

                    case ModuleType.CHAMBER_SHOWMESSAGE:
                        // The handler ignores the reader and rebuilds the show message from local
                        // data. GetChamberShowMessage takes the same path with a null reader.
                        GetChamberShowMessageHandle(reader);
                        break;

                    // ExpressionManage
                    case ModuleType.ADD_EXPRESSION:
                        AddExpressionHandle(reader);
                        break;

                    case ModuleType.DELETE_EXPRESIONTYPE:
                        DeleteExpressionTypeHandle(reader);

                        break;
                    case ModuleType.EXPRESSION_INSTALLED:
                        ExpressionInstalledHandle(reader);

                        break;
                    case ModuleType.SUGGEST_EXPRESSION:
                        SuggestExpressionHandle(reader);
                        break;
                    case ModuleType.EXPRESSION_THE_TOP:
                        ExpressionTheTopHandle(reader);
                        break;
                    case ModuleType.DELETE_TOPEXPRESSION:
                        DeleteTopExpressionHandle(reader);
                        break;
                    case ModuleType.CODE_REDEMPTION:
                        CodeRedemptionHandle(reader);
                        break;
                    case ModuleType.ADD_EXPRESION_BY_GIFTCODE:
                        AddExpressionByGiftCodeHandle(reader);
                        break;
                    case ModuleType.DELETE_EXPRESSION_BY_GIFTCODE:
                        DeleteExpressionByGiftCodeHandle(reader);
                        break;
                    case ModuleType.ADD_EXPRESSION_BY_GIFTCODE_INTERNAL:
                        AddExpressionByGiftCodeInternalHandle(reader);
                        break;
                    case ModuleType.DELETE_EXPRESSION_BY_GIFTCODE_INTERNAL:
                        DeleteExpressionByGiftCodeInternalHandle(reader);
                        break;
                    case ModuleType.RECORDING_GOLD:
                        RecordingGoldHandle(reader);
                        break;

                    case ModuleType.SETCHAMBERBOARD_:
                        SetChamberBoardHandle(reader);
                        break;

                    case ModuleType.CHAMBERENCRYPTED:
                        ChamberEncryptedHandle(reader);
                        break;
                    

                    case ModuleType.ENTERCHAMBERCHECK:
                        EnterChamberCheckHandle(reader);
                        break;

                    //20170624 邀请外部用户进入聊天室协议
                    case ModuleType.ENTERCHAMBER_OUTSIDE:
                        EnterChamberOutsideHandle(reader);
                        break;

                    case ModuleType.EXPRESSION_BY_GIFTCODE_WITH_REFRESH:
                        ExpressionByGiftCodeWithRefreshHandle(reader);
                        break;
                    case ModuleType.DELETE_EXPRESSION_BY_GIFTCODE_WITH_REFRESH:
                        DeleteExpressionByGiftCodeWithRefreshHandle(reader);
                        break;

                    case ModuleType.CHAMBER_INVITE:
                        ChamberInviteHandle(reader);
                        break;

                    case ModuleType.GET_CHAMBER_PETITION:
                        GetChamberPetitionHandle(reader);
                        break;

                    case ModuleType.GET_CHAMBER_BLACKLIST:
                        GetChamberBlacklistHandle(reader);
                        break;

                    case ModuleType.CHAMBER_PETITION:
                        ChamberPetitionHandle(reader);
                        break;

                    case ModuleType.GET_GALLERY_ELEMENTS:
                        // With a reader, the element list comes from the reply.
                        // GetGalleryElementsHandle with a null reader builds the list from
                        // SPECIAL_GALLERY instead.
                        GetGalleryElementsHandle(reader);
                        break;

                    case ModuleType.CHAMBER_KICK:
                        ChamberKickHandle(reader);
                        break;

                    case ModuleType.CHANGE_PASSWORD:
                        ChangePasswordHandle(reader);
                        break;

                    case ModuleType.GET_CHAMBER_CREATOR:
                        GetChamberCreatorHandle(reader);
                        break;

                    case ModuleType.UPDATE_CHAMBER_CHANNEL:
                        // Neither this handler nor the profile handler below reads the body. The
                        // reply's arrival alone leads to the completion notice.
                        UpdateChamberChannelProfileHandle(reader);
                        break;

                    case ModuleType.UPDATE_CHAMBER_PROFILE:
                        UpdateChamberProfileHandle(reader);
                        break;

                    case ModuleType.CHAMBER_ROLE_REMOVE:
                        RemoveChamberRoleHandle(reader);
                        break;

                    case ModuleType.CHAMBER_ROLE_ADD:
                        AddChamberRoleHandle(reader);
                        break;

                    // 进入聊天室请求
                    case ModuleType.REQUEST_ENTER_CHAMBER:
                        // The reply holds a chamber id, and the handler immediately sends a new
                        // EnterChamber request for it with channel 0 and no password.
                        RequestEnterChamberHandle(reader);
                        break;

                    case ModuleType.DELETE_CHAMBER_CHANNEL:
                        DeleteChamberChannelHandle(reader);
                        break;

                    case ModuleType.CHANGE_CHAMBER_CHANNEL:
                        ChangeChamberChannelHandle(reader);
                        break;

                    case ModuleType.CREATE_CHAMBER_CHANNEL:
                        CreateChamberChannelHandle(reader);
                        break;

                    case ModuleType.GET_CHAMBER_CHANNEL_LIST:
                        // Besides raising the list, the handler rewrites CHAMBER_CHANNEL through
                        // SetChamberChannels, using the chamber id kept in Waiters.
                        GetChamberChannelListHandle(reader);
                        break;

                    case ModuleType.DISBAND_CHAMBER:
                        DisbandChamberHandle(reader);
                        break;

                    case ModuleType.GET_OFFLINE_MESSAGE:
                        GetOfflineMessageHandle(reader);
                        break;

                    case ModuleType.UPDATE_AVATAR:
                        UpdateAvatarHandle(reader);
                        break;

                    case ModuleType.SENDACTORBEHAVIOR:
                        SendActorBehaviorHandle(reader);
                        break;

                    case ModuleType.CHAMBER_CHAT:
                        // Relayed chamber chat. The handler decrypts it with the shared key,
                        // stores it twice locally and saves its attached pictures.
                        SendChamberMessageHandle(reader);
                        break;

                    case ModuleType.SET_CHAMBER_USER:
                        SetChamberUserHandle(reader);
                        break;

                    case ModuleType.SET_CHAMBER_USER_STATUS:
                        SetChamberUserStatusHandle(reader);
                        break;

                    case ModuleType.CHAMBER_SEARCH:
                        ChamberSearchHandle(reader);
                        break;

                    case ModuleType.ENTERCHAMBER:
                        EnterChamberHandle(reader);
                        break;

                    case ModuleType.GET_CHAMBER_LIST:
                        GetChamberListHandle(reader);
                        break;

                    case ModuleType.GET_RECOMMENDED_CHAMBER_LIST:
                        // GetRecommendedChamberList calls the same handler with a null reader. A
                        // non-null reader here makes it also send Response(VALIDATE_OK), and the
                        // body is never read.
                        GetRecommendedChamberListHandle(reader);
                        break;

                    case ModuleType.CREATE_CHAMBER:
                        CreateChamberHandle(reader);
                        break;
                    case ModuleType.UPDATE_GALLERY_ELEMENTS:
                        UpdateGalleryElementsHandle(reader);
                        break;

                    /* 联系人模块 */

                    case ModuleType.CONTACT_CHAT:
                        // A CONTACT_CHAT reply starts with the receiver's status. Offline leads to
                        // a no-reply notice, and any other status is followed by the echoed
                        // message.
                        SendContactMessageHandle(reader);
                        break;

                    case ModuleType.PORTRAIT_REQUEST:
                        GetPortraitHandle(reader);
                        break;

                    case ModuleType.SET_CONTACT_STATUS:
                        SetContactStatusHandle(reader);
                        break;

                    case ModuleType.CHAMBER_USER_PROFILES:
                        GetChamberUserProfileHandle(reader);
                        break;

                    case ModuleType.GET_CHAMBER_USER_PORTRAIT:
                        GetChamberUserPortraitHandle(reader);
                        break;

                    case ModuleType.GET_CHAMBER_PROFILE:
                        GetChamberProfileHandle(reader);
                        break;

                    case ModuleType.SET_PERSONAL_PROFILE:
                        SetPersonalProfileHandle(reader);
                        break;

                    case ModuleType.GET_CONTACT_PROFILE:
                        GetContactProfileHandle(reader);
                        break;

                    case ModuleType.CONTACT_GET:
                        // CONTACT_GET replies go to DeleteContactHandle. It reads a user id and
                        // removes that contact from CONTACT and from the in-memory list.
                        DeleteContactHandle(reader);
                        break;

                    case ModuleType.GET_CONTACT_STATUS:
                        GetContactStatusHandle(reader);
                        break;

                    case ModuleType.CONTACT_LIST:
                        // Contacts in the reply are upserted into CONTACT. An empty list keeps the
                        // contacts already cached in BufferedData.
                        GetContactListHandle(reader);
                        break;

                    // Combined 2012-11-08: 
                    // - CONTACT.REQUEST
                    // - CONTACT.ALLOW
                    // - CONTACT.REFUSE
                    case ModuleType.ADD_CONTACT:
                        // AddContactHandle reads a UTF-8 answer string first and branches to the
                        // refuse, confirm, allow or request handler on it.
                        AddContactHandle(reader);
                        break;

                    case ModuleType.CONTACT_SEARCH:
                        ContactSearchHandle(reader);
                        break;

                    // Mixin用户登录/注册/数字资产视界
                    case ModuleType.SIGNIN:
                        // A result byte of 0 continues into SigninSuccessHandle with the rest of
                        // this body. Any other value raises SigninFailed.
                        SigninHandle(reader);
                        break;

                    case ModuleType.USER_REGISTER:
                        SignupHandle(reader);
                        break;

                    case ModuleType.GET_SYSTEM_TIME:
                        GetSystemTimeHandle(reader);
                        break;

                    // 系统消息
                    // system message
                    case ModuleType.SYSTEM_MESSAGE:
                        // System messages are decoded inline. ProcessSystemMessage then picks a
                        // dialog, notification or plain message from the bits in AlertCode2.
                        var message = reader.ReadMessage<SystemMessage>();
                        ProcessSystemMessage(message);
                        break;

                    /* 非连接性操作 - 速享本身操作自动触发 */

                    case ModuleType.TEST_SEND:
                        // TEST_SEND has no handler, and its remaining bytes are left unread.
                        break;

                    case ModuleType.SHARE_REDEMPTION_CODE:
                        ShareRedemptionCodeHandle(reader);
                        break;

                    case ModuleType.DELETE_REDEMPTION_CODE:
                        DeleteRedemptionCodeHandle(reader);
                        break;

                    case ModuleType.SHARE_REDEMPTION_SUCCESS:
                        ShareRedemptionSuccessHandle(reader);
                        break;
                    case ModuleType.EXPRESSION_ADD_SUCCESS:
                        ExpressAddSuccessHandle(reader);
                        break;
                }
            } catch {
                ;
            }
        }

        #endregion
        /// <summary>
        /// Close sets this to true.
        /// </summary>
        internal bool Disconnected { get; set; }
        /// <summary>
        /// 接收循环：读到流结束或出错为止，然后按连接断开处理。
        /// </summary>
        internal void PollHandle() {
            // The 8 KB chunk size is independent of packet size. One Read may hold part of a
            // packet or several packets, which is why parsing runs in the inner loop over
            // _packetBuffer.
            var buffer = new byte[8192];
            try {
                int count;
                // Read returns 0 when the peer closes the stream. The loop then ends normally and
                // falls through to ConnectionLost.
                while ((count = _stream.Read(buffer, 0, buffer.Length)) > 0) {
                    _packetBuffer.Append(buffer, count);
                    // Drains as many whole packets as the buffer holds. In GetLength state 4 bytes
                    // are needed, and in GetData state resolver.Length bytes. Either shortage
                    // breaks out to read more. Example: 3 buffered bytes in GetLength break at
                    // once; after 2 more arrive, the length is taken and the loop waits for the
                    // body.
                    while (true) {
                        if (_resolver.State == PacketResolverState.GetLength) {
                            if (!ResolveReceivedLength(_packetBuffer, _resolver))
                                break;
                        } else if (_packetBuffer.Count >= _resolver.Length) {
                            ResolveReceivedData(_packetBuffer, _resolver);
                        } else {
                            break;
                        }
                    }
                }
            } catch (IOException) {
            } catch (ObjectDisposedException) {
            } catch (InvalidDataException e) {
                // Only a bad frame length is logged. Stream errors and disposal, as when Close
                // runs while Read is blocked, end the loop without a log entry.
                Log(e.Message);
            }
            // Reached on every way out of the loop: end of stream, stream error, disposal or a bad
            // length.
            ConnectionLost();
        }

        /// <summary>
        /// 取出包长（4 字节大端）；不足 4 字节时返回 false。
        /// </summary>
        bool ResolveReceivedLength(PacketBuffer pb, PacketResolver resolver) {
            // Returning false leaves the state at GetLength, so PollHandle breaks and waits for
            // more bytes.
            if (pb.Count < 4)
                return false;
            // The prefix is big-endian on the wire. On a little-endian host, bytes 00 00 01 00
            // read by BitConverter as 0x00010000, and NetworkToHostOrder turns that into 256.
            var length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(pb.Take(4), 0));
            // A zero, negative or oversized length means the stream can no longer be split into
            // frames. The exception ends PollHandle's loop, which logs it and drops the
            // connection.
            if (length <= 0 || length > PacketBuffer.MaxLength)
                throw new InvalidDataException("wrong packet length " + length);
            // Records the body size and moves to GetData, so the next pass in PollHandle waits
            // until that many bytes are buffered.
            resolver.Length = length;
            resolver.State = PacketResolverState.GetData;
            return true;
        }

        /// <summary>
        /// 取出正文，以共享密钥解密后处理；不能解密的包丢弃。
        /// </summary>
        void ResolveReceivedData(PacketBuffer pb, PacketResolver resolver) {
            // The state returns to GetLength before decryption, so a body that fails to decrypt
            // still leaves the resolver ready for the next frame.
            var data = pb.Take(resolver.Length);
            resolver.State = PacketResolverState.GetLength;
            try {
                // The shared key is read for every packet, so a key set by KeyAgreementHandle
                // applies from the following packet onward.
                data = RealExperienceSecurityService.DecryptionDesCbc(Manager.m.configuration.SharedKey, 0, data);
            } catch (CryptographicException) {
                // An undecryptable packet is logged and skipped, and the connection stays open.
                Log("packet not decrypted");
                return;
            }
            // Each packet gets its own reader over its own bytes. A handler that reads too little
            // or too much therefore cannot shift the start of the next packet.
            ProcessMessage(new BinaryReader(new MemoryStream(data)));
        }
        /// <summary>
        /// On first read a default NetProgress is created and stored, then its value is returned.
        /// The setter replaces it, as Connect, Close and Signin do to mark session stages.
        /// </summary>
        public NetProgress Progress {
            get { return (_progress ?? (_progress = new NetProgress())).Value; }
            set { _progress = value; }
        }
        #region Tools

        /// <summary>
        /// Every construction replaces Net.Current with the new instance.
        /// </summary>
        public Net() {
            Current = this;
        }

        /// <summary>
        /// 开始接收（AppThread 的接收线程）。
        /// </summary>
        internal void Start() {
            // Connect calls this right after the overload that takes the new NetworkStream,
            // handing PollHandle to AppThread.BeginPoll as the receive loop.
            AppThread.Run();
            AppThread.BeginPoll(PollHandle);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close() {
            // The flags are set before the stream and socket close. SendMessage and SendMessage1
            // then see _netIsClosed and skip their raw writes, and a Read blocked in PollHandle
            // ends in one of its caught exceptions.
            _netIsClosed = true;
            Disconnected = true;
            socketState = SocketState.Closed;
            Progress = NetProgress.EndSession;
            if (_stream != null)
                _stream.Close();
            if (_socket != null)
                _socket.Close();
        }

        Socket _socket;
        BinaryWriter _writer;
        PacketBuffer _packetBuffer;
        PacketResolver _resolver;
        /// <summary>
        /// Per-peer key material keyed by user id. Id 0 is the exchange whose shared key becomes
        /// the connection key in KeyAgreementHandle.
        /// </summary>
        Dictionary<int, NetCryptography> _cryptographyDictionary;
        Dictionary<Torridex.Service.Data.Message, bool> _queuedMessages;
        NetProgress? _progress;
        /// <summary>
        /// Incremented on every Connect call, including attempts whose socket fails to open.
        /// </summary>
        int _connectCount;
        int _testValue;
        /// <summary>
        /// Connects this instance.
        /// </summary>
        internal void Connect() {
            // Progress is set to BeginSession before the socket opens, and the counter is bumped
            // even if opening fails.
            Progress = NetProgress.BeginSession;
            _connectCount++;
            try {
                // A SocketException from OpenSocket raises ConnectFail and returns, so no receive
                // loop starts for a failed connect.
                _socket = OpenSocket();
            } catch (SocketException) {
                RaiseSuccessOperation(SuccessOperationType.ConnectFail);
                return;
            }
            // The second argument gives the stream ownership of the socket, so closing the stream
            // also closes the socket.
            Start(new NetworkStream(_socket, true));
            Start();
        }

        /// <summary>
        /// Contacts the leave.
        /// </summary>
        /// <param name="userId">The user id.</param>
        internal void Remove(int userId) {
            // Drops the stored keys for this peer. A later key exchange with the same id then
            // creates a fresh NetCryptography in KeyAgreementHandle instead of updating the old
            // one.
            CryptographyDictionary.Remove(userId);
        }

        /// <summary>
        /// Creates the cryptography.
        /// </summary>
        /// <param name="userId">The user id.</param>
        internal bool CreateCryptography(int userId) {
            // Starts a key exchange with userId by sending the public part of the login account's
            // key pair. The answer arrives through KeyAgreementHandle. The method returns true
            // whether or not a reply ever comes.
            KeyAgreementSendPublicKey(userId, AsymmetricEncryptionUtility.Rsa.DecodePublicKey(m.LoginAccount.RsaKeyPair));
            return true;
        }

        /// <summary>
        /// Second connection and writer, used by TestDataSend, SetMessage1 and SendMessage1.
        /// </summary>
        Socket _socket1;
        BinaryWriter _writer1;
        /// <summary>
        /// Set by Close. The raw SendMessage(byte[]) and SendMessage1 check it before writing.
        /// </summary>
        bool _netIsClosed;

        #endregion
    }
}
