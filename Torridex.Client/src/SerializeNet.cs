using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 消息文本样式的字节形式：FontFamily、FontSize、FontItalic、FontBold、Foreground，
    /// 以 BinaryWriter 的格式依次写出（ChatMessageContent.FromBytes 用 SourcePump 依次读回）。
    /// </summary>
    public static class SerializeNet
    {
        public static byte[] Write(TextContentStyle style)
        {
            using (var ms = new MemoryStream())
            {
                var writer = new BinaryWriter(ms);
                writer.Write(style.FontFamily ?? "");
                writer.Write(style.FontSize);
                writer.Write(style.FontItalic);
                writer.Write(style.FontBold);
                writer.Write(style.Foreground ?? "");
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// 从流中依次读出 BinaryWriter 写入的字段。
    /// </summary>
    public class SourcePump
    {
        readonly BinaryReader _reader;

        public SourcePump(Stream stream)
        {
            _reader = new BinaryReader(stream);
        }

        public int ReadInt() { return _reader.ReadInt32(); }

        public string ReadString() { return _reader.ReadString(); }

        public double ReadDouble() { return _reader.ReadDouble(); }

        public bool ReadBoolean() { return _reader.ReadBoolean(); }
    }
}
