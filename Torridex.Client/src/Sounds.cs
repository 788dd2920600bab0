namespace Torridex.Client
{
    /// <summary>
    /// 声音播放类型。
    /// </summary>
    public enum Sounds
    {
        /// <summary>
        /// 联系人消息提示音。
        /// </summary>
        Message,

        /// <summary>
        /// 频道消息提示音
        /// </summary>
        ChamberMessage
    }
}
