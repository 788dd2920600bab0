/*
 * Keeps a process-wide registry of objects keyed by CoreKey and routes work onto the WPF UI
 * thread. SyncInvoke runs the action inline when the WPF assembly can't be found or when the
 * caller is already on the dispatcher thread. Otherwise it invokes the action synchronously or
 * queues it. SetSpecialGalleries finds an open chamber's channel and replaces its gallery list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 程序中按键登记的对象，以及在界面线程上执行。
    /// </summary>
    public static class AppCore
    {
        /// <summary>
        /// 打开的窗口按键登记在这里（如 CoreKey.ChamberChannel：频道窗口）。
        /// </summary>
        internal static readonly Dictionary<CoreKey, object> Store = new Dictionary<CoreKey, object>();

        public static bool ContainsKey(CoreKey key)
        {
            return Store.ContainsKey(key);
        }

        public static object Get(CoreKey key)
        {
            // Throws KeyNotFoundException for a key that was never registered, so pair it with
            // ContainsKey, as ChamberChannelManager does.
            return Store[key];
        }

        /// <summary>
        /// 在界面线程上执行，并等它完成。
        /// </summary>
        public static void SyncInvoke(ThreadStart action)
        {
            SyncInvoke(action, true);
        }

        /// <summary>
        /// 在界面线程上执行；wait 为 false 时只排入队列，不等它完成。
        /// </summary>
        public static void SyncInvoke(ThreadStart action, bool wait)
        {
            // 没有界面（WPF 不在，如测试中）时就地执行
            if (System.Type.GetType("System.Windows.Application, PresentationFramework", false) == null)
            {
                action();
                return;
            }
            DispatcherInvoke(action, wait);
        }

        /// <summary>
        /// NoInlining keeps the reference to Application in its own method, so WPF types are needed
        /// only once this method is first called, after the assembly check has passed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DispatcherInvoke(ThreadStart action, bool wait)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
                action();
            else if (wait)
                dispatcher.Invoke(action);
            else
                dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// 聊天室频道的图厅元素：放入打开的聊天室中该频道的数据。
        /// </summary>
        public static void SetSpecialGalleries(int chamberId, int channelId, List<SpecialGallery> specialGalleries)
        {
            ChamberData cd;
            // Does nothing when the chamber isn't in ChamberDataList or its channel list is null.
            // An unknown channel ID is likewise ignored.
            if (!ChamberManager.ChamberDataList.TryGetValue(chamberId, out cd) || cd.ChannelViewerSource == null)
                return;
            var channel = cd.ChannelViewerSource.FirstOrDefault(c => c.ID == channelId);
            if (channel != null)
                channel.SpecialGallery = specialGalleries;
        }
    }

    public enum CoreKey
    {
        ChamberChannel
    }
}
