/*
 * Pairs of BinaryReader and BinaryWriter extensions define a length-prefixed wire format, and
 * every field must be read in the order it was written. Strings, messages and collections carry an
 * Int32 prefix, so the reader knows how many bytes or items follow. The other helpers convert ints
 * to bytes, parse unsigned numbers, cast untyped sequences into typed lists and turn a ChamberView
 * into JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Torridex.Service.Data {

    /// <summary>
    /// 客户端与服务器共用的字段编码：字符串为 Int32 字节数（-1 为 null）加字节，布尔为一个字节，
    /// 时间为 DateTime.ToBinary 的 Int64，消息为 Int32 字节数加 DataContractSerializer 的 XML，
    /// 集合为 Int32 个数加各项。整数均为 BinaryWriter 的小端序。
    /// </summary>
    public static class NetBinaryExtensions {

        public static string ReadUTF8(this BinaryReader reader) {
            return ReadString(reader, Encoding.UTF8);
        }

        public static string ReadASCII(this BinaryReader reader) {
            return ReadString(reader, Encoding.ASCII);
        }

        static string ReadString(BinaryReader reader, Encoding encoding) {
            var length = reader.ReadInt32();
            // Any negative length yields null without reading further, and 0 yields an empty
            // string, so null and empty stay distinct over a round trip.
            return length < 0 ? null : encoding.GetString(reader.ReadBytes(length));
        }

        public static bool ReadBool(this BinaryReader reader) {
            // Any nonzero byte reads as true, while WriteBool only ever writes 0 or 1.
            return reader.ReadByte() != 0;
        }

        public static DateTime ReadDateTime(this BinaryReader reader) {
            return DateTime.FromBinary(reader.ReadInt64());
        }

        /// <summary>
        /// 读出一条消息；内容不能还原为 T 时返回 null（其字节已被读过）。
        /// </summary>
        public static T ReadMessage<T>(this BinaryReader reader) where T : class {
            // A negative length prefix makes ReadBytes throw here, outside the try, so that case
            // is not turned into null.
            var data = reader.ReadBytes(reader.ReadInt32());
            try {
                using (var ms = new MemoryStream(data)) {
                    return (T)new DataContractSerializer(typeof(T)).ReadObject(ms);
                }
            } catch (SerializationException) {
                return null;
            } catch (InvalidCastException) {
                return null;
            }
        }

        public static List<T> ReadCollection<T>(this BinaryReader reader, Func<T> read) {
            var count = reader.ReadInt32();
            // The supplied delegate reads one item per call and must read from this same reader.
            var list = new List<T>(count);
            for (int i = 0; i < count; i++) {
                list.Add(read());
            }
            return list;
        }

        public static List<string> ReadLines(this BinaryReader reader) {
            return reader.ReadCollection(() => reader.ReadUTF8());
        }

        public static void WriteUTF8(this BinaryWriter writer, string value) {
            WriteString(writer, value, Encoding.UTF8);
        }

        public static void WriteASCII(this BinaryWriter writer, string value) {
            WriteString(writer, value, Encoding.ASCII);
        }

        static void WriteString(BinaryWriter writer, string value, Encoding encoding) {
            if (value == null) {
                writer.Write(-1);
                return;
            }
            var bytes = encoding.GetBytes(value);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        public static void WriteBool(this BinaryWriter writer, bool value) {
            writer.Write((byte)(value ? 1 : 0));
        }

        public static void WriteDateTime(this BinaryWriter writer, DateTime value) {
            writer.Write(value.ToBinary());
        }

        public static void WriteMessage<T>(this BinaryWriter writer, T message) {
            using (var ms = new MemoryStream()) {
                new DataContractSerializer(typeof(T)).WriteObject(ms, message);
                // The prefix is the full XML byte count, written before the bytes so that
                // ReadMessage reads exactly this message.
                writer.Write((int)ms.Length);
                writer.Write(ms.ToArray());
            }
        }

        public static void WriteCollection<T>(this BinaryWriter writer, ICollection<T> items, Action<T> write) {
            // The count goes first, so the write delegate must write exactly one item per call.
            writer.Write(items.Count);
            foreach (var item in items) {
                write(item);
            }
        }

        public static void WriteLines(this BinaryWriter writer, ICollection<string> lines) {
            writer.WriteCollection(lines, writer.WriteUTF8);
        }

        /// <summary>
        /// 以小端序的四个字节表示。
        /// </summary>
        public static byte[] ToBytes(this int value) {
            return BitConverter.GetBytes(value);
        }

        public static int ToAsInt32(this byte[] value) {
            // Reads only the first four bytes of the array, in the same BitConverter byte order
            // that ToBytes uses.
            return BitConverter.ToInt32(value, 0);
        }

        public static uint ToUInt32(this string value) {
            // Text outside 0..4294967295, such as "-1", throws instead of wrapping.
            return uint.Parse(value);
        }

        /// <summary>
        /// 把 source 的各项转换为 T 后加入 list（枚举按其数值转换）。
        /// </summary>
        public static List<T> CastFrom<T>(this List<T> list, IEnumerable source) {
            foreach (var item in source) {
                // For an enum T each item is converted by its numeric value, so a boxed int 2
                // becomes the member with value 2. For other types the item must already be a T,
                // or the cast throws.
                list.Add(typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), item) : (T)item);
            }
            return list;
        }

        /// <summary>
        /// 聊天室的 JSON：它的 DataMember 属性（名称和值）。
        /// </summary>
        public static string ToJson(this ChamberView chamberView) {
            // Only ChamberView properties marked DataMember are taken, keyed by the property name
            // rather than any DataMember name, e.g. {"IsComunity":0,"ChamberStatus":1}.
            var values = typeof(ChamberView).GetProperties()
                .Where(p => p.IsDefined(typeof(DataMemberAttribute), false))
                .ToDictionary(p => p.Name, p => p.GetValue(chamberView));
            return System.Text.Json.JsonSerializer.Serialize(values);
        }
    }
}
