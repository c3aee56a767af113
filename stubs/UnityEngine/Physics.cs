// Stand-in for UnityEngine: colliders as boxes and spheres, and the trigger messages from an overlap test each frame (no simulation).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		/// <summary>The world box: centre and half size.</summary>
		internal abstract (Vector3 center, Vector3 extents) Box { get; }

		internal bool Overlaps(Collider other)
		{
			var (a, ae) = Box;
			var (b, be) = other.Box;
			// Both shapes are compared as axis-aligned boxes that ignore rotation, so touching can
			// differ from Unity, which tests the real shapes.
			return Mathf.Abs(a.x - b.x) < ae.x + be.x && Mathf.Abs(a.y - b.y) < ae.y + be.y && Mathf.Abs(a.z - b.z) < ae.z + be.z;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override (Vector3, Vector3) Box => (transform.position + center, Vector3.Scale(size, transform.lossyScale) / 2);
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		/// <summary>
		/// Tested as a cube sized by the radius times the x scale; Unity tests a true sphere scaled
		/// by the largest axis.
		/// </summary>
		internal override (Vector3, Vector3) Box => (transform.position + center, Vector3.one * radius * transform.lossyScale.x);
	}

	/// <summary>OnTriggerEnter and OnTriggerExit, as Unity sends them: a trigger meets a collider and one of them has a rigidbody.</summary>
	internal static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Step()
		{
			var live = EngineLoop.objects.Where(x => x.activeInHierarchy).SelectMany(x => x.components).OfType<Collider>().Where(x => x.enabled).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					var (a, b) = (live[i], live[j]);
					if ((a.isTrigger || b.isTrigger) && (a.attachedRigidbody || b.attachedRigidbody) && a.attachedRigidbody != b.attachedRigidbody && a.Overlaps(b))
						now.Add((a, b));
				}
			// No OnTriggerStay is ever sent; Unity also sends it each step while a pair touches.
			foreach (var pair in now.Where(x => !touching.Contains(x)).ToList()) Send("OnTriggerEnter", pair);
			foreach (var pair in touching.Where(x => !now.Contains(x) && x.Item1 && x.Item2).ToList()) Send("OnTriggerExit", pair);
			touching = now;
		}

		static void Send(string message, (Collider a, Collider b) pair)
		{
			foreach (var mb in pair.a.GetComponents<MonoBehaviour>()) if (mb) mb.Send(message, pair.b);
			foreach (var mb in pair.b.GetComponents<MonoBehaviour>()) if (mb) mb.Send(message, pair.a);
		}
	}
}
