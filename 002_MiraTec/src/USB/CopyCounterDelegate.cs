namespace MiraTec.USB
{
	/// <summary>Outcome of a CopyCounter request (true when the server granted the change).</summary>
	public delegate void CopyCounterDelegate(bool success);
}
