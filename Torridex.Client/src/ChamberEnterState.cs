namespace Torridex.Client
{
    /// <summary>
    /// 厅频道进入状态。
    /// </summary>
    public enum ChamberEnterState
    {
        /// <summary>
        /// 默认值。
        /// </summary>
        None,

        /// <summary>
        /// 进入中。
        /// </summary>
        Entering,

        /// <summary>
        /// 已进入。
        /// </summary>
        Entered,

        /// <summary>
        /// 已获得频道厅号。
        /// </summary>
        GetChamberChannelCompleted,
    }
}
