using System;
using System.Security.Cryptography;
using System.Text;
using Torridex.Service.Data;

namespace Torridex.Security
{
    /// <summary>
    /// 通讯加密：正文与聊天字段用 DES-CBC，DES 密钥为 Int32 共享密钥四个字节的 SHA-256 的前八个
    /// 字节，向量为 iv 的四个字节重复两次；加密的字符串以 Base64 传输。
    /// </summary>
    public static class RealExperienceSecurityService
    {
        /// <summary>
        /// 服务器返回登录密码时与客户端共用的缓存密钥。
        /// </summary>
        public const int CacheKeyDes = 0x54524458;

        /// <summary>
        /// 本地保存的密码（以 CacheKeyDes 加密）。
        /// </summary>
        public static string LocalPassword { get; private set; }

        static byte[] ToDesBytes(int value)
        {
            var bytes = BitConverter.GetBytes(value);
            return new[] { bytes[0], bytes[1], bytes[2], bytes[3], bytes[0], bytes[1], bytes[2], bytes[3] };
        }

        static DES CreateDes(int key, int iv)
        {
            var des = DES.Create();
            des.Key = SHA256.HashData(BitConverter.GetBytes(key)).AsSpan(0, 8).ToArray();
            des.IV = ToDesBytes(iv);
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }

        public static byte[] EncryptionDesCbc(int key, int iv, byte[] data)
        {
            using (var des = CreateDes(key, iv))
            {
                return des.EncryptCbc(data, des.IV);
            }
        }

        public static byte[] DecryptionDesCbc(int key, int iv, byte[] data)
        {
            using (var des = CreateDes(key, iv))
            {
                return des.DecryptCbc(data, des.IV);
            }
        }

        public static string EncryptionDesCbc(int key, int iv, string text)
        {
            return Convert.ToBase64String(EncryptionDesCbc(key, iv, Encoding.UTF8.GetBytes(text)));
        }

        public static string DecryptionDesCbc(int key, int iv, string text)
        {
            return Encoding.UTF8.GetString(DecryptionDesCbc(key, iv, Convert.FromBase64String(text)));
        }

        public static string DecryptionDesCbc(int key, byte[] data)
        {
            return Encoding.UTF8.GetString(DecryptionDesCbc(key, 0, data));
        }

        /// <summary>
        /// 用密钥对的私钥解密（PKCS#1 v1.5）。
        /// </summary>
        public static byte[] DecryptionRsaPkcs8(RsaKeyPair keyPair, byte[] data)
        {
            using (var rsa = RSA.Create())
            {
                rsa.FromXmlString(keyPair.PrivateKey);
                return rsa.Decrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }

        public static void UpdateLocalPassword(string password)
        {
            LocalPassword = EncryptionDesCbc(CacheKeyDes, 0, password);
        }
    }

    public static class AsymmetricEncryptionUtility
    {
        public static class Rsa
        {
            /// <summary>
            /// 含私钥的 RSAParameters Xml（只有公钥的密钥对为 null）。
            /// </summary>
            public static string DecodePrivateKeyCrtKey(RsaKeyPair keyPair)
            {
                return keyPair.PrivateKey;
            }

            public static string DecodePublicKey(RsaKeyPair keyPair)
            {
                return keyPair.PublicKey;
            }
        }
    }
}
