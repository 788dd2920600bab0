using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// 聊天室的名字（进入过的，或最近访问的记录）；消息提示按聊天室分组，以它为标题。
        /// </summary>
        private static string ChamberName(int chamberId)
        {
            Torridex.Service.Data.ChamberView cv;
            if (Cache.Chamber.ChamberList.TryGetValue(chamberId, out cv))
                return cv.Name;
            var visit = ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.FirstOrDefault(r => r.ChamberId == chamberId);
            return visit != null ? visit.Name : null;
        }

        /// <summary>
        /// 用户的名字：联系人的，或聊天室用户列表中的；都没有时为其号码。
        /// </summary>
        private static string ChamberUserName(int id)
        {
            Torridex.Service.Data.Contact contact;
            if (Manager.m.BufferedData.Contacts.TryGetValue(id, out contact))
                return contact.Name;
            var user = Manager.m.BufferedData.ChamberUserProfiles.Values.SelectMany(u => u).FirstOrDefault(u => u.ID == id);
            return user != null ? user.Name : id.ToString();
        }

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
                        // 重新登录：打开着的聊天室重新载入、重新进入原来的频道
                        ChamberManager.ReloadChamberDataContext();
                        ChamberManager.ReenterVirtualScene();
                        foreach (var cd in ChamberManager.ChamberDataList.Values.ToList())
                        {
                            Net.Current.EnterChamber(cd.Id, cd.ChannelId);
                            ChamberManager.ReenterChamberFinishHandle(cd);
                        }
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
                            // 图片随消息显示：ChamberMessageHandler 按"路径、扩展名"两段认出图片
                            foreach (var picture in chat.Pictures ?? new List<string>())
                                cmc.Message.AddRange(new[] { Path.ChangeExtension(Path.GetFullPath(picture), null), Path.GetExtension(picture) });
                            if (ChamberManager.ChamberDataList.ContainsKey(chat.ChamberId))
                                _chamberManager.SetChamberMessage(chat.ChamberId, chat.SendTime, cmc);
                            else
                            {
                                _chamberManager.SetChamberMessageCache(chat.ChamberId, chat.SendTime, cmc);
                                ShowMessage(MessageHolderType.Chamber, chat.ChamberId, ChamberName(chat.ChamberId) ?? chat.Nickname, chat.UserId, chat.Message);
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
                            if (window != null && window.IsVisible)
                            {
                                var cmc = new ChatMessageContent() { Id = chat.SenderId, Name = chat.Sender_NickName, Content = chat.Content };
                                cc.AppendToHistory(cmc);
                                cc.Append(cmc);
                            }
                            else if (contactId == chat.SenderId)
                                ShowMessage(MessageHolderType.Contact, contactId, chat.Sender_NickName, chat.SenderId, chat.Content);
                        }
                        break;
                    case SuccessOperationType.CreateChamberChannel:
                        // 新频道属于请求创建它的聊天室，名字是创建时记下的
                        _chamberManager.CreateChamberChannel((int)args[1], new Torridex.Service.Data.ChamberChannel()
                        {
                            ID = ((Torridex.Service.Data.ChamberChannelMessage)args[0]).ChannelId,
                            Name = GlobalDataSingleton.GetInstance().CreateChamberWaiter,
                            ChamberID = (int)args[1]
                        });
                        // 创建时填写的其余资料随后更新
                        if (ChamberChannelProfile.Created != null)
                            ChamberChannelProfile.Created(((Torridex.Service.Data.ChamberChannelMessage)args[0]).ChannelId);
                        break;
                    case SuccessOperationType.EnterChamber:
                        // 进入的聊天室：打开（或显示）它的窗口
                        _chamberManager.Generate((Torridex.Service.Data.ChamberView)args[0]);
                        break;
                    case SuccessOperationType.EnterChamberCheck:
                        // 不能进入：申请加入
                        int[] entering;
                        if (!(bool)args[0] && GlobalDataSingleton.GetInstance().Waiters.TryGetValue(Torridex.Service.Data.MessageCode.EnterChamber, out entering))
                            ChamberPetition.Show(new Torridex.Service.Data.ChamberView { ID = entering[0] });
                        break;
                    case SuccessOperationType.GetChamberList:
                        if (MainPage.Instance != null)
                            MainPage.Instance.SetChamberList((List<Torridex.Service.Data.ChamberView>)args[0]);
                        break;
                    case SuccessOperationType.GetRecommendedChamberList:
                        // 推荐的聊天室（本地的频道表，按人数）
                        if (MainPage.Instance != null)
                        {
                            var recommended = ((List<Torridex.Service.Data.RecommendedChamberView>)args[0]).GroupBy(r => r.Id).Select(g => new Torridex.Service.Data.ChamberView { ID = g.Key, Name = g.First().Name ?? g.Key.ToString(), Icon = g.First().Icon, ChamberStatus = Torridex.Service.Data.ChamberStatus.Active }).ToList();
                            MainPage.Instance.SetRecommendedChamberList(recommended, recommended.Select(r => r.ID).ToList());
                        }
                        break;
                    case SuccessOperationType.CreateChamber:
                        // 新的聊天室：刷新聊天室树
                        Net.Current.GetChamberList();
                        break;
                    case SuccessOperationType.ChamberSearch:
                        if (ContactSearch.Instance != null)
                            ContactSearch.Instance.SetResult((List<Torridex.Service.Data.ChamberView>)args[0]);
                        break;
                    case SuccessOperationType.GetChamberPetition:
                        if (ChamberUserManager.Instance != null)
                            ChamberUserManager.SetPetition(ChamberUserManager.Instance.ChamberId, ((List<int>)args[0]).Select(id => new Torridex.Service.Data.SelectableChamberPetition { Id = id, Name = ChamberUserName(id) }).ToList());
                        break;
                    case SuccessOperationType.GetChamberBlackList:
                        if (ChamberUserManager.Instance != null)
                            ChamberUserManager.SetBlacklist(ChamberUserManager.Instance.ChamberId, ((List<int>)args[0]).Select(id => new Torridex.Service.Data.SelectableChamberBlacklist { Id = id, Name = ChamberUserName(id) }).ToList());
                        break;
                    case SuccessOperationType.ChamberInvite:
                    case SuccessOperationType.EnterChamberOutside:
                        var invitation = (Torridex.Service.Data.ChamberInvitationMessage)args[0];
                        _chamberManager.ChamberInvite(invitation.UserId, invitation.ChamberView, invitation.ChannelId, invitation.ChannelName);
                        break;
                    case SuccessOperationType.GetChamberProfile:
                        // 取来的展厅资料：查看、修改
                        ChamberProfile.Show((Torridex.Service.Data.ChamberView)args[0]);
                        break;
                    case SuccessOperationType.GetChamberUserPortrait:
                        // 用户头像存入 LocalAvatar，各聊天室的用户行显示它
                        var portraitPath = Path.Combine(ApplicationManager.AppStore.LocalAvatar, args[0].ToString());
                        Directory.CreateDirectory(ApplicationManager.AppStore.LocalAvatar);
                        File.WriteAllBytes(portraitPath, (byte[])args[1]);
                        foreach (var cd in ChamberManager.ChamberDataList.Values)
                            foreach (var user in cd.UserViewerSource.Where(u => u.ID == (int)args[0]))
                                user.Portrait = portraitPath;
                        break;
                    case SuccessOperationType.GetGalleryElements:
                        // 图厅元素是当前聊天室当前频道的
                        ChamberManager.SetGalleryPictures(GlobalDataSingleton.GetInstance().CurrentChamber.Id, GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId, (List<Torridex.Service.Data.SpecialGallery>)args[0]);
                        break;
                }
            }));
        }

        /// <summary>
        /// 新消息的提示（托盘气球、消息列表、图标闪烁）。ShowMessage 读的是消息段的 JSON 列表：文字整段作为一个 "&lt;html/&gt;" 段，原样显示。
        /// </summary>
        private static void ShowMessage(MessageHolderType type, int id, string name, int memberId, string text)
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
                Tag = new ChatMessage() { PlainContent = System.Text.Json.JsonSerializer.Serialize(new List<string> { "<html/>" + text }), MemberID = memberId }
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
