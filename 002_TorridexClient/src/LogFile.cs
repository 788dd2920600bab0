using System;
using System.IO;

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
            lock (_sync)
            {
                File.AppendAllText(Path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
            }
        }
    }
}
