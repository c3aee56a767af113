/*
 * Shows a spinning background icon for one lobby slot while the room is short of players. One
 * local flag, isActive, is set by Photon room events. Two per-frame subscriptions act on it: one
 * rotates _Bg while the flag is true, and the other keeps _Bg's active state equal to the flag.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using PhotonRx;
using System;

using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;
using UnityGame.App.Manager;


// ロビーに参加時に表示するアイコン一時的な
namespace UnityGame.App
{
	public class Loading : MonoBehaviour
	{
		[SerializeField] DataLobby	_DataLobby	= null;
		[SerializeField] Transform	_Bg			= null;
		[SerializeField] int		_PlayerId	= 0;
		[SerializeField] float		_Speed		= -5f;


		// Start is called before the first frame update
		void Start()
		{
			var isActive = false;

			this.UpdateAsObservable().Where( _ => isActive ).Subscribe( _ => _Bg.Rotate( new Vector3( 0f, 0f, _Speed * Time.deltaTime ) ) );
			this.UpdateAsObservable().Where( _ => isActive != _Bg.gameObject.activeSelf ).Subscribe( _ => _Bg.gameObject.SetActive( isActive ) );
			this.OnJoinedRoomAsObservable()					.Subscribe( _ => isActive = true );
			this.OnDisconnectedFromPhotonAsObservable()		.Subscribe( _ => isActive = false );
			// With _PlayerId 3, the third player's arrival hides the icon, and dropping back to
			// two players shows it again.
			this.OnPhotonPlayerConnectedAsObservable()		.Where( x => PhotonNetwork.room.PlayerCount >= _PlayerId ).Subscribe( _ => isActive = false );
			this.OnPhotonPlayerDisconnectedAsObservable()	.Where( x => PhotonNetwork.room.PlayerCount <  _PlayerId ).Subscribe( _ => isActive = true );

			// _PlayerId is 1-based, so slot 1 reads AvaterPos[0]; that position is then scaled by
			// the screen aspect factor.
			transform.position = _DataLobby.AvaterPos[ _PlayerId - 1 ] * ScreenUtility.ScalingAspect();
		}
	}
}
