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
		public short nBlockAlign;
		public short wBitsPerSample;
	}

	/// <summary>Reads a RIFF/WAVE stream: Format from the "fmt " chunk, Read returns the "data" chunk.</summary>
	public class WaveStream
	{
		private Stream stream;
		private long remaining;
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
					r.ReadInt32(); // average bytes per second
					format.nBlockAlign = r.ReadInt16();
					format.wBitsPerSample = r.ReadInt16();
					haveFmt = true;
				}
				else if (id == "data")
				{
					if (!haveFmt) break;
					remaining = Math.Min(size, s.Length - s.Position);
					return;
				}
				s.Position = next;
			}
			throw new Exception("Invalid file format");
		}

		public WaveFormat Format { get { return format; } }

		public int Read(byte[] buffer, int offset, int count)
		{
			int read = stream.Read(buffer, offset, (int)Math.Min(count, remaining));
			remaining -= read;
			return read;
		}

		public void Close()
		{
			stream.Close();
		}
	}
}
