/*
 * Appends timestamped lines to a log file beside the program, one writer at a time, and mirrors
 * each line into the debug viewer while the debug mode setting is above zero.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Torridex.Service
{
    /// <summary>
    /// 程序日志：追加写入程序目录下的 Torridex.Client.log。
    /// </summary>
    public static class LogFile
    {
        private static readonly object _sync = new object();

        public static string Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Torridex.Client.log");

        public static void WriteLine(string text)
        {
            // The lock serializes appends from several threads; the debug mirror runs after the
            // lock is released.
            lock (_sync)
            {
                File.AppendAllText(Path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
            }
            // 调试模式下也显示在调试日志窗口
            if (Torridex.Client.Settings.Instance.DebugMode > 0)
                AppendDebugLog(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendDebugLog(string text)
        {
            Torridex.Client.DebugViewer.AppendDebugLog(text);
        }
    }
}
