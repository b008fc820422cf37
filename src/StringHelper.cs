using System.Text;
using LitJson;

/// <summary>
/// String helpers for the server client and names.
/// </summary>
public static class StringHelper
{
	/// <summary>
	/// Lowercase hex HMAC-SHA256 of the text's UTF-8 bytes, keyed by the key's UTF-8 bytes.
	/// </summary>
	public static string SHA256(string text, string key) {
		var hash = System.Security.Cryptography.HMACSHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty), Encoding.UTF8.GetBytes(text ?? string.Empty));
		return System.Convert.ToHexString(hash).ToLowerInvariant();
	}

	/// <summary>
	/// LitJson text, the same text the request signature is computed over.
	/// </summary>
	public static string ToJson(object obj) {
		return JsonMapper.ToJson(obj);
	}

	public static T FromJsonToDict<T>(string json) {
		return JsonMapper.ToObject<T>(json);
	}

	public static T FromJsonToList<T>(string json) {
		return JsonMapper.ToObject<T>(json);
	}

	/// <summary>
	/// A name typed by the player is shown inside rich text, so the markup brackets are taken out
	/// and the ends trimmed.
	/// </summary>
	public static string FilterWords(string text) {
		if (string.IsNullOrEmpty(text)) {
			return string.Empty;
		}
		return text.Replace("<", string.Empty).Replace(">", string.Empty).Trim();
	}
}
