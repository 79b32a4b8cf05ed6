namespace WaveLib
{
	/// <summary>
	/// Values match the WAVE format tags, with 1 for PCM and 3 for IEEE float.
	/// </summary>
	public enum WaveFormats
	{
		/// <summary>
		/// PCM
		/// </summary>
		Pcm = 1,
		/// <summary>
		/// IEEE float
		/// </summary>
		Float = 3
	}
}
