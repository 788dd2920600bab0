/*
 * Manages the client's one connection to the server and the events it raises toward the UI. Start
 * installs a connected stream, a fresh packet buffer and resolver, and clears every earlier key
 * exchange. Replies are built in Manager's per-thread send buffer and sent with SetMessage, and
 * handlers report their results through SuccessOperation or SystemMessageRaised. ConnectionLost
 * closes the connection and then raises OnDisconnection. Alongside sit the small types these
 * events carry: server settings, the sign-in result, chamber chat messages and the operation
 * kinds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Torridex.Security;
using Torridex.Service;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 与服务器的连接：一个包是 4 字节大端的长度，再是以共享密钥 DES 加密的正文；
    /// 正文以模块号（UInt16）开头（见 ModuleType / MessageCode）。
    /// </summary>
    public partial class Net
    {
        /// <summary>
        /// 客户端唯一的连接（登录时创建）。
        /// </summary>
        public static Net Current { get; private set; }

        /// <summary>
        /// 与服务器的连接断开（不是 Close 关闭的）。
        /// </summary>
        public static event Action OnDisconnection;

        /// <summary>
        /// 服务器回复的操作结果，交给界面（参数见各处理方法）。
        /// </summary>
        public static event Action<SuccessOperationType, object[]> SuccessOperation;

        /// <summary>
        /// 给用户的提示：文字，或者提示号（code 非 0 时，文字为 null）。
        /// </summary>
        public static event Action<uint, string> SystemMessageRaised;

        /// <summary>
        /// Shorthand for Manager.m, whose per-thread Writer holds the fields of the reply being
        /// built.
        /// </summary>
        Manager m { get { return Manager.m; } }

        /// <summary>
        /// 每个对方的密钥交换（按用户号）。
        /// </summary>
        Dictionary<int, NetCryptography> CryptographyDictionary
        {
            // The dictionary is created on first access, so Start can clear it even before any
            // exchange exists.
            get { return _cryptographyDictionary ?? (_cryptographyDictionary = new Dictionary<int, NetCryptography>()); }
        }

        /// <summary>
        /// SetChamberBoardHandle sets this to true when the board reply arrives.
        /// </summary>
        bool finishflag;
        bool temp;
        SocketState socketState;
        Stream _stream;
        /// <summary>
        /// Holds the module of the message being handled, and Response sends it back as the reply's
        /// code.
        /// </summary>
        ModuleType _module;

        public bool IsConnected
        {
            get { return socketState == SocketState.Connected; }
        }

        /// <summary>
        /// 在已连接的流上开始会话（Connect 传入套接字的流）。
        /// </summary>
        internal void Start(Stream stream)
        {
            _stream = stream;
            // This writer writes straight onto the stream and is separate from the per-thread send
            // buffer in Manager.
            _writer = new BinaryWriter(stream);
            _packetBuffer = new PacketBuffer();
            _resolver = new PacketResolver();
            _netIsClosed = false;
            Disconnected = false;
            // IsConnected becomes true from this point on.
            socketState = SocketState.Connected;
            // 新的连接从密钥 0 开始，上次会话的密钥交换作废
            Manager.m.configuration.SharedKey = 0;
            CryptographyDictionary.Clear();
        }

        Socket OpenSocket()
        {
            var settings = AppData.ServiceSettings;
            // InterNetwork limits the socket to IPv4, and IPAddress.Parse accepts only a literal
            // address, not a host name, so Address must be an IPv4 literal.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Connect blocks until the server answers and throws SocketException if it cannot
            // connect.
            socket.Connect(IPAddress.Parse(settings.Address), settings.Port);
            return socket;
        }

        /// <summary>
        /// 连接断开：关闭并通知界面。
        /// </summary>
        void ConnectionLost()
        {
            // Once _netIsClosed is set, this method does nothing, so a loss noticed after Close
            // raises no OnDisconnection.
            if (_netIsClosed) return;
            Close();
            // Copying the delegate first means a subscriber removed on another thread cannot leave
            // it null between the check and the call.
            var handler = OnDisconnection;
            if (handler != null)
                handler();
        }

        /// <summary>
        /// 注销：通知服务器后关闭连接。
        /// </summary>
        public void Signout()
        {
            // The message is sent before Close so it is written while the stream is still open.
            SetMessage(MessageCode.Signout);
            Close();
        }

        void Log(string text)
        {
            LogFile.WriteLine("Net: " + text);
        }

        /// <summary>
        /// 处理出错时记入日志（调用它的方法名）。
        /// </summary>
        void EnterCostTimeLoggerWithSpikeDebug([CallerMemberName] string caller = null)
        {
            // CallerMemberName fills caller with the calling method's name: a failure in
            // UploadAllGIFStateHandle logs "Net: UploadAllGIFStateHandle failed".
            Log(caller + " failed");
        }

        /// <summary>
        /// 回复服务器：正在处理的模块号和结果。
        /// </summary>
        void Response(Result result)
        {
            // The result goes into the calling thread's send buffer as a 4-byte uint. _module must
            // still hold the module being answered when SetMessage runs: a reply to module 3 goes
            // out with code 3.
            m.Writer.Write((uint)result);
            SetMessage((MessageCode)_module);
        }

        /// <summary>
        /// 发出只有请求码的消息头，请求的字段已写在发送缓冲里。
        /// </summary>
        void SetMessage(MessageCode code)
        {
            SetMessage(new Torridex.Service.Data.Message(code));
        }

        void RaiseSuccessOperation(SuccessOperationType type, params object[] args)
        {
            var handler = SuccessOperation;
            if (handler != null)
                handler(type, args);
        }

        void RaiseSystemMessage(string text)
        {
            var handler = SystemMessageRaised;
            if (handler != null)
                handler(0, text);
        }

        void RaiseSystemMessage(uint code)
        {
            var handler = SystemMessageRaised;
            if (handler != null)
                handler(code, null);
        }

        byte[] ReadFile(string name)
        {
            // This throws if the file is missing, and it loads the whole file into memory.
            return File.ReadAllBytes(name);
        }
    }

    /// <summary>
    /// 服务器地址与端口（AppData.ServiceSettings）。
    /// </summary>
    public class ServiceSettings
    {
        /// <summary>
        /// By default these settings point at the loopback address.
        /// </summary>
        public string Address { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 57200;
    }

    /// <summary>
    /// 登录成功的结果。
    /// </summary>
    public class SigninResult
    {
        public LoginAccount Account { get; set; }
        public NetCryptography Cryptography { get; set; }
        public List<RecommendedChamberView> MyChamberList { get; set; }
        public InLineTypeEnum InLineType { get; set; }
        public bool MessageQueuedIsNotEmpty { get; set; }
    }

    /// <summary>
    /// 聊天室聊天（CHAMBER_CHAT）：发送时间、发言者、聊天室号和以共享密钥加密的内容与昵称。
    /// </summary>
    public class ChamberMessage
    {
        public DateTime CreateTime { get; set; }
        public int Source { get; set; }
        public int BallTarget { get; set; }
        public ChatMessageContent Content { get; set; }
    }

    /// <summary>
    /// Net.SuccessOperation 的种类（参数见各处理方法）。
    /// </summary>
    public enum SuccessOperationType
    {
        /// <summary>
        /// The values are implicit and count from 0 in declaration order, so inserting a member
        /// renumbers every member after it.
        /// </summary>
        Signin,
        SigninFailed,
        Signup,
        ConnectFail,
        GetSystemTime,
        UpdateAvatar,
        SendActorBehavior,
        SetGalleryAll,
        FinishShareEmbeddedMedia,
        ShareGalleryEmbeddedMedia,
        SetContactStatus,
        GetContactStatus,
        GetContactList,
        DeleteContact,
        AddContact,
        AddContactRequst,
        ContactSearch,
        GetContactProfile,
        GetContactMessage,
        GetStrangerMessage,
        GetChamberMessage,
        SendMessageTimeOut,
        FileTransferRequest,
        GetChamberShowMessage,
        GetRecommendedChamberList,
        CreateChamber,
        GetChamberProfile,
        GetChamberUserProfile,
        GetChamberUserPortrait,
        GetChamberPetition,
        GetChamberBlackList,
        GetChamberCreator,
        ChamberInvite,
        EnterChamber,
        GetChamberList,
        ChamberSearch,
        GetChamberChannelList,
        CreateChamberChannel,
        DeleteChamberChannel,
        GetGalleryElements,
        UpdateGalleryElements,
        UploadMicroblogImage,
        UploadAllGIFState,
        DeleteGIFList,
        UploadSingleGIFState,
        UploadCustomState,
        PictureShowInContact,
        PictureShowInChamber,
        UploadImageState,
        CaptureChamberState,
        PermissionObtain,
        PermissionQuery,
        SettingPermission,
        ChamberPaper,
        AddExpression,
        DeleteExpressionType,
        ExpressionInstalled,
        SuggestExpression,
        ExpressionTheTop,
        DeleteTopExpression,
        CodeRedemption,
        AddExpressionByGiftCode,
        DeleteExpressionByGiftCode,
        AddExpressionByGiftCodeInternal,
        DeleteExpressionByGiftCodeInternal,
        RecordingGold,
        ChamberEncrypted,
        EnterChamberCheck,
        EnterChamberOutside,
        ExpressionByGiftCodeWithRefresh,
        DeleteExpressionByGiftCodeWithRefresh,
        ShareRedemptionCode,
        DeleteRedemptionCode,
        ShareRedemptionSuccess,
        ExpressionAddSuccess,
    }
}
