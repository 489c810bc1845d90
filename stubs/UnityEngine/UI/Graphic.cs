// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Text and Image: colours and text that hold their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Image : MaskableGraphic { }
}
