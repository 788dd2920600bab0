using System;
using System.Windows.Media;
using Torridex.Service.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Torridex.Client
{
	/// <summary>
	/// Only OnPropertyChanged raises PropertyChanged, and no setter here calls it, so bindings to
	/// these properties do not refresh on change.
	/// </summary>
	public class PersonalSettings : INotifyPropertyChanged
	{
		private bool _exhibitConvertUrl;
		private bool _exhibitConvertVideo;
		private bool _exhibitConvertAudio;
		private bool _exhibitConvertPicture;
		/// <summary>
		/// No range is checked on MaxRenderWindow or RenderFps; zero or negative values are stored
		/// as given.
		/// </summary>
		private int _maxRenderWindow;
		private int _renderFps;
		private bool _closeChamberMessageSound;
		private bool _closeContactMessageSound;
		private bool _simplyCreature;
		private RenderLevel _renderLevel;
		private int _graphicMastercontrolLevel;
		/// <summary>
		/// The background is kept as a string while the foreground is a Color, so the two are read
		/// back differently.
		/// </summary>
		private String _themeBackground;
		private Color _themeForeground;

		public event PropertyChangedEventHandler PropertyChanged;

		private TextContentStyle _messageTextContentStyle;

		public TextContentStyle MessageTextContentStyle
		{
			get { return _messageTextContentStyle; }
			set { _messageTextContentStyle = value; }
		}

		private MessageSendMode _sendMode;

		public MessageSendMode MessageSendMode
		{
			get { return _sendMode; }
			set { _sendMode = value; }
		}

		private Boolean _closeSound;

		public Boolean CloseSound
		{
			get { return _closeSound; }
			set { _closeSound = value; }
		}

		private Boolean _allowAntialiasing;

		public Boolean AllowAntialiasing
		{
			get { return _allowAntialiasing; }
			set { _allowAntialiasing = value; }
		}

		private Boolean _allowAnisotropicFiltering;

		public Boolean AllowAnisotropicFiltering
		{
			get { return _allowAnisotropicFiltering; }
			set { _allowAnisotropicFiltering = value; }
		}

		private bool _cryptoMessage;

		public bool CryptoMessage
		{
			get { return _cryptoMessage; }
			set { _cryptoMessage = value; }
		}

		private bool _renderSystemRunned;

		public bool RenderSystemRunned
		{
			get { return _renderSystemRunned; }
			set { _renderSystemRunned = value; }
		}

		/// <summary>
		/// 展览转换URL
		/// </summary>
		public bool ExhibitConvertUrl
		{
			get { return _exhibitConvertUrl; }
			set { _exhibitConvertUrl = value; }
		}

		/// <summary>
		/// 展览转换视频
		/// </summary>
		public bool ExhibitConvertVideo
		{
			get { return _exhibitConvertVideo; }
			set { _exhibitConvertVideo = value; }
		}

		/// <summary>
		/// 展览转换Audio
		/// </summary>
		public bool ExhibitConvertAudio
		{
			get { return _exhibitConvertAudio; }
			set { _exhibitConvertAudio = value; }
		}

		/// <summary>
		/// 展览转换Picture
		/// </summary>
		public bool ExhibitConvertPicture
		{
			get { return _exhibitConvertPicture; }
			set { _exhibitConvertPicture = value; }
		}

		/// <summary>
		/// 最大渲染窗口
		/// </summary>
		public int MaxRenderWindow
		{
			get { return _maxRenderWindow; }
			set { _maxRenderWindow = value; }
		}

		/// <summary>
		/// 渲染帧数
		/// </summary>
		public int RenderFps
		{
			get { return _renderFps; }
			set { _renderFps = value; }
		}

		/// <summary>
		/// 关闭展厅消息声音
		/// </summary>
		public bool CloseChamberMessageSound
		{
			get { return _closeChamberMessageSound; }
			set { _closeChamberMessageSound = value; }
		}

		/// <summary>
		/// 关闭联系消息声音
		/// </summary>
		public bool CloseContactMessageSound
		{
			get { return _closeContactMessageSound; }
			set { _closeContactMessageSound = value; }
		}

		/// <summary>
		/// 简化角色显示
		/// </summary>
		public bool SimplyCreature
		{
			get { return _simplyCreature; }
			set { _simplyCreature = value; }
		}

		/// <summary>
		/// 渲染级别
		/// </summary>
		public RenderLevel RenderLevel
		{
			get { return _renderLevel; }
			set { _renderLevel = value; }
		}

		/// <summary>
		/// 图形总管级别
		/// </summary>
		public int GraphicMastercontrolLevel
		{
			get { return _graphicMastercontrolLevel; }
			set { _graphicMastercontrolLevel = value; }
		}

        /// <summary>
        /// 快照窗口指定的初始默认目录
        /// </summary>
        public String SaveFileDialogInitialDirectory { get; set; }

		/// <summary>
		/// 主题背景色
		/// </summary>
		public String ThemeBackground
		{
			get { return _themeBackground; }
			set { _themeBackground = value; }
		}

		/// <summary>
		/// 主题前景色
		/// </summary>
		public Color ThemeForeground
		{
			get { return _themeForeground; }
			set { _themeForeground = value; }
		}

		/// <summary>
		/// Copying the handler to a local first would keep a handler removed on another thread
		/// between the check and the call from causing a null call.
		/// </summary>
		protected void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
