/*
 * Derives AES keys from hex SHA-1 digests and uses them to decrypt base64 credential strings or
 * file streams. The digests come from a configured reader key, an editor key set at runtime, and,
 * for files, a per-file key. The compute methods join the digests and reorder fixed slices of the
 * result. computeHashForKey turns that into a 32-character MD5 hex string, which GetCryptoStream
 * uses as the key bytes, with its first 16 characters as the IV. editor_key is shared static
 * state, so setEditorKey must run before DecrytCredidential or computeKeyForFile produce keys that
 * include it.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MiraTec
{
	public sealed partial class Crypto {

        /// <summary>
        /// Part of every derived key, read once when the class is first used.
        /// </summary>
        private static string reader_key = Config.ReaderKey;
        private static string editor_key = ""; // shloud be set by calling setEditorKey

        public static void setEditorKey(string key)
        {
            editor_key = key;
        }

		/// <summary>
		/// Returns the digest as lowercase hex, two characters per byte: 40 characters for SHA-1
		/// and 32 for MD5.
		/// </summary>
		public static string GetHash(HashAlgorithm hashAlgorithm, string input)
		{
			byte[] data = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));

			StringBuilder sBuilder = new StringBuilder();

			for (int i = 0; i < data.Length; i++)
			{
				sBuilder.Append(data[i].ToString("x2"));
			}

			return sBuilder.ToString();
		}

		public static string computeKeyForCredentials()
        {
            
			// Without an editor key no credential key is built and the empty string is returned.
			if(editor_key == null || editor_key.Length == 0) return "";

            string _key = null;

            try
            {
                using (SHA1 sha1Hash = new SHA1CryptoServiceProvider())
                {
                    // Two 40-character digests give an 80-character string.
                    _key = GetHash(sha1Hash, editor_key) + GetHash(sha1Hash, reader_key);
                }
            }
            catch (System.Exception)
            {
            }

            // Reassembles 70 of the 80 characters in a fixed order; characters 54 to 63 are not
            // used.
            return _key.Substring(22, 7) + _key.Substring(6, 11) + _key.Substring(37, 5) + _key.Substring(29, 8) + _key.Substring(17, 5) + _key.Substring(77, 3) + _key.Substring(42, 12) + _key.Substring(0, 6) + _key.Substring(64, 13);
        }
		
		public static string computeKeyForFile(string fileKey) {
			
            string _key = null;

            try
            {
                using (SHA1 sha1Hash = new SHA1CryptoServiceProvider())
                {
                    // Three 40-character digests give 120 characters.
                    _key = GetHash(sha1Hash, fileKey) + GetHash(sha1Hash, editor_key) + GetHash(sha1Hash, reader_key);

					// The twelve slices cover every index from 0 to 119 exactly once, so the
					// result is a 120-character permutation of the concatenation.
					return _key.Substring(10, 12) + _key.Substring(109, 11) + _key.Substring(85, 11) + _key.Substring(39, 7) + _key.Substring(31, 8) + _key.Substring(0, 10) + _key.Substring(46, 12) + _key.Substring(58, 13) + _key.Substring(71, 10) + _key.Substring(96, 13) + _key.Substring(81, 4) + _key.Substring(22, 9);
                }
            }
            catch (System.Exception)
            {
            }
            // Reached only when hashing throws; _key is then whatever it held at that point.
            return _key;
        }

        /// <summary>
        /// Produces the final 32-character hex password, or null if MD5 creation or hashing throws,
        /// which GetCryptoStream then rejects.
        /// </summary>
        public static string computeHashForKey(string key)
        {
            try
            {
                using (MD5 md5Hash = MD5.Create())
                {
                    return GetHash(md5Hash, key);
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }
		
		public static string DecrytCredidential(string input)
        {
			string passwordKey = computeHashForKey(computeKeyForCredentials());

            // input must be valid base64.
            MemoryStream memoryStreamIn = new MemoryStream(System.Convert.FromBase64String(input));
            byte[] cryptedFlux = Crypto.GetCryptoStream(memoryStreamIn, passwordKey);

            MemoryStream _memoryStreamIn = new MemoryStream(cryptedFlux);
            // StreamReader decodes the plaintext bytes, as UTF-8 by default.
            StreamReader _reader = new StreamReader(_memoryStreamIn);

            string _nameCredential = _reader.ReadToEnd();
			return _nameCredential;
        }
		

		public static byte[] GetCryptoFileStream(FileStream input, string fileKey) {
			
			if(string.IsNullOrEmpty(fileKey)) {
				throw new System.ArgumentException("fileKey cannot be empty");
			}

			// Unlike the credential key, this one also mixes in fileKey, so each file gets its own
			// password.
			string passwordKey = computeHashForKey(computeKeyForFile(fileKey));
            return Crypto.GetCryptoStream(input, passwordKey);
		}
		

		/// <summary>
		/// input must support Length, as FileStream and MemoryStream do, and password must be at
		/// least 16 characters; the 32-character hashes from computeHashForKey meet that.
		/// </summary>
		static byte[] GetCryptoStream(Stream input, string password) {
            if(input == null) {
				throw new System.ArgumentException("input cannot be empty");
			}
            if(string.IsNullOrEmpty(password)) {
				throw new System.ArgumentException("paswword cannot be empty");
			}

			Aes aes = Aes.Create();
			byte[] bytesKey = Encoding.UTF8.GetBytes (password.Substring (0, 16)); //Initialization vector for AES256 must be 16 bytes
			byte[] _passwordBytes = Encoding.UTF8.GetBytes (password);

			aes.Padding = PaddingMode.PKCS7;
			aes.Mode = CipherMode.CBC;
			aes.KeySize = 128;
			aes.BlockSize = 128;

            byte[] output;
			// Read mode pulls ciphertext from input and yields plaintext; disposing the
			// CryptoStream also disposes input.
			using (CryptoStream cryptoStream = new CryptoStream(input, aes.CreateDecryptor(_passwordBytes, bytesKey), CryptoStreamMode.Read))
			{
				// With CBC and PKCS7 the plaintext is shorter than the ciphertext, so input.Length
				// bytes is enough room.
				byte[] _cryptedFlux = new byte[input.Length];

                int totalRead = cryptoStream.Read(_cryptedFlux, 0, (int)input.Length);
                // Trimmed to the count actually read, dropping the unused tail left by the
                // padding.
                output = new byte[totalRead];
                System.Buffer.BlockCopy(_cryptedFlux, 0, output, 0, totalRead);
            }
            
            return output;
		}
	}
}
