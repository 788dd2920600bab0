/*
 * The main window ties together the tray icon, the start frame that switches between login,
 * offline and main pages, and the sign-in lifecycle. The constructor runs setup in a fixed order
 * that fills fields later steps use, then shows the login page. ShowSignin and
 * LoginCompletedHandler prepare per-account paths, settings and views; Cancel undoes them, and
 * ServerDisconnection reuses Cancel while keeping chambers. Incoming messages go through
 * ShowMessage, which decodes them into display elements, shows a balloon and starts a timer that
 * flashes the tray icon until StopMessageNotify. The tray always shows either a clone of
 * TaskbarIconSource or nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Torridex.Service.Data;
using H.NotifyIcon;
using Microsoft.Win32;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.IO;
using Torridex.Client.Extensions;
using Torridex.Service;
using System.Windows.Shell;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Resources;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Serialization;

namespace Torridex.Client
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ThemeWindowBase
    {
        #region Properties

        /// <summary>
        /// Set in the constructor; static code such as ShowMessage, the hotkey handlers and
        /// OpenMainWindowCommand reach the window through it.
        /// </summary>
        public static MainWindow Instance;

        private StartFrame _startFrame;
        private Settings _settings;

        private TaskbarIcon _taskbarIcon;
        /// <summary>
        /// Taskbar icon menu.
        /// </summary>
        private ContextMenu _taskbarIconMenu;
        private DispatcherTimer _messageNotifyTimer;

        private System.Drawing.Icon _defaultTaskbarIconSource;
        private System.Drawing.Icon _offlineTaskbarIconSource;
        private System.Drawing.Icon _busyTaskbarIconSource;
        private System.Drawing.Icon _chamberTaskbarIconSource;
        private NotifyIconPopupContent _notifyIconPopupContent;

        /// <summary>
        /// The image the tray returns to after each blank flash frame; the setters store the source
        /// here and give the tray a clone of it.
        /// </summary>
        private System.Drawing.Icon _taskbarIconSource;

        public double ExpoPanelOffsetX
        {
            get { return _expoPanelOffsetX; }
            set { _expoPanelOffsetX = value; }
        }

        public double ExpoPanelOffsetY
        {
            get { return _expoPanelOffsetY; }
            set { _expoPanelOffsetY = value; }
        }

        public System.Drawing.Icon TaskbarIconSource
        {
            get { return _taskbarIconSource; }
            set { _taskbarIconSource = value; }
        }

        public System.Windows.Threading.DispatcherTimer MessageNotifyTimer
        {
            get
            {
                return _messageNotifyTimer;
            }
        }

        public TaskbarIcon TaskbarIcon
        {
            get
            {
                return _taskbarIcon;
            }
        }

        #endregion
        #region Constructors

        public MainWindow()
        {
            InitializeComponent();

            // Assigned before the setup steps, since code registered by them reaches the window
            // through Instance.
            MainWindow.Instance = this;

            // Order matters: InitializeContent creates _startFrame and the popup content, and
            // InitializeTaskbarIcon creates the tray menu; AdjustTaskbarIconMenu needs both of
            // them.
            InitializePath();
            LoadConfiguration();
            InitializeContent();
            InitializeNet();
            InitializeTaskbarIcon();
            SetTitleLogo();
            InitializeEvents();
            InitializeTimer();
            AdjustTaskbarIconMenu();
            LoadData();

            // Hosts the start frame created in InitializeContent and opens at the login page.
            _startFrameHost.Content = _startFrame;
            _startFrame.Navigate(StartFramePage.Login);
        }

        #endregion
        #region Methods

        private double _expoPanelOffsetX;
        private double _expoPanelOffsetY;

        void InitializeEvents()
        {
            // TimeChanged is raised by the system, and the same handler is also called directly
            // with nulls to refresh the tray tooltip.
            SystemEvents.TimeChanged += SystemEvents_TimeChanged;
            // 自己的资料回来后（Net 设 LoginAccount.NickName）刷新个人面板和托盘提示
            LoginAccount.Instance.PropertyChanged += (sender, e) =>
            {
                // BeginInvoke queues the refresh on this window's dispatcher, so it works
                // whichever thread raised PropertyChanged; the refresh is skipped while no member
                // is shown in the popup.
                if (e.PropertyName == "NickName" && NotifyIconPopup.Instance.CurrentMember != null)
                    this.Dispatcher.BeginInvoke(new Action(() => { SetPersonalPanel(); SystemEvents_TimeChanged(null, null); }));
            };
        }

        private void __ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing hides the window to the tray rather than changing WindowState.
            _taskbarIcon.Visibility = Visibility.Visible;
            this.Visibility = Visibility.Hidden;
        }

        void InitializeContent()
        {
            Net.OnDisconnection -= this.ServerDisconnection;

            _buttonTheme.Click += new RoutedEventHandler((sender, e) => ThemeSelector.Show());
            _buttonHelp.Click += (sender, e) =>
            {
                SingleHelp.Current.Show();
            };

            _startFrame = new StartFrame();
            _settings = Settings.Instance;

            _notifyIconPopupContent = new NotifyIconPopupContent();
            // The popup's panel is added once here; its status item is later added to the tray
            // menu while connected.
            NotifyIconPopup.Instance.Children.Add(_notifyIconPopupContent.GetPanel());
        }

        void InitializeShortcuts()
        {
            // Both hotkeys route to HandleHotKey on the current instance; this is called from
            // LoginCompletedHandler after HotKeyManager.Init.
            HotKeyManager.SetHKA(delegate
            {
                Instance.HandleHotKey(HotKeyManager.AHKPara.HKA);
            });

            HotKeyManager.SetHKB(delegate
            {
                Instance.HandleHotKey(HotKeyManager.AHKPara.HKB);
            });
        }

        public void SetNotifyIconPopupContentStatusPanel()
        {
            _notifyIconPopupContent.SetStatusPanel();
        }

        public void AdjustTaskbarIconMenu()
        {
            // Items are removed from the end so the indices stay valid, then the menu is rebuilt
            // with the open item always and the status item only while connected.
            for (int i = this._taskbarIconMenu.Items.Count - 1; i >= 0; i--)
            {
                this._taskbarIconMenu.Items.RemoveAt(i);
            }
            this._taskbarIconMenu.Items.Add(new MenuItem() { Header = "打开主窗口", Command = new OpenMainWindowCommand() });

            if (Net.Current != null && Net.Current.IsConnected)
            {
                this._taskbarIconMenu.Items.Add(_notifyIconPopupContent.GetIconMenuItem());
            }
        }

        public void HideAtClose()
        {
            NotifyIconPopup.Instance.HideAtClose();
        }

        void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                // With no member shown, the tooltip is the application name plus a suffix;
                // otherwise it is the member's nickname.
                _taskbarIcon.ToolTipText = NotifyIconPopup.Instance.CurrentMember == null ?
                GApp.ApplicationName + "-VIP专享" : NotifyIconPopup.Instance.CurrentMember.NickName;
            }));
        }

        void InitializeTimer()
        {
            _messageNotifyTimer = new DispatcherTimer();
            // Each 600 ms tick toggles the tray icon between blank and TaskbarIconSource, so one
            // blink cycle takes 1.2 s.
            _messageNotifyTimer.Interval = TimeSpan.FromMilliseconds(600);
            _messageNotifyTimer.Tick += new EventHandler(FlashIcon);
        }

        internal static void ShowMessage(ChatMessageHolder target)
        {
            System.Diagnostics.Trace.WriteLine("收到了消息：");
            // Nothing is shown unless a balloon handler has been assigned to NotifyIconPopup.
            if (NotifyIconPopup.Instance.ShowBalloon != null)
            {
                System.Diagnostics.Trace.WriteLine("消息内容：" + ((ChatMessage)target.Tag).PlainContent);
                System.Diagnostics.Trace.WriteLine("消息类型：" + ((ChatMessage)target.Tag).Type);

                // While the icon is already flashing, further messages of type 1 are dropped
                // without a balloon.
                if (Instance._messageNotifyTimer.IsEnabled && ((ChatMessage)target.Tag).Type == 1)
                {
                    return;
                }

                ChatMessage msg = (ChatMessage)target.Tag;

                // Content with neither a brace nor a bracket is treated as encoded text: it is
                // URL-unescaped with plus read as a space, emoticons are translated, it is decoded
                // with BaseEncodingTransformer, then unescaped again; if the result now contains {
                // or [, it is parsed as JSON below.
                if (!msg.PlainContent.Contains("{") && !msg.PlainContent.Contains("["))
                {
                    msg.PlainContent = Uri.UnescapeDataString(msg.PlainContent.Replace('+', ' '));
                    msg.PlainContent = EmotionParserUTF8.TranslateServer(msg.PlainContent);
                    msg.PlainContent = BaseEncodingTransformer.DecodeFromString(msg.PlainContent);
                    msg.PlainContent = Uri.UnescapeDataString(msg.PlainContent.Replace('+', ' '));
                }

                // Three shapes are accepted: text containing { is deserialized straight into a
                // string list, a JSON array is rewritten part by part, and plain text becomes a
                // single entry prefixed with "<html/>".
                List<string> data = null;
                if (msg.PlainContent.Contains("{"))
                {
                    data = Json.Deserialize<List<string>>(msg.PlainContent);
                }
                else if (msg.PlainContent.Contains("["))
                {
                    List<string> list = Json.DeserializeJsonToObject(msg.PlainContent) as List<string>;
                    data = new List<string>();

                    // Only the first matching marker applies to each part, and parts with no
                    // marker are dropped; for example, ["hi<html/>", "pic__png", "x"] becomes
                    // ["hi", "pic", ".png"].
                    foreach (string s in list)
                    {
                        if (string.IsNullOrEmpty(s))
                        {
                            continue;
                        }

                        if (s.Contains("<html/>"))
                        {
                            // A part that consists only of the marker is left out.
                            string trimmed = s.Replace("<html/>", "");
                            if (trimmed != "")
                            {
                                data.Add(trimmed);
                            }
                        }
                        else if (s.Contains("__th<img"))
                        {
                            data.Add(s.Replace("__th<img", ""));
                        }
                        else if (s.Contains("__png"))
                        {
                            data.Add(s.Replace("__png", ""));
                            // Image parts add their extension as a following entry; file parts add
                            // the <a_filename> marker after the name.
                            data.Add(".png");
                        }
                        else if (s.Contains("__jpg"))
                        {
                            data.Add(s.Replace("__jpg", ""));
                            data.Add(".jpg");
                        }
                        else if (s.Contains("__x-ms-bmp"))
                        {
                            data.Add(s.Replace("__x-ms-bmp", ""));
                            data.Add(".x-ms-bmp");
                        }
                        else if (s.Contains("<a_filename>"))
                        {
                            data.Add(s.Replace("<a_filename>", ""));
                            data.Add("<a_filename>");
                        }
                    }
                }
                else
                {
                    data = new List<string>();
                    data.Add("<html/>" + msg.PlainContent);
                }

                ServiceData target2 = new ServiceData();
                target2.Tag = data;
                VResourceManager.InitializeTempPath();

                ServiceData serviceData = ServiceOperationFactory.Current.Resolve(msg, null, target2);

                // A balloon is built only when the resolver returns data with at least one entry.
                if (serviceData != null && ((List<string>)serviceData.Tag).Count > 0)
                {
                    ChamberMessageHandler cmh = new ChamberMessageHandler();
                    ContentList result = cmh.Receive((List<string>)serviceData.Tag);
                    bool filter = false;

                    // Invoke runs synchronously on the UI thread, where the elements are inspected
                    // and shown; filter is set and read within that same call.
                    Instance.Dispatcher.Invoke(new Action(delegate
                    {
                        foreach (UIElement uie in result)
                        {
                            if (uie is TextBlock)
                            {
                                // Any text block carrying the system-message marker suppresses the
                                // whole message, so there is no balloon and no flashing.
                                if (((TextBlock)uie).Text.Contains("【会展王提示】系统消息"))
                                {
                                    filter = true;
                                }
                            }
                        }
                        if (!filter)
                        {
                            // If the sender's conversation is pinned and visible, the message
                            // shows there and is marked read; otherwise it goes to the tray
                            // balloon and the notification panel.
                            if (ChatFrame.Current.ChatPanel.IsPinned && ChatFrame.Current.ChatPanel.IsVisible && ChatFrame.Current.CurrentMember.ID == ((ChatMessage)target.Tag).MemberID)
                            {
                                ChatFrame.Current.ChatPanel.ShowBalloon(result);
                                ChatFrame.Current.ChatPanel.DisplayMessageAsReaded(target);
                            }
                            else
                            {
                                NotifyIconPopup.Instance.ShowBalloon.Invoke(result);
                                NotificationPanel.Instance.AddOrGetItem(target).ShowMessage(result);
                            }

                            // Flashing starts for both display paths and continues until
                            // StopMessageNotify.
                            Instance._messageNotifyTimer.Start();
                        }
                    }));
                }

            }
        }

        /// <summary>
        /// 显示聊舱图标。
        /// </summary>
        public void SetChamberTaskbarIcon()
        {
            _taskbarIconSource = _chamberTaskbarIconSource;
            _taskbarIcon.Icon = (System.Drawing.Icon)_chamberTaskbarIconSource.Clone();
        }

        /// <summary>
        /// 设置当前聊天者图标。
        /// </summary>
        /// <param name="id">当前聊天者Id。</param>
        public void SetContactTaskbarIcon(int id)
        {
            // With no 16-pixel icon for the contact, the chamber icon is shown instead.
            System.Drawing.Icon contactTaskbarIconSource = Torridex.Service.Data.ExtensionMethods.GetTaskBarIcon(id, TaskbarIconSize.X16);
            if (contactTaskbarIconSource != null)
            {
                _taskbarIconSource = contactTaskbarIconSource;
                _taskbarIcon.Icon = (System.Drawing.Icon)contactTaskbarIconSource.Clone();
            }
            else
            {
                this.SetChamberTaskbarIcon();
            }
        }

        /// <summary>
        /// 如果当前在线则无提示。如果当前是离线，则离线状态下改变图标。
        /// </summary>
        public void SetMessageNotifyInBusy()
        {
            // Without a Net instance the icon is left unchanged; when disconnected it switches to
            // the offline icon, so callers run this after any reset to the default icon.
            if (Net.Current == null)
            {
                return;
            }

            if (Net.Current == null || Net.Current.IsConnected == false)
            {
                this.Dispatcher.Invoke(new Action(this.SetOfflineTaskbarIconSource));
            }
        }

        private void FlashTaskbarIcon(bool isEmptyIcon)
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                // True blanks the tray icon; false restores a clone of TaskbarIconSource, so
                // changing the source mid-flash changes what reappears.
                if (isEmptyIcon)
                {
                    _taskbarIcon.Icon = null;
                }
                else
                {
                    _taskbarIcon.Icon = (System.Drawing.Icon)TaskbarIconSource.Clone();
                }
            }));
        }

        void InitializeTaskbarIcon()
        {
            // Both icons come from theme bitmaps; the default also serves as the chamber icon
            // until it is changed.
            _defaultTaskbarIconSource = (ThemeResourceManager.Current.FindResource("SameSession") as BitmapImage).GetDrawingIcon();
            _offlineTaskbarIconSource = (ThemeResourceManager.Current.FindResource("SameSessionOffline") as BitmapImage).GetDrawingIcon();
            _taskbarIconSource = _defaultTaskbarIconSource;
            _chamberTaskbarIconSource = _defaultTaskbarIconSource;

            _taskbarIconMenu = new ContextMenu();
            _taskbarIcon = new TaskbarIcon();
            _taskbarIcon.Icon = (System.Drawing.Icon)_taskbarIconSource.Clone();
            _taskbarIcon.ContextMenu = _taskbarIconMenu;
            _taskbarIcon.TrayPopup = NotifyIconPopup.Instance;
            // ForceCreate puts the icon in the tray now instead of waiting for it to join a visual
            // tree.
            _taskbarIcon.ForceCreate(false);
            SystemEvents_TimeChanged(null, null);


            _taskbarIcon.TrayLeftMouseUp += new RoutedEventHandler((sender, e) =>
            {
                // A single click while flashing opens the latest messages; otherwise it toggles
                // the window between hidden and visible in normal state.
                if (_messageNotifyTimer.IsEnabled)
                {
                    OpenLatestMessages();
                }
                else if (this.Visibility == Visibility.Visible)
                {
                    this.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.Visibility = Visibility.Visible; //最小化到托盘时,窗体还是正常显示
                    WindowState = WindowState.Normal;
                }
            });

            _taskbarIcon.TrayMouseDoubleClick += new RoutedEventHandler((sender, e) =>
            {
                new OpenMainWindowCommand().Execute(null);
            });
        }

        void InitializeNet()
        {
            // ServerDisconnection marshals its own UI work through dispatchers, so it does not
            // rely on the thread that raises this event.
            Net.OnDisconnection += this.ServerDisconnection;
        }

        /// <summary>
        /// 加载本地配置
        /// </summary>
        private void LoadConfiguration()
        {
            Settings.Load();
            _settings = Settings.Instance;
        }

        internal void SaveConfiguration()
        {
            _settings.Save();
        }

        /// <summary>
        /// 加载本地数据
        /// </summary>
        private void LoadData()
        {
            VResourceManager.InitializeResources();
            IncomingDispatch.Current.Initialize();
        }

        private void InitializePath()
        {
            GApp.ApplicationFolderName = "SampleExpo";
            GApp.ApplicationLocalDataFolderName = "LocalData";

            if (ClientUti.IsAutoInstall() == false)
            {
                try
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory;
                    // PublicRoot is two levels above the program folder, so X\Y\Z\ gives X\; the
                    // program path is the folder itself.
                    GApp.PublicRoot = Path.GetFullPath(Path.Combine(path, @"..", @".."));
                    GApp.ApplicationPath = Path.GetFullPath(path);
                    GApp.CouldWrite = true;
                }
                catch (Exception exp)
                {
                    // A failure shows a message, logs it and asks the application to shut down.
                    MessageBox.Show(StringResources.Instance.Find("StringExceptionApplicationLocation"));

                    LogFile.WriteLine(exp.Message);
                    Application.Current.Shutdown();
                }
            }
            else
            {
                try
                {
                    // For an auto-installed copy, both roots are the ClickOnce application path.
                    GApp.PublicRoot = ClientUti.GetClickOnceApplicationPath();
                    GApp.ApplicationPath = ClientUti.GetClickOnceApplicationPath();
                    GApp.CouldWrite = true;
                }
                catch (Exception exp)
                {
                    MessageBox.Show(StringResources.Instance.Find("StringExceptionApplicationLocation"));

                    LogFile.WriteLine(exp.Message);
                    Application.Current.Shutdown();
                }
            }

            // 程序的目录；帐户的目录（User、Portrait）在登录时设置（ShowSignin）
            AppPath.Process = GApp.ApplicationPath;
            AppPath.Configuration = GApp.ApplicationConfigPath;
            AppPath.Users = Path.Combine(AppPath.Configuration, "Users");
            // CreateDirectory makes the chamber folder if it is missing and returns it when it
            // already exists, so the stored path always exists.
            AppPath.Chamber = Directory.CreateDirectory(Path.Combine(GApp.ApplicationPath, "Chamber")).FullName;
            // 聊天表情（图片）、场景文件、形象的骨骼与皮肤的目录
            AppPath.Emotion = Path.Combine(GApp.ApplicationPath, "Emotion");
            AppPath.SceneData = Path.Combine(GApp.ApplicationPath, "Scenes");
            // Ske and Ski share the Avatar folder.
            AppPath.Ske = AppPath.Ski = Path.Combine(GApp.ApplicationPath, "Avatar");
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The window is hidden first; the global settings and, when personal settings are
            // loaded, the account's settings are saved before the tray icon is disposed so it
            // leaves the tray.
            this.Hide();
            SaveConfiguration();
            if (AppData.PersonalSettings != null)
            {
                AppData.PersonalSettings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
            }
            _taskbarIcon.Dispose();

            base.OnClosing(e);
        }
        public void ShowNotification(string content, Action<object> callback, object state)
        {
            // Runs on the application dispatcher; ShowDialog inside Invoke blocks the caller until
            // the dialog closes.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                var win = new ConnectionLost();
                win.Owner = MainWindow.Instance;
                win.txtContent.Text = content;
                // Quitting runs the callback before shutdown; closing the dialog reopens the main
                // window and then runs the callback.
                win.btnCloseApplication.Click += delegate
                {
                    if (callback != null)
                        callback(state);
                    Application.Current.Shutdown();
                };
                win.btnClose.Click += delegate
                {
                    win.Close();
                    this.Visibility = Visibility.Visible;
                    if (callback != null)
                        callback(state);
                };

                win.ShowDialog();
            }));
        }
        public void ServerDisconnection()
        {
            // The dialog is shown first and must be dismissed before the cleanup below runs.
            this.ShowNotification(StringResources.Instance.ServerDisconnection, null, null);

            this.Dispatcher.Invoke(new Action(delegate
            {
                // 与注销一样收拾登录的状态（聊天室留着，重新登录时重新进入），再转到离线页
                Cancel(true);
                // These follow Cancel on purpose: Cancel sets the default icon and the login page,
                // which are overridden here by the offline icon and the offline page.
                this.SetOfflineTaskbarIconSource();
                this.AdjustTaskbarIconMenu();
                _startFrame.Navigate(StartFramePage.Offline);
            }));
        }

        private void __ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            _taskbarIcon.Visibility = Visibility.Visible;
            // Close goes through OnClosing, which saves settings and disposes the tray icon.
            this.Close();
        }

        /// <summary>
        /// 设置展位商任务栏图标
        /// </summary>
        internal void SetDefaultTaskbarIconSource()
        {
            _taskbarIconSource = _defaultTaskbarIconSource;
            _taskbarIcon.Icon = (System.Drawing.Icon)_defaultTaskbarIconSource.Clone();
        }

        /// <summary>
        /// 设置业务员离线任务栏图标
        /// </summary>
        internal void SetOfflineTaskbarIconSource()
        {
            _taskbarIconSource = _offlineTaskbarIconSource;
            _taskbarIcon.Icon = (System.Drawing.Icon)_offlineTaskbarIconSource.Clone();
        }

        /// <summary>
        /// 设置展位商标题栏名称
        /// </summary>
        internal void SetTitleLogo()
        {
            // Only the Image logo type replaces the logo; any other value leaves the logo defined
            // in XAML.
            switch (ThemeResourceManager.Current.FindConfiguration("LogoType"))
            {
                case "Image":
                    _logo.Source = (ImageSource)ThemeResourceManager.Current.FindResource("Logo");
                    break;
            }
        }

        /// <summary>
        /// 刷新展位商个人面板
        /// </summary>
        internal void SetPersonalPanel()
        {
            NotifyIconPopup.Instance.ResetMember();
            NotifyIconPopup.Instance.Refresh();
        }

        internal void SetThemeForeground(System.Windows.Media.Color color)
        {
            _buttonTheme.Foreground = new SolidColorBrush(color);
            _buttonHelp.Foreground = new SolidColorBrush(color);
        }

        internal void SetThemeBackground(string themeBackground)
        {
            // A background whose extension ends in mp4, in any case, plays muted in a MediaElement
            // used as the logo's opacity mask, with the logo storyboard started.
            if (!string.IsNullOrEmpty(themeBackground) && Path.GetExtension(themeBackground).ToLowerInvariant().EndsWith("mp4"))
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var me = new System.Windows.Controls.MediaElement();
                    me.ApplyTemplate();
                    me.LoadedBehavior = MediaState.Play;
                    me.Stretch = System.Windows.Media.Stretch.Fill;
                    me.IsMuted = true;
                    VisualBrush vb = new VisualBrush(me);
                    _logo.BeginStoryboard(FindResource("LogoStoryboard") as Storyboard);
                    Instance._logo.OpacityMask = vb;
                    me.Source = new Uri(themeBackground, UriKind.Absolute);
                }));
                return;
            }
            try
            {
                // Otherwise the theme name selects a MainWindow.xaml resource, and the parsed
                // Window lends its Background; a null stream falls back to BackgroundImage, and
                // any error keeps the current background.
                var sri = Application.GetResourceStream(new Uri(string.Format("Assets/Theme/{0}/MainWindow.xaml", themeBackground), UriKind.Relative));
                if (sri == null)
                    this.Background = (ImageBrush)this.FindResource("BackgroundImage");
                else
                    this.Background = ((Window)XamlReader.Load(new XmlTextReader(sri.Stream))).Background;
            }
            catch { }
        }

        internal void LoginCompletedHandler()
        {
            // Runs after sign-in; it requests the user's own profile, whose nickname change
            // refreshes the personal panel through the handler in InitializeEvents.
            VResourceManager.InitializeTempPath();
            HotKeyManager.Init();
            InitializeShortcuts();

            Mediais.CatchMediaCommand();

            AdjustTaskbarIconMenu();

            SetPersonalPanel();
            Net.Current.GetContactProfile(LoginAccount.Instance.Id);
            Net.Current.GetSystemTime();

            this.CloseLogoBoard();

            ChatFrame.Current.RefreshCurrentMember();

            // signedIn is set before OnActivated so that the call actually enters the main page.
            MainFrame.signedIn = true;
            MainFrame.Current.OnActivated(null, null);
            (ChatFrame.Current.Content.Children[0] as System.Windows.Controls.ListView).SelectedIndex =
                (MainFrame.Current.Content.Children[0] as System.Windows.Controls.ListView).SelectedIndex = 4;
        }

        /// <summary>
        /// 显示登录、注册的状态
        /// </summary>
        public void ShowStatus(string status)
        {
            _status.Text = status;
        }

        /// <summary>
        /// 登录完成：读入帐户的个人设置，进入登录后的主页面（LoginCompletedHandler）
        /// </summary>
        public void ShowSignin()
        {
            // Personal settings are loaded first because later steps such as ApplyTheme read them.
            AppData.PersonalSettings = PersonalSettings.Load(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
            // 换了帐户登录：上一个帐户留下的聊天室（断线后）不重新进入，它未读的会话消息与标记、新消息列表与系统通知不再显示
            if (AppPath.User != null && AppPath.User != Path.Combine(AppPath.Users, LoginAccount.Instance.LoginName))
            {
                // Reached only when a previous account's folder is set and differs from this one;
                // a first sign-in or a re-login to the same account keeps the chambers and unread
                // state.
                LeaveChambers();
                ContactContent.HistoryCache.Clear();
                ContactContent.UnreadContacts.Clear();
                NotificationPanel.Instance.Children.Clear();
                ChatFrame.Current.NoticeMessages.Clear();
                ChatFrame.Current.ChatPanel.ButtonNotice.Visibility = Visibility.Hidden;
            }
            // AppPath.User must be set before the recent-visit list is read from the account's
            // folder and before the Portrait folder is created inside it.
            AppPath.User = Path.Combine(AppPath.Users, LoginAccount.Instance.LoginName);
            // 最近访问的聊天室按帐户的目录读入
            ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList = AppResourceManager.LoadChamberRecentVisit();
            AppPath.Portrait = Directory.CreateDirectory(Path.Combine(AppPath.User, "Portrait")).FullName;
            ThemeSelector.ApplyTheme(AppData.PersonalSettings);
            SetDefaultTaskbarIconSource();
            ShowStatus(null);
            LoginCompletedHandler();
            SystemEvents_TimeChanged(null, null);
        }

        /// <summary>
        /// 回到登录页面（被踢下线或注销）
        /// </summary>
        public void Cancel(bool keepChambers = false)
        {
            // 会话窗口关上（它们读个人设置）；注销、被踢时离开聊天室并关窗，登录后不再重新进入
            foreach (var cc in ContactContent.InstanceList.Values.ToList())
                Window.GetWindow(cc)?.Close();
            // ServerDisconnection passes true to keep the chambers.
            if (!keepChambers)
                LeaveChambers();
            // 文件传输随登录结束（与断线时一样）
            foreach (var userId in Net.FileTransfers.Values.Select(t => t.UserId).Distinct().ToList())
                FileTransferViewer.ConnectionLostHandle(userId);
            // Settings are saved and then cleared, so OnClosing and a later Cancel do not save
            // them again for this account.
            if (AppData.PersonalSettings != null)
            {
                AppData.PersonalSettings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
                AppData.PersonalSettings = null;
            }
            // Clearing the member makes the tooltip refreshed below fall back to the application
            // name.
            NotifyIconPopup.Instance.CurrentMember = null;
            NotifyIconPopup.Instance.Refresh();
            // Stops any flashing and restores the default icon before the menu is rebuilt for the
            // current connection state.
            StopMessageNotify();
            SetDefaultTaskbarIconSource();
            AdjustTaskbarIconMenu();
            SystemEvents_TimeChanged(null, null);
            _startFrame.Navigate(StartFramePage.Login);
        }

        /// <summary>
        /// 离开所有进入的聊天室并关上它们的窗口
        /// </summary>
        void LeaveChambers()
        {
            // A copy of the keys is enumerated, so the loop is not disturbed if leaving a chamber
            // removes entries.
            foreach (var id in ChamberManager.ChamberDataList.Keys.ToList())
                ChamberManager.LeaveChamber(id, true);
        }

        /// <summary>
        /// 注册成功（新帐号已记为上次登录的帐号）：新帐号记住密码加入帐户历史，回到登录页面自动登录
        /// </summary>
        internal void setAutoLogin(AccountView personalData)
        {
            // The ID becomes the login name, and the password is stored in its converted form and
            // marked to be remembered.
            Settings.Instance.Accounts.Add(new LoginAccount()
            {
                LoginName = personalData.ID.ToString(),
                Password = SecurityPassword.Convert(personalData.Password),
                IsRememberPassword = true,
                Status = ContactStatus.Online,
                LastTime = DateTime.Now
            });
            Settings.Instance.AutoSignin = true;
            SaveConfiguration();
            // Navigation runs through the dispatcher; the saved settings already carry AutoSignin.
            Dispatcher.Invoke(new Action(() => _startFrame.Navigate(StartFramePage.Login)));
        }

        /// <summary>
        /// 关闭标题栏的标志
        /// </summary>
        internal void CloseLogoBoard()
        {
            _logo.Visibility = Visibility.Collapsed;
        }
        #endregion

        private class OpenMainWindowCommand : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                MainWindow.Instance.Visibility = Visibility.Visible;
                MainWindow.Instance.WindowState = WindowState.Normal;
                MainWindow.Instance.Activate();
            }
        }

        void HandleHotKey(HotKey hk)
        {
            // A registered hotkey that reports a click closes the help window.
            if (HotKeyManager.GetInstance().FindHK(hk).IsClicked)
            {
                SingleHelp.Current.Close();
            }
        }

        /// <summary>
        /// 有未看的新消息时托盘图标闪烁：空白与当前图标交替，直到用户查看消息（单击托盘图标、打开消息窗口）。
        /// </summary>
        void FlashIcon(object sender, EventArgs e)
        {
            // The current icon decides the next frame: a visible icon is blanked, and a blank one
            // is restored.
            FlashTaskbarIcon(_taskbarIcon.Icon != null);
        }

        /// <summary>
        /// 单击闪烁的托盘图标：停止闪烁，显示最新消息。
        /// </summary>
        void OpenLatestMessages()
        {
            // Flashing stops first; the rest runs on a background thread, which does not keep the
            // process alive, so the tray click handler returns at once.
            StopMessageNotify();
            Thread thread = new Thread(this.ShowLatestMessages);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 停止新消息的闪烁，托盘图标恢复为在线（或离线）图标。
        /// </summary>
        internal void StopMessageNotify()
        {
            _messageNotifyTimer.Stop();
            // Restoring the default icon here also undoes a blank frame left by the stopped timer;
            // the offline check then overrides it when disconnected.
            this.Dispatcher.Invoke(new Action(this.SetDefaultTaskbarIconSource));
            SetMessageNotifyInBusy();
        }

        void ShowLatestMessages()
        {
            if (ClientUti.IsUpdating)
            {
                MessageBox.Show("定制服务正在继续安装中，暂不允许查看最新消息。");
                return;
            }
            UIHelper.SplashRunning_StickyScreen(delegate()
            {
                // Runs on the worker thread inside the splash wrapper; UI work goes through
                // Instance.Dispatcher.
                this.SetMessageNotifyInBusy();
                Instance.Dispatcher.Invoke(new Action(delegate
                {
                    Instance.BringWindowTop();
                    Instance.WindowState = WindowState.Normal;
                    Instance.Visibility = Visibility.Visible;
                    // Pending notices take priority: an existing top-most notice window is
                    // activated, or a new one is opened that clears the notices when it closes.
                    if (ChatFrame.Current.NoticeMessages.Count > 0)
                    {
                        Notice notice = Torridex.Client.UI.NoticeWindow.CheckTopMost();
                        if (notice != null)
                        {
                            notice.Activate();
                        }
                        else
                        {
                            Torridex.Client.UI.NoticeWindow w = new Torridex.Client.UI.NoticeWindow(ChatFrame.Current.NoticeMessages);
                            w.Closing += new CancelEventHandler((a, b) =>
                            {
                                // 通知已看过：下次单击打开消息窗口（通知的元素留在关闭的窗口里）
                                ChatFrame.Current.NoticeMessages.Clear();
                                ChatFrame.Current.ChatPanel.ButtonNotice.Visibility = Visibility.Hidden;
                            });
                            w.Show();
                        }
                    }
                    else
                    {
                        MainFrame.Current.AppEntry();
                        UIBehavior.OpenMessageWindow();
                        ChatFrame.Current.NoticeMessages.Clear();
                        ChatFrame.Current.ChatPanel.ButtonNotice.Visibility = Visibility.Hidden;
                        // Otherwise the main page and message window open, the notices are
                        // cleared, and the read mark moves up to ReadUpperBound so everything
                        // shown counts as seen.
                        ChatFrame.Current.ChatPanel.LastReadUpperBound = ChatFrame.Current.ChatPanel.ReadUpperBound;
                    }
                }));
            });
        }
    }
}
