namespace Torridex.Client
{
    /// <summary>
    /// 全部相框要设成的状态（发给服务器的值）。
    /// </summary>
    public enum PictureFrameState
    {
        LOCKED,
        UNLOCKED,
        CLEAR
    }
}
