// StringLookup: the checker's hidden-string table is not in the repository. This stand-in decodes nothing and holds
// no text: Get returns a key made from the id alone, so paths, URLs and messages built from it are stable.
public static class StringLookup
{
	public static string Get(int id)
	{
		return string.Format("S{0:X8}", id);
	}
}
