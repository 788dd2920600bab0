/*
 * Returned by BasePathDefiner.GetRuntimeMode, which picks Future while ClientUti.IsUpdating is
 * true.
 */
namespace Torridex.Client.Core
{
    /// <summary>
    /// 程序运行的版本：当前安装的版本，或正在安装的新版本。
    /// </summary>
    public enum RuntimeMode
    {
        Current,
        Future
    }
}
