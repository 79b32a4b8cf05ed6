/*
 * Opens a book resource in an outside program by copying it to a temp file and handing that file
 * to the shell. The constructor joins the epubs root and the URL, then Open checks the path stays
 * under that root and that it exists. If OPF says the file is crypted, it is decrypted into memory
 * first. The bytes go to an unused temp name, the source streams are closed, and the shell opens
 * the copy. If that fails, Explorer opens with the file selected.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace MiraTec.ResourceHandler.Epub
{
	public class OpenExternalFile
	{
		string path;
		string rootFolder;
		FileStream fileStream;
		Stream stream;

		public OpenExternalFile(string url)
		{
			rootFolder = PathHelper.GetEpubsRootFolder();
			// No separator is added here, so the URL must supply one unless the root already ends
			// with one.
			path = rootFolder + url;
		}

		private bool IsInsideRootFolder(string filePath)
		{
			try
			{
				// An empty root falls back to the current directory.
				string root = string.IsNullOrEmpty(rootFolder) ? Directory.GetCurrentDirectory() : Path.GetFullPath(rootFolder);
				// A trailing separator is added so that root C:\epubs does not match
				// C:\epubs2\x.pdf.
				root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath(filePath);
				return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				// Any path that GetFullPath cannot resolve is treated as outside the root.
				return false;
			}
		}

		public void Open()
		{
			Trace.WriteLine("Open external file : " + path);

			if (!IsInsideRootFolder(path))
			{
				Trace.WriteLine("Error - external file outside of epubs folder : " + path);
				return;
			}

			if (!File.Exists(path))
			{
				Trace.WriteLine("Error - external file not found : " + path);
				return;
			}

			// Open file source
			this.fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			// Stream stays null until assigned, so the finally block can tell whether it was set.
			this.stream = null;
			string tempFile;

			try
			{
				// manage crypted resource
				if (OPF.Instance.isCrypted(path))
				{
					this.stream = new MemoryStream(Crypto.GetCryptoFileStream(this.fileStream, OPF.Instance.fileKey));
				}
				else
				{
					this.stream = this.fileStream;
				}
				
				// Compute temporary file name
				tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(path));
				// If doc.pdf exists in temp, doc_1.pdf, doc_2.pdf and so on are tried until a name
				// is free.
				int i = 1;
				while (File.Exists(tempFile))
				{
					tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(path) + "_" + i + Path.GetExtension(path));
					i++;
				}

				Trace.WriteLine("Uncryptring file in : " + tempFile);
				// Fils file destination
				using (var destStream = new BinaryWriter(File.Open(tempFile, FileMode.Create)))
				{
					byte[] buffer = new byte[128*1024];	// 128 Ko
					int bytesRead;

					// Copies in 128 KB chunks until Read returns 0.
					while ((bytesRead = this.stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						destStream.Write(buffer, 0, bytesRead);
					}
				}
			}
			finally
			{
				// Close stream
				if(this.fileStream != this.stream)
					this.fileStream.Close();
				// When no decryption was done, stream and fileStream are the same object and
				// closing it here closes the file.
				if (this.stream != null)
					this.stream.Close();
			}

			// Open file in extern software
			try
			{
				// Only reached when the copy succeeded, because an exception in the try block
				// propagates past this point.
				Process.Start(new ProcessStartInfo(tempFile));
			}
			catch (Exception)
			{
				Process.Start(new ProcessStartInfo("explorer.exe", String.Format("/select,\"{0}\"", tempFile)));
			}
		}
	}
}
