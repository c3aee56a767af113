using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UnityGame.App.Manager
{
	/// <summary>
	/// Shows short-lived effects in the world.
	/// </summary>
	public class EffectManager : Core.Singleton<EffectManager>
	{
		/// <summary>
		/// One prefab per EffectType, in its order.
		/// </summary>
		[SerializeField]
		private List<GameObject> _Effects = new List<GameObject>();

		/// <summary>
		/// Seconds an effect stays.
		/// </summary>
		[SerializeField]
		private float _LifeSec = 0.5f;

		/// <summary>
		/// Shows the effect at the position, turned by the angle (radians) about y.
		/// </summary>
		public void Activate(EffectType type, Vector3 pos, float angleRad, int id, int ownerId)
		{
			var effect = Instantiate(_Effects[(int)type], pos, Quaternion.Euler(0f, angleRad * Mathf.Rad2Deg, 0f));
			Observable.Timer(TimeSpan.FromSeconds(_LifeSec)).Subscribe(_ => Destroy(effect)).AddTo(this);
		}
	}
}
