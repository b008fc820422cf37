// Stand-in for the AvoEx AesEncryptor asset (third-party, not rebuilt): AES-256-CBC over base64 text, key from setting GAME_AES_KEY.
using System;
using System.Security.Cryptography;
using System.Text;

namespace AvoEx
{
	public static class AesEncryptor
	{
		static string KeyText { get { return Environment.GetEnvironmentVariable("GAME_AES_KEY") ?? "local-dev-aes-key"; } }

		static Aes Create()
		{
			var aes = Aes.Create();
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(KeyText));
			aes.IV = SHA256.HashData(Encoding.UTF8.GetBytes("iv:" + KeyText)).AsSpan(0, 16).ToArray();
			return aes;
		}

		public static string EncryptString(string plain)
		{
			using (var aes = Create())
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV));
		}

		public static string DecryptString(string encrypted)
		{
			using (var aes = Create())
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(encrypted), aes.IV));
		}
	}
}
