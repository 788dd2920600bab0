namespace Torridex.Client
{
    /// <summary>
    /// 文件传输操作方式。
    /// </summary>
    public enum FileTransferNetOperate
    {
        /// <summary>
        /// 请求传输。
        /// </summary>
        Request,

        /// <summary>
        /// 取消传输。
        /// </summary>
        Cancel,

        /// <summary>
        /// 拒绝接收。
        /// </summary>
        Refuse,

        /// <summary>
        /// 发送作业。
        /// </summary>
        Send,

        /// <summary>
        /// 接收作业。
        /// </summary>
        Receive
    }


    /// <summary>
    /// 文件传输状态。
    /// </summary>
    public enum FileTransferState
    {
        /// <summary>
        /// 发送请求。
        /// </summary>
        RequestSend,

        /// <summary>
        /// 接收请求。
        /// </summary>
        RequestReceive,

        /// <summary>
        /// 正在上传。
        /// </summary>
        Sending,

        /// <summary>
        /// 正在下载。
        /// </summary>
        Receiving,

        /// <summary>
        /// 发送完毕。
        /// </summary>
        CompletedSend,

        /// <summary>
        /// 接收完毕。
        /// </summary>
        CompletedReceive,

        /// <summary>
        /// 请求从数据库进行下载。
        /// </summary>
        ReqeustDownload,

        /// <summary>
        /// 从数据库下载。
        /// </summary>
        Downloading,

        /// <summary>
        /// 从数据库下载完毕。
        /// </summary>
        CompletedDownload,

        /// <summary>
        /// 取消。
        /// </summary>
        Cancel,

        /// <summary>
        /// 拒绝。
        /// </summary>
        Refuse,

        /// <summary>
        /// 对方拒绝接收（已接收部分）。
        /// </summary>
        RefuseReceived,

        /// <summary>
        /// 接收中被拒绝。
        /// </summary>
        RefuseReceiving,

        /// <summary>
        /// 对方拒绝（已发送部分）。
        /// </summary>
        RefuseSent,

        /// <summary>
        /// 发送中被拒绝。
        /// </summary>
        RefuseSending,

        /// <summary>
        /// 接收已取消。
        /// </summary>
        ReceiveCanceled,

        /// <summary>
        /// 发送已取消。
        /// </summary>
        SendCanceled
    }
}
