// Stand-in for UnityEngine's asset types (engine, not rebuilt): ScriptableObject, TextAsset, Texture/Texture2D, Sprite,
// AudioClip/AudioSource (state only, no sound), GUISkin, and Resources (nothing is stored in Resources; Load gives null).
using System;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class TextAsset : Object {
		readonly byte[] m_Bytes;
		public TextAsset() : this("") {}
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
	}

	public class Texture : Object {}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {}
	}

	public class Sprite : Object {
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
	}

	public class GUISkin : ScriptableObject {}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip clip, float volumeScale) {}
	}

	public static class Resources {
		public static T Load<T>(string path) where T : Object { return null; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		/// <summary>Every live GameObject and component of the type, inactive ones too.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.ToArray(type, Object.FindAll(type, true)); }
	}
}
