// Stands in for the Unity engine: UI components as data (nothing is drawn), pointer events, sprites and the animator.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object { }

	public class Canvas : Behaviour
	{
		public int sortingOrder;
		/// <summary>
		/// Does nothing. Unity recalculates the layout of every canvas here.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool blocksRaycasts = true;
	}

	/// <summary>Keeps the parameters and the last trigger that were set.</summary>
	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public string lastTrigger;
		/// <summary>
		/// Only records the name. No state machine runs and no transition happens, unlike Unity.
		/// </summary>
		public void SetTrigger(string name) { lastTrigger = name; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool value; return bools.TryGetValue(name, out value) && value; }
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
	}

	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Button : Behaviour { }

	public class Dropdown : Behaviour
	{
		public class OptionData { public string text; }
		public List<OptionData> options = new List<OptionData>();
		public int value;
		public void ClearOptions() { options.Clear(); value = 0; }
		public void AddOptions(List<string> names) { names.ForEach(n => options.Add(new OptionData { text = n })); }
	}

	public class LayoutElement : Component
	{
		public float minHeight;
	}

	public class GridLayoutGroup : Component
	{
		public Vector2 cellSize;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public bool dragging;
	}

	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
