/*
 * Turns one outgoing chat message into event arguments for a send handler. The constructor reuses
 * the SendMessage's message and picture lists as they are, stamps the time, and builds a
 * ChatMessageContent from the signed-in nickname and the personal text style.
 */
using System;
using System.Collections.Generic;

namespace Torridex.Client
{
    /// <summary>
    /// Message texts and picture entries sent together, with the time they were sent.
    /// </summary>
    public class ProcessSendMessageEventArgs : EventArgs
    {
        public List<string> Messages { get; set; }
        public List<string> Pictures { get; set; }
        public DateTime SendTime { get; set; }

        public ProcessSendMessageType Type { get; set; }

        /// <summary>
        /// 要发送的聊天内容：发言者的昵称、当前帐户的文字样式和消息各段。
        /// </summary>
        public ChatMessageContent Cmc { get; set; }

        public ProcessSendMessageEventArgs(ProcessSendMessageType type, SendMessage sendMessage)
        {
            Type = type;
            Messages = sendMessage.Message;
            Pictures = sendMessage.Pictures;
            // Local clock time at the moment these arguments are built.
            SendTime = DateTime.Now;
            // A null nickname becomes an empty string, missing personal settings leave the style
            // null, and Message is the same list object as Messages.
            Cmc = new ChatMessageContent
            {
                Name = LoginAccount.Instance.NickName ?? string.Empty,
                TextContentStyle = AppData.PersonalSettings == null ? null : AppData.PersonalSettings.MessageTextContentStyle,
                Message = sendMessage.Message
            };
        }
    }

    public delegate void ProcessSendMessageEventHandler(object sender, ProcessSendMessageEventArgs e);

    public enum ProcessSendMessageType
    {
        Send
    }

    /// <summary>
    /// 编辑框整理出的一条消息：发言者、收听者、文字各段与图片（字段，以便按引用传给 ArrangeMessage）。
    /// </summary>
    public class SendMessage
    {
        public int SpeakerId;
        public int ListenerId;
        public string FontStyle;
        public List<string> Message;
        public List<string> Pictures;
    }
}
