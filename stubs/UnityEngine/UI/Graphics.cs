// Stand-in for UnityEngine.UI's Graphic, Text, Image and RawImage (Unity UI, not rebuilt): components that keep their state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
	}

	public class Image : Graphic {
		public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic {
		public Texture texture { get; set; }
	}
}
