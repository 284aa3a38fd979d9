// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems): the graphics keep their
// values; there is no layout, so no pointer is ever over a UI object.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public float fillAmount = 1;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Shadow : Behaviour { }

	public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }

		public bool IsPointerOverGameObject(int pointerId = -1) { return false; }
	}
}
