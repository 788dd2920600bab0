namespace Torridex.Client
{
/// <summary>
    /// 进度
    /// </summary>
    public enum NetProgress
    {
        /// <summary>
        /// 开始一个会话
        /// </summary>
        BeginSession,
        /// <summary>
        /// 登录服务器
        /// </summary>
        Logon,
        /// <summary>
        /// 接收联系人列表
        /// </summary>
        ReceiveContact,
        /// <summary>
        /// 聊天
        /// </summary>
        Chat,
        /// <summary>
        /// 端到端连接
        /// </summary>
        EndToEnd,
        /// <summary>
        /// 收发文件
        /// </summary>
        TransferFile,
        /// <summary>
        /// 会话结束
        /// </summary>
        EndSession,

    }
}
