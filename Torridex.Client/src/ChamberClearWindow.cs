/*
 * Sets up the chamber window: chat messages, channel and user lists, the chamber menu and sending
 * chat text, with the 3D scene added by InitializeRoom. ChamberStructureManager groups two parts.
 * ChamberCore holds the window's ChamberData and raises the moved, role and channel events.
 * ChamberMessageArea fills ChamberDataContexts with messages grouped by sender and type.
 * ChamberCore.SetDataContext attaches a ChamberData and sets the window's DataContext, which
 * triggers the handlers that rebind the lists and join the scene; messages, including the user's
 * own, appear only through the shared message collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天室窗口（ChamberManager.Generate 打开，按聊天室号登记在 ChamberWindowList）。
    /// </summary>
    public partial class ChamberClearWindow : ThemeWindow
    {
        /// <summary>
        /// Order matters here. ChamberView is read by InitializeRoom and by the title, and
        /// ChamberStructureManager must exist before InitializeRoom and the bindings below use its
        /// core and contexts.
        /// </summary>
        public ChamberClearWindow(ChamberView chamberView, ChamberManager chamberManager)
        {
            ChamberView = chamberView;
            ChamberManager = chamberManager;
            // 3D 房间是原生子窗口，窗口不能是分层（透明）的
            AllowsTransparency = false;
            InitializeComponent();
            Title = chamberView.Name;
            ChamberStructureManager = new ChamberStructureManager(this);
            InitializeRoom();
            ItemsControlMessages.ItemsSource = ChamberStructureManager.ChamberDataContexts.ChatMessageManager;
            // Any change to the message groups scrolls to the bottom, clearing included.
            ChamberStructureManager.ChamberDataContexts.ChatMessageManager.CollectionChanged += (sender, e) => ScrollViewerMessages.ScrollToEnd();
            ChamberStructureManager.ChamberCore.ChannelChanged += () => ListBoxChannels.Items.Refresh();
            ChamberStructureManager.ChamberCore.ChamberRoleUpdated += () => ListBoxUsers.Items.Refresh();
            DataContextChanged += ChamberClearWindow_DataContextChanged;
            // 关闭窗口即离开聊天室
            Closed += (sender, e) => ChamberManager.LeaveChamber(ChamberView.ID, false);
        }

        void ChamberClearWindow_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The lists are not bound here but only when ChamberWindowItemSourceUpdated next
            // fires.
            ChamberData cd = (ChamberData)e.NewValue;
            // 频道、用户列表整体换过：重新绑定
            cd.PrivateEventHandler.ChamberWindowItemSourceUpdated += () => { ListBoxChannels.ItemsSource = cd.ChannelViewerSource; ListBoxUsers.ItemsSource = cd.UserViewerSource; };
            cd.PrivateEventHandler.ChamberViewWindowItemSourceUpdated += () => Title = ChamberView.Name;
        }

        private void ButtonSend_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Empty text is not sent, and the box is cleared only after a send.
            if (string.IsNullOrEmpty(TextBoxInput.Text))
                return;
            // 自己的消息由服务器转回（CHAMBER_CHAT），那时显示
            Net.Current.SendChamberMessage(ChamberView.ID, DateTime.Now, new ChatMessageContent { Id = LoginAccount.Instance.Id, Name = Cache.Retention.ChamberUser.Name ?? LoginAccount.Instance.NickName ?? LoginAccount.Instance.LoginName, Content = TextBoxInput.Text, ChatType = MessageHolderType.Chamber }, ChamberPermissiblePlaceElement.None);
            TextBoxInput.Clear();
        }

        private void TextBoxInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter sends through the same handler, since KeyEventArgs is a RoutedEventArgs; the
            // key event is not marked handled.
            if (e.Key == System.Windows.Input.Key.Enter)
                ButtonSend_Click(sender, e);
        }

        private void ButtonChamberMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // 申请与黑名单只给拥有者
            bool owner;
            // A chamber missing from OwnerChambers counts as not owned, which disables the menu
            // item.
            MenuChamberUserManager.IsEnabled = Cache.Chamber.OwnerChambers.TryGetValue(ChamberView.ID, out owner) && owner;
            ButtonChamberMenu.ContextMenu.PlacementTarget = ButtonChamberMenu;
            ButtonChamberMenu.ContextMenu.IsOpen = true;
        }

        private void MenuInvite_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // 选中的联系人各收到一个进入本频道的邀请
            Torridex.Service.Data.ChamberChannel channel = ChamberManager.GetEnteredChamberChannel(ChamberStructureManager.ChamberCore.DataContext);
            // The channel is looked up once, before the dialog opens. The result is treated as a
            // List<object> of Contact, and each contact gets the current ChannelId plus the
            // channel name, or null when no channel was found.
            ContactSelector.Show(result =>
            {
                foreach (Contact contact in (List<object>)result)
                    Net.Current.ChamberInvite(contact.ID, ChamberView, ChamberStructureManager.ChamberCore.DataContext.ChannelId, channel == null ? null : channel.Name);
            }, this);
        }

        private void MenuChamberUserManager_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ChamberUserManager.Show(ChamberView.ID);
        }

        private void MenuChamberProfile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // 回复（GetChamberProfile）打开资料
            Net.Current.GetChamberProfile(ChamberView.ID);
        }

        public ChamberView ChamberView { get; private set; }

        public ChamberManager ChamberManager { get; private set; }

        public ChamberStructureManager ChamberStructureManager { get; private set; }
    }

    /// <summary>
    /// 聊天室窗口的各部分：核心（数据上下文与事件）、消息区、消息的数据。
    /// </summary>
    public class ChamberStructureManager
    {
        /// <summary>
        /// All three share one core and one set of contexts: the message area reads messages from
        /// the core's DataContext and writes groups into the contexts.
        /// </summary>
        public ChamberStructureManager(ChamberClearWindow window)
        {
            ChamberCore = new ChamberCore(window);
            ChamberDataContexts = new ChamberDataContexts();
            ChamberMessageArea = new ChamberMessageArea(ChamberCore, ChamberDataContexts);
        }

        public ChamberCore ChamberCore { get; private set; }

        public ChamberMessageArea ChamberMessageArea { get; private set; }

        public ChamberDataContexts ChamberDataContexts { get; private set; }

        /// <summary>
        /// 聊天室成员的身份改变：按 cv 中的成员更新窗口中的成员。
        /// </summary>
        public void SetChamberUsers(ChamberView cv)
        {
            var cd = ChamberCore.DataContext;
            if (cd == null || cd.UserViewerSource == null)
                return;
            // Only the Role of users already shown is changed, and every shown entry with a
            // matching ID is updated. Users in cv that are not shown are ignored, and no user is
            // added or removed.
            foreach (ChamberUserView user in cv.Users)
            {
                foreach (ChamberUserView shown in cd.UserViewerSource.Where(u => u.ID == user.ID))
                    shown.Role = user.Role;
            }
        }
    }

    /// <summary>
    /// 聊天室窗口的数据上下文及其事件。
    /// </summary>
    public class ChamberCore
    {
        private readonly ChamberClearWindow _window;

        public ChamberCore(ChamberClearWindow window)
        {
            _window = window;
        }

        public ChamberData DataContext { get; private set; }

        /// <summary>
        /// 上次所在的频道。
        /// </summary>
        public int LastChannelID { get; set; }

        public event Action<int> ChamberMoved;
        public event Action ChamberRoleUpdated;
        public event Action ChannelChanged;

        public void SetDataContext(ChamberData cd)
        {
            // The window's DataContext is set last, so by the time its DataContextChanged handlers
            // run, DataContext here and both event handlers already point at this window.
            DataContext = cd;
            cd.PublicEventHandler.Publishercw = _window;
            cd.PrivateEventHandler.Subscribercw = _window;
            _window.DataContext = cd;
        }

        /// <summary>
        /// 用户移动了（其位置在 ChamberData.CharactarControl）。
        /// </summary>
        public void UpdateChamberMoveHandle(int userId)
        {
            // Copying the delegate to a local first means that a handler removed between the check
            // and the call cannot cause a null call.
            var handler = ChamberMoved;
            if (handler != null)
                handler(userId);
        }

        public void UpdateChamberRoleHandle()
        {
            var handler = ChamberRoleUpdated;
            if (handler != null)
                handler();
        }

        public void ChannelChangeEventHander()
        {
            var handler = ChannelChanged;
            if (handler != null)
                handler();
        }
    }

    /// <summary>
    /// 聊天室窗口的消息区：显示数据上下文中的消息。
    /// </summary>
    public class ChamberMessageArea
    {
        private readonly ChamberCore _core;
        private readonly ChamberDataContexts _contexts;

        public ChamberMessageArea(ChamberCore core, ChamberDataContexts contexts)
        {
            _core = core;
            _contexts = contexts;
        }

        public void DisposeIsolatedChatMessage()
        {
            _contexts.ChatMessageManager.Clear();
        }

        /// <summary>
        /// 按时间放入数据上下文中的消息；连续的同种、同一发送者的消息放在一组。
        /// </summary>
        public void SetIsolatedChatMessage()
        {
            if (_core.DataContext == null)
                return;
            // Messages are appended in ascending key order without clearing first, so calling this
            // again repeats them unless DisposeIsolatedChatMessage runs before it.
            foreach (ChatMessageContent cmc in _core.DataContext.ChatMessages.OrderBy(m => m.Key).Select(m => m.Value))
            {
                var last = _contexts.ChatMessageManager.LastOrDefault();
                // A new group starts when the type or the sender ID differs from the last message
                // of the last group, and that group may already have been there before this call.
                // Example: A and B from user 1, then C from user 2, all of one type, give the
                // groups [A, B] and [C]. A group is never empty, so Last() always finds an item.
                if (last == null || last.ChatMessageContents.Last().ChatType != cmc.ChatType || last.ChatMessageContents.Last().Id != cmc.Id)
                {
                    last = new ChatMessageContentManager();
                    _contexts.ChatMessageManager.Add(last);
                }
                last.AddChatMessageContent(cmc);
            }
        }
    }

    public class ChamberDataContexts
    {
        public ObservableCollection<ChatMessageContentManager> ChatMessageManager { get; } = new ObservableCollection<ChatMessageContentManager>();
    }

    /// <summary>
    /// 一组连续的消息（同种、同一发送者）。
    /// </summary>
    public class ChatMessageContentManager
    {
        public ObservableCollection<ChatMessageContent> ChatMessageContents { get; } = new ObservableCollection<ChatMessageContent>();

        public void AddChatMessageContent(ChatMessageContent cmc)
        {
            ChatMessageContents.Add(cmc);
        }
    }

    /// <summary>
    /// 一条消息的内容（各行、图片、文件）显示为界面元素（ChamberMessageHandler）。
    /// </summary>
    public class ChamberMessageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Expects the bound value to be a List&lt;string&gt;; null gives an empty panel, and each
        /// call builds new elements.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var panel = new System.Windows.Controls.StackPanel();
            if (value != null)
                foreach (System.Windows.UIElement element in ChamberManager.ChamberMessageHandler.Receive((List<string>)value))
                    panel.Children.Add(element);
            return panel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way, so nothing is converted back.
            return null;
        }
    }
}
