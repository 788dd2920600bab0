using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Torridex.Service.Data;

namespace Torridex.Client
{
	/// <summary>
	/// Process-wide shared state with no locking, so it should be touched from the UI thread only.
	/// </summary>
	public static class AppData
	{
		#region 属性

		static public Settings Settings;

		#endregion 属性

		/// <summary>
		/// Creates the collections and settings that must exist before any window reads them.
		/// Settings, Personal, PersonalSettings, LoginAccounts, ContactList, PersonalData,
		/// AssetPathDictionary and the XML data stay null until assigned elsewhere.
		/// </summary>
		static AppData()
		{
			LoginData = new SigninResult();
			ChamberList = new System.Collections.ObjectModel.ObservableCollection<ChamberGroup>();
			ChatMessageCache = new List<ChatMessageHolder>();
			ContactGroupNames = new System.Collections.ObjectModel.ObservableCollection<string>();
			ServiceSettings = new ServiceSettings();
		}

		/// <summary>
		/// 登录结果
		/// </summary>
		static public SigninResult LoginData;

		/// <summary>
		/// 当前帐户
		/// </summary>
		static public Account Personal;

		/// <summary>
		/// 个人设置
		/// </summary>
		static public PersonalSettings PersonalSettings;

		/// <summary>
		/// 登录帐户历史
		/// </summary>
		static public List<LoginAccount> LoginAccounts;

		/// <summary>
		/// 当前登录的联系列表
		/// </summary>
		static public System.Collections.ObjectModel.ObservableCollection<Torridex.Service.Data.ContactGroup> ContactList;

		/// <summary>
		/// 加入的展厅列表
		/// </summary>
		static public System.Collections.ObjectModel.ObservableCollection<Torridex.Service.Data.ChamberGroup> ChamberList;

		/// <summary>
		/// 当前个人资料
		/// </summary>
		static public AccountView PersonalData;

		/// <summary>
		/// 资源路径字典 资源编号 -> 资源路径
		/// </summary>
		static public Dictionary<string, string> AssetPathDictionary;

		/// <summary>
		/// 语言配置文档
		/// </summary>
		static public XmlData.Location Location;

		/// <summary>
		/// 展厅场景名称
		/// </summary>
		static public XmlData.ChamberSceneName ChamberSceneName;

		/// <summary>
		/// 展厅频道颜色
		/// </summary>
		static public XmlData.ChamberChannelColor ChamberChannelColor;

		/// <summary>
		/// 特殊展厅格式
		/// </summary>
		static public XmlData.SpecialGalleryData SpecialGalleryData;

		/// <summary>
		/// 全局时间变量
		/// </summary>
		static public System.TimeSpan SystemTimeSpan;

		/// <summary>
		/// 聊天消息缓存，用于程序启动后，打开观众席窗口未生成缓存是保存聊天消息
		/// </summary>
		static public List<ChatMessageHolder> ChatMessageCache;

		/// <summary>
		/// 联系分组名称列表
		/// </summary>
		static public System.Collections.ObjectModel.ObservableCollection<String> ContactGroupNames;

		/// <summary>
		/// 服务器配置数据
		/// </summary>
		static public ServiceSettings ServiceSettings;
	}


}
