// The scenes and prefabs as Unity's Inspector would set them up, built in code.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			SceneManager.RegisterScene("Main", MainScene);
			SceneManager.RegisterScene("Missions", MissionsScene);
		}

		public static GameObject Node(string name, Transform parent = null, params Type[] components)
		{
			var go = new GameObject(name, components);
			go.transform.SetParent(parent, false);
			return go;
		}

		public static Text Label(Transform parent, string name, string text = "")
		{
			var label = Node(name, parent, typeof(RectTransform)).AddComponent<Text>();
			label.text = text;
			return label;
		}

		public static Button Button(Transform parent, string name, UnityAction onClick = null, string label = null)
		{
			var button = Node(name, parent, typeof(RectTransform), typeof(Image)).AddComponent<Button>();
			Label(button.transform, "Text", label ?? name);
			if (onClick != null) button.onClick.AddListener(onClick);
			return button;
		}

		public static Transform Canvas(string name = "Canvas", Transform parent = null) =>
			Node(name, parent, typeof(RectTransform), typeof(Canvas)).transform;
	}
}
