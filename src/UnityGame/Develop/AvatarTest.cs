namespace UnityGame.Develop
{
	using UnityEngine;
	using UniRx;

	/// <summary>
	/// アバタークラス.
	/// </summary>
	public class AvatarTest : MonoBehaviour
	{
		/// <summary>
		/// DataAvatar.
		/// </summary>
		[SerializeField]
		private Data.DataAvatar _DataAvatar;
		/// <summary>
		/// アバターを格納するキャンバス.
		/// </summary>
		[SerializeField]
		private Transform _AvatarCanvas;
		/// <summary>
		/// Body no.
		/// </summary>
		[SerializeField]
		private int _BodyNo;
		/// <summary>
		/// Weapon no.
		/// </summary>
		[SerializeField]
		private int _WeaponNo;
		/// <summary>
		/// Option no.
		/// </summary>
		[SerializeField]
		private int _OptionNo;

		/// <summary>
		/// Whether to show flame when shot or not.
		/// </summary>
		[SerializeField]
		private bool _IsShowMuzzleFlash;

		/// <summary>
		/// アバター情報.
		/// </summary>
		private App.Presenter.Avatar _Avatar;

		/// <summary>
		/// ボタン.
		/// </summary>
		/// <value>ボタン.</value>
		[ButtonAttribute("ApplyAvatar", "Apply")]
		[SerializeField]
		private int ApplyAvatarDummy;

		/// <summary>
		/// アバターのストリーム.
		/// </summary>
		private UniRx.ReactiveProperty<App.AvatarData> _StreamAvatar = new UniRx.ReactiveProperty<App.AvatarData>();

		/// <summary>
		/// マズルフラッシュ表示のストリーム.
		/// </summary>
		private UniRx.ReactiveProperty<bool> _StreamShowMuzzleFlash = new UniRx.ReactiveProperty<bool>();

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			this.ApplyAvatar();
		}

		/// <summary>
		/// Apply custom character
		/// </summary>
		private void ApplyAvatar()
		{
			// A fresh AvatarData each time, so subscribers never see a later edit to an instance
			// they already received.
			var avatarData = new App.AvatarData ();
			// Index 0 is body, 1 is weapon, 2 is option; AvatarData allocates exactly three slots.
			avatarData.Ids[0] = this._BodyNo;
			avatarData.Ids[1] = this._WeaponNo;
			avatarData.Ids[2] = this._OptionNo;
			// The avatar is created once and reused, so repeated Apply presses reload parts
			// instead of building new avatars.
			this._Avatar = this._Avatar ?? new App.Presenter.Avatar (this._DataAvatar, this._AvatarCanvas, 1, null);
			this._Avatar.Load (avatarData, true);
			// Pushed after Load so listeners such as AvatarTestActor react to the data just
			// applied.
			this._StreamAvatar.Value = avatarData;
		}

		/// <summary>
		/// Manage Validate inspctor.
		/// </summary>
		private void OnValidate()
		{
			// OnValidate runs on inspector edits, so the toggle reaches subscribers without
			// entering play mode.
			this._StreamShowMuzzleFlash.Value = _IsShowMuzzleFlash;
		}

		/// <summary>
		/// アバターのストリーム.
		/// </summary>
		/// <returns>The avatar stream.</returns>
		public System.IObservable<App.AvatarData> OnAvatarStream()
		{
			return this._StreamAvatar;
		}

		/// <summary>
		/// マズルフラッシュ表示のストリーム.
		/// </summary>
		/// <returns>マズルフラッシュ表示のストリーム.</returns>
		public System.IObservable<bool> OnShowMuzzleFlashStream()
		{
			return this._StreamShowMuzzleFlash;
		}
	}
}
