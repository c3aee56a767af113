// The scenes and prefabs as Unity's Inspector would set them up, built in code.
using System;
using System.Reflection;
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
			// Registers the sample's two scenes first, then the game's through RegisterGame.
			SceneManager.RegisterScene("Main", MainScene);
			SceneManager.RegisterScene("Missions", MissionsScene);
			RegisterGame();
		}

		public static GameObject Node(string name, Transform parent = null, params Type[] components)
		{
			var go = new GameObject(name, components);
			// Passing false keeps the node's local position, rotation and scale under the new
			// parent. A null parent leaves the node at the scene root.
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
			// A null label shows the node's name, while "" leaves it empty.
			Label(button.transform, "Text", label ?? name);
			if (onClick != null) button.onClick.AddListener(onClick);
			return button;
		}

		/// <summary>Sets a serialized field, as the Inspector does.</summary>
		public static T Set<T>(this T target, string field, object value)
		{
			// Starts at the runtime type and climbs base types, searching each level's own fields,
			// so private fields of base classes are found too. The nearest declaration wins; if no
			// level declares the field, MissingFieldException is thrown.
			for (var t = target.GetType(); t != null; t = t.BaseType)
				if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
				{
					f.SetValue(target, value);
					return target;
				}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>A serialized value of a nested (possibly private) class, its fields set by name and value pairs.</summary>
		public static object Value(Type owner, string nested, params object[] fields)
		{
			// Passing true allows a non-public constructor. Fields must come in name and value
			// pairs, or the last name's value is read past the end.
			var value = Activator.CreateInstance(owner.GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic), true);
			for (int i = 0; i < fields.Length; i += 2) value.Set((string)fields[i], fields[i + 1]);
			return value;
		}

		public static Transform Canvas(string name = "Canvas", Transform parent = null) =>
			Node(name, parent, typeof(RectTransform), typeof(Canvas)).transform;
	}
}
