using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Images by name from the "texture" asset bundle through AssetBundleManager: sprites from a sprite
/// atlas (such as "IconAtlas"), textures by path. A missing one is shown as a blank placeholder, and
/// the image is made visible in the given color (white by default), since callers clear it first.
/// </summary>
public static class TextureManager
{
	const string BUNDLE = "texture";
	static readonly Dictionary<string, SpriteAtlas> Atlases = new Dictionary<string, SpriteAtlas>();
	static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();
	static readonly Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();
	static Texture2D blank;

	static Texture2D Blank {
		get {
			if (blank == null) {
				blank = new Texture2D(1, 1);
			}
			return blank;
		}
	}

	public static void SetSpriteImage(Image img, string atlas, string sprite) {
		SetSpriteImage(img, atlas, sprite, Color.white);
	}

	public static void SetSpriteImage(Image img, string atlas, string sprite, Color color, UnityAction OnEnd = null) {
		GetSprite(atlas, sprite, sp => {
			if (img != null) {
				img.sprite = sp;
				img.color = color;
			}
			AsyncManager.RunReturn(OnEnd);
		});
	}

	public static void SetImage(RawImage img, string path) {
		SetImage(img, path, Color.white);
	}

	public static void SetImage(RawImage img, string path, Color color, UnityAction OnEnd = null) {
		GetTexture(path, tex => {
			if (img != null) {
				img.texture = tex;
				img.color = color;
			}
			AsyncManager.RunReturn(OnEnd);
		});
	}

	/// <summary>
	/// Forgets every loaded image.
	/// </summary>
	public static void UnloadAllResources() {
		Atlases.Clear();
		Sprites.Clear();
		Textures.Clear();
	}

	static void GetSprite(string atlas, string name, UnityAction<Sprite> OnEnd) {
		string key = atlas + "/" + name;
		Sprite sp;
		if (Sprites.TryGetValue(key, out sp) && sp != null) {
			OnEnd(sp);
			return;
		}
		GetAtlas(atlas, sa => {
			Sprite found = (sa != null && !string.IsNullOrEmpty(name)) ? sa.GetSprite(name) : null;
			if (found == null) {
				found = Sprite.Create(Blank, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
				found.name = name;
			}
			Sprites[key] = found;
			OnEnd(found);
		});
	}

	/// <summary>
	/// The atlas, asked of the bundle once (a missing one is remembered as null).
	/// </summary>
	static void GetAtlas(string atlas, UnityAction<SpriteAtlas> OnEnd) {
		SpriteAtlas sa;
		if (Atlases.TryGetValue(atlas ?? string.Empty, out sa)) {
			OnEnd(sa);
			return;
		}
		AssetBundleManager.GetAsset<SpriteAtlas>(BUNDLE, atlas, (t, found) => {
			Atlases[atlas ?? string.Empty] = t ? found : null;
			OnEnd(t ? found : null);
		});
	}

	static void GetTexture(string path, UnityAction<Texture> OnEnd) {
		Texture tex;
		if (Textures.TryGetValue(path ?? string.Empty, out tex) && tex != null) {
			OnEnd(tex);
			return;
		}
		AssetBundleManager.GetAsset<Texture2D>(BUNDLE, path, (t, found) => {
			Texture result = (t && found != null) ? found : null;
			if (result == null) {
				result = new Texture2D(1, 1);
				result.name = path;
			}
			Textures[path ?? string.Empty] = result;
			OnEnd(result);
		});
	}
}
