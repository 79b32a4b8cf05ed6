using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace MiraTec
{
	/// <summary>
	/// Encryption facts of the book being read. They come from the book's epub folder (the folder
	/// holding META-INF/container.xml): the file key is the package's unique identifier, and
	/// META-INF/encryption.xml lists the files encrypted with AES (CipherReference with an xmlenc
	/// aes*-cbc method) and those obfuscated for range reads (any other method). The facts are
	/// loaded when a file of another book is asked for; before any book, nothing is crypted and the
	/// key is empty.
	/// </summary>
	public class OPF
	{
		public static OPF Instance { get; } = new OPF();

		public string fileKey = "";

		private string epubFolder;
		private HashSet<string> cryptedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private bool obfuscated;

		public bool isCrypted(string fullFilePath)
		{
			lock (this)
			{
				string folder = FindEpubFolder(fullFilePath);
				if (folder == null)
				{
					return false;
				}
				if (folder != epubFolder)
				{
					Load(folder);
				}
				return cryptedFiles.Contains(Path.GetFullPath(fullFilePath));
			}
		}

		public bool isObfuscated()
		{
			return obfuscated;
		}

		private static string FindEpubFolder(string path)
		{
			try
			{
				DirectoryInfo dir = new FileInfo(path).Directory;
				while (dir != null)
				{
					if (File.Exists(Path.Combine(dir.FullName, "META-INF/container.xml")))
					{
						return dir.FullName;
					}
					dir = dir.Parent;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		private void Load(string folder)
		{
			epubFolder = folder;
			cryptedFiles.Clear();
			obfuscated = false;
			fileKey = new Download.OPFReader().Read(new Model.VO.BookVO(), folder) ?? "";
			try
			{
				string encryptionFile = Path.Combine(folder, "META-INF/encryption.xml");
				if (File.Exists(encryptionFile))
				{
					var encryption = new XmlDocument { XmlResolver = null };
					encryption.Load(encryptionFile);
					var nsEnc = new XmlNamespaceManager(encryption.NameTable);
					nsEnc.AddNamespace("enc", "http://www.w3.org/2001/04/xmlenc#");
					foreach (XmlNode data in encryption.SelectNodes("//enc:EncryptedData", nsEnc))
					{
						var method = data.SelectSingleNode("enc:EncryptionMethod/@Algorithm", nsEnc);
						var reference = data.SelectSingleNode("enc:CipherData/enc:CipherReference/@URI", nsEnc);
						if (reference == null)
						{
							continue;
						}
						string algorithm = method == null ? "" : method.Value;
						if (algorithm.StartsWith("http://www.w3.org/2001/04/xmlenc#aes", StringComparison.Ordinal))
						{
							cryptedFiles.Add(Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(reference.Value))));
						}
						else
						{
							obfuscated = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("OPF : error reading book encryption (" + folder + ") : " + ex.Message);
			}
		}
	}
}
