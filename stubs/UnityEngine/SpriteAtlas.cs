// Stand-in for UnityEngine.U2D's SpriteAtlas (engine, not rebuilt): an atlas asset; none holds sprites here.
namespace UnityEngine.U2D {
	public class SpriteAtlas : Object {
		public Sprite GetSprite(string name) { return null; }
	}
}
