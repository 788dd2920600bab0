namespace Torridex.Client
{
    /// <summary>
    /// 聊天室窗口显示一条消息时用的字段。
    /// </summary>
    public partial class ChatMessageContent
    {
        /// <summary>
        /// 显示的时间（短时间格式）。
        /// </summary>
        public string ChatTime { get; set; }

        /// <summary>
        /// 显示的日期（短日期格式）。
        /// </summary>
        public string ChatDate { get; set; }

        /// <summary>
        /// 消息头显示的内容。
        /// </summary>
        public ChatInit ChatInit { get; set; }

        /// <summary>
        /// 消息的种类：聊天室消息或聊天室通知。连续的同种、同一发送者的消息显示在一组。
        /// </summary>
        public MessageHolderType ChatType { get; set; }
    }

    /// <summary>
    /// 消息头显示的内容。
    /// </summary>
    public enum ChatInit
    {
        None,
        Time
    }
}
