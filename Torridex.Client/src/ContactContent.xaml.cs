/*
 * Shows a chat panel for one contact and routes that contact's incoming messages into it. The
 * constructor hands the panel's controls to a ChatInterfaceHandler, and the handler's send event
 * posts through Net.Current. Incoming items wait in the static MessageCacheQueue, which a
 * background thread started by the static constructor drains on the UI thread. An item goes to the
 * panel registered in InstanceList when that panel's window is shown; otherwise it is stored in
 * HistoryCache as a "key;isoTime;data" string and the contact row gets an unread mark. Assigning
 * Contact replays and removes that contact's cached strings, and LoadContent and UnloadContent
 * attach and detach the hosting ThemeWindow.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using Torridex.Renderer;
using Torridex.Service.Data;
using System.Windows.Interop;
using Torridex.Zdh;

namespace Torridex.Client {
    /// <summary>
    /// 会话窗口内容。
    /// </summary>
    public partial class ContactContent : UserControl, IWindowContent {
        private Contact _contact;
        /// <summary>
        /// Set by LoadContent when the parent is a ThemeWindow and cleared by UnloadContent; the
        /// title, close and focus steps check it for null, so they do nothing while the panel is
        /// detached.
        /// </summary>
        private ThemeWindow _host;
        /// <summary>
        /// Created once in the constructor; the Contact setter and LoadContent keep its ContactData
        /// and Host in step with this panel.
        /// </summary>
        private ChatInterfaceHandler _chatInterfaceHandler;

        public ChatInterfaceHandler ChatInterfaceHandler
        {
            get
            {
                return _chatInterfaceHandler;
            }
        }


        public Contact Contact
        {
            get
            {
                return _contact;
            }
            // The handler receives the contact even when it is null, while title and layout
            // updates only happen for a non-null value.
            set
            {
                _contact = value;

                // Cached strings are matched by the prefix "ID;", so for ID 4 the entry "4;t;d" is
                // replayed but "42;t;d" is not, because the semicolon ends the key.
                if (value != null) {
                    if (_host != null)
                        _host.Title = String.Format("{0} {1}", _contact.Name, _contact.EndPoint == null ? null : _contact.EndPoint.Address);
                    this.LayoutWindow();
                    // 窗口未打开时暂存的消息
                    foreach (var item in HistoryCache.FindAll(h => h.StartsWith(value.ID + ";"))) {
                        // Each cached string splits into key, ISO time and message data; the data
                        // is decoded as base64, which never contains a semicolon, so it stays
                        // whole in parts[2].
                        var parts = item.Split(';');
                        var cmc = ChatMessageContent.FromBytes(Convert.FromBase64String(parts[2]));
                        // A time marker goes into the live view before each replayed message, so
                        // every cached message keeps its own time.
                        SetChatTime(parts[1].ToDateTime());
                        AppendToHistory(cmc);
                        Append(cmc);
                        // FindAll returns a separate list, so removing entries from HistoryCache
                        // inside this loop does not disturb the enumeration.
                        HistoryCache.Remove(item);
                    }
                }

                _chatInterfaceHandler.ContactData = _contact;
            }
        }

        /// <summary>
        /// Items are contact key, time, message and extra strings; a null message means a time
        /// marker whose time sits in the first string.
        /// </summary>
        public static Queue<Tuple<int, DateTime, ChatMessageContent, List<string>>> MessageCacheQueue = new Queue<Tuple<int, DateTime, ChatMessageContent, List<string>>>();
        /// <summary>
        /// [ID, ContactContent]
        /// </summary>
        public static Dictionary<int, ContactContent> InstanceList = new Dictionary<int, ContactContent>();

        /// <summary>
        /// 没有打开会话窗口的联系人的消息，每条为 "联系人号;ISO 时间;消息数据"。
        /// </summary>
        public static List<string> HistoryCache = new List<string>();

        /// <summary>
        /// A static constructor runs once per type, so one drain thread is started per process; as
        /// a background thread it does not keep the process alive after the last foreground thread
        /// ends.
        /// </summary>
        static ContactContent() {
            new Thread(MessageCacheQueueHandle) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 初始化一个新的会话窗口内容。
        /// </summary>
        public ContactContent() {
            InitializeComponent();
            LayoutRoot.Focusable = true;
            InitializeDrop();

            // Control references and the send subscription are all set before Initialize is
            // called, so they are in place when it runs.
            _chatInterfaceHandler = new ChatInterfaceHandler();
            _chatInterfaceHandler.ChatInterface = this;
            _chatInterfaceHandler.ButtonSend = ButtonSend;
            _chatInterfaceHandler.ButtonFont = ButtonFont;
            _chatInterfaceHandler.ButtonEmotion = ButtonEmotion;
            _chatInterfaceHandler.ButtonImage = ButtonImage;
            _chatInterfaceHandler.MessageViewer = MessageViewer;
            _chatInterfaceHandler.MessageEditor = MessageEditor;
            _chatInterfaceHandler.MessageHistory = MessageHistory;
            _chatInterfaceHandler.HistoryPanel = HistoryPanel;
            _chatInterfaceHandler.ButtonHistory = ButtonHistory;
            _chatInterfaceHandler.ButtonSearchDate = MessageHistoryPanel.ButtonSearchDate;
            _chatInterfaceHandler.TextBlockDate = MessageHistoryPanel.TextBlockDate;
            _chatInterfaceHandler.ButtonHistoryPagePrevious = MessageHistoryPanel.ButtonHistoryPagePrevious;
            _chatInterfaceHandler.ButtonHistoryPageNext = MessageHistoryPanel.ButtonHistoryPageNext;
            _chatInterfaceHandler.ButtonHistoryPageBegin = MessageHistoryPanel.ButtonHistoryPageBegin;
            _chatInterfaceHandler.ButtonHistoryPageEnd = MessageHistoryPanel.ButtonHistoryPageEnd;
            _chatInterfaceHandler.TextBoxHistoryPageIndex = MessageHistoryPanel.TextBoxHistoryPageIndex;
            _chatInterfaceHandler.TextBlockHistoryPageCount = MessageHistoryPanel.TextBlockHistoryPageCount;
            _chatInterfaceHandler.ProcessSendMessage += _chatInterfaceHandler_ProcessSendMessage;
            _chatInterfaceHandler.Initialize();
            // A missing settings object leaves the crypto button unchecked instead of throwing.
            ButtonCrypto.IsChecked = AppData.PersonalSettings != null && AppData.PersonalSettings.CryptoMessage;

            MessageEditor.AcceptsReturn = true;

            // LayoutWindow runs again on Loaded, and editor focus is set from there.
            Loaded += new RoutedEventHandler(ContactContent_Loaded);
        }

        #region 文件拖放

        /// <summary>
        /// 处理点击头像的事件。
        /// </summary>
        private void ButtonPortrait_Click(object sender, RoutedEventArgs e) {
            MainWindow.Instance.JumpContactProfile(_contact);
        }

        /// <summary>
        /// 初始化拖放功能。
        /// </summary>
        private void InitializeDrop() {
            MessageEditor.AllowDrop = true;
            // 编辑框自己的 DragOver 拒绝文件（不是可粘贴的格式）并标为已处理，所以在 Preview 阶段接受
            MessageEditor.PreviewDragOver += DragOverHandler;
            MessageEditor.Drop += DropHandler;
        }

        private void DragOverHandler(object sender, DragEventArgs e) {
            if (MessageEditor.AllowDrop)
                e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        /// <summary>
        /// Dropped files are handed on as image sources; a drop without file data passes null to
        /// the handler.
        /// </summary>
        private void DropHandler(object sender, DragEventArgs e) {
            if (MessageEditor.AllowDrop) {
                string[] filenames = e.Data.GetData(DataFormats.FileDrop) as string[];
                _chatInterfaceHandler.PostInterface_SendImageBySourceFile(filenames);
                e.Handled = true;
                // Focus returns to the editor so typing can continue after the drop.
                MessageEditor.Focus();
            }
        }
        #endregion

        /// <summary>
        /// 发送一条消息。
        /// </summary>
        private void _chatInterfaceHandler_ProcessSendMessage(object sender, ProcessSendMessageEventArgs e) {
            // Messages over 50000 characters are dropped without notice.
            if (e.Cmc.Content.Length > 50000) {
                return;
            }

            // 加密聊天关闭时名字与文字不另加密（服务器的回执、转发仍按会话密钥加密，见 SendContactMessageHandle）
            Net.Current.SendContactMessage(_contact.ID, e.SendTime, e.Cmc, e.Pictures, AppData.PersonalSettings != null && AppData.PersonalSettings.CryptoMessage);
        }

        /// <summary>
        /// Runs forever, draining the queue and then sleeping 1 ms per pass, so it needs a
        /// dedicated thread.
        /// </summary>
        public static void MessageCacheQueueHandle() {
            // A pass makes one Invoke call only when items are waiting and an Application exists;
            // before the application starts or after it ends, the loop just sleeps.
            while (true) {
                // 队列与窗口都在界面线程上处理
                if (MessageCacheQueue.Count > 0 && Application.Current != null)
                Application.Current.Dispatcher.Invoke(new Action(() => {
                // One Invoke drains everything queued so far, so items are handled in arrival
                // order on the UI thread.
                while (MessageCacheQueue.Count > 0) {
                    // The head is only peeked at first, because the branch for contacts without a
                    // panel dequeues it after caching.
                    var next = MessageCacheQueue.Peek();
                    // Messages for contacts without an open panel go to the history cache as
                    // "key;isoTime;data" and are removed from the queue.
                    // 陌生人（不在联系人表中，如窗口开着时被删除的联系人）的消息暂存
                    if (InstanceList.ContainsKey(next.Item1) && MainWindow.Instance.ContactDictionary.ContainsKey(next.Item1)) {
                        // A null message is a time marker: its time string sits in Item4[0] and is
                        // written to the open panel's live view only.
                        if (next.Item3 == null) {
                            var item = MessageCacheQueue.Dequeue();
                            InstanceList[item.Item1].SetChatTime(item.Item4[0].ToDateTime());
                        }
                        else {
                            var item = MessageCacheQueue.Dequeue();
                            if (item.Item3 == null) continue;
                            ContactItem cont;
                            // An existing contact row is marked unread as soon as the message
                            // arrives; the mark is cleared again below if the panel's window is
                            // active.
                            if (ContactWindowManager.ExsitWindow(MainWindow.Instance.ContactDictionary[item.Item1], out cont)) {
                                if (cont != null) SetUnreadMark(item.Item1, true);
                            }
                            // Messages for a shown window go to both the history and the live
                            // view; otherwise they are cached in the same format as above.
                            if (ContactWindowManager.ExsitWindow(MainWindow.Instance.ContactDictionary[item.Item1])) {
                                System.Diagnostics.Debug.WriteLine(MainWindow.Instance.ContactDictionary[item.Item1].ID + " 添加");
                                // A shown window receives the message in both the history list and
                                // the live view, matching the replay done by the Contact setter.
                                InstanceList[item.Item1].AppendToHistory(item.Item3);
                                InstanceList[item.Item1].Append(item.Item3);
                                if (Window.GetWindow(InstanceList[item.Item1]).IsActive) SetUnreadMark(item.Item1, false);
                            }
                            else {
                                System.Diagnostics.Debug.WriteLine(MainWindow.Instance.ContactDictionary[item.Item1].ID + " 暂存");
                                // Example: a message for contact 7 becomes "7;isoTime;data" and is
                                // replayed when a panel for 7 later gets its Contact set.
                                if (item.Item3 != null) HistoryCache.Add(item.Item1 + ";" + item.Item2.ToIsoString() + ";" + item.Item3.ToDataString());
                            }
                        }
                    }
                    else {
                        // Time markers for contacts without a panel are discarded here; only real
                        // messages are cached and flagged unread.
                        if(next.Item3 != null) HistoryCache.Add(next.Item1 + ";" + next.Item2.ToIsoString() + ";" + next.Item3.ToDataString());
                        if(next.Item3 != null) SetUnreadMark(next.Item1, true);
                        MessageCacheQueue.Dequeue();
                    }
                }
                }));
                // The 1 ms sleep keeps the polling loop from spinning a core while the queue is
                // empty.
                Thread.Sleep(1);
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e) {
            if (_host != null)
                _host.Close();
        }

        private void ContactContent_Loaded(object sender, RoutedEventArgs e) {
            LayoutWindow();
            // Focus is applied at background priority after loading, and only if this panel is
            // still the shown content.
            Dispatcher.Invoke(DispatcherPriority.Background, 
                new Action(delegate { 
                    if(_host != null) {
                        MessageEditor.Focus();
                    }
                }));
        }

        /// <summary>
        /// 根据上下文调整窗口布局。
        /// </summary>
        private void LayoutWindow() {
            var preview = ProfilePanel;
            var viewerPanel = ViewerPanel;
            var root = LayoutRoot;

            // The profile panel is always collapsed first, so the else branch always runs: the
            // viewer spans all three columns and two rows.
            preview.Visibility = Visibility.Collapsed;
            if(preview.Visibility == Visibility.Visible) {
                // With the profile shown, columns 0 and 2 split the star space 4:11, so 300 px of
                // star width gives 80 px and 220 px.
                root.ColumnDefinitions[0].Width = new GridLength(4, GridUnitType.Star);
                root.ColumnDefinitions[2].Width = new GridLength(11, GridUnitType.Star);
                Grid.SetRowSpan(viewerPanel, 1);
                Grid.SetColumnSpan(viewerPanel, 1);
            }
            else {
                // A zero-star width leaves column 0 no space, and column 2 takes all of the star
                // width.
                root.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                root.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                Grid.SetRowSpan(viewerPanel, 2);
                Grid.SetColumnSpan(viewerPanel, 3);
            }
        }

        /// <summary>
        /// 内容窗口状态已更改。
        /// </summary>
        private void StateChangedHandle(object sender, EventArgs e) {
        }

        /// <summary>
        /// 内容窗口被激活。
        /// </summary>
        private void ActivatedHandle(object sender, EventArgs e) {
            // Activating the host window counts as reading the chat, so its unread mark is
            // removed.
            if (_contact != null)
                SetUnreadMark(_contact.ID, false);
        }

        /// <summary>
        /// 有未读消息的联系人（号码）。
        /// </summary>
        internal static readonly HashSet<int> UnreadContacts = new HashSet<int>();

        /// <summary>
        /// 联系人行上的未读标记：有新消息时显示，会话窗口被看到时去掉。
        /// </summary>
        internal static void SetUnreadMark(int id, bool unread) {
            Contact contact;
            ContactItem cont;
            // 记下未读的联系人：联系人树重建（或还没有载入）时，行载入后再标出
            if (unread) UnreadContacts.Add(id); else UnreadContacts.Remove(id);
            // An ID missing from ContactDictionary is still recorded in UnreadContacts, but there
            // is no row to draw the mark on.
            if (!MainWindow.Instance.ContactDictionary.TryGetValue(id, out contact))
                return;
            ContactWindowManager.ExsitWindow(contact, out cont);
            if (cont == null)
                return;
            // 状态图标的绑定（若有）记在 Tag 中，去掉标记时恢复
            if (unread) {
                // The original state is saved only on the first mark; once Source is overwritten
                // the binding is gone, and a second save would replace it with an empty string.
                if (cont.ImageStatus.Tag == null)
                    cont.ImageStatus.Tag = (object)System.Windows.Data.BindingOperations.GetBindingBase(cont.ImageStatus, Image.SourceProperty) ?? string.Empty;
                cont.ImageStatus.Source = ThemeResourceManager.Current.FindResource("chat32x32") as System.Windows.Media.ImageSource;
            }
            // 标过的行才恢复：没有标记时状态图标的绑定还在
            else if (cont.ImageStatus.Tag != null) {
                // ClearValue drops the chat icon before any saved binding is set back.
                cont.ImageStatus.ClearValue(Image.SourceProperty);
                if (cont.ImageStatus.Tag is System.Windows.Data.BindingBase)
                    cont.ImageStatus.SetBinding(Image.SourceProperty, (System.Windows.Data.BindingBase)cont.ImageStatus.Tag);
            }
        }

        /// <summary>
        /// 在消息框中显示一行提示（如"对方不在线"）。
        /// </summary>
        public void Promote(string text) {
            // The line break puts the notice on its own line after the existing content.
            MessageViewer.Add(new System.Windows.Documents.LineBreak());
            MessageViewer.Add(new System.Windows.Documents.Run(text));
            MessageViewer.ScrollToEnd();
        }

        /// <summary>
        /// 加密聊天：记下设置；打开时与对方交换密钥。
        /// </summary>
        private void ButtonCrypto_Click(object sender, RoutedEventArgs e) {
            // The setting is shared, so later sends from any panel read the new value.
            AppData.PersonalSettings.CryptoMessage = ButtonCrypto.IsChecked == true;
            // The setting is saved only while an account is logged in, to that account's settings
            // path.
            if (Manager.m.HasLoginAccount)
                AppData.PersonalSettings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
            // Keys are exchanged only when encryption is switched on and a contact is assigned;
            // switching it off sends nothing.
            if (AppData.PersonalSettings.CryptoMessage && _contact != null)
                Net.Current.CreateCryptography(_contact.ID);
        }

        /// <summary>
        /// 把一条消息添加至聊天记录。
        /// </summary>
        public void AppendToHistory(ChatMessageContent cmc) {
            MessageHistory.AppendMessage(cmc);
            MessageHistory.ScrollToEnd();
        }

        public void Append(ChatMessageContent cmc) {
            MessageViewer.AppendMessage(cmc);
            MessageViewer.ScrollToEnd();
        }

        public void SetChatTime(DateTime time) {
            // Time markers go to the live view only; the history list receives just the messages.
            MessageViewer.AppendTime(time);
        }
        


        #region IWindowContent 成员

        public void LoadContent() {
            // A parent other than a ThemeWindow leaves _host null, so the sizing and the Activated
            // hook below are skipped.
            _host = Parent as ThemeWindow;
            _chatInterfaceHandler.Host = _host;
            if (_host != null) {
                // 窗口按内容定大小时，空的消息框会收得很小
                _host.SizeToContent = SizeToContent.Manual;
                // A fixed 560 by 520 size replaces sizing to content.
                _host.Width = 560;
                _host.Height = 520;
                _host.Activated += ActivatedHandle;
            }
            LayoutWindow();
        }

        public void UnloadContent() {
            _host = null;
            // The reference check stops a replaced panel from removing its successor: if an older
            // panel for contact 5 unloads after a newer one has registered, the newer entry stays.
            if (_contact != null && InstanceList.ContainsKey(_contact.ID) && InstanceList[_contact.ID] == this)
                InstanceList.Remove(_contact.ID);
        }

        #endregion
    }
}
