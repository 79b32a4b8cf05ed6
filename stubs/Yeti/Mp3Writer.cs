// Stand-in for Yeti.MMedia(.Mp3) (the Yeti wrapper over lame_enc.dll, not served). No MP3 encoder is
// available, so Mp3Writer stores the PCM it is given as a plain RIFF/WAV file (header patched on Close).
using System;
using System.IO;
using WaveLib;

namespace Yeti.MMedia
{
	/// <summary>Settings of an audio writer: the input wave format.</summary>
	public class AudioWriterConfig
	{
		public AudioWriterConfig(WaveFormat f) { Format = f; }

		public WaveFormat Format { get; set; }
	}
}

namespace Yeti.MMedia.Mp3
{
	public class Mp3Writer
	{
		private Stream output;
		private WaveFormat format;
		private long dataBytes;

		public Mp3Writer(Stream output, WaveFormat inputDataFormat)
		{
			if (inputDataFormat == null || inputDataFormat.nChannels < 1 || inputDataFormat.nBlockAlign < 1)
				throw new ArgumentException("Unsupported wave format");
			this.output = output;
			format = inputDataFormat;
			WriteHeader();
		}

		/// <summary>Bytes to hand to Write at once: a whole number of sample frames.</summary>
		public int OptimalBufferSize
		{
			get { return 1152 * format.nBlockAlign; }
		}

		public void Write(byte[] buffer, int index, int count)
		{
			output.Write(buffer, index, count);
			dataBytes += count;
		}

		public void Close()
		{
			if (output == null) return;
			try
			{
				if (output.CanSeek)
				{
					output.Position = 0;
					WriteHeader();
				}
			}
			finally
			{
				output.Close();
				output = null;
			}
		}

		private void WriteHeader()
		{
			var w = new BinaryWriter(output);
			w.Write(new[] { 'R', 'I', 'F', 'F' });
			w.Write((int)(36 + dataBytes));
			w.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
			w.Write(16);
			w.Write(format.wFormatTag);
			w.Write(format.nChannels);
			w.Write(format.nSamplesPerSec);
			w.Write(format.nAvgBytesPerSec);
			w.Write(format.nBlockAlign);
			w.Write(format.wBitsPerSample);
			w.Write(new[] { 'd', 'a', 't', 'a' });
			w.Write((int)dataBytes);
			w.Flush();
		}
	}
}
