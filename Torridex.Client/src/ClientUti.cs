using System;

namespace Torridex.Client
{
    /// <summary>
    /// 安装方式的判断。
    /// </summary>
    public static class ClientUti
    {
        /// <summary>
        /// 定制服务仍在安装时为真。
        /// </summary>
        public static bool IsUpdating;

        /// <summary>
        /// 是否以 ClickOnce 方式安装（ClickOnce 启动时设置 ClickOnce_IsNetworkDeployed）。
        /// </summary>
        public static bool IsAutoInstall()
        {
            return string.Equals(Environment.GetEnvironmentVariable("ClickOnce_IsNetworkDeployed"), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ClickOnce 安装的程序目录。
        /// </summary>
        public static string GetClickOnceApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
