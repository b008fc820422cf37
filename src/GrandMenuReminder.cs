/*
 * Keeps up to three recently used menu names as a JSON string array in PlayerPrefs and rebuilds
 * this object's children from that list. OnEnable and OnAddRecent both end in SetVisual. SetVisual
 * clears the children, then adds a copy of each ButtonList entry whose name matches a stored name,
 * in stored order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using LitJson;
using DG.Tweening;

/// <summary>
/// Grand メニューにReminderを出す。
/// </summary>
public class GrandMenuReminder : MonoBehaviour {

	// 頭にReminderを表示する
	public List<GameObject> ButtonList;

	// playerprefsで保存するkey
	public const string PLAYER_PREF_KEY_LIST = "RecentMenu";

	// Recentメニューは、3つまで表示
	public const int RECENT_MENU_NUM_MAX = 3;

	void OnEnable()
	{
		SetVisual();
	}

	void SetVisual()
	{
		// Childを消す
		GOHelper.RemoveAllChildren(gameObject);

		var recentListJson = PlayerPrefs.GetString(PLAYER_PREF_KEY_LIST, "[]" );
		var list = JsonMapper.ToObject<List<string>>( recentListJson );

		list.ForEach( nm =>
		{
			ButtonList.ForEach( button =>
			{
				if( button.name== nm )
				{
					GOHelper.AddUnpooledUI( button, transform);
				}
			});
		});
	}

	// Recentに追加する
	public void OnAddRecent( GameObject go )
	{
		// Copies made at runtime carry a "(Clone)" suffix, and removing it lets the name match a
		// ButtonList entry.
		var name = go.name.Replace( "(Clone)", string.Empty );

		var recentListJson = PlayerPrefs.GetString(PLAYER_PREF_KEY_LIST, "[]" );
		var list = JsonMapper.ToObject<List<string>>( recentListJson );
		// A name already in the list stays where it is and is not moved to the front.
		if( list.Contains( name ) )
		{
			Debug.LogWarning( "already contained go.name: "+name );
			return;
		}
		list.Insert( 0, name );

		if( list.Count > RECENT_MENU_NUM_MAX )
		{
			// For example, [C,B,A] plus D becomes [D,C,B,A] and is cut to [D,C,B].
			list = list.Take( RECENT_MENU_NUM_MAX).ToList();
		}

		// playerprefに保存
		Debug.LogWarning( "JsonMapper.ToJson(list) " + JsonMapper.ToJson( list ) );
		PlayerPrefs.SetString(PLAYER_PREF_KEY_LIST, JsonMapper.ToJson( list ) );
		PlayerPrefs.Save();

		//再描写
		SetVisual();
	}
}
