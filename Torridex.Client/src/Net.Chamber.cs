/*
 * Finds a negotiated cryptography by public key, scanning every exchange in turn and taking the
 * first match if several share the key.
 */
using System.Linq;

namespace Torridex.Client
{
    public partial class Net
    {
        /// <summary>
        /// 与持有这个公钥的一方协商得到的加密（没有协商过时为 null）。
        /// </summary>
        public NetCryptography GetCryptography(string publicKey)
        {
            return CryptographyDictionary.Values.FirstOrDefault(c => c.PublicKey == publicKey);
        }
    }
}
