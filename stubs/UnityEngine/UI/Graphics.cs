// Stand-in for UnityEngine.UI's Graphic, Text, Image and RawImage (Unity UI, not rebuilt): components that keep their state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		public Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic {}

	public class Text : MaskableGraphic {
		public string text { get; set; } = "";
	}

	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
	}

	public class RawImage : MaskableGraphic {
		public Texture texture { get; set; }
	}
}
