/*
 * Builds the byte form of a request: Encode writes the message code as a UInt16, then lets a
 * subclass append its fields through the overridable Write.
 */
using System.Collections.Generic;
using System.IO;

namespace Torridex.Service.Data {

    /// <summary>
    /// 发往服务器的消息头：正文以 MessageCode（UInt16）开头，请求的字段随后写入发送缓冲。
    /// </summary>
    public class Message {
        public Message() {
        }

        public Message(MessageCode code) {
            Code = code;
        }

        public MessageCode Code { get; set; }

        /// <summary>
        /// 消息头的字节：请求码，再由子类写入自己的字段。
        /// </summary>
        public byte[] Encode() {
            using (var ms = new MemoryStream()) {
                var writer = new BinaryWriter(ms);
                writer.Write((ushort)Code);
                // The base Write adds nothing, so a plain Message encodes to just the two code
                // bytes.
                Write(writer);
                return ms.ToArray();
            }
        }

        protected virtual void Write(BinaryWriter writer) {
        }
    }

    /// <summary>
    /// 多播到 TargetList 的测试消息。
    /// </summary>
    public class SimpleMessage : Message {
        public SimpleMessage() : base(MessageCode.Group) {
        }

        public string Version { get; set; }
        public int Source { get; set; }
        public List<int> TargetList { get; set; }
        public int Word { get; set; }

        protected override void Write(BinaryWriter writer) {
            writer.WriteUTF8(Version);
            writer.Write(Source);
            // Writes the target count, then each id as a four-byte int, by passing the Int32 Write
            // overload as the item writer.
            writer.WriteCollection(TargetList, writer.Write);
            writer.Write(Word);
        }
    }
}
