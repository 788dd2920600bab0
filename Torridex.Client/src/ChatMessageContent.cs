namespace Torridex.Client
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Chat message content.
    /// 聊天消息内容。
    /// </summary>
    public partial class ChatMessageContent
    {
        /// <summary>
        /// Message ID.
        /// 消息 ID。
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Display the name of the message sender.
        /// 消息发送者显示的名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Message text style.
        /// 消息文本样式.
        /// </summary>
        public TextContentStyle TextContentStyle { get; set; }

        /// <summary>
        /// Message content.
        /// 消息内容。
        /// </summary>
        public List<string> Message { get; set; }

        /// <summary>
        /// Message content as one text, its lines joined by "\r\n".
        /// 消息内容的文本。
        /// </summary>
        public string Content {
            get { return Message == null ? null : string.Join("\r\n", Message); }
            set { Message = value == null ? new List<string>() : new List<string>(value.Split(new[] { "\r\n" }, System.StringSplitOptions.None)); }
        }

        /// <summary>
        /// Get the byte array of the current object for serialization and transmission.
        /// 获取当前对象的字节数组，以便于序列化和传输。
        /// </summary>
        /// <returns>Byte array</returns>
        public byte[] GetBytes() {
            // Layout is Id, Name, the text style, then the line count followed by each line.
            // FromBytes reads back in this same order, so a change here must be made there too.
            using (var ms = new MemoryStream()) {
                var bw = new BinaryWriter(ms);
                // 1
                bw.Write(Id);
                // 2
                bw.Write(Name);
                // 3
                var tcs = new TextContentStyle();
                // A null style is still written as a default TextContentStyle, so the reader
                // always finds the style fields in place.
                if (TextContentStyle != null) {
                    tcs.FontSize = TextContentStyle.FontSize;
                    tcs.FontFamily = TextContentStyle.FontFamily;
                    tcs.Foreground = TextContentStyle.Foreground;
                    tcs.FontItalic = TextContentStyle.FontItalic;
                    tcs.FontBold = TextContentStyle.FontBold;
                }
                var ss = SerializeNet.Write(tcs);
                bw.Write(ss);
                // 4
                bw.Write(Message.Count);
                foreach (string item in Message) {
                    // 4.1
                    bw.Write(item);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// The message as text (its bytes in Base64), for caches kept as strings.
        /// 消息的文本形式（字节数组的 Base64），用于以字符串保存的缓存。
        /// </summary>
        public string ToDataString() {
            return System.Convert.ToBase64String(GetBytes());
        }

        /// <summary>
        /// Build a new instance from a byte array.
        /// 从字节数组构建一个新实例。
        /// </summary>
        /// <param name="data">Byte array</param>
        /// <returns>New instance</returns>
        public static ChatMessageContent FromBytes(byte[] data) {
            using (var ms = new MemoryStream(data)) {
                var reader = new SourcePump(ms);
                var contentList = new List<string>();
                
                var id = reader.ReadInt();
                var name = reader.ReadString();

                // The style fields are read in this order, so the bytes SerializeNet.Write
                // produces for a TextContentStyle must follow the same order.
                var fontFamily = reader.ReadString();
                var fontSize = reader.ReadDouble();
                var fontItalic = reader.ReadBoolean();
                var fontBold = reader.ReadBoolean();
                var foregroundColor = reader.ReadString();
                
                var count = reader.ReadInt();
                // A count of zero gives an empty Message list, never null.
                for (var i = 0; i < count; i++) {
                    contentList.Add(reader.ReadString());
                }

                var tcs = new TextContentStyle {
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    FontItalic = fontItalic,
                    FontBold = fontBold,
                    Foreground = foregroundColor
                };
                
                return new ChatMessageContent {
                    Id = id,
                    Name = name,
                    TextContentStyle = tcs,
                    Message = contentList
                };
            }
        }
    }
}
