using System;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 接收缓冲：收到的字节依次追加，解析出的包从头部取走。
    /// </summary>
    public class PacketBuffer
    {
        /// <summary>
        /// 一个包正文的最大长度。
        /// </summary>
        public const int MaxLength = 16 * 1024 * 1024;

        byte[] _data = new byte[8192];

        public int Count { get; private set; }

        public void Append(byte[] data, int count)
        {
            if (Count + count > _data.Length)
            {
                Array.Resize(ref _data, Math.Max(_data.Length * 2, Count + count));
            }
            Buffer.BlockCopy(data, 0, _data, Count, count);
            Count += count;
        }

        public byte[] Take(int count)
        {
            var result = new byte[count];
            Buffer.BlockCopy(_data, 0, result, 0, count);
            Buffer.BlockCopy(_data, count, _data, 0, Count - count);
            Count -= count;
            return result;
        }
    }

    /// <summary>
    /// 包的解析状态：先读 4 字节大端长度，再读该长度的正文。
    /// </summary>
    public class PacketResolver
    {
        public PacketResolverState State { get; set; }

        public int Length { get; set; }
    }
}
