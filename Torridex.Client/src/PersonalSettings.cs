/*
 * Per-account preferences persisted as XML. GetPath turns an account name into a file under the
 * application config folder, Load deserializes that file or falls back to a default instance, and
 * Save overwrites it with the current values. Every property except SaveFileDialogInitialDirectory
 * raises PropertyChanged with its own name after storing the value, so UI bound to it refreshes.
 * XmlSerializer round-trips the public read/write properties, and the private fields only back
 * them.
 */
using System;
using System.Windows.Media;
using Torridex.Service.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Xml.Serialization;

namespace Torridex.Client
{
	/// <summary>
	/// 个人设置：每个帐户一份，登录后由 Load 读入 AppData.PersonalSettings，改动由 Save 写回。
	/// </summary>
	public partial class PersonalSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// These are the backing fields for the notifying properties below; each setter stores the
		/// value and then raises PropertyChanged, even when the new value equals the old one.
		/// </summary>
		private bool _exhibitConvertUrl;
		private bool _exhibitConvertVideo;
		private bool _exhibitConvertAudio;
		private bool _exhibitConvertPicture;
		private int _maxRenderWindow;
		private int _renderFps;
		private bool _closeChamberMessageSound;
		private bool _closeContactMessageSound;
		private bool _simplyCreature;
		private RenderLevel _renderLevel;
		private int _graphicMastercontrolLevel;
		private String _themeBackground;
		private Color _themeForeground;

		public event PropertyChangedEventHandler PropertyChanged;

		private TextContentStyle _messageTextContentStyle;

		public TextContentStyle MessageTextContentStyle
		{
			get { return _messageTextContentStyle; }
			set { _messageTextContentStyle = value; OnPropertyChanged("MessageTextContentStyle"); }
		}

		private MessageSendMode _sendMode;

		public MessageSendMode MessageSendMode
		{
			get { return _sendMode; }
			set { _sendMode = value; OnPropertyChanged("MessageSendMode"); }
		}

		private Boolean _closeSound;

		public Boolean CloseSound
		{
			get { return _closeSound; }
			set { _closeSound = value; OnPropertyChanged("CloseSound"); }
		}

		private Boolean _allowAntialiasing;

		public Boolean AllowAntialiasing
		{
			get { return _allowAntialiasing; }
			set { _allowAntialiasing = value; OnPropertyChanged("AllowAntialiasing"); }
		}

		private Boolean _allowAnisotropicFiltering;

		public Boolean AllowAnisotropicFiltering
		{
			get { return _allowAnisotropicFiltering; }
			set { _allowAnisotropicFiltering = value; OnPropertyChanged("AllowAnisotropicFiltering"); }
		}

		private bool _cryptoMessage;

		public bool CryptoMessage
		{
			get { return _cryptoMessage; }
			set { _cryptoMessage = value; OnPropertyChanged("CryptoMessage"); }
		}

		private bool _renderSystemRunned;

		public bool RenderSystemRunned
		{
			get { return _renderSystemRunned; }
			set { _renderSystemRunned = value; OnPropertyChanged("RenderSystemRunned"); }
		}

		/// <summary>
		/// 展览转换URL
		/// </summary>
		public bool ExhibitConvertUrl
		{
			get { return _exhibitConvertUrl; }
			set { _exhibitConvertUrl = value; OnPropertyChanged("ExhibitConvertUrl"); }
		}

		/// <summary>
		/// 展览转换视频
		/// </summary>
		public bool ExhibitConvertVideo
		{
			get { return _exhibitConvertVideo; }
			set { _exhibitConvertVideo = value; OnPropertyChanged("ExhibitConvertVideo"); }
		}

		/// <summary>
		/// 展览转换Audio
		/// </summary>
		public bool ExhibitConvertAudio
		{
			get { return _exhibitConvertAudio; }
			set { _exhibitConvertAudio = value; OnPropertyChanged("ExhibitConvertAudio"); }
		}

		/// <summary>
		/// 展览转换Picture
		/// </summary>
		public bool ExhibitConvertPicture
		{
			get { return _exhibitConvertPicture; }
			set { _exhibitConvertPicture = value; OnPropertyChanged("ExhibitConvertPicture"); }
		}

		/// <summary>
		/// 最大渲染窗口
		/// </summary>
		public int MaxRenderWindow
		{
			get { return _maxRenderWindow; }
			set { _maxRenderWindow = value; OnPropertyChanged("MaxRenderWindow"); }
		}

		/// <summary>
		/// 渲染帧数
		/// </summary>
		public int RenderFps
		{
			get { return _renderFps; }
			// Any int is accepted here, including zero or negative values, because no range is
			// enforced; code that reads the value has to handle that.
			set { _renderFps = value; OnPropertyChanged("RenderFps"); }
		}

		/// <summary>
		/// 关闭展厅消息声音
		/// </summary>
		public bool CloseChamberMessageSound
		{
			get { return _closeChamberMessageSound; }
			set { _closeChamberMessageSound = value; OnPropertyChanged("CloseChamberMessageSound"); }
		}

		/// <summary>
		/// 关闭联系消息声音
		/// </summary>
		public bool CloseContactMessageSound
		{
			get { return _closeContactMessageSound; }
			set { _closeContactMessageSound = value; OnPropertyChanged("CloseContactMessageSound"); }
		}

		/// <summary>
		/// 简化角色显示
		/// </summary>
		public bool SimplyCreature
		{
			get { return _simplyCreature; }
			set { _simplyCreature = value; OnPropertyChanged("SimplyCreature"); }
		}

		/// <summary>
		/// 渲染级别
		/// </summary>
		public RenderLevel RenderLevel
		{
			get { return _renderLevel; }
			set { _renderLevel = value; OnPropertyChanged("RenderLevel"); }
		}

		/// <summary>
		/// 图形总管级别
		/// </summary>
		public int GraphicMastercontrolLevel
		{
			get { return _graphicMastercontrolLevel; }
			set { _graphicMastercontrolLevel = value; OnPropertyChanged("GraphicMastercontrolLevel"); }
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
			set { _themeBackground = value; OnPropertyChanged("ThemeBackground"); }
		}

		/// <summary>
		/// 主题前景色
		/// </summary>
		public Color ThemeForeground
		{
			get { return _themeForeground; }
			set { _themeForeground = value; OnPropertyChanged("ThemeForeground"); }
		}

		/// <summary>
		/// 帐户个人设置文件的路径
		/// </summary>
		public static String GetPath(String account)
		{
			// The account string is used as-is in the file name: account "user01" gives
			// GApp.ApplicationConfigPath combined with "user01.personal.config", so each account
			// reads and writes its own file.
			return Path.Combine(GApp.ApplicationConfigPath, String.Format("{0}.personal.config", account));
		}

		/// <summary>
		/// 读取个人设置，文件不存在或无法读取时使用默认设置
		/// </summary>
		public static PersonalSettings Load(String path)
		{
			// A missing file (FileMode.Open throws), a null or bad path, a locked file or
			// malformed XML all end in the empty catch, so callers never see an exception from
			// Load.
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open))
				{
					// XmlSerializer creates the object with the parameterless constructor and then
					// assigns each public property through its setter, so PropertyChanged fires
					// during loading while nothing is subscribed yet.
					return (PersonalSettings)new XmlSerializer(typeof(PersonalSettings)).Deserialize(fs);
				}
			}
			catch { }
			// This line is reached only after a failure, and the result holds type defaults
			// everywhere: false, zero, null strings, zero-valued enums and a default Color.
			return new PersonalSettings();
		}

		/// <summary>
		/// 保存个人设置
		/// </summary>
		public void Save(String path)
		{
			// FileMode.Create truncates an existing file or creates a new one, so each save
			// replaces the whole file; unlike Load, IO errors, access errors and a missing
			// directory reach the caller.
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				new XmlSerializer(typeof(PersonalSettings)).Serialize(fs, this);
			}
		}

		/// <summary>
		/// The event is raised only when a handler is attached; the string passed must match the
		/// property name exactly, because bindings match changes by name.
		/// </summary>
		protected void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
