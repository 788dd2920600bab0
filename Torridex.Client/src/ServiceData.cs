using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 一条收到的聊天消息：文字内容、类型和发送者。
    /// </summary>
    public class ChatMessage
    {
        public string PlainContent { get; set; }

        /// <summary>
        /// 消息类型；1 为连续收到时只提示一次的消息。
        /// </summary>
        public int Type { get; set; }

        public int MemberID { get; set; }
    }

    /// <summary>
    /// 交给服务操作处理的数据（Tag 为消息的各段）。
    /// </summary>
    public class ServiceData
    {
        public object Tag { get; set; }
    }

    /// <summary>
    /// 消息数据的处理：消息中的图片名换成临时目录（GApp.TempPath）下的文件。
    /// </summary>
    public class ServiceOperationFactory
    {
        public static readonly ServiceOperationFactory Current = new ServiceOperationFactory();

        public ServiceData Resolve(ChatMessage message, object operation, ServiceData data)
        {
            List<string> parts = (List<string>)data.Tag;
            List<string> resolved = new List<string>();
            for (int i = 0; i < parts.Count; i++)
            {
                bool picture = i + 1 < parts.Count && (parts[i + 1] == ".png" || parts[i + 1] == ".jpg" || parts[i + 1] == ".x-ms-bmp");
                resolved.Add(picture ? Path.Combine(GApp.TempPath, parts[i]) : parts[i]);
            }
            return new ServiceData() { Tag = resolved };
        }
    }

    /// <summary>
    /// 服务器消息中的表情标记（MessageSymbol.Emotion）换成客户端的表情标记。
    /// </summary>
    public static class EmotionParserUTF8
    {
        public static string TranslateServer(string text)
        {
            return text.Replace(MessageSymbol.Emotion, "<emot/>");
        }
    }

    /// <summary>
    /// 服务器以 Base64（UTF-8）传送的文字。
    /// </summary>
    public static class BaseEncodingTransformer
    {
        public static string DecodeFromString(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
