// Serializer: reads the JSON manifests for UpdateChecker (missing from the fragment; written from its calls).
using System.IO;
using System.Web.Script.Serialization;

public sealed class Serializer
{
	private static readonly Serializer instance = new Serializer();

	public static Serializer GetInstance()
	{
		return instance;
	}

	/// <summary>Deserializes the JSON file at path; null (default) when the file is missing.</summary>
	public T Load<T>(string path)
	{
		if (!File.Exists(path))
		{
			return default(T);
		}
		return new JavaScriptSerializer().Deserialize<T>(File.ReadAllText(path));
	}
}
