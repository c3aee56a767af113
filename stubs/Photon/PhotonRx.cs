// Stand-in for PhotonRx: PUN's callback messages as observables, through a trigger component added to the GameObject on demand.
using System;
using UniRx;
using UnityEngine;

namespace PhotonRx
{
	/// <summary>Receives PUN's messages on its GameObject and raises them; completes when destroyed.</summary>
	public class ObservablePhotonTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> joinedLobby = new(), createdRoom = new(), joinedRoom = new(), disconnected = new();
		internal readonly Subject<DisconnectCause> failedToConnect = new();
		internal readonly Subject<object[]> joinRoomFailed = new(), randomJoinFailed = new();
		internal readonly Subject<PhotonPlayer> playerConnected = new(), playerDisconnected = new();
		internal readonly Subject<PhotonMessageInfo> instantiate = new();

		void OnJoinedLobby() => joinedLobby.OnNext(Unit.Default);
		void OnFailedToConnectToPhoton(DisconnectCause cause) => failedToConnect.OnNext(cause);
		void OnCreatedRoom() => createdRoom.OnNext(Unit.Default);
		void OnJoinedRoom() => joinedRoom.OnNext(Unit.Default);
		void OnPhotonJoinRoomFailed(object[] codeAndMsg) => joinRoomFailed.OnNext(codeAndMsg);
		void OnPhotonRandomJoinFailed(object[] codeAndMsg) => randomJoinFailed.OnNext(codeAndMsg);
		void OnPhotonPlayerConnected(PhotonPlayer player) => playerConnected.OnNext(player);
		void OnPhotonPlayerDisconnected(PhotonPlayer player) => playerDisconnected.OnNext(player);
		void OnDisconnectedFromPhoton() => disconnected.OnNext(Unit.Default);
		void OnPhotonInstantiate(PhotonMessageInfo info) => instantiate.OnNext(info);

		void OnDestroy()
		{
			foreach (var s in new IObserver<Unit>[] { joinedLobby, createdRoom, joinedRoom, disconnected }) s.OnCompleted();
			foreach (var s in new IObserver<object[]>[] { joinRoomFailed, randomJoinFailed }) s.OnCompleted();
			foreach (var s in new IObserver<PhotonPlayer>[] { playerConnected, playerDisconnected }) s.OnCompleted();
			failedToConnect.OnCompleted();
			instantiate.OnCompleted();
		}
	}

	public static class PhotonTriggerExtensions
	{
		static ObservablePhotonTrigger Get(Component component)
		{
			var t = component.GetComponent<ObservablePhotonTrigger>();
			return t != null ? t : component.gameObject.AddComponent<ObservablePhotonTrigger>();
		}

		public static IObservable<Unit> OnJoinedLobbyAsObservable(this Component component) => Get(component).joinedLobby;
		public static IObservable<DisconnectCause> OnFailedToConnectToPhotonAsObservable(this Component component) => Get(component).failedToConnect;
		public static IObservable<Unit> OnCreatedRoomAsObservable(this Component component) => Get(component).createdRoom;
		public static IObservable<Unit> OnJoinedRoomAsObservable(this Component component) => Get(component).joinedRoom;
		public static IObservable<object[]> OnPhotonJoinRoomFailedAsObservable(this Component component) => Get(component).joinRoomFailed;
		public static IObservable<object[]> OnPhotonRandomJoinFailedAsObservable(this Component component) => Get(component).randomJoinFailed;
		public static IObservable<PhotonPlayer> OnPhotonPlayerConnectedAsObservable(this Component component) => Get(component).playerConnected;
		public static IObservable<PhotonPlayer> OnPhotonPlayerDisconnectedAsObservable(this Component component) => Get(component).playerDisconnected;
		public static IObservable<Unit> OnDisconnectedFromPhotonAsObservable(this Component component) => Get(component).disconnected;
		public static IObservable<PhotonMessageInfo> OnPhotonInstantiateAsObservable(this Component component) => Get(component).instantiate;
	}
}
