/*
 * Reports whether the program folder holds the running version or an update being installed, based
 * on ClientUti.IsUpdating.
 */
namespace Torridex.Client.Core
{
    /// <summary>
    /// 程序目录中的文件属于哪个版本。
    /// </summary>
    public static class BasePathDefiner
    {
        /// <summary>
        /// 安装（更新）仍在进行时，程序目录中已是新版本的文件。
        /// </summary>
        public static RuntimeMode GetRuntimeMode()
        {
            return ClientUti.IsUpdating ? RuntimeMode.Future : RuntimeMode.Current;
        }
    }
}
