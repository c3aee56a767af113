using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core
{
	/// <summary>
	/// Shortcuts for GameObject and Transform.
	/// </summary>
	public static class Extensions
	{
		#region GameObject

		public static RectTransform GetRectTransform(this GameObject go) => go.transform as RectTransform;

		public static Text GetText(this GameObject go) => go.GetComponent<Text>();

		public static Image GetImage(this GameObject go) => go.GetComponent<Image>();

		public static Button GetButton(this GameObject go) => go.GetComponent<Button>();

		/// <summary>
		/// The first Text on the object or below it, inactive ones included.
		/// </summary>
		public static Text GetChildText(this GameObject go) => go.GetComponentInChildren<Text>(true);

		public static SpriteRenderer GetSpriteRenderer(this GameObject go) => go.GetComponent<SpriteRenderer>();

		/// <summary>
		/// The descendant at the path ("A/B"); null when absent.
		/// </summary>
		public static GameObject FindEx(this GameObject go, string path) => go.transform.Find(path)?.gameObject;

		/// <summary>
		/// The first descendant with the name, at any depth, inactive ones included; null when absent.
		/// </summary>
		public static GameObject FindObject(this GameObject go, string name)
		{
			foreach (Transform child in go.transform)
			{
				if (child.name == name) { return child.gameObject; }
				var found = child.gameObject.FindObject(name);
				if (found != null) { return found; }
			}
			return null;
		}

		/// <summary>
		/// Sets every direct child active or inactive.
		/// </summary>
		public static void SetActiveChild(this GameObject go, bool active)
		{
			foreach (Transform child in go.transform)
			{
				child.gameObject.SetActive(active);
			}
		}

		#endregion

		#region Transform

		public static void SetLocalEulerAngleZ(this Transform t, float z)
		{
			var angles = t.localEulerAngles;
			angles.z = z;
			t.localEulerAngles = angles;
		}

		public static void SetPositionX(this Transform t, float x)
		{
			var pos = t.position;
			pos.x = x;
			t.position = pos;
		}

		public static void SetPositionZ(this Transform t, float z)
		{
			var pos = t.position;
			pos.z = z;
			t.position = pos;
		}

		public static void SetLocalPositionX(this Transform t, float x)
		{
			var pos = t.localPosition;
			pos.x = x;
			t.localPosition = pos;
		}

		public static void AddLocalPositionY(this Transform t, float y)
		{
			var pos = t.localPosition;
			pos.y += y;
			t.localPosition = pos;
		}

		#endregion
	}
}
