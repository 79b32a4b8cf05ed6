using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using Chromium;
using Chromium.Remote;
using Chromium.Event;

using System.IO;
using MiraTec.ResourceHandler;

namespace MiraTec.ResourceHandler
{
	public class RangeResourceHandler : GARDEVELResourceHandler
	{
		/// <summary>
		/// Folder prefixed to the URL path; a subclass must set it before any request.
		/// </summary>
		protected string dataRootPath;

		protected bool isObfuscated;

		public RangeResourceHandler()
		{
			this.GetResponseHeaders += new CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
			this.ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
			this.ReadResponse += new CfxReadResponseEventHandler(ReadResponseHandler);
		}

		/// <summary>
		/// Closes the stream if the handler is collected without ResourceLoadComplete having run.
		/// </summary>
		~RangeResourceHandler()
		{
			ResourceLoadComplete();
		}

		void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
		{
			// reset current bytes
			bytesDone = 0;

			foreach (string[] header in e.Request.GetHeaderMap())
			{
				if (header[0] == "Range")
				{
					// Example: "bytes=100-199" gives start 100 and end 200, end being exclusive;
					// "bytes=100-" leaves end as it was, -1 by default, meaning up to the end of
					// the file.
					string[] startEnd = header[1].Split(Convert.ToChar("="))[1].Split(Convert.ToChar("-"));
					if (startEnd[0] != "")
						start = Convert.ToInt64(startEnd[0]);
					if (startEnd[1] != "")
						end = Convert.ToInt64(startEnd[1]) + 1;
				}
			}

			string res = e.Request.Url.Remove(0, "http://localhost".Length);
			res = Uri.UnescapeDataString(res);
			string path = dataRootPath + res;

			// A fragment is cut from the last '#' on; an index of 0 or 1 is not treated as one.
			int lastSharpIndex = path.LastIndexOf("#");
			if (lastSharpIndex>1)
			{
				path = path.Remove(lastSharpIndex, path.Length-lastSharpIndex);
			}

			// The key and, for an epub, the obfuscation flag are those of the book that holds the
			// file: asking OPF about the path first loads that book's encryption facts.
			OPF.Instance.isCrypted(path);
			if (this is Epub.EpubRangeResourceHandler)
				isObfuscated = OPF.Instance.isObfuscated();
			key = Crypto.computeKeyForFile(OPF.Instance.fileKey);
			// The key's UTF-8 bytes are written as lowercase hex and toByte reads them back, so
			// keyByte holds those same bytes: "ab" becomes "6162" and then 0x61, 0x62.
			string encodedStringHexa = BitConverter.ToString(System.Text.Encoding.UTF8.GetBytes(key)).Replace("-", "").ToLower();

			keyByte = toByte(encodedStringHexa);

			// The path must resolve inside dataRootPath, so a URL using ".." to leave it gets no
			// stream and a 404.
			if (IsInsideFolder(dataRootPath, path) && File.Exists(path))
			{
				// A file that cannot be opened (locked, access denied) leaves the stream null: 404.
				try
				{
					fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
				}
				catch (IOException) { }
				catch (UnauthorizedAccessException) { }
			}

			e.Callback.Continue();
			e.SetReturnValue(true);
		}

		void GetResponseHeadersHandler(Object sender, CfxGetResponseHeadersEventArgs e)
		{
			if (fileStream != null)
			{
				// An open end, or one past the end of the file, is clamped to the file length.
				// Example: a 1000-byte file with "bytes=900-" gives length 100 and Content-Range
				// "bytes 900-999/1000".
				if (end == -1 || end > fileStream.Length)
					end = fileStream.Length;
				length = (int) (end - start);
				e.ResponseLength = length;
				e.Response.Status = 206;
				e.Response.StatusText = "Partial Content";
				List<String[]> responseHeaders = new List<string[]>();
				string[] acceptRanges = { "Accept-Ranges", "bytes" };
				responseHeaders.Add(acceptRanges);
				string[] contentRange = { "Content-Range", "bytes " + start.ToString() + "-" + (start + length - 1).ToString() + "/" + fileStream.Length.ToString() };
				responseHeaders.Add(contentRange);
				string[] contentLength = { "Content-Length", length.ToString() };
				responseHeaders.Add(contentLength);
				string[] contentType = { "Content-Type", "text/plain" };
				responseHeaders.Add(contentType);

				// Seeking here makes ReadResponse start reading at the first byte of the range.
				fileStream.Seek((long)start, SeekOrigin.Begin);
				e.Response.SetHeaderMap(responseHeaders);
			}
			else
			{
				e.ResponseLength = 0;
				e.Response.Status = 404;
				e.Response.StatusText = "Not Found";
			}
		}

		void ReadResponseHandler(Object sender, CfxReadResponseEventArgs e)
		{
			if (fileStream == null)
			{
				e.SetReturnValue(false);
				return;
			}

			// length - bytesDone is what remains of the range; at 0 the read reports the end with
			// false.
			int numBytes = length - bytesDone;
			if (numBytes <= 0)
			{
				e.BytesRead = 0;
				e.SetReturnValue(false);
				return;
			}
			if (numBytes > e.BytesToRead)
				numBytes = e.BytesToRead;

			if (buffer == null || buffer.Length < numBytes)
				buffer = new byte[numBytes];

			// The position before the read indexes the key, so the key follows the file offset
			// rather than the chunk offset and stays aligned across chunks.
			long position = fileStream.Position;
			fileStream.Read(buffer, 0, numBytes);

			if (isObfuscated)
			{
				for (int i = 0; i < numBytes; i++)
				{
					// Key index is (file offset) mod key.Length, the length of the key string.
					byte clef = (byte)(keyByte[(position + i) % key.Length]);
					byte value = buffer[i];
					// Subtraction modulo 256: value 10 with clef 20 gives 10 - (20 - 256) = 246.
					if (value >= clef)
						value = (byte)(value - clef);
					else
						value = (byte)(value - (clef - 256));
					buffer[i] = value;
				}
			}

			Marshal.Copy(buffer, 0, e.DataOut, numBytes);
			e.BytesRead = numBytes;
			bytesDone += numBytes;

			e.SetReturnValue(true);
		}

		/// <summary>
		/// The folder is normalized with a trailing separator so that "C:\data" does not accept
		/// "C:\database\x"; the comparison ignores case, and any exception from GetFullPath yields
		/// false.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			try
			{
				string fullFolder = Path.GetFullPath(folder + Path.DirectorySeparatorChar);
				if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
					fullFolder += Path.DirectorySeparatorChar;
				return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads two hex digits per byte; an odd trailing character is ignored.
		/// </summary>
		byte[] toByte(string hexString)
		{
			int NumberChars = hexString.Length / 2;
			byte[] bytes = new byte[NumberChars];
			for (int i = 0; i < NumberChars; i++)
				bytes[i] = Convert.ToByte(hexString.Substring(2 * i, 2), 16);

			return bytes;
		}

		public override void ResourceLoadComplete()
		{
			if (fileStream != null)
				fileStream.Close();

			fileStream = null;
		}

		private const int BUFFER_SIZE = 4194304; // 4 MB file pieces
		private long start;
		/// <summary>
		/// -1 means no end was given in the Range header.
		/// </summary>
		private long end = -1;
		/// <summary>
		/// Byte count of the range, set in GetResponseHeadersHandler and used by
		/// ReadResponseHandler.
		/// </summary>
		private int length;
		private FileStream fileStream;
		private int bytesDone;
		private byte[] buffer;
		private string key;
		private byte[] keyByte;

	}
}
