// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems): the components keep
// what the scripts set; nothing is drawn and no pointer hits anything.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public sealed class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
		public void SetNativeSize() { }
	}

	public sealed class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Shadow : MonoBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public sealed class Outline : Shadow
	{
	}

	public sealed class Button : MonoBehaviour
	{
		// The scene's wiring where the handler's name does not name the button (XButton for
		// OnXButtonClick): the public handler, on the script of its object or above, a click calls.
		public string onClickHandler;
	}

	public sealed class ScrollRect : MonoBehaviour
	{
		public void StopMovement() { }
	}

	public class LayoutGroup : MonoBehaviour
	{
	}

	public sealed class VerticalLayoutGroup : LayoutGroup
	{
	}
}

namespace UnityEngine.EventSystems
{
	public sealed class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		void Awake() { current = this; }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
	}

	public sealed class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }

		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
	}
}
