// Stand-in for UnityEngine: renderers, audio, animator and camera as plain state (nothing is drawn or played).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpriteDrawMode { Simple, Sliced, Tiled }

	public sealed class Material : Object { }

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetTexture(string name, Texture value) => values[name] = value;
		public void SetFloat(string name, float value) => values[name] = value;
	}

	public class Renderer : Component
	{
		MaterialPropertyBlock block;
		public bool enabled { get; set; } = true;
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get; set; }
		/// <summary>
		/// Leaves the given block unchanged; Unity fills it with the renderer's current values.
		/// </summary>
		public void GetPropertyBlock(MaterialPropertyBlock properties) { }
		public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties;
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Color color { get; set; } = Color.white;
		public SpriteDrawMode drawMode { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
	}

	public sealed class ParticleSystem : Component { }
	public sealed class ParticleSystemRenderer : Renderer { }

	/// <summary>A placeholder sound: only its name.</summary>
	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true past the clip's end until Stop; in Unity a clip that doesn't loop
		/// stops by itself.
		/// </summary>
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) => this.name == name;
	}

	/// <summary>Keeps its parameters; the state is the last trigger set (or the entry state, again at each enable), one second long.</summary>
	public sealed class Animator : MonoBehaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		string entry = "Entry", state = "Entry";
		float since;

		public string entryState { set => entry = state = value; }
		void OnEnable() => (state, since) = (entry, Time.time);
		public static int StringToHash(string name) => name.GetHashCode();
		public void SetTrigger(string name) => (state, since) = (name, Time.time);
		public void SetInteger(int id, int value) => parameters[id] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state, normalizedTime = Time.time - since };
	}

	public sealed class Camera : Behaviour
	{
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// Returns the world point unchanged and ignores the camera; Unity projects it through the
		/// camera.
		/// </summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}

	public sealed class RectOffset
	{
		public int left, right, top, bottom;
	}
}

namespace UnityEngine.EventSystems
{
	public sealed class EventSystem : Behaviour { }
}

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : Behaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}
}
