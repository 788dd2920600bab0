using System;
using System.IO;

namespace Torridex.Client
{
    public partial class Manager
    {
        /// <summary>
        /// 本地数据库: LocalData\Torridex.db beside the program (GApp.ApplicationLocalDataFolderName).
        /// </summary>
        public static LocalConnectionSetting local_connection_setting =
            new LocalConnectionSetting(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalData", "Torridex.db"));
    }
}
