/*
 * Fills the sibling Text when it is enabled. KEY looks up one trimmed key; KEY_TIER nests its keys
 * so that each later key formats the text built from the earlier ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// 言語設定からテキストを設定する
/// </summary>
public class LoadTextByLang : MonoBehaviour
{
	public LoadType ThisType;
	/// <summary>
	/// 言語キー
	/// </summary>
	public string Key;
	public string[] Keys;

	public enum LoadType
	{
		KEY,
		KEY_TIER,
	};

	void OnEnable()
	{
		switch( this.ThisType )
		{
		case LoadType.KEY:
			this.Key = this.Key.Trim();
			GetComponent<Text>().text = L.S( this.Key );
			break;
		case LoadType.KEY_TIER:
			var body = string.Empty;
			// For Keys {"A","B"}, the body becomes L.S("A"), then L.S("B", that text). If a lookup
			// returns empty, the next key starts over with no argument.
			this.Keys.ToList().ForEach( k =>
			{
				k = k.Trim();
				if( !string.IsNullOrEmpty(body) )
				{
					body = L.S(k, body);
				}
				else
				{
					body = L.S(k);
				}
			});
			GetComponent<Text>().text = body;
			break;
		}
	}
}
