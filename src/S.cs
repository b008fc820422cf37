using System.Text;

/// <summary>
/// Short string helpers.
/// </summary>
public static class S
{
	const string CHARS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

	/// <summary>
	/// string.Format.
	/// </summary>
	public static string F(string format, params object[] args) {
		return string.Format(format, args);
	}

	/// <summary>
	/// Null or empty.
	/// </summary>
	public static bool N(this string text) {
		return string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// A random string of letters and digits of the given length.
	/// </summary>
	public static string R(int length) {
		var sb = new StringBuilder(length);
		for (int i = 0; i < length; i++) {
			sb.Append(CHARS[UnityEngine.Random.Range(0, CHARS.Length)]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Lowercase hex MD5 of the text's UTF-8 bytes.
	/// </summary>
	public static string MD5(string text) {
		var hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
		return System.Convert.ToHexString(hash).ToLowerInvariant();
	}
}
