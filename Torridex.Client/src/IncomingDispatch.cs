/*
 * Routes the network layer's events to the WPF interface through the single Current instance,
 * whose handlers start receiving only after Initialize. OnSuccessOperation queues every reply on
 * the UI dispatcher and switches on its type, reading args by position with a layout that differs
 * per type. It updates the login and register pages, the contact views and the chamber windows,
 * and hands chamber work to a private ChamberManager. A message that cannot be shown in an open
 * window is cached or queued, then announced through ShowMessage, which plays a sound, flashes the
 * taskbar icon and posts the message parts as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Torridex.Service;
using Torridex.Service.Data;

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
            // Chambers in the cache take precedence over the recent-visit record. The result is
            // null when neither knows the id, and the GetChamberMessage caller then falls back to
            // the sender's nickname.
            Torridex.Service.Data.ChamberView cv;
            if (Cache.Chamber.ChamberList.TryGetValue(chamberId, out cv))
                return cv.Name;
            // If the recent-visit list holds the same chamber twice, the first record's name wins.
            var visit = ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.FirstOrDefault(r => r.ChamberId == chamberId);
            return visit != null ? visit.Name : null;
        }

        /// <summary>
        /// 用户的名字：联系人的，或聊天室用户列表中的；都没有时为其号码。
        /// </summary>
        private static string ChamberUserName(int id)
        {
            Torridex.Service.Data.Contact contact;
            // A contact's name takes precedence over any chamber user list.
            if (Manager.m.BufferedData.Contacts.TryGetValue(id, out contact))
                return contact.Name;
            // SelectMany flattens the per-chamber user lists so that one search covers every
            // chamber. The first user found with the id supplies the name.
            var user = Manager.m.BufferedData.ChamberUserProfiles.Values.SelectMany(u => u).FirstOrDefault(u => u.ID == id);
            return user != null ? user.Name : id.ToString();
        }

        /// <summary>
        /// Shared instance whose handlers receive nothing until Initialize subscribes them.
        /// </summary>
        public static readonly IncomingDispatch Current = new IncomingDispatch();

        /// <summary>
        /// Instance methods of this ChamberManager handle chamber messages, channels, movement and
        /// avatars. The shared chamber lists are reached through ChamberManager's static members.
        /// </summary>
        private readonly ChamberManager _chamberManager = new ChamberManager();

        public void Initialize()
        {
            // Removing each handler before adding it makes Initialize repeatable: calling it twice
            // still leaves one subscription per event, so each reply is handled once.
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
            // The set collapses several transfers with one user into a single call. For example,
            // three transfers with user 7 and one with user 9 give two ConnectionLostHandle calls.
            var users = new HashSet<int>();
            foreach (var transfer in Net.FileTransfers.Values)
                users.Add(transfer.UserId);
            // The handlers run only after enumeration of FileTransfers has finished, even if they
            // change that collection.
            foreach (var userId in users)
                FileTransferViewer.ConnectionLostHandle(userId);
        }

        private void OnSuccessOperation(SuccessOperationType type, object[] args)
        {
            // BeginInvoke queues the whole switch on the application dispatcher and returns at
            // once. All UI work therefore runs on the dispatcher thread, and the raiser of the
            // event never waits.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (type)
                {
                    case SuccessOperationType.Signin:
                        // The result is null when args is empty or args[0] is not a SigninResult.
                        AppData.LoginData = args.Length > 0 ? args[0] as SigninResult : null;
                        LoginPage.Instance.Completed();
                        // 帐户的目录（AppPath.User）在 Completed → ShowSignin 中设置，快照的记录在它之后读入
                        StressChamberSnapshotConfig.Load();
                        // 重新登录：打开着的聊天室重新载入、重新进入原来的频道
                        ChamberManager.ReloadChamberDataContext();
                        ChamberManager.ReenterVirtualScene();
                        // ToList takes a snapshot of the open chambers, so ChamberDataList can
                        // change during re-entry without breaking the loop. Each chamber rejoins
                        // its channel with the saved password, or with null when ChamberChannels
                        // does not know the channel.
                        foreach (var cd in ChamberManager.ChamberDataList.Values.ToList())
                        {
                            Torridex.Service.Data.ChamberChannel saved;
                            Net.Current.EnterChamber(cd.Id, cd.ChannelId, ChamberChannelManager.GetInstance().ChamberChannels.TryGetValue(cd.ChannelId, out saved) ? saved.Password : null);
                            ChamberManager.ReenterChamberFinishHandle(cd);
                        }
                        break;
                    case SuccessOperationType.SigninFailed:
                        // args[0] is unboxed as a byte and then converted to the enum, because an
                        // unboxing cast needs the exact boxed type.
                        if ((Torridex.Service.Data.SigninResult)(byte)args[0] == Torridex.Service.Data.SigninResult.Kicked)
                        {
                            LoginPage.Instance.Kicked();
                        }
                        // The status text is the resource named SigninResult_ followed by the enum
                        // name, for example SigninResult_Kicked. It is also shown after Kicked()
                        // runs.
                        LoginPage.Instance.ShowStatus(StringResources.Instance.Find("SigninResult_" + (Torridex.Service.Data.SigninResult)(byte)args[0]));
                        LoginPage.Instance.EnableSubmit();
                        break;
                    case SuccessOperationType.ConnectFail:
                        // The same reply type means a refused registration while the register page
                        // is shown. Otherwise the start frame goes to the Offline page, and the
                        // login button is enabled again if the login page exists.
                        if (StartFrame.Instance.CurrentPage == StartFramePage.Register)
                        {
                            // The page is completed first. The refusal text is then queued on the
                            // register page's dispatcher, and only when args carries a code.
                            RegisterPage.Instance.Completed(false);
                            // 注册被拒：显示拒绝号的文字，没有文字时显示拒绝号
                            if (args.Length > 0)
                                RegisterPage.Instance.Dispatcher.BeginInvoke(new Action(() => MainWindow.Instance.ShowStatus(
                                    StringResources.Instance.Find("SystemMessage_" + ((uint)Torridex.Service.Data.ActionResultEnum.ACTION_RESULT_OK__MAP + ((string)args[0]).ToUInt32()))
                                    ?? StringResources.Instance.Info_Login_Failure + " " + args[0])));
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
                        // After signup only the new account's ID is known, so the account view
                        // holds nothing else. args[0] must be a boxed int.
                        AppData.PersonalData = new Torridex.Service.Data.AccountView() { ID = (int)args[0] };
                        RegisterPage.Instance.Completed(true);
                        break;
                    case SuccessOperationType.GetContactList:
                    case SuccessOperationType.GetContactStatus:
                    case SuccessOperationType.DeleteContact:
                    case SuccessOperationType.AddContact:
                        // 联系人树显示 Net 重建的分组（主页还没有载入时由它载入时显示）；黑名单从个人设置恢复
                        GlobalDataSingleton.GetInstance().ContactList.Where(c => AppData.PersonalSettings != null && AppData.PersonalSettings.ContactBlacklist.Contains(c.ID)).ToList().ForEach(c => c.UserStatus = Torridex.Service.Data.MessengerStatus.BlackList);
                        // Assigning ItemsSource again rebinds the tree to AppData.ContactList.
                        if (ContactListView.Instance != null)
                            ContactListView.Instance.ItemsSource = AppData.ContactList;
                        // 下线的联系人：与他的文件传输结束，与他的密钥交换作废
                        foreach (var contact in GlobalDataSingleton.GetInstance().ContactList.Where(c => c.ContactState == Torridex.Service.Data.ContactStatusEnum.Offline))
                        {
                            Net.Current.Remove(contact.ID);
                            // ConnectionLostHandle runs once per offline contact, and only when a
                            // transfer with that contact exists.
                            if (Net.FileTransfers.Values.Any(t => t.UserId == contact.ID))
                                FileTransferViewer.ConnectionLostHandle(contact.ID);
                        }
                        break;
                    // For our own profile, Waiters.Remove both clears the pending
                    // GetContactProfile entry and reports whether one existed. The personal
                    // profile therefore opens only when a request was waiting, and only once per
                    // request.
                    case SuccessOperationType.GetContactProfile:
                        // 别人的资料在 ContactProfile 中显示；自己的（登录时取得）由个人面板的头像在 ContactPersonalProfile 中打开，头像在它到达之前按下时到达后打开
                        if (((Torridex.Service.Data.Contact)args[0]).ID != LoginAccount.Instance.Id)
                            ContactProfile.Show((Torridex.Service.Data.Contact)args[0]);
                        else if (GlobalDataSingleton.GetInstance().Waiters.Remove(Torridex.Service.Data.MessageCode.GetContactProfile))
                            ContactPersonalProfile.Show();
                        break;
                    case SuccessOperationType.AddContactRequst:
                        // args[0] must be an AddContactData, or the cast throws inside the
                        // dispatcher callback.
                        AddContactConfirm.Show((Torridex.Service.Data.AddContactData)args[0]);
                        break;
                    case SuccessOperationType.ContactSearch:
                        // 找到的联系人进查找窗口的联系标签（展厅由展厅查找的回复填入）
                        if (ContactSearch.Instance != null)
                            ContactSearch.Instance.SetResult(((Torridex.Service.Data.ContactSearchResult)args[0]).ContactList.Select(c => new Torridex.Service.Data.ContactSearchResponse() { Id = c.ID, Name = c.Name, EmailAddress = c.EmailAddress }).ToList());
                        break;
                    case SuccessOperationType.GetChamberMessage:
                        // 打开着的聊天室直接显示，其余的先缓存，打开时补上
                        foreach (var chat in (List<Torridex.Service.Data.ChamberChat>)args[0])
                        {
                            // The text goes into Content and pictures are appended to Message in
                            // pairs. For example, C:\img\a.png adds C:\img\a and then .png.
                            var cmc = new ChatMessageContent() { Id = chat.UserId, Name = chat.Nickname, Content = chat.Message };
                            // 图片随消息显示：ChamberMessageHandler 按"路径、扩展名"两段认出图片
                            foreach (var picture in chat.Pictures ?? new List<string>())
                                cmc.Message.AddRange(new[] { Path.ChangeExtension(Path.GetFullPath(picture), null), Path.GetExtension(picture) });
                            // Chambers present in ChamberDataList show the message now. For any
                            // other chamber the message is cached and a notification is raised.
                            if (ChamberManager.ChamberDataList.ContainsKey(chat.ChamberId))
                                _chamberManager.SetChamberMessage(chat.ChamberId, chat.SendTime, cmc);
                            else
                            {
                                // The notification parts start with the text prefixed by <html/>,
                                // followed by one entry per picture; C:\img\a.png becomes
                                // C:\img\a__png.
                                _chamberManager.SetChamberMessageCache(chat.ChamberId, chat.SendTime, cmc);
                                // 提示中的图片：MainWindow.ShowMessage 把"路径__扩展名"分成路径与扩展名
                                ShowMessage(MessageHolderType.Chamber, chat.ChamberId, ChamberName(chat.ChamberId) ?? chat.Nickname, chat.UserId, new List<string> { "<html/>" + chat.Message }.Concat((chat.Pictures ?? new List<string>()).Select(p => Path.ChangeExtension(Path.GetFullPath(p), null) + "__" + Path.GetExtension(p).TrimStart('.'))).ToList());
                            }
                        }
                        break;
                    case SuccessOperationType.GetContactMessage:
                    case SuccessOperationType.GetStrangerMessage:
                        // 与对方的会话窗口开着时消息显示在窗口里；否则别人发来的消息提示为新消息。自己发出的（服务器的回执）只进开着的窗口
                        foreach (var chat in (List<Torridex.Service.Data.ContactChat>)args[0])
                        {
                            // 黑名单中的联系人发来的消息不显示、不提示
                            if (AppData.PersonalSettings != null && AppData.PersonalSettings.ContactBlacklist.Contains(chat.SenderId))
                                continue;
                            ContactContent cc;
                            // The other party is the receiver when the message is one of our own
                            // echoed back, otherwise the sender. For example, if we are 5 and send
                            // to 8, SenderId 5 gives contactId 8.
                            int contactId = chat.SenderId == LoginAccount.Instance.Id ? chat.ReceiverId : chat.SenderId;
                            Window window = ContactWindowManager.GetContactWindow(contactId, out cc);
                            // 时间标记与消息进会话窗口的接收队列：窗口开着时显示，否则暂存（打开时补上）并在联系人行上标出未读
                            var cmc = ContactMessage(chat, contactId, window != null || contactId == chat.SenderId ? ContactContent.MessageCacheQueue : null);
                            // A sender other than contactId means the message is ours, so it takes
                            // the text style from personal settings.
                            if (contactId != chat.SenderId && AppData.PersonalSettings != null)
                                cmc.TextContentStyle = AppData.PersonalSettings.MessageTextContentStyle;
                            // Only incoming messages get a notification, and only when their
                            // window is missing or not visible. For example, a message from
                            // contact 8 with no window open is queued and also announced.
                            if ((window == null || !window.IsVisible) && contactId == chat.SenderId)
                                ShowMessage(MessageHolderType.Contact, contactId, chat.Sender_NickName, chat.SenderId, cmc.Message);
                        }
                        break;
                    case SuccessOperationType.FileTransferRequest:
                        // 对方要发来的文件列入传输列表，由用户接收或拒绝
                        FileTransferViewer.Data.Add((FileTransferInfo)args[0]);
                        // The viewer is shown only if it is closed, so several requests add rows
                        // to one window.
                        FileTransferViewer.ShowIfClosed();
                        break;
                    case SuccessOperationType.SendMessageTimeOut:
                        // "对方不在线"显示在正在使用的会话窗口
                        foreach (var cc in ContactContent.InstanceList.Values)
                        {
                            // GetWindow returns null for content not hosted in a window. Only
                            // content inside the active window gets the prompt, so when no window
                            // is active nothing is shown.
                            if (Window.GetWindow(cc) != null && Window.GetWindow(cc).IsActive)
                                cc.Promote(((Torridex.Service.Data.ContactGetMessageObject)args[0]).PromoteMessage);
                        }
                        break;
                    // args[0] is the ChamberChannelMessage carrying the new channel id, and
                    // args[1] is the boxed chamber id.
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
                        // 不能进入：申请加入（换频道被拒时也是这个回复：申请换频道的那个聊天室，不再等着换频道）
                        var changing = ChamberChannelItem.ChangingChamberIdList.FirstOrDefault();
                        ChamberChannelItem.ChangingChamberIdList.Clear();
                        int[] entering;
                        // A false args[0] means entry was refused. A pending channel change takes
                        // precedence; otherwise the petition targets the first id of the waiting
                        // EnterChamber request. A true reply does nothing here.
                        if (!(bool)args[0] && changing != 0)
                            ChamberPetition.Show(new Torridex.Service.Data.ChamberView { ID = changing });
                        else if (!(bool)args[0] && GlobalDataSingleton.GetInstance().Waiters.TryGetValue(Torridex.Service.Data.MessageCode.EnterChamber, out entering))
                            ChamberPetition.Show(new Torridex.Service.Data.ChamberView { ID = entering[0] });
                        break;
                    case SuccessOperationType.GetChamberList:
                        if (MainPage.Instance != null)
                            MainPage.Instance.SetChamberList((List<Torridex.Service.Data.ChamberView>)args[0]);
                        break;
                    case SuccessOperationType.GetRecommendedChamberList:
                    case SuccessOperationType.GetChamberShowMessage:
                        // 推荐的聊天室（本地的频道表，按人数；服务器的展示信息带着聊天室的名字）
                        if (MainPage.Instance != null)
                        {
                            // For a ChamberShowMessage the as cast gives null, so ?? reads its
                            // RecommendedChamber list. Grouping by Id removes duplicates and keeps
                            // the first item's name and icon. A missing name becomes the id text,
                            // so id 42 with no name shows as 42.
                            var recommended = (args[0] as List<Torridex.Service.Data.RecommendedChamberView> ?? ((Torridex.Service.Data.ChamberShowMessage)args[0]).RecommendedChamber).GroupBy(r => r.Id).Select(g => new Torridex.Service.Data.ChamberView { ID = g.Key, Name = g.First().Name ?? g.Key.ToString(), Icon = g.First().Icon, ChamberStatus = Torridex.Service.Data.ChamberStatus.Active }).ToList();
                            // The id list follows the same order as the chamber list built above.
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
                        // Invitations and entries from outside carry the same message and share
                        // one handler.
                        var invitation = (Torridex.Service.Data.ChamberInvitationMessage)args[0];
                        _chamberManager.ChamberInvite(invitation.UserId, invitation.ChamberView, invitation.ChannelId, invitation.ChannelName);
                        break;
                    case SuccessOperationType.GetChamberProfile:
                        // 取来的展厅资料：查看、修改
                        ChamberProfile.Show((Torridex.Service.Data.ChamberView)args[0]);
                        break;
                    case SuccessOperationType.GetChamberCreator:
                        // 展厅资料中的创建者：名字（同创建时 SetCreator）
                        if (ChamberProfile.Instance != null && ChamberProfile.Instance.IsEditMode)
                            ChamberProfile.Instance.tCreator.Text = (string)args[1];
                        break;
                    case SuccessOperationType.GetChamberUserPortrait:
                        // 用户头像存入 LocalAvatar，各聊天室的用户行显示它
                        var portraitPath = Path.Combine(ApplicationManager.AppStore.LocalAvatar, args[0].ToString());
                        Directory.CreateDirectory(ApplicationManager.AppStore.LocalAvatar);
                        // 显示着的头像锁着这个文件：内容没有变时不重写
                        if (!File.Exists(portraitPath) || !File.ReadAllBytes(portraitPath).SequenceEqual((byte[])args[1]))
                            File.WriteAllBytes(portraitPath, (byte[])args[1]);
                        // Every matching user row in every open chamber gets the new path, so one
                        // reply updates all chambers.
                        foreach (var cd in ChamberManager.ChamberDataList.Values)
                            foreach (var user in cd.UserViewerSource.Where(u => u.ID == (int)args[0]))
                                user.Portrait = portraitPath;
                        break;
                    case SuccessOperationType.GetSystemTime:
                        // 服务器时间与本机时间之差
                        AppData.SystemTimeSpan = (DateTime)args[0] - DateTime.Now;
                        break;
                    case SuccessOperationType.RecordingGold:
                        Confirmer.Show("金币：" + args[0], ConfirmerMode.SingleButton);
                        break;
                    case SuccessOperationType.GetGalleryElements:
                        // 图厅元素是当前聊天室当前频道的
                        ChamberManager.SetGalleryPictures(GlobalDataSingleton.GetInstance().CurrentChamber.Id, GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId, (List<Torridex.Service.Data.SpecialGallery>)args[0]);
                        break;
                    case SuccessOperationType.UpdateGalleryElements:
                        // 图厅有更新：重读当前频道的图厅
                        Net.Current.GetGalleryElements(GlobalDataSingleton.GetInstance().CurrentChamber.Id, GlobalDataSingleton.GetInstance().CurrentChamber.ChannelId);
                        break;
                    case SuccessOperationType.FinishShareEmbeddedMedia:
                        // Replies for chambers that are no longer open are dropped.
                        if (ChamberManager.ChamberDataList.ContainsKey((int)args[0]))
                            ChamberManager.FinishShareEmbeddedMediaHandle((int)args[0]);
                        break;
                    case SuccessOperationType.ShareGalleryEmbeddedMedia:
                        // Six positional args: four boxed ints, a long and a bool. Any other boxed
                        // type makes the cast throw.
                        ChamberManager.ShareGalleryEmbeddedMediaHandle((int)args[0], (int)args[1], (int)args[2], (int)args[3], (long)args[4], (bool)args[5]);
                        break;
                    case SuccessOperationType.SendActorBehavior:
                        // 别人的移动与动作：聊天室窗口的场景里那个人的角色
                        if (ChamberManager.ChamberWindowList.ContainsKey((int)args[0]))
                            _chamberManager.SetOnlinerMovement((int)args[0], (int)args[1], (CharactarBehavior)args[2], (Torridex.Service.Data.Float3)args[3], (Torridex.Service.Data.Float3?)args[4]);
                        break;
                    case SuccessOperationType.UpdateAvatar:
                        // 自己的新形象（形象编辑器确定的）换到打开的聊天室中
                        if ((bool)args[0] && ChamberPersonalProfile.Instance != null)
                        {
                            // The keys are copied into a new list, so the loop does not enumerate
                            // ChamberDataList while the updates run.
                            foreach (var chamberId in new List<int>(ChamberManager.ChamberDataList.Keys))
                            {
                                _chamberManager.UpdateAvatar(chamberId, LoginAccount.Instance.Id, ChamberPersonalProfile.Instance.Avatar);
                                ChamberClearWindow window;
                                // The renderer is updated only once its Engine exists; chambers
                                // with no window get only the data update.
                                if (ChamberManager.ChamberWindowList.TryGetValue(chamberId, out window) && window.Renderer.Engine != null)
                                    window.Renderer.UpdateAvatar(LoginAccount.Instance.Id, ChamberPersonalProfile.Instance.Avatar);
                            }
                        }
                        break;
                    case SuccessOperationType.SetGalleryAll:
                        // 全部相框锁定、解锁或清除（当前聊天室）
                        ChamberClearWindow current;
                        // Nothing happens when the current chamber has no window or its renderer
                        // has no engine yet.
                        if (ChamberManager.ChamberWindowList.TryGetValue(GlobalDataSingleton.GetInstance().CurrentChamber.Id, out current) && current.Renderer.Engine != null)
                            current.Renderer.SetGalleryAll((PictureFrameState)args[0]);
                        break;
                }
            }));
        }

        /// <summary>
        /// 与 contactId 的一条消息（带着收到的图片）；queue 不为 null 时时间标记与消息进这个接收队列。
        /// </summary>
        internal static ChatMessageContent ContactMessage(Torridex.Service.Data.ContactChat chat, int contactId, Queue<Tuple<int, DateTime, ChatMessageContent, List<string>>> queue)
        {
            // A null nickname becomes empty. Each picture appends a <img/> marker followed by its
            // full path, so Message alternates between marker and path.
            var cmc = new ChatMessageContent() { Id = chat.SenderId, Name = chat.Sender_NickName ?? string.Empty, Content = chat.Content };
            foreach (var picture in chat.Pictures ?? new List<string>())
            {
                cmc.Message.Add("<img/>");
                cmc.Message.Add(System.IO.Path.GetFullPath(picture));
            }
            if (queue != null)
            {
                // Each message adds two entries keyed by contactId and ChatTime: first a time
                // stamp with no content, then the message itself with no text list.
                queue.Enqueue(new Tuple<int, DateTime, ChatMessageContent, List<string>>(contactId, chat.ChatTime, null, new List<string> { chat.ChatTime.ToIsoString() }));
                queue.Enqueue(new Tuple<int, DateTime, ChatMessageContent, List<string>>(contactId, chat.ChatTime, cmc, null));
            }
            return cmc;
        }

        /// <summary>
        /// 新消息的提示（托盘气球、消息列表、图标闪烁）。ShowMessage 读的是消息段的 JSON 列表：聊天室的文字整段作为一个 "&lt;html/&gt;" 段，联系人的消息按它的各段。
        /// </summary>
        private static void ShowMessage(MessageHolderType type, int id, string name, int memberId, List<string> parts)
        {
            // 提示音（个人设置可分别关闭联系人、聊舱消息的提示音）
            Graphics.AudioManager.Singleton.uiSoundSound((type == MessageHolderType.Contact ? Sounds.Message : Sounds.ChamberMessage).ToString());
            // 闪烁的托盘图标：联系人的消息用其头像，聊舱的消息用聊舱图标
            MainWindow.Instance.Dispatcher.Invoke(new Action(() =>
            {
                if (type == MessageHolderType.Contact)
                    MainWindow.Instance.SetContactTaskbarIcon(memberId);
                else
                    MainWindow.Instance.SetChamberTaskbarIcon();
            }));
            // The parts are stored as a JSON array string, which Json.Deserialize<List<string>>
            // can read back.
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
            // tip.Summary serves as the message code, so the status bar shows that code's resource
            // text, or nothing when the resource is missing.
            OnSystemMessage(tip.Summary, null);
            // 通知栏提示记为未看的系统通知：托盘图标闪烁，单击时在通知窗口中显示（MainWindow.ShowLatestMessages）
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The notice uses the same resource text, or the tip's title when the resource is
                // missing.
                ChatFrame.Current.NoticeMessages.Add(new ContentList { new TextBlock() { Text = StringResources.Instance.Find("SystemMessage_" + tip.Summary) ?? tip.Title } });
                ChatFrame.Current.ChatPanel.ButtonNotice.Visibility = Visibility.Visible;
                MainWindow.Instance.MessageNotifyTimer.Start();
            }));
        }
    }
}
