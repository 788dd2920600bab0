/*
 * Static, writable paths and flags shared across the client; apart from ApplicationName, they are
 * empty until startup code assigns them.
 */
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 程序的全局路径：启动时由 MainWindow.InitializePath 设置。
    /// </summary>
    public static class GApp
    {
        /// <summary>
        /// 程序名，配置文件以它命名。
        /// </summary>
        public static string ApplicationName = "Torridex.Client";

        public static string ApplicationFolderName;

        public static string ApplicationLocalDataFolderName;

        public static string PublicRoot;

        /// <summary>
        /// 程序所在目录。
        /// </summary>
        public static string ApplicationPath;

        public static bool CouldWrite;

        /// <summary>
        /// 消息图片等临时文件的目录（VResourceManager.InitializeTempPath 设置）。
        /// </summary>
        public static string TempPath;

        /// <summary>
        /// 配置文件目录：程序目录下的本地数据目录，不存在时创建。
        /// </summary>
        public static string ApplicationConfigPath
        {
            get
            {
                // ApplicationPath and ApplicationLocalDataFolderName must both be set before this
                // is read; the folder is created on every read, which does nothing when it already
                // exists.
                string path = Path.Combine(ApplicationPath, ApplicationLocalDataFolderName);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
