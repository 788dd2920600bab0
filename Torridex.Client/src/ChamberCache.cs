/*
 * Gathers the client's chamber caches as static fields of Cache, one shared instance each. The
 * caches are plain public collections with no locking of their own. The exceptions are the message
 * cache and the overlap queue, which use concurrent collections.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天室的缓存。
    /// </summary>
    public static class Cache
    {
        /// <summary>
        /// Chamber inherits ChamberList from ChamberListCache, so open and temporary chambers use
        /// the same dictionary shape in separate instances.
        /// </summary>
        public static readonly ChamberCache Chamber = new ChamberCache();

        /// <summary>
        /// 请求进入、窗口还没有打开的聊天室。
        /// </summary>
        public static readonly ChamberListCache TemporaryChamber = new ChamberListCache();

        public static readonly LazyTableCache LazyTable = new LazyTableCache();

        public static readonly RetentionCache Retention = new RetentionCache();

        /// <summary>
        /// SilverLampManager wraps one Answerphone, whose IsRunning flag is all the state it holds.
        /// </summary>
        public static readonly SilverLampManager SilverLampManager = new SilverLampManager();
    }

    public class ChamberListCache
    {
        public Dictionary<int, ChamberView> ChamberList = new Dictionary<int, ChamberView>();
    }

    /// <summary>
    /// 打开了窗口的聊天室，及其消息缓存、拥有者标记、待重新下载的图厅元素。
    /// </summary>
    public class ChamberCache : ChamberListCache
    {
        /// <summary>
        /// 窗口打开之前收到的消息（按聊天室号，再按时间）。
        /// </summary>
        public ConcurrentDictionary<int, Dictionary<DateTime, ChatMessageContent>> ChamberMessageCache = new ConcurrentDictionary<int, Dictionary<DateTime, ChatMessageContent>>();

        /// <summary>
        /// 自己在聊天室中的身份：true 为拥有者。
        /// </summary>
        public Dictionary<int, bool> OwnerChambers = new Dictionary<int, bool>();

        /// <summary>
        /// 下载失败、要重新下载的图厅元素（按序号）。
        /// </summary>
        public Dictionary<int, SpecialGallery> SpecialGalleryLeakcage = new Dictionary<int, SpecialGallery>();
    }

    public class LazyTableCache
    {
        public Dictionary<int, ChamberView> ChamberTable = new Dictionary<int, ChamberView>();

        /// <summary>
        /// 身份变了、要重新显示的聊天室。
        /// </summary>
        public ConcurrentQueue<ChamberOverlapUpdate> OverlapUpdateChamber = new ConcurrentQueue<ChamberOverlapUpdate>();
    }

    /// <summary>
    /// 当前所在的聊天室和自己在其中的资料。
    /// </summary>
    public class RetentionCache
    {
        public int ChamberId;

        /// <summary>
        /// Starts as an empty ChamberUserView, so it is never null before its first assignment.
        /// </summary>
        public ChamberUserView ChamberUser = new ChamberUserView();
    }

    public class ChamberOverlapUpdate
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// 自动应答：运行时邀请立即显示。
    /// </summary>
    public class SilverLampManager
    {
        public Answerphone Answerphone = new Answerphone();
    }

    public class Answerphone
    {
        /// <summary>
        /// A plain settable flag, false by default; nothing here starts or stops anything.
        /// </summary>
        public bool IsRunning { get; set; }
    }
}
