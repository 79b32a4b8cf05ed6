// Stand-in for WaveLib (part of the Yeti MP3 library, not served): WaveFormat and a RIFF/WAV reader.
using System;
using System.IO;

namespace WaveLib
{
	/// <summary>The WAVEFORMATEX header of a wave stream.</summary>
	public class WaveFormat
	{
		public short wFormatTag;
		public short nChannels;
		public int nSamplesPerSec;
		public int nAvgBytesPerSec;
		public short nBlockAlign;
		public short wBitsPerSample;
		public short cbSize;
	}

	/// <summary>Reads a RIFF/WAVE stream: Format from the "fmt " chunk, Read returns the "data" chunk.</summary>
	public class WaveStream : Stream
	{
		private Stream stream;
		private long dataPos;
		private long length;
		private WaveFormat format = new WaveFormat();

		public WaveStream(Stream s)
		{
			stream = s;
			var r = new BinaryReader(s);
			if (new string(r.ReadChars(4)) != "RIFF") throw new Exception("Invalid file format");
			r.ReadInt32();
			if (new string(r.ReadChars(4)) != "WAVE") throw new Exception("Invalid file format");
			bool haveFmt = false;
			while (s.Position + 8 <= s.Length)
			{
				string id = new string(r.ReadChars(4));
				int size = r.ReadInt32();
				long next = s.Position + size + (size & 1);
				if (id == "fmt ")
				{
					format.wFormatTag = r.ReadInt16();
					format.nChannels = r.ReadInt16();
					format.nSamplesPerSec = r.ReadInt32();
					format.nAvgBytesPerSec = r.ReadInt32();
					format.nBlockAlign = r.ReadInt16();
					format.wBitsPerSample = r.ReadInt16();
					format.cbSize = size > 16 ? r.ReadInt16() : (short)0;
					haveFmt = true;
				}
				else if (id == "data")
				{
					dataPos = s.Position;
					length = Math.Min(size, s.Length - dataPos);
					break;
				}
				s.Position = next;
			}
			if (!haveFmt || dataPos == 0) throw new Exception("Invalid file format");
			Position = 0;
		}

		public WaveFormat Format { get { return format; } }

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { return length; } }
		public override long Position
		{
			get { return stream.Position - dataPos; }
			set { stream.Position = Math.Min(Math.Max(value, 0), length) + dataPos; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int toRead = (int)Math.Min(count, length - Position);
			return toRead > 0 ? stream.Read(buffer, offset, toRead) : 0;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			Position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? Position + offset : length + offset;
			return Position;
		}

		public override void Flush() { }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

		public override void Close()
		{
			stream.Close();
			base.Close();
		}
	}
}
