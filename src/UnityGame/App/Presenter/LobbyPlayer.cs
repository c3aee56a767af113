/*
 * Name label and stamp bubble for one lobby player, moved under the canvas root tagged Canvas/Root
 * at start. The owner must set StreamUpdate, StreamUpdateStamp and Parent before Start runs. Each
 * StreamUpdate index shows that player's name and background and places the label over Parent.
 * Completion of that stream destroys the label. Each stamp event pops the stamp image in with a
 * scale tween.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using PhotonRx;

using UnityGame.App;
using UnityGame.App.Network;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Data;

using UnityGame.App.Manager;
using UnityGame.Utility;
using UnityGame.Core.UI;
using Random = UnityEngine.Random;


namespace UnityGame.App.Presenter
{
	/// <summary>
	///  プレイヤーの状態表示
	/// </summary>
	public class LobbyPlayer : MonoBehaviour
	{
		[SerializeField] DataLobby _DataLobby = null;
		[SerializeField] Image _ImageBg = null;
		[SerializeField] Sprite[] _SpriteBg = null;
		[SerializeField] GameObject _StampRoot = null;
		[SerializeField] Image _ImageStamp = null;

		public System.IObservable<int> StreamUpdate { get; set; }					// プレイヤーの状態コメントを更新するイベント
		public System.IObservable<PrefabAvatar> StreamUpdateStamp { get; set; }	// プレイヤーのスタンプを更新するイベント
		public Transform Parent { get; set; }


		void Start()
		{
			var parent = GameObject.FindWithTag( "Canvas/Root" );
			var rect   = gameObject.GetRectTransform();

			transform.SetParent( parent.transform );
			rect.anchoredPosition3D = Vector3.zero;
			transform.localScale    = Vector3.one;

			var text = GetComponentInChildren<Text>();

			// The index selects both the player and the background sprite, so it must be below the
			// player count and the _SpriteBg length.
			StreamUpdate.Subscribe( index =>
			{
				// 本来の並び順は入室順だが、吹き出しを出す座標用の空のオブジェクトとの割り当てを考えるとここでは
				// ゲーム開始直後の入室順、つまりゲーム内プレイヤーの若い順にするのが合理的な
				text.text = PhotonNetwork.playerList.OrderBy( x => x.ID ).ToList()[ index ].NickName;

				_ImageBg.sprite = _SpriteBg[ index ];
				text.enabled = true;

				// Converts Parent's world position to screen space with the main camera, then into
				// the root's local space, so the label sits over a scene object, offset by
				// NameOffset.
				Vector2 point;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(
					parent.GetRectTransform(), RectTransformUtility.WorldToScreenPoint( Camera.main, Parent.position )
					, Camera.main, out point
				);
				rect.localPosition  = point + _DataLobby.NameOffset;
			}, () =>
			{
				Destroy( gameObject );
			} ).AddTo( this );

			// Stamps that convert to false are skipped.
			StreamUpdateStamp.Where( x => x ).Subscribe( ps =>
			{
				// Removes any effect spawned by the previous stamp before showing the new one.
				foreach( Transform child in _ImageStamp.transform )
				{
					Destroy( child.gameObject );
				}

				_StampRoot.SetActive( true );
				_ImageStamp.sprite = ps.Data;
				// Grows from 1% to 110% scale over 0.3 s, settles at full size over 0.1 s, and
				// only then spawns the stamp's optional effect prefab under the image.
				_StampRoot.transform.localScale = Vector3.one * 0.01f;
				LeanTween.scale( _StampRoot, Vector3.one * 1.1f, 0.3f ).setOnComplete( _ =>
				{
					LeanTween.scale( _StampRoot, Vector3.one * 1.0f, 0.1f ).setOnComplete( () =>
					{
						if( ps.Prefab )
						{
							Instantiate( ps.Prefab, _ImageStamp.transform );
						}
					} );
				} );

			} ).AddTo( this );

			// 一旦消しとく
			text.enabled = false;
		}
	}
}
