using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MiraTec
{
	public sealed partial class Crypto
	{
		/// <summary>
		/// Counterpart of DecrytCredidential: AES/CBC/PKCS7 with the credentials key (depends on the
		/// editor key), Base64 output.
		/// </summary>
		public static string EncrytCredential(string input)
		{
			string passwordKey = computeHashForKey(computeKeyForCredentials());

			Aes aes = Aes.Create();
			aes.Padding = PaddingMode.PKCS7;
			aes.Mode = CipherMode.CBC;
			byte[] bytesKey = Encoding.UTF8.GetBytes(passwordKey.Substring(0, 16));
			byte[] passwordBytes = Encoding.UTF8.GetBytes(passwordKey);

			using (MemoryStream output = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(output, aes.CreateEncryptor(passwordBytes, bytesKey), CryptoStreamMode.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(input);
					cryptoStream.Write(data, 0, data.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}
	}
}
