/*
 * Loads an encrypted picture, decrypts it with the key shared with whoever encrypted it, and
 * writes the plain bytes to disk. Calls must go in this order: Open, then Decryption with the
 * NetCryptography for PublicKey (as Net.GetCryptography finds it), then SaveFile. Calling SaveFile
 * before Decryption passes null data to File.WriteAllBytes, which throws.
 */
using System.IO;
using Torridex.Client;
using Torridex.Security;

namespace Torridex.Mastro
{
    /// <summary>
    /// 加密的图片（.mfp）：加密者的公钥，随后是以与其协商的共享密钥（DES）加密的图片数据。
    /// </summary>
    public class MFPicture
    {
        private byte[] _encrypted;
        private byte[] _data;

        /// <summary>
        /// 加密者的公钥。
        /// </summary>
        public string PublicKey { get; private set; }

        /// <summary>
        /// 读入：公钥（带长度的字符串），其余为加密的数据。
        /// </summary>
        public void Open(Stream stream)
        {
            var reader = new BinaryReader(stream);
            // BinaryReader.ReadString reads a 7-bit encoded length prefix and then that many bytes
            // of UTF-8 text.
            PublicKey = reader.ReadString();
            // Reading Length and Position needs a seekable stream. Every byte after the key is
            // taken, and the cast limits the size to int range.
            _encrypted = reader.ReadBytes((int)(stream.Length - stream.Position));
        }

        public void Decryption(NetCryptography cryptography)
        {
            // If no exchange happened, GetCryptography returns null, and passing that null here
            // throws when SharedKey is read.
            _data = RealExperienceSecurityService.DecryptionDesCbc(cryptography.SharedKey, 0, _encrypted);
        }

        public void SaveFile(string path)
        {
            File.WriteAllBytes(path, _data);
        }
    }
}
