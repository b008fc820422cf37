/*
 * Sets this GameObject's Image to the IconAtlas sprite named by key, tinted TargetColor, each time
 * it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadIconByAssetBundle : MonoBehaviour
{
	public string key;
	public Color TargetColor = Color.white;

	void OnEnable()
	{
		SetImage();
	}

	public void SetImage()
	{
		TextureManager.SetSpriteImage( GetComponent<Image>(), "IconAtlas", key, TargetColor );
	}
}
