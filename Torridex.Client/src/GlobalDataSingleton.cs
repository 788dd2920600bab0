/*
 * A single shared GlobalDataSingleton holds mutable data that network handlers and windows read
 * and write directly: the current chamber and channel, the contact list, pending request context
 * and the tip-message event. Waiters keys pending replies by MessageCode, so only one pending
 * request per message code can be remembered at a time. AppSetting stores the start-with-system
 * flag as a single line of text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 网络层与界面共用的当前数据：当前聊天室、好友列表、当前联系人、提示消息。
    /// </summary>
    public class GlobalDataSingleton
    {
        static readonly GlobalDataSingleton _instance = new GlobalDataSingleton();

        public static GlobalDataSingleton GetInstance()
        {
            return _instance;
        }

        public CurrentChamber CurrentChamber = new CurrentChamber();

        public List<Contact> ContactList = new List<Contact>();

        /// <summary>
        /// 当前操作的联系人；加好友时它带着请求的对方号（ContainsClosure.Context）。
        /// </summary>
        public Contact CurrentContact;

        /// <summary>
        /// 正在创建的频道名（CreateChamberChannel 的回复把它加入频道列表）。
        /// </summary>
        public string CreateChamberWaiter;

        /// <summary>
        /// 回复不带号码的请求所记下的号码（取频道列表、删除频道、解散聊天室：聊天室号[, 频道号]），回复按它交给接收者。
        /// </summary>
        public Dictionary<MessageCode, int[]> Waiters = new Dictionary<MessageCode, int[]>();

        public OtherData OtherData = new OtherData();

        public AppSetting AppData = new AppSetting();
    }

    /// <summary>
    /// 带有一个待回复请求号的对象。
    /// </summary>
    public interface ContainsClosure
    {
        int? Context { get; set; }
    }

    public class CurrentChamber
    {
        public int Id { get; set; }
        public int ChannelId { get; set; }
    }

    public class OtherData
    {
        public string ChamberCommend { get; set; }

        public event Action<TipMessageView> MessageArrived;

        /// <summary>
        /// 收到一条提示消息（托盘提示）。
        /// </summary>
        public void NewMessageArrival(TipMessageView message)
        {
            // Copying the delegate first avoids a race with a handler removed between the check
            // and the call.
            var handler = MessageArrived;
            if (handler != null)
                handler(message);
        }
    }

    /// <summary>
    /// 程序的开机启动设置，保存在本地数据目录。
    /// </summary>
    public class AppSetting
    {
        public bool StartWithSystem { get; set; }

        public void Save()
        {
            // Writes to LocalData under the base directory, for example StartWithSystem=True; the
            // folder is created first so the write does not fail when it is missing.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalData", "AppSetting.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "StartWithSystem=" + StartWithSystem);
        }
    }
}
