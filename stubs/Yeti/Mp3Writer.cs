// Stand-in for Yeti.MMedia(.Mp3) (the Yeti wrapper over lame_enc.dll, not served). Mp3Writer encodes the
// 16-bit PCM it is given to MP3 with the machine's LAME library (Debian libmp3lame0).
using System;
using System.IO;
using System.Runtime.InteropServices;
using WaveLib;

namespace Yeti.MMedia
{
	/// <summary>Settings of an audio writer (named by IConfigControl only).</summary>
	public class AudioWriterConfig
	{
	}
}

namespace Yeti.MMedia.Mp3
{
	public class Mp3Writer
	{
		private const string Lame = "libmp3lame.so.0";
		[DllImport(Lame)] private static extern IntPtr lame_init();
		[DllImport(Lame)] private static extern int lame_set_num_channels(IntPtr gf, int channels);
		[DllImport(Lame)] private static extern int lame_set_in_samplerate(IntPtr gf, int rate);
		[DllImport(Lame)] private static extern int lame_set_bWriteVbrTag(IntPtr gf, int write);
		[DllImport(Lame)] private static extern int lame_init_params(IntPtr gf);
		[DllImport(Lame)] private static extern int lame_encode_buffer(IntPtr gf, short[] left, short[] right, int samples, byte[] mp3, int mp3Size);
		[DllImport(Lame)] private static extern int lame_encode_flush(IntPtr gf, byte[] mp3, int mp3Size);
		[DllImport(Lame)] private static extern int lame_close(IntPtr gf);

		private Stream output;
		private WaveFormat format;
		private IntPtr gf;

		public Mp3Writer(Stream output, WaveFormat inputDataFormat)
		{
			if (inputDataFormat == null || inputDataFormat.wFormatTag != 1 || inputDataFormat.wBitsPerSample != 16 || inputDataFormat.nChannels < 1 || inputDataFormat.nChannels > 2)
				throw new ArgumentException("Unsupported wave format: 16-bit mono or stereo PCM only");
			this.output = output;
			format = inputDataFormat;
			gf = lame_init();
			lame_set_num_channels(gf, format.nChannels);
			lame_set_in_samplerate(gf, format.nSamplesPerSec);
			lame_set_bWriteVbrTag(gf, 0);
			if (lame_init_params(gf) < 0)
			{
				lame_close(gf);
				throw new ArgumentException("Unsupported wave format");
			}
		}

		/// <summary>Bytes to hand to Write at once: a whole number of sample frames.</summary>
		public int OptimalBufferSize
		{
			get { return 1152 * format.nBlockAlign; }
		}

		public void Write(byte[] buffer, int index, int count)
		{
			int samples = count / format.nBlockAlign;
			var left = new short[samples];
			var right = new short[samples];
			for (int i = 0; i < samples; i++)
			{
				int at = index + i * format.nBlockAlign;
				left[i] = BitConverter.ToInt16(buffer, at);
				right[i] = format.nChannels == 2 ? BitConverter.ToInt16(buffer, at + 2) : left[i];
			}
			var mp3 = new byte[samples * 5 / 4 + 7200];
			Put(mp3, lame_encode_buffer(gf, left, right, samples, mp3, mp3.Length));
		}

		/// <summary>Flushes the encoder's last frames and closes the output.</summary>
		public void Close()
		{
			if (output == null) return;
			try
			{
				var mp3 = new byte[7200];
				Put(mp3, lame_encode_flush(gf, mp3, mp3.Length));
			}
			finally
			{
				lame_close(gf);
				output.Close();
				output = null;
			}
		}

		private void Put(byte[] mp3, int written)
		{
			if (written < 0) throw new IOException("MP3 encoding failed (" + written + ")");
			output.Write(mp3, 0, written);
		}
	}
}
