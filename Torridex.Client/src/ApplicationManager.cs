/*
 * Keeps local client records in one shared AppStore. These are the recently visited chambers,
 * stored as XML, and the chamber messages waiting to be written to the embedded database.
 * DataRecord loads the visit list on first access, and SaveChamberRecentVisit writes that same
 * list back. SaveChamberMessages inserts the pending messages and then empties the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Torridex.Client
{
    /// <summary>
    /// 本地记录：最近访问的聊天室，以及待保存的聊天室消息。
    /// </summary>
    public static class ApplicationManager
    {
        public static readonly AppStore AppStore = new AppStore();
    }

    public class AppStore
    {
        private DataRecord _dataRecord;

        /// <summary>
        /// 第一次用到时从用户目录读入最近访问的记录。
        /// </summary>
        public DataRecord DataRecord
        {
            // The ??= pattern builds the record once. Only the visit list comes from disk;
            // ChamberMessages always starts empty.
            get { return _dataRecord ?? (_dataRecord = new DataRecord { ChamberRecentVisitList = AppResourceManager.LoadChamberRecentVisit() }); }
        }

        /// <summary>
        /// 用户头像所在的目录（与联系人头像相同）。
        /// </summary>
        public string LocalAvatar
        {
            get { return AppPath.Portrait; }
        }

        /// <summary>
        /// 本地保存的形象图片所在的目录。
        /// </summary>
        public string LocalMyAvatar
        {
            // Returns null when there is no user directory, rather than a path relative to the
            // program.
            get { return AppPath.User == null ? null : Path.Combine(AppPath.User, "LocalMyAvatar"); }
        }
    }

    public class DataRecord
    {
        public List<ChamberRecentVisit> ChamberRecentVisitList = new List<ChamberRecentVisit>();

        /// <summary>
        /// 收到后还没有写入本地数据库的聊天室消息。
        /// </summary>
        public List<ChamberMessage> ChamberMessages = new List<ChamberMessage>();
    }

    /// <summary>
    /// 访问过的聊天室；LastEntry 越大越近。
    /// </summary>
    public class ChamberRecentVisit
    {
        public int ChamberId { get; set; }

        public int LastEntry { get; set; }

        public int Owner { get; set; }

        /// <summary>
        /// 展厅的名字（最近访问的列表显示它）。
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// 聊天室数据的保存。
    /// </summary>
    public static class AppResourceManager
    {
        /// <summary>
        /// 图厅元素（按文件名）的下载状态。
        /// </summary>
        public static Dictionary<string, LoadStates> loadIndex = new Dictionary<string, LoadStates>();

        static string RecentVisitPath
        {
            // Falls back to the program's base directory when there is no user directory, so this
            // path is never null.
            get { return Path.Combine(AppPath.User ?? AppDomain.CurrentDomain.BaseDirectory, "ChamberRecentVisit.xml"); }
        }

        internal static List<ChamberRecentVisit> LoadChamberRecentVisit()
        {
            // A missing file yields an empty list. A file that isn't valid XML for this type makes
            // Deserialize throw.
            if (!File.Exists(RecentVisitPath))
                return new List<ChamberRecentVisit>();
            using (var fs = File.OpenRead(RecentVisitPath))
                return (List<ChamberRecentVisit>)new XmlSerializer(typeof(List<ChamberRecentVisit>)).Deserialize(fs);
        }

        public static void SaveChamberRecentVisit()
        {
            // File.Create overwrites any existing file. Reading DataRecord here triggers the
            // initial load first if it hasn't happened yet.
            using (var fs = File.Create(RecentVisitPath))
                new XmlSerializer(typeof(List<ChamberRecentVisit>)).Serialize(fs, ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList);
        }

        /// <summary>
        /// 把待保存的消息写入 CHAMBER_CHAT（同一聊天室、同一时间、同一发言者的消息只有一条），然后清空。
        /// </summary>
        public static void SaveChamberMessages()
        {
            var messages = ApplicationManager.AppStore.DataRecord.ChamberMessages;
            using (var dao = new DataAccessEmbeddedDB())
            {
                foreach (ChamberMessage cm in messages)
                {
                    // Null content and nickname are stored as empty strings, and the pictures
                    // column always gets an empty string.
                    dao.Insert("INSERT INTO CHAMBER_CHAT (SendTime,ChamberId,UserId,Message,Nickname,pictures) SELECT @0,@1,@2,@3,@4,@5 " +
                        "WHERE NOT EXISTS (SELECT 1 FROM CHAMBER_CHAT WHERE SendTime = @0 AND ChamberId = @1 AND UserId = @2)",
                        new SqlParameterEx("@0", cm.CreateTime),
                        new SqlParameterEx("@1", cm.BallTarget),
                        new SqlParameterEx("@2", cm.Source),
                        new SqlParameterEx("@3", cm.Content.Content ?? ""),
                        new SqlParameterEx("@4", cm.Content.Name ?? ""),
                        new SqlParameterEx("@5", ""));
                }
            }
            // The list is cleared only after every insert has run. If one throws, nothing is
            // cleared, and the whole batch is inserted again on the next call, where the NOT
            // EXISTS guard skips rows already written.
            messages.Clear();
        }
    }

    /// <summary>
    /// 图厅元素的下载状态。
    /// </summary>
    public enum LoadStates
    {
        Idle,
        Loading,
        Loaded
    }
}
