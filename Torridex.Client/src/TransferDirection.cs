namespace Torridex.Client
{
    /// <summary>
    /// 文件传输的方向。
    /// </summary>
    public enum TransferDirection
    {
        Upload,
        Download
    }
}
