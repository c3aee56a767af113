// Stand-in for UnityEngine: events, the UI components (no rendering), placeholder sprites and fonts.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
	}
}

namespace UnityEngine
{
	/// <summary>A blank placeholder: there is no art, only the name.</summary>
	public class Texture : Object { }

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; } = new Rect(0, 0, 100, 100);
		public Texture2D texture { get; private set; } = new Texture2D(100, 100);
		/// <summary>
		/// The pivot argument is dropped; Unity keeps it as the sprite's pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
	}

	public sealed class Font : Object { }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public bool overrideSorting { get; set; }
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
		public Canvas rootCanvas => transform.parent?.GetComponentInParent<Canvas>()?.rootCanvas ?? this;
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public void SetNativeSize() { if (sprite && rectTransform) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : MonoBehaviour
	{
		/// <summary>Active, enabled and under no disabled canvas: what the player can see.</summary>
		public static bool Shown(Behaviour ui)
		{
			for (var t = ui.transform; t != null; t = t.parent)
				if (t.GetComponent<Canvas>() is Canvas c && !c.enabled) return false;
			return ui.isActiveAndEnabled;
		}

		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>A click from the pointer: heard only while the button is active and interactable.</summary>
		public bool Click()
		{
			// Only the button's own interactable flag counts; in Unity a parent CanvasGroup with
			// interactable off also blocks it.
			if (!Shown(this) || !interactable) return false;
			onClick.Invoke();
			return true;
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public string text { get; set; } = "";
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		/// <summary>Typing ends: the text is set and onEndEdit heard, while the field is active and interactable.</summary>
		public bool Type(string value)
		{
			if (!Shown(this) || !interactable) return false;
			text = value;
			onEndEdit.Invoke(value);
			return true;
		}
	}
}
