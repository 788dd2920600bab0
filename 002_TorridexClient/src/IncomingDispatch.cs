using System;
using System.Collections.Generic;
using System.Windows;
using Torridex.Service;

namespace Torridex.Client
{
    /// <summary>
    /// 把服务器的回复（Net.SuccessOperation、Net.SystemMessageRaised）交给界面：登录、注册、连接失败、系统消息；
    /// 聊天室的消息、新频道和图厅交给 ChamberManager 的接收方法。
    /// </summary>
    public class IncomingDispatch
    {
        public static readonly IncomingDispatch Current = new IncomingDispatch();

        private readonly ChamberManager _chamberManager = new ChamberManager();

        public void Initialize()
        {
            Net.SuccessOperation -= OnSuccessOperation;
            Net.SuccessOperation += OnSuccessOperation;
            Net.SystemMessageRaised -= OnSystemMessage;
            Net.SystemMessageRaised += OnSystemMessage;
            GlobalDataSingleton.GetInstance().OtherData.MessageArrived -= OnTipMessage;
            GlobalDataSingleton.GetInstance().OtherData.MessageArrived += OnTipMessage;
            Net.OnDisconnection -= OnDisconnection;
            Net.OnDisconnection += OnDisconnection;
        }

        /// <summary>
        /// 与服务器断开：与各对方的文件传输都结束。
        /// </summary>
        private void OnDisconnection()
        {
            var users = new HashSet<int>();
            foreach (var transfer in Net.FileTransfers.Values)
                users.Add(transfer.UserId);
            foreach (var userId in users)
                FileTransferViewer.ConnectionLostHandle(userId);
        }

        private void OnSuccessOperation(SuccessOperationType type, object[] args)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (type)
                {
                    case SuccessOperationType.Signin:
                        AppData.LoginData = args.Length > 0 ? args[0] as SigninResult : null;
                        LoginPage.Instance.Completed();
                        break;
                    case SuccessOperationType.SigninFailed:
                        if ((Torridex.Service.Data.SigninResult)(byte)args[0] == Torridex.Service.Data.SigninResult.Kicked)
                        {
                            LoginPage.Instance.Kicked();
                        }
                        LoginPage.Instance.ShowStatus(StringResources.Instance.Find("SigninResult_" + (Torridex.Service.Data.SigninResult)(byte)args[0]));
                        LoginPage.Instance.EnableSubmit();
                        break;
                    case SuccessOperationType.ConnectFail:
                        if (StartFrame.Instance.CurrentPage == StartFramePage.Register)
                        {
                            RegisterPage.Instance.Completed(false);
                        }
                        else
                        {
                            if (LoginPage.Instance != null)
                            {
                                LoginPage.Instance.EnableSubmit();
                            }
                            StartFrame.Instance.Navigate(StartFramePage.Offline);
                        }
                        break;
                    case SuccessOperationType.Signup:
                        AppData.PersonalData = new Torridex.Service.Data.AccountView() { ID = (int)args[0] };
                        RegisterPage.Instance.Completed(true);
                        break;
                    case SuccessOperationType.GetChamberMessage:
                        // 打开着的聊天室直接显示，其余的先缓存，打开时补上
                        foreach (var chat in (List<Torridex.Service.Data.ChamberChat>)args[0])
                        {
                            var cmc = new ChatMessageContent() { Id = chat.UserId, Name = chat.Nickname, Content = chat.Message };
                            if (ChamberManager.ChamberDataList.ContainsKey(chat.ChamberId))
                                _chamberManager.SetChamberMessage(chat.ChamberId, chat.SendTime, cmc);
                            else
                            {
                                _chamberManager.SetChamberMessageCache(chat.ChamberId, chat.SendTime, cmc);
                                ShowMessage(MessageHolderType.Chamber, chat.ChamberId, chat.Nickname, chat.UserId, new List<string> { "<html/>" + chat.Message });
                            }
                        }
                        break;
                    case SuccessOperationType.GetContactMessage:
                    case SuccessOperationType.GetStrangerMessage:
                        // 与对方的会话窗口开着时消息显示在窗口里；否则别人发来的消息提示为新消息。自己发出的（服务器的回执）只进开着的窗口
                        foreach (var chat in (List<Torridex.Service.Data.ContactChat>)args[0])
                        {
                            ContactContent cc;
                            int contactId = chat.SenderId == LoginAccount.Instance.Id ? chat.ReceiverId : chat.SenderId;
                            Window window = ContactWindowManager.GetContactWindow(contactId, out cc);
                            // 时间标记与消息进会话窗口的接收队列：窗口开着时显示，否则暂存（打开时补上）并在联系人行上标出未读；消息带着收到的图片
                            var cmc = new ChatMessageContent() { Id = chat.SenderId, Name = chat.Sender_NickName ?? string.Empty, Content = chat.Content };
                            foreach (var picture in chat.Pictures ?? new List<string>())
                            {
                                cmc.Message.Add("<img/>");
                                cmc.Message.Add(System.IO.Path.GetFullPath(picture));
                            }
                            if (contactId != chat.SenderId && AppData.PersonalSettings != null)
                                cmc.TextContentStyle = AppData.PersonalSettings.MessageTextContentStyle;
                            if (window != null || contactId == chat.SenderId)
                            {
                                ContactContent.MessageCacheQueue.Enqueue(new Tuple<int, DateTime, ChatMessageContent, List<string>>(contactId, chat.ChatTime, null, new List<string> { chat.ChatTime.ToIsoString() }));
                                ContactContent.MessageCacheQueue.Enqueue(new Tuple<int, DateTime, ChatMessageContent, List<string>>(contactId, chat.ChatTime, cmc, null));
                            }
                            if ((window == null || !window.IsVisible) && contactId == chat.SenderId)
                                ShowMessage(MessageHolderType.Contact, contactId, chat.Sender_NickName, chat.SenderId, cmc.Message);
                        }
                        break;
                    case SuccessOperationType.FileTransferRequest:
                        // 对方要发来的文件列入传输列表，由用户接收或拒绝
                        FileTransferViewer.Data.Add((FileTransferInfo)args[0]);
                        FileTransferViewer.ShowIfClosed();
                        break;
                    case SuccessOperationType.SendMessageTimeOut:
                        // "对方不在线"显示在正在使用的会话窗口
                        foreach (var cc in ContactContent.InstanceList.Values)
                        {
                            if (Window.GetWindow(cc) != null && Window.GetWindow(cc).IsActive)
                                cc.Promote(((Torridex.Service.Data.ContactGetMessageObject)args[0]).PromoteMessage);
                        }
                        break;
                    case SuccessOperationType.CreateChamberChannel:
                        // 新频道属于当前聊天室，名字是创建时记下的
                        _chamberManager.CreateChamberChannel(GlobalDataSingleton.GetInstance().CurrentChamber.Id, new Torridex.Service.Data.ChamberChannel()
                        {
                            ID = ((Torridex.Service.Data.ChamberChannelMessage)args[0]).ChannelId,
                            Name = GlobalDataSingleton.GetInstance().CreateChamberWaiter,
                            ChamberID = GlobalDataSingleton.GetInstance().CurrentChamber.Id
                        });
                        break;
                    case SuccessOperationType.GetGalleryElements:
                        // 图厅元素是当前聊天室当前频道的
                        ChamberManager.SetGalleryPictures(GlobalDataSingleton.GetInstance().CurrentChamber.Id, GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId, (List<Torridex.Service.Data.SpecialGallery>)args[0]);
                        break;
                }
            }));
        }

        /// <summary>
        /// 新消息的提示（托盘气球、消息列表、图标闪烁）。ShowMessage 读的是消息段的 JSON 列表：聊天室的文字整段作为一个 "&lt;html/&gt;" 段，联系人的消息按它的各段。
        /// </summary>
        private static void ShowMessage(MessageHolderType type, int id, string name, int memberId, List<string> parts)
        {
            // 闪烁的托盘图标：联系人的消息用其头像，聊舱的消息用聊舱图标
            MainWindow.Instance.Dispatcher.Invoke(new Action(() =>
            {
                if (type == MessageHolderType.Contact)
                    MainWindow.Instance.SetContactTaskbarIcon(memberId);
                else
                    MainWindow.Instance.SetChamberTaskbarIcon();
            }));
            MainWindow.ShowMessage(new ChatMessageHolder()
            {
                Type = type,
                Id = id,
                Name = name,
                Tag = new ChatMessage() { PlainContent = System.Text.Json.JsonSerializer.Serialize(parts), MemberID = memberId }
            });
        }

        private void OnSystemMessage(uint code, string text)
        {
            // 提示号的文字在字符串资源 SystemMessage_<号> 中
            text = text ?? StringResources.Instance.Find("SystemMessage_" + code);
            if (text != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => MainWindow.Instance.ShowStatus(text)));
            }
        }

        private void OnTipMessage(Torridex.Service.Data.TipMessageView tip)
        {
            OnSystemMessage(tip.Summary, null);
        }
    }
}
