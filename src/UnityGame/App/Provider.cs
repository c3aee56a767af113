using System;
using UniRx;
using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App
{
	/// <summary>
	/// The player's shared state: its avatar, facing, turn and death. Tags the player by its slot;
	/// the owner sends its avatar to its copies.
	/// </summary>
	public class Provider : Action.NetworkAction
	{
		static readonly Vector3[] Directions = { Vector3.forward, Vector3.back, Vector3.right, Vector3.left };

		[SerializeField]
		DataAvatar _DataAvatar;

		/// <summary>
		/// The avatar's holder.
		/// </summary>
		[SerializeField]
		Transform _Avatar;

		[SerializeField]
		float _Scaling = 1f;

		public Presenter.Avatar Avatar { get; set; }

		/// <summary>
		/// The facing, 0 to 3 (forward, back, right, left); -1 until the first.
		/// </summary>
		public ReactiveProperty<int> StreamAvatarDirection { get; } = new ReactiveProperty<int>(-1);

		public Quaternion Rotation { get; set; } = Quaternion.identity;

		/// <summary>
		/// The shot direction: the facing, else straight ahead.
		/// </summary>
		public Vector3 Direction => StreamAvatarDirection.Value < 0 ? Rotation * Vector3.forward : Directions[StreamAvatarDirection.Value];

		public IObservable<Unit> StreamDead => GetComponent<Action.IVitality>().OnChangeRate().Where(x => x <= 0).First().Select(_ => Unit.Default);

		protected override void Awake()
		{
			base.Awake();
			tag = "Player" + ID;
			if (!_DataAvatar) return;
			Avatar = new Presenter.Avatar(_DataAvatar, _Avatar, _Scaling);
			var avatar = Manager.SaveManager.Instance ? Manager.SaveManager.Instance.Game.Avatar : new AvatarData { Ids = new[] { 1, 1, 0 } };
			if (IsMine) Avatar.Load(avatar);
			SerializeViewWrite().Subscribe(x =>
			{
				foreach (var id in avatar.Ids) x.SendNext(id);
			});
			SerializeViewRead().Subscribe(x => Avatar.Load(new AvatarData { Ids = new[] { (int)x.ReceiveNext(), (int)x.ReceiveNext(), (int)x.ReceiveNext() } }));
		}
	}
}
