// Stand-in for UnityEngine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get => _name; set => _name = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			var clone = Instantiate(original, parent, false);
			var t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}

		/// <summary>Clones a GameObject tree (or a component's) with its serialized fields, references inside the tree remapped.</summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			// MemberwiseClone shares list and array fields with the original and keeps its name,
			// unlike Unity, which copies the serialized data and appends "(Clone)" to the name.
			if (original is ScriptableObject so) return (T)(Object)so.Clone();
			var source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			EngineLoop.Deferred++;
			GameObject clone;
			try
			{
				clone = GameObject.CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
				foreach (var pair in map.ToList()) if (pair.Key is Component c && c is not Transform) CopyFields(c, (Component)pair.Value, map);
			}
			finally { EngineLoop.Deferred--; }
			EngineLoop.WakePending();
			return (T)map[original];
		}

		static readonly Type[] bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		/// <summary>Serialized fields of the project's scripts; the whole state of the engine's own components but their events.</summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (var type = from.GetType(); !bases.Contains(type); type = type.BaseType)
			{
				bool engine = type.Namespace?.StartsWith("UnityEngine") == true;
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((engine ? !f.IsInitOnly : IsSerialized(f)) && !IsEvent(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
			}
		}

		static bool IsEvent(Type t) => t != null && (t == typeof(Events.UnityEvent) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>) || IsEvent(t.BaseType));

		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var c) ? c : o;
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj) EngineLoop.destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj is GameObject g) g.DestroyNow();
			else if (obj is Component c) c.DestroyNow();
			else if (obj) obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target is GameObject g ? g : (target as Component)?.gameObject;
			// A child object marks its whole root here, while Unity warns that DontDestroyOnLoad
			// only works on root objects and leaves the child alone.
			if (go) go.transform.root.gameObject.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		/// <summary>
		/// Only components of active scene objects are searched, so this stub never finds a
		/// ScriptableObject, unlike Unity.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			EngineLoop.objects.Where(x => x.activeInHierarchy).SelectMany(x => x.components).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, isAsset, dontDestroy;
		string _tag = "Untagged";

		public Transform transform { get; internal set; }
		public string tag { get => _tag; set => _tag = value; }
		public int layer { get; set; }
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool IsLive => !isAsset && !destroyed;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineLoop.BuildingAsset;
			transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			if (!isAsset) EngineLoop.objects.Add(this);
			foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && transform is not RectTransform)
			{
				var rt = new RectTransform { go = this };
				rt.Replace(transform);
				components[components.IndexOf(transform)] = rt;
				transform = rt;
				return rt;
			}
			foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
				if (GetComponent(required.type) == null) AddComponent(required.type);
			var c = Attach((Component)Activator.CreateInstance(type, true));
			if (c is MonoBehaviour mb && IsLive)
			{
				EngineLoop.behaviours.Add(mb);
				if (EngineLoop.Deferred == 0 && activeInHierarchy) mb.Wake();
			}
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Tree().Where(x => includeInactive || x.activeInHierarchy).SelectMany(x => x.components.OfType<T>()).ToArray();

		/// <summary>
		/// Inactive parents are searched too in this stub, unlike Unity, whose default call skips
		/// inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.components.OfType<T>()) return c;
			return default;
		}

		/// <summary>
		/// A tag that is not defined just gives false in this stub, unlike Unity, which reports the
		/// tag as not defined.
		/// </summary>
		public bool CompareTag(string tag) => _tag == tag;

		/// <summary>This object and its descendants, depth first.</summary>
		internal IEnumerable<GameObject> Tree() =>
			new[] { this }.Concat(transform.children.ToList().SelectMany(x => x.gameObject.Tree()));

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!IsLive || EngineLoop.Deferred > 0 || was == activeInHierarchy) return;
			if (value) Wake();
			else foreach (var mb in Tree().SelectMany(x => x.components).OfType<MonoBehaviour>()) mb.Disable();
		}

		/// <summary>Awake and OnEnable for the behaviours of the active part of this tree.</summary>
		internal void Wake()
		{
			foreach (var go in Tree().Where(x => x.activeInHierarchy).ToList())
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) mb.Wake();
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			var tree = Tree().ToList();
			foreach (var c in tree.SelectMany(x => x.components).OfType<MonoBehaviour>().ToList()) c.Disable();
			foreach (var c in tree.SelectMany(x => x.components).OfType<MonoBehaviour>().ToList()) c.DestroyNow();
			transform.SetParent(null, false);
			foreach (var go in tree)
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
				EngineLoop.objects.Remove(go);
			}
		}

		internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { _tag = source._tag, layer = source.layer, active = source.active };
			if (source.transform is RectTransform) go.AddComponent<RectTransform>();
			go.transform.CopyFrom(source.transform);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (var c in source.components.Where(x => x is not Transform))
				map[c] = go.AddComponent(c.GetType());
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		/// <summary>The active object at a path from a root ("Canvas/Button"), or with that name anywhere.</summary>
		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split('/', 2);
			foreach (var go in EngineLoop.objects.ToList())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (name.Contains('/') && go.transform.parent != null)) continue;
				var found = parts.Length == 1 ? go : go.transform.Find(parts[1])?.gameObject;
				if (found && found.activeInHierarchy) return found;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
		/// <summary>
		/// An undefined tag gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			EngineLoop.objects.Where(x => x._tag == tag && x.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public override string name { get => go.name; set => go.name = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public bool CompareTag(string tag) => go.CompareTag(tag);

		internal virtual void DestroyNow()
		{
			destroyed = true;
			go.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && go.IsLive && EngineLoop.Deferred == 0 && go.activeInHierarchy)
					if (value) mb.Wake(); else mb.Disable();
			}
		}
	}

	/// <summary>Scripts: Unity's messages are found by name and called in Unity's order.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		internal void Send(string message, params object[] args)
		{
			var key = (GetType(), message);
			if (!messages.TryGetValue(key, out var method))
			{
				for (var t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
						null, args.Select(x => x.GetType()).ToArray(), null);
				messages[key] = method;
			}
			if (method == null) return;
			try { method.Invoke(this, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal void Wake()
		{
			if (!awoken) { awoken = true; Send("Awake"); }
			if (enabled && !onEnabled && !destroyed && go.activeInHierarchy) { onEnabled = true; Send("OnEnable"); }
		}

		internal void Disable()
		{
			if (!onEnabled) return;
			onEnabled = false;
			Send("OnDisable");
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			Disable();
			if (awoken) Send("OnDestroy");
			EngineLoop.behaviours.Remove(this);
			EngineLoop.coroutines.RemoveAll(x => x.owner == this);
			base.DestroyNow();
		}

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(routine, this);
		public void StopAllCoroutines() => EngineLoop.coroutines.RemoveAll(x => x.owner == this);
	}

	/// <summary>Data assets; Resources.Load reads them from JSON.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		/// <summary>
		/// No Awake or OnEnable is sent to the new instance in this stub, unlike Unity's
		/// CreateInstance.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
		internal ScriptableObject Clone() => (ScriptableObject)MemberwiseClone();
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type type) => this.type = type;
	}
	/// <summary>
	/// The tooltip text is dropped in this stub, while Unity keeps it in the attribute's tooltip
	/// field.
	/// </summary>
	public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
}
