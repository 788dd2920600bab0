/*
 * Helpers that open a target with the shell, resolve paths against the program directory, and show
 * an error box.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Torridex.Client
{
    public static partial class Util
    {
        /// <summary>
        /// 以系统的默认程序打开网址或文件。
        /// </summary>
        public static void ProcessStart(string target)
        {
            // With shell execution, URLs and documents open in their registered handler instead of
            // being run as programs.
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }

        /// <summary>
        /// 路径的完整形式（分隔符统一）。
        /// </summary>
        public static string NormalizePath(string path)
        {
            // 相对路径（如收到的表情）相对于程序目录
            return Path.GetFullPath(path, GApp.ApplicationPath);
        }

        /// <summary>
        /// 显示一条错误消息。
        /// </summary>
        public static void ShowMessageBoxError(string message)
        {
            // The box has an empty caption, one OK button and the error icon.
            MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
