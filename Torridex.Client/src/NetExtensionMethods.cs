/*
 * Returns every byte in a BinaryWriter's MemoryStream, whatever the current position.
 */
using System.Linq;
using System.IO;

namespace Torridex.Client
{
    public static class NetExtensionMethods
    {
        public static byte[] GetData(this BinaryWriter writer)
        {
            var ms = writer.BaseStream as MemoryStream;
            return ms.ToArray();
        }
    }
}
