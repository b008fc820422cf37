/// <summary>
/// Text in the player's language from the "lang" table (LangManager), and rich-text wrappers.
/// </summary>
public static class L
{
	/// <summary>
	/// The text of the key in the column named by DeployManager.Ln, with {0}-style arguments filled
	/// when any are given; "" for an unknown key or before the table is loaded.
	/// </summary>
	public static string S(string key, params object[] args) {
		ExMasterData row;
		if (key == null || LangManager.Texts == null || !LangManager.Texts.TryGetValue(key, out row)) {
			return string.Empty;
		}
		string text = row.GetString(DeployManager.Ln);
		if (args != null && args.Length > 0) {
			return string.Format(text, args);
		}
		return text;
	}

	/// <summary>
	/// string.Format.
	/// </summary>
	public static string F(string format, params object[] args) {
		return string.Format(format, args);
	}

	/// <summary>
	/// The text in the given hex color, e.g. "F00".
	/// </summary>
	public static string CL(string text, string hexColor) {
		return "<color=#" + hexColor + ">" + text + "</color>";
	}

	/// <summary>
	/// The text at the given font size.
	/// </summary>
	public static string Z(string text, int size) {
		return "<size=" + size + ">" + text + "</size>";
	}
}
