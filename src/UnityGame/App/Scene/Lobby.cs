/*
 * Connects to Photon when the scene starts and joins a room: a rank-match room, or a local room
 * when `_Param` is a `Local.SceneParam`. Once in a room it spawns a networked `LobbyPlayer`.
 * `Start` wires the controller's Leave and Error events and the Photon callbacks to two shared
 * lambdas, `transition` and `showError`, which share an `isTransition` flag. `ConnectRank` or
 * `ConnectLocal` runs as a coroutine wrapped in an observable: it first awaits `ConnectLobby`,
 * reports progress strings through `OnNext`, and ends with `OnCompleted` or `OnError`. On error,
 * the local path returns straight to `Local`, which shows `ErrorCode`; the rank path shows a popup
 * first.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using PhotonRx;
using UnityGame.Utility;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// ロビー
	/// </summary>
	public class Lobby : Base
	{
		/// <summary>
		/// コントローラー
		/// </summary>
		[SerializeField]
		GameObject _Controller;

		/// <summary>
		/// 起動処理
		/// </summary>
		void Start()
		{
			var save = Manager.SaveManager.Instance.Game;

			//■■■■■■■■■■
			//　イベント登録
			//■■■■■■■■■■
			var ev = _Controller.GetComponent<IObservableEx<Network.LobbyEvent>>();

			//画面遷移リクエスト
			bool isTransition = false;
			// Disconnects and returns to `Local` or `Top`. The `isTransition` flag lets only the
			// first request run, since it can come from the Leave event, the error popup's
			// callback or a failed local connection.
			UnityAction transition = () =>
			{
				if (isTransition)
					return;

				isTransition = true;
				PhotonNetwork.Disconnect();
				// The `Local.SceneParam` is passed back unchanged, so `Local` can read the
				// `ErrorCode` set by the connect coroutines.
				string name = (_Param is Local.SceneParam) ? nameof(Local) : nameof(Top);
				StartCoroutine(ReturnScene(name, true, _Param));
			};

			//エラー表示
			UnityAction showError = () =>
			{
				// Once a transition has begun, no popup is shown. The `Disconnect` call inside
				// `transition` would otherwise raise `OnDisconnectedFromPhoton` and reach this
				// lambda.
				if (isTransition)
					return;

				var param = Presenter.MessagePopup.GetParamOne(TextData.Get("Error2"));
				// Closing the popup leaves the scene the same way the Leave event does.
				param.Callback0 = () => transition();
				Manager.UIManager.Instance.Show(nameof(Presenter.MessagePopup), new Core.UI.PopupParam().SetParam(param));
			};

			ev.OnStream()
				.Where(x => x == Network.LobbyEvent.Leave)
				.Subscribe(_ => transition())
				.AddTo(this);

			ev.OnStream()
				.Where(x => x == Network.LobbyEvent.Error)
				.Subscribe(_ => showError())
				.AddTo(this);

			// Every successful room join, rank or local, spawns a `LobbyPlayer` in network group
			// 0.
			this.OnJoinedRoomAsObservable()
				.Subscribe(_ =>
				{
					PhotonNetwork.Instantiate("LobbyPlayer", Vector3.zero, Quaternion.identity, 0);
				});

			this.OnPhotonPlayerConnectedAsObservable()
				.Subscribe(x =>
				{
					Develop.Logger.Log(string.Format("{0} is joined.", x.NickName));
				});

			this.OnPhotonPlayerDisconnectedAsObservable()
				.Subscribe(x =>
				{
					Develop.Logger.Log(string.Format("{0} is left.", x.NickName));
				});

			// Becomes true only when the connect coroutine completes. Disconnects before that are
			// ignored here because the coroutine's own error path handles them.
			bool isConnected = false;
			this.OnDisconnectedFromPhotonAsObservable()
				.Where(_ => isConnected)
				.Subscribe(_ =>
				{
					showError();
					Develop.Logger.Log("disconected.");
				});

			//ニックネームセット
			PhotonNetwork.player.NickName = save.PlayerName;

			//接続
			PhotonNetwork.ConnectUsingSettings(Define.NetworkVersion);
			PhotonNetwork.autoJoinLobby = true;
			PhotonNetwork.automaticallySyncScene = true;
			// While the app is in the background, the connection is kept for up to 10 seconds.
			PhotonNetwork.BackgroundTimeout = 10.0f;

			//戦績リセット
			Action.BattleLog.Reset();

			//■■■■■■■■■■
			//　ルームへ接続
			//■■■■■■■■■■
			if (_Param is Local.SceneParam)
			{
				//ローカル
				Observable.FromCoroutine<string>((observer) => ConnectLocal(observer))
					.Subscribe(x => Develop.Logger.Log(x), (_) => transition(), () => isConnected = true);
			}
			else
			{
				//ランクマッチ
				Observable.FromCoroutine<string>((observer) => ConnectRank(observer))
					.Subscribe(x => Develop.Logger.Log(x), (_) => showError(), () => isConnected = true);
			}

			//画面遷移処理
			if (Core.FadeManager.Instance && !Core.FadeManager.Instance.IsTransition)
			{
				// Fades in from white over one second, but only if a fade manager exists and is
				// not already mid-transition.
				Core.FadeManager.Instance.WhiteIn(1.0f);
			}

			//バナー広告
			Ad.AdBanner.Show();
		}

		/// <summary>
		/// 遷移開始処理
		/// </summary>
		IEnumerator ReturnScene(string name, bool isSingle, object param)
		{
			// Polls once per frame until the target scene is no longer loaded, then starts the
			// change.
			while (Manager.SceneManager.Instance.IsExist(name))
			{
				yield return null;
			}

			//指定シーン遷移開始
			Manager.SceneManager.Instance.Change(name, isSingle, param);
		}

		/// <summary>
		/// ロビー接続
		/// </summary>
		IEnumerator ConnectLobby(IObserver<string> observer)
		{
			observer.OnNext("Start Connection...");
			// Waits for whichever comes first, joining the lobby or failing to connect. On success
			// the result is a boxed `Unit`; on failure it is a `DisconnectCause`. `PublishLast`
			// keeps that one value for the coroutine below.
			IConnectableObservable<object> loginStream =
				this.OnJoinedLobbyAsObservable()
					.Cast<Unit, object>()
					.Merge(this.OnFailedToConnectToPhotonAsObservable().Cast<DisconnectCause, object>())
					.FirstOrDefault()
					.PublishLast();
			// Subscribes before the connection finishes, so a callback that arrives early is still
			// captured.
			loginStream.Connect();
			object result = null;
			yield return loginStream.StartAsCoroutine(x => result = x, ex => { });
			// A `DisconnectCause` means failure. For local play, `Unknown` is recorded so `Local`
			// shows its generic error.
			if (result is DisconnectCause)
			{
				var param = _Param as Local.SceneParam;
				if (param != null)
					param.ErrorCode = Local.ErrorCode.Unknown;

				observer.OnNext(((DisconnectCause)result).ToString());
				observer.OnNext("Connection Failed");
				// yield break only leaves this coroutine; ConnectRank and ConnectLocal stop on
				// their own once they see the client is not connected.
				observer.OnError(null);
				yield break;
			}
			// Reaching here means the lobby was joined; the room count is only logged.
			observer.OnNext(string.Format("Connection Success. roomnum:{0}", PhotonNetwork.GetRoomList().Length));
		}

		/// <summary>
		/// ランクマッチ接続
		/// </summary>
		IEnumerator ConnectRank(IObserver<string> observer)
		{
			//ロビー接続
			yield return ConnectLobby(observer);
			if (!PhotonNetwork.connected)
				yield break;

			observer.OnNext("Join RandomRoom...");

			//規定人数に達するらまで繰り返し
			//まだ規定人数に達していないClassのマッチング
			bool isJoined = false;
			// Tries each matching class from the stored one upward, stopping at the number of
			// defined `Data.MatchingClass` values. For example, with three values and a stored
			// class of 1, classes 1 and then 2 are tried.
			for (var matchingClass = Network.Config.MatchingClass; (int)matchingClass < Enum.GetValues(typeof(Data.MatchingClass)).Length; matchingClass++)
			{
				// A fresh one-shot stream is built and connected for each attempt, before the join
				// request is sent.
				IConnectableObservable<bool> joinRandomRoomStream =
					this.OnPhotonRandomJoinFailedAsObservable().Select(_ => false)
						.Merge(this.OnPhotonJoinRoomFailedAsObservable().Select(_ => false))
						.Merge(this.OnJoinedRoomAsObservable().Select(_ => true))
						.FirstOrDefault()
						.PublishLast();
				joinRandomRoomStream.Connect();

				//接続開始
				Network.Config.SetRank(matchingClass);
				// If the request cannot be sent, no callback will follow, so the next class is
				// tried.
				if (!PhotonNetwork.JoinRandomRoom(Network.Config.MatchingParam, 0))
					continue;

				//判定
				yield return joinRandomRoomStream.StartAsCoroutine(x => isJoined = x);
				if (isJoined)
				{
					//所属クラス保存
					Network.Config.MatchingClass = matchingClass;
					observer.OnNext(string.Format("Join RandomRoom Success. playerID : {0}", PhotonNetwork.player.ID));
					observer.OnCompleted();
					yield break;
				}
			}

			//全クラス規定人数に達しているので、新規部屋を作る
			observer.OnNext("Join RandomRoom Failed");
			// Every class failed, so a new room is created instead. Its stream is connected before
			// `CreateRoom` for the same reason as above.
			IConnectableObservable<bool> joinRoom =
				this.OnPhotonRandomJoinFailedAsObservable().Select(_ => false)
					.Merge(this.OnPhotonJoinRoomFailedAsObservable().Select(_ => false))
					.Merge(this.OnJoinedRoomAsObservable().Select(_ => true))
					.FirstOrDefault()
					.PublishLast();
			joinRoom.Connect();
			observer.OnNext("Create NewRoom");

			//ルームオプション
			var ro = new RoomOptions();
			ro.MaxPlayers = Define.PlayerMax;
			ro.IsOpen = true;
			ro.IsVisible = true;
			// Uses the stored class, not the last one tried, to build the room's matching
			// properties.
			Network.Config.SetRank(Network.Config.MatchingClass);
			if (Network.Config.MatchingParam != null)
			{
				ro.CustomRoomProperties = Network.Config.MatchingParam;
				// The property keys are listed for the lobby so that other clients'
				// `JoinRandomRoom` filters can match this room.
				ro.CustomRoomPropertiesForLobby = Network.Config.MatchingParam.Select(x => (string)(x.Key)).ToArray();
			}

			//ルーム立てて入室
			if (!PhotonNetwork.CreateRoom(null, ro, TypedLobby.Default))
			{
				// A create request that cannot be sent is treated as fatal: the client disconnects
				// and the observer errors.
				PhotonNetwork.Disconnect();
				observer.OnNext("CreateRoom false");
				observer.OnError(null);
				yield break;
			}

			//判定
			isJoined = false;
			yield return joinRoom.StartAsCoroutine(x => isJoined = x);
			observer.OnNext((isJoined) ? "JoinRoomSuccess" : "JoinRoomFailed");
			if (isJoined)
				observer.OnCompleted();
			else
				observer.OnError(null);
		}

		/// <summary>
		/// ローカル接続
		/// </summary>
		IEnumerator ConnectLocal(IObserver<string> observer)
		{
			// This coroutine is only started when `_Param` is a `Local.SceneParam`, so `param` is
			// not null here.
			var param = _Param as Local.SceneParam;

			//ロビー接続
			yield return ConnectLobby(observer);
			if (!PhotonNetwork.connected)
				yield break;

			//処理変更
			switch (param.ConnectType)
			{
				// `Leader` only creates a room and `Member` only joins one. `Both` joins first,
				// without raising an error, and creates a room only if none was found.
				case Local.ConnectType.Leader:  { yield return ConnectLocalCreate(observer); yield break; }
				case Local.ConnectType.Member:  { yield return ConnectLocalJoin(observer); yield break; }
				case Local.ConnectType.Both:
					{
						//接続実施
						yield return ConnectLocalJoin(observer, false);

						//部屋がなければそのまま部屋を建てに行く
						if (param.ErrorCode == Local.ErrorCode.NotFound)
						{
							// Cleared so that a successful create leaves no stale error for the
							// `Local` scene.
							param.ErrorCode = Local.ErrorCode.None;
							yield return ConnectLocalCreate(observer);
						}
						break;
					}
			}
		}

		/// <summary>
		/// ローカル接続（ルームを作る側）
		/// </summary>
		IEnumerator ConnectLocalCreate(IObserver<string> observer)
		{
			// Creation is refused when a listed room already has local properties with the same
			// password; this is reported as `Exist`.
			var param = _Param as Local.SceneParam;

			//同じ名前の部屋があるか
			if (PhotonNetwork.GetRoomList().Select(x => x.CustomProperties)
				.Where(Network.Config.IsLocal)
				.Where(Network.Config.IsSamePassword)
				.Any())
			{
				observer.OnNext(string.Format("exist room {0}", Network.Config.GetPassword()));
				param.ErrorCode = Local.ErrorCode.Exist;
				observer.OnError(null);
				yield break;
			}
			else
			{
				IConnectableObservable<bool> joinRoom =
					this.OnPhotonRandomJoinFailedAsObservable().Select(_ => false)
						.Merge(this.OnPhotonJoinRoomFailedAsObservable().Select(_ => false))
						.Merge(this.OnJoinedRoomAsObservable().Select(_ => true))
						.FirstOrDefault()
						.PublishLast();
				joinRoom.Connect();
				observer.OnNext("Create NewRoom");

				//ルームオプション
				var ro = new RoomOptions();
				ro.MaxPlayers = Define.PlayerMax;
				ro.IsOpen = true;
				ro.IsVisible = true;
				ro.CustomRoomProperties = Network.Config.MatchingParam;
				// Exposes the property keys to the lobby, because room lists only carry
				// lobby-listed properties, which the duplicate check above relies on.
				ro.CustomRoomPropertiesForLobby = Network.Config.MatchingParam.Select(x=>(string)(x.Key)).ToArray();

				//ルーム立てて入室
				// A request that cannot be sent gets no callback, so it is taken as failed at once.
				bool isJoined = false;
				if (PhotonNetwork.CreateRoom(null, ro, TypedLobby.Default))
				{
					//判定
					yield return joinRoom.StartAsCoroutine(x => isJoined = x);
				}
				observer.OnNext((isJoined) ? "create Room Success" : "create Room Failed");
				if(isJoined)
				{
					observer.OnCompleted();
				}
				else
				{
					// Any create failure, including one where the request could not be sent, is
					// reported as `Unknown`.
					param.ErrorCode = Local.ErrorCode.Unknown;
					observer.OnError(null);
				}
			}
		}

		/// <summary>
		/// ローカル接続（ルームに入る側）
		/// </summary>
		IEnumerator ConnectLocalJoin(IObserver<string> observer, bool isError = true)
		{
			var param = _Param as Local.SceneParam;
			// Connected before the join request, so the first join-failed, random-join-failed or
			// joined callback decides the result.
			IConnectableObservable<bool> joinRandomRoomStream = 
				this.OnPhotonRandomJoinFailedAsObservable().Select(_ => false)
					.Merge(this.OnPhotonJoinRoomFailedAsObservable().Select(_ => false))
					.Merge(this.OnJoinedRoomAsObservable().Select(_ => true))
					.FirstOrDefault()
					.PublishLast();
			joinRandomRoomStream.Connect();

			observer.OnNext("Join RandomRoom...");
			// A request that cannot be sent gets no callback, so it is taken as failed at once.
			bool isJoined = false;
			// Asks for a random room whose properties match `MatchingParam`; a max-player filter
			// of 0 accepts any size.
			if (PhotonNetwork.JoinRandomRoom(Network.Config.MatchingParam, 0))
				yield return joinRandomRoomStream.StartAsCoroutine(x => isJoined = x);
			if (isJoined)
			{
				observer.OnNext(string.Format("Join Success. playerID : {0}", PhotonNetwork.player.ID));
				observer.OnCompleted();
			}
			else
			{
				observer.OnNext("Join Failed");
				// Every join failure is recorded as `NotFound`, which `ConnectLocal` uses in the
				// `Both` case to decide whether to create a room.
				param.ErrorCode = Local.ErrorCode.NotFound;
				// With `isError` false the stream is not ended, so the `Both` case can go on to
				// create a room.
				if (isError)
					observer.OnError(null);
			}
		}
	}
}
