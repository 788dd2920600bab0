/*
 * Holds one client's cryptographic state for key agreement: the account's RsaKeyPair, a random
 * SharedKey, an RSA provider and an AES cipher. Calls must go in order. GetPublicKey creates the
 * RSA provider and returns its public XML, and InitializeAes then requires that provider and
 * creates a 256-bit CBC key. Only after that can Encrypt and Decrypt run. The RSA field is static,
 * so every instance shares the provider made by the latest GetPublicKey, and
 * GetEncryptedPrivateKey and GeneratePrivateKey move its full key blob out and in under Windows
 * data protection for the current user.
 */
using System;
using System.Security.Cryptography;
using Torridex.Service.Data;
using System.IO;
using Microsoft.Win32;

namespace Torridex.Client
{
	public class NetCryptography
	{
		/// <summary>
		/// Shared by all instances. It is null until the first GetPublicKey call and is replaced by
		/// each later one.
		/// </summary>
		static RSACryptoServiceProvider RSA;

		/// <summary>
		/// 以登录账户的密钥对创建，并生成本端的共享密钥。
		/// </summary>
		public NetCryptography(RsaKeyPair rsaKeyPair)
		{
			RsaKeyPair = rsaKeyPair;
			// GetInt32's upper bound is exclusive, so the value lies from 1 to int.MaxValue - 1
			// and is never zero.
			SharedKey = RandomNumberGenerator.GetInt32(1, int.MaxValue);
		}

		public RsaKeyPair RsaKeyPair { get; private set; }

		/// <summary>
		/// Xml of RSAParameters with the private part (AsymmetricEncryptionUtility.Rsa.DecodePrivateKeyCrtKey).
		/// </summary>
		public string PrivateKey { get; set; }

		/// <summary>
		/// 密钥协商得到的共享密钥（DES 密钥，见 RealExperienceSecurityService）。
		/// </summary>
		public int SharedKey { get; set; }

		private KeyAgreementProgress _progress;
		/// <summary>
		/// It is used for check KeyAgreement key progress.
		/// </summary>
		public KeyAgreementProgress Progress
		{
			get
			{
				return _progress;
			}
			set { _progress = value; }
		}
		
		private string _publicKey;
		/// <summary>
		/// PublicKey for call KeyAgreementClient service. After initialized this has Xml of RSAParameters.
		/// </summary>
		public string PublicKey
		{
			get { return _publicKey; }
			set { _publicKey = value; }
		}

		private Aes _aes;
		public Aes Aes
		{
			get { return _aes; }
		}

		/// <summary>
		/// Return PublicKey of RSAParameters. This is useful when encrypting with KeyAgreement.
		/// </summary>
		/// <returns>Xml of RSAParameters.</returns>
		public string GetPublicKey()
		{
			// A fresh key pair is generated on each call. Passing false to ToXmlString leaves out
			// the private parameters.
			RSA = new RSACryptoServiceProvider();
			return RSA.ToXmlString(false);
		}

		public void InitializeAes()
		{
			if (RSA == null)
			{
				// Enforces the call order: GetPublicKey must have run first.
				throw new TypeLoadException("RSACryptoServiceProvider is null.");
			}
			_aes = Aes.Create();
			// Aes.Create already picks a random IV. Setting KeySize before GenerateKey makes the
			// new key 32 bytes, and Key and IV then stay fixed for every later Encrypt and
			// Decrypt.
			_aes.KeySize = 256;
			_aes.Mode = CipherMode.CBC;
			_aes.GenerateKey();
		}

		/// <summary>
		/// Return EncryptedPrivateKey of RSAParameters. This is useful when KeyAgreement.
		/// Do not use this when encrypting.
		/// </summary>
		/// <returns>EncryptedPrivateKey of RSAParameters.</returns>
		internal byte[] GetEncryptedPrivateKey()
		{
			// true exports the private part as well. Protect with CurrentUser scope means only the
			// same Windows user can Unprotect the result, as GeneratePrivateKey does.
			return ProtectedData.Protect(RSA.ExportCspBlob(true), null, DataProtectionScope.CurrentUser);
		}

		/// <summary>
		/// Assign EncryptedPrivateKey of RSAParameters.
		/// </summary>
		/// <param name="encryptedData">EncryptedPrivateKey of RSAParameters.</param>
		internal void GeneratePrivateKey(byte[] encryptedData)
		{
			byte[] privateKey = ProtectedData.Unprotect(encryptedData, null, DataProtectionScope.CurrentUser);
			// Replaces the shared provider's key with the imported pair, which affects every
			// instance.
			RSA.ImportCspBlob(privateKey);
		}

		/// <summary>
		/// Encryption target data using Aes. You should already have initialized Aes and KeyAgreemented to use this.
		/// </summary>
		/// <param name="data">Target to encryption</param>
		/// <returns>Result of encryption.</returns>
		public byte[] Encrypt(byte[] data)
		{
			// Uses the key and IV from InitializeAes; _aes is null before that, so an earlier call
			// throws NullReferenceException. The default PKCS7 padding rounds up to whole 16-byte
			// blocks, so 20 bytes in give 32 bytes out.
			var enco = this.Aes.CreateEncryptor(this.Aes.Key, this.Aes.IV);
			return enco.TransformFinalBlock(data, 0, data.Length);
		}

		/// <summary>
		/// Decryption target data using Aes. You should already have initialized Aes and KeyAgreemented to use this.
		/// </summary>
		/// <param name="data">Target to decryption</param>
		/// <returns>Result of decryption.</returns>
		public byte[] Decrypt(byte[] data)
		{
			// Needs the same key and IV the data was encrypted with. A wrong key or altered data
			// usually fails the padding check and throws CryptographicException.
			var deco = this.Aes.CreateDecryptor(this.Aes.Key, this.Aes.IV);
			return deco.TransformFinalBlock(data, 0, data.Length);
		}
	}
}
