// Stand-in for Easy Save 2's ES2 (third-party asset, not rebuilt): a file store under Engine.DataPath/es2/, one file a key
// holding the value as LitJson JSON; the key's "?..." settings (encrypt, password) are ignored, so the file is plain.
using System.IO;
using LitJson;
using UnityEngine;

public static class ES2
{
	static string FileOf(string identifier)
	{
		int q = identifier.IndexOf('?');
		return Path.Combine(Engine.DataPath, "es2", q < 0 ? identifier : identifier.Substring(0, q));
	}

	public static bool Exists(string identifier) => File.Exists(FileOf(identifier));

	// LitJson reads only an object or array at the top, so the value sits in a one-element array: ["..."].
	public static T Load<T>(string identifier) => JsonMapper.ToObject<T[]>(File.ReadAllText(FileOf(identifier)))[0];
}
