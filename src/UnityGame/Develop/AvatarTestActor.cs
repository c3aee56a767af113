/*
 * Drives an avatar preview as an IMover and IShooter. Awake puts a new Avatar presenter on the
 * Provider on the same object, so Start, which runs after it, can use provider.Avatar. Start
 * follows the parent AvatarTest's avatar stream, reloads the avatar, and re-emits the speed so
 * listeners that depend on direction refresh. When the weapon part loads, it moves the "Effect"
 * child to the muzzle position for _DirIndex.
 */
namespace UnityGame.Develop
{
	using System.Linq;
	using App.Action.Player;
	using Data;
	using UniRx;
	using UnityEngine;

	/// <summary>
	/// アバターの役者クラス.
	/// </summary>
	public class AvatarTestActor : MonoBehaviour, IMover, IShooter
	{
		/// <summary>
		/// The data avatar.
		/// </summary>
		[SerializeField]
		private DataAvatar _DataAvatar;
		/// <summary>
		/// The dir.
		/// </summary>
		[SerializeField]
		private Vector3 _Dir = Vector3.zero;
		/// <summary>
		/// The dir index.
		/// </summary>
		[SerializeField]
		private int _DirIndex;

		/// <summary>
		/// 速度指定のストリーム.
		/// </summary>
		private ReactiveProperty<Vector3> _StreamSpeed = new ReactiveProperty<Vector3>();
		/// <summary>
		/// タップのストリーム.
		/// </summary>
		private Subject<Vector3> _StreamTap;

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		private void Awake()
		{
			var provider = this.GetComponent<App.Provider> ();
			provider.Avatar = new App.Presenter.Avatar (this._DataAvatar, this.transform, 1, null);
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			var provider = this.GetComponent<App.Provider> ();
			var eft = this.transform.Find ("Effect")?.gameObject;
			var avatarTest = this.GetComponentInParent<AvatarTest> ();
			DirectionType dt = DirectionType.Default;
			// The lambdas capture the local dt itself, so a callback reads whatever value the
			// switch below has set by the time it runs.
			avatarTest.OnAvatarStream ()
				.Where (x => x != null)
				.Subscribe (x => 
				{
					provider.Avatar.Load (x, true)
						.Subscribe(y => 
						{
							// ReactiveProperty drops a value equal to the current one, so writing
							// the negated direction first makes the second write emit for a
							// non-zero _Dir.
							this._StreamSpeed.Value = this._Dir * -1;
							this._StreamSpeed.Value = this._Dir;
							if(y == Data.AvatarParts.Weapon) {
								if (eft != null
									&& provider.Avatar.WeaponData != null) {
									Vector2 height = App.Presenter.AvatarUtil.CalcOffset (provider.Avatar.BodyData, provider.Avatar.WeaponData, dt, 0);
									var parameters = provider.Avatar.WeaponData.Parameters.Where (z => z.ParameterType == ParameterType.Effect).ToList ();
									Vector3[] effectPosition = new Vector3[4];
									float adjust = -0.8f;
									// This return leaves only this callback, so the effect keeps
									// its previous position.
									if (parameters.Count == 0) {
										return;
									}
									// Each entry is the effect offset for one direction, lowered
									// by adjust, plus the body and weapon offset. For example, a
									// forward offset of (0.2, 1.0) gives (0.2, 0.2, 0) before that
									// offset is added.
									effectPosition [0] = parameters.Where (z => z.Direction == DirectionType.Forward).Select(z => new Vector3 (z.Offset.x, (z.Offset.y +adjust))).DefaultIfEmpty (Vector3.zero).First ();
									effectPosition [0] += (Vector3)App.Presenter.AvatarUtil.CalcOffset (provider.Avatar.BodyData, provider.Avatar.WeaponData, DirectionType.Forward, 0);
									effectPosition [1] = parameters.Where (z => z.Direction == DirectionType.Backward).Select(z => new Vector3 (z.Offset.x, (z.Offset.y +adjust))).DefaultIfEmpty (Vector3.zero).First ();
									effectPosition [1] += (Vector3)App.Presenter.AvatarUtil.CalcOffset (provider.Avatar.BodyData, provider.Avatar.WeaponData, DirectionType.Backward, 0);
									effectPosition [2] = parameters.Where (z => z.Direction == DirectionType.Side).Select(z => new Vector3 (z.Offset.x, (z.Offset.y +adjust))).DefaultIfEmpty (Vector3.zero).First ();
									effectPosition [2] += (Vector3)App.Presenter.AvatarUtil.CalcOffset (provider.Avatar.BodyData, provider.Avatar.WeaponData, DirectionType.Side, 0);
									// Index 3 mirrors the side position by negating both x terms.
									effectPosition [3] = parameters.Where (z => z.Direction == DirectionType.Side).Select(z => new Vector3 (-z.Offset.x, (z.Offset.y +adjust))).DefaultIfEmpty (Vector3.zero).First ();
									Vector3 sideOffset = (Vector3)App.Presenter.AvatarUtil.CalcOffset (provider.Avatar.BodyData, provider.Avatar.WeaponData, DirectionType.Side, 0);
									sideOffset.x *= -1;
									effectPosition [3] += sideOffset;
									// _DirIndex must be 0 to 3, or indexing the four-entry array
									// throws.
									eft.transform.localPosition = effectPosition[_DirIndex];
								}	
							}
						});
				});
			// If there is no Effect child, every visibility value is dropped.
			avatarTest.OnShowMuzzleFlashStream()
				.Where (x => eft != null)
				.Subscribe (x => eft.SetActive (x));
			// Indexes 2 and 3 both map to Side, and any other index leaves dt at Default.
			switch (this._DirIndex) {
			case 0:
				dt = DirectionType.Forward;
				break;
			case 1:
				dt = DirectionType.Backward;
				break;
			case 2:
				dt = DirectionType.Side;
				break;
			case 3:
				dt = DirectionType.Side;
				break;
			}
		}

		#region IMover implementation

		/// <summary>
		/// OnStream.
		/// </summary>
		/// <returns>The speed.</returns>
		System.IObservable<Vector3> IMover.OnSpeed()
		{
			return this._StreamSpeed;
		}

		#endregion

		#region IShooter implementation

		/// <summary>
		/// Raises the shot event.
		/// </summary>
		/// <returns>The shot.</returns>
		System.IObservable<Vector3> IShooter.OnShot()
		{
			// The subject is created on first request, and nothing in this class pushes values
			// into it.
			return this._StreamTap ?? (this._StreamTap = new Subject<Vector3> ());
		}

		#endregion
	}
}
