// Stand-in for Photon PUN 1 (classic API): the client and an in-process server with this one client; rooms live in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServerTimeout, DisconnectByClientTimeout, DisconnectByServerLogic, MaxCcuReached }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
	public PhotonPlayer(bool isLocal, int id, string name) { IsLocal = isLocal; ID = id; NickName = name; }

	public int ID { get; internal set; }
	public string NickName { get; set; }
	public bool IsLocal { get; }

	public override string ToString() => $"#{ID:00} '{NickName}'";
}

public class RoomOptions
{
	public byte MaxPlayers { get; set; }
	public bool IsOpen { get; set; } = true;
	public bool IsVisible { get; set; } = true;
	public Hashtable CustomRoomProperties { get; set; }
	public string[] CustomRoomPropertiesForLobby { get; set; } = new string[0];
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
	public string Name { get; set; } = "";
}

/// <summary>A room as the lobby lists it: only the properties named for the lobby.</summary>
public class RoomInfo
{
	internal int playerCount;

	public string Name { get; protected internal set; }
	public Hashtable CustomProperties { get; } = new Hashtable();
	public virtual int PlayerCount => playerCount;
	public byte MaxPlayers { get; protected internal set; }
	public bool IsOpen { get; protected internal set; } = true;
	public bool IsVisible { get; protected internal set; } = true;
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterId, nextId = 1;

	internal Room(string name, RoomOptions o)
	{
		Name = name;
		MaxPlayers = o.MaxPlayers;
		IsOpen = o.IsOpen;
		IsVisible = o.IsVisible;
		PropertiesListedInLobby = o.CustomRoomPropertiesForLobby ?? new string[0];
		SetCustomProperties(o.CustomRoomProperties);
	}

	public override int PlayerCount => players.Count;
	public new byte MaxPlayers { get => base.MaxPlayers; set => base.MaxPlayers = value; }
	public new bool IsOpen { get => base.IsOpen; set => base.IsOpen = value; }
	public new bool IsVisible { get => base.IsVisible; set => base.IsVisible = value; }
	public string[] PropertiesListedInLobby { get; set; }
	internal bool Full => MaxPlayers > 0 && PlayerCount >= MaxPlayers;

	/// <summary>Merges the given properties into the room's (a null value removes the key).</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		foreach (var kv in propertiesToSet ?? new Hashtable())
			if (kv.Value == null) CustomProperties.Remove(kv.Key); else CustomProperties[kv.Key] = kv.Value;
		if (this == PhotonNetwork.room) PhotonNetwork.Broadcast("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	internal PhotonPlayer Add(PhotonPlayer p)
	{
		p.ID = nextId++;
		players.Add(p);
		if (masterId == 0) masterId = p.ID;
		return p;
	}

	/// <summary>Takes a player out; true when the master changed to another player.</summary>
	internal bool Remove(PhotonPlayer p)
	{
		players.Remove(p);
		if (masterId != p.ID) return false;
		masterId = players.Count > 0 ? players.Min(x => x.ID) : 0;
		return masterId != 0;
	}

	internal RoomInfo Listing()
	{
		var info = new RoomInfo { Name = Name, MaxPlayers = MaxPlayers, IsOpen = IsOpen, IsVisible = IsVisible, playerCount = PlayerCount };
		foreach (var kv in CustomProperties) if (Listed(kv.Key)) info.CustomProperties[kv.Key] = kv.Value;
		return info;
	}

	internal bool Listed(object key) => PropertiesListedInLobby.Contains(key as string);
}

/// <summary>
/// The client. Requests answer on the next frame (driven by EngineLoop.FrameStarted); callbacks reach every
/// MonoBehaviour on an active object as PUN's named messages. Not in a room, this client is alone: master, and
/// RPCs run locally (PUN's offline mode).
/// </summary>
public static class PhotonNetwork
{
	enum State { Disconnected, Connecting, Master, Lobby, Room }

	static State state;
	static bool joining;
	static int session, lastViewSub;
	static float nextSerialize;
	static readonly List<(int At, int Session, Action Run)> later = new List<(int, int, Action)>();
	static readonly List<GameObject> instantiated = new List<GameObject>();
	internal static readonly List<Room> rooms = new List<Room>();

	static PhotonNetwork() => EngineLoop.FrameStarted += Tick;

	public static PhotonPlayer player { get; } = new PhotonPlayer(true, -1, "");
	public static Room room { get; private set; }
	public static bool connected => state >= State.Master;
	public static bool insideLobby => state == State.Lobby;
	public static bool inRoom => state == State.Room;
	public static bool isMasterClient => !inRoom || room.masterId == player.ID;
	public static PhotonPlayer masterClient => inRoom ? room.players.FirstOrDefault(x => x.ID == room.masterId) : player;
	public static PhotonPlayer[] playerList => inRoom ? room.players.OrderBy(x => x.ID).ToArray() : new[] { player };
	public static bool automaticallySyncScene { get; set; }
	public static bool autoJoinLobby { get; set; } = true;
	public static bool autoCleanUpPlayerObjects { get; set; } = true;
	public static float BackgroundTimeout { get; set; } = 60;
	public static int sendRateOnSerialize { get; set; } = 10;
	public static double time => Time.time;

	/// <summary>Connects on the next frame, joins the lobby on the one after (autoJoinLobby);
	/// PHOTON_FAIL_CONNECT set (optionally to a DisconnectCause name) makes it fail instead.</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != State.Disconnected) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'."); return false; }
		state = State.Connecting;
		session++;
		var fail = Environment.GetEnvironmentVariable("PHOTON_FAIL_CONNECT");
		Later(() =>
		{
			if (string.IsNullOrEmpty(fail)) { ToMaster(); return; }
			state = State.Disconnected;
			Broadcast("OnFailedToConnectToPhoton", char.IsLetter(fail[0]) && Enum.TryParse(fail, true, out DisconnectCause c) ? c : DisconnectCause.ExceptionOnConnect);
			Broadcast("OnDisconnectedFromPhoton");
		});
		return true;
	}

	public static bool JoinLobby()
	{
		if (state != State.Master || joining) return false;
		Later(() => { state = State.Lobby; Broadcast("OnJoinedLobby"); });
		return true;
	}

	/// <summary>The visible rooms as the lobby lists them; empty outside the lobby.</summary>
	public static RoomInfo[] GetRoomList() => insideLobby ? rooms.Where(x => x.IsVisible).Select(x => x.Listing()).ToArray() : new RoomInfo[0];

	/// <summary>Joins the oldest open, visible, not full room whose lobby-listed properties hold every filter pair.</summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!Ready(nameof(JoinRandomRoom))) return false;
		Later(() =>
		{
			var r = rooms.FirstOrDefault(x => x.IsOpen && x.IsVisible && !x.Full && (expectedMaxPlayers == 0 || x.MaxPlayers == expectedMaxPlayers)
				&& (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => x.Listed(kv.Key) && Equals(x.CustomProperties[kv.Key], kv.Value))));
			if (r != null) Join(r, false); else Fail("OnPhotonRandomJoinFailed", 32760, "No match found");
		});
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!Ready(nameof(CreateRoom))) return false;
		var r = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions ?? new RoomOptions());
		Later(() =>
		{
			if (rooms.Any(x => x.Name == r.Name)) Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
			else { rooms.Add(r); Join(r, true); }
		});
		return true;
	}

	/// <summary>Leaves the room (OnLeftRoom) and sends OnDisconnectedFromPhoton, both at once; pending requests are dropped.</summary>
	public static void Disconnect()
	{
		if (state == State.Disconnected) return;
		session++;
		joining = false;
		if (inRoom) Leave(State.Disconnected);
		state = State.Disconnected;
		Broadcast("OnDisconnectedFromPhoton");
	}

	/// <summary>Builds the prefab from Resources with its PhotonViews owned by this client (set before Awake), then sends it OnPhotonInstantiate.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null) => Instantiate(player, prefabName, position, rotation, data);

	internal static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		if (!inRoom) { Debug.LogError($"Failed to Instantiate prefab: {prefabName}. Client should be in a room. Current state: {state}"); return null; }
		var prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null) { Debug.LogError($"Failed to Instantiate prefab: {prefabName}. Verify the Prefab is in a Resources folder."); return null; }
		var views = prefab.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0) { Debug.LogError($"Failed to Instantiate prefab: {prefabName}. It has no PhotonView."); return null; }
		var saved = views.Select(v => (v.viewID, v.ownerId, v.instantiationData)).ToArray();
		foreach (var v in views) (v.viewID, v.ownerId, v.instantiationData) = (owner.ID * 1000 + (lastViewSub = lastViewSub % 999 + 1), owner.ID, data);
		GameObject go;
		try { go = Object.Instantiate(prefab, position, rotation); }
		finally { for (int i = 0; i < views.Length; i++) (views[i].viewID, views[i].ownerId, views[i].instantiationData) = saved[i]; }
		instantiated.Add(go);
		var info = new PhotonMessageInfo(owner, time, go.GetComponent<PhotonView>());
		foreach (var mb in go.GetComponents<MonoBehaviour>()) if (mb) mb.Send("OnPhotonInstantiate", info);
		return go;
	}

	public static void Destroy(GameObject targetGo) { instantiated.Remove(targetGo); Object.Destroy(targetGo); }

	internal static void DestroyPlayerObjects(int playerId)
	{
		foreach (var go in instantiated.Where(x => x && x.GetComponent<PhotonView>().ownerId == playerId).ToList()) Destroy(go);
	}

	/// <summary>Loads the scene here; other clients (none) would follow with automaticallySyncScene.</summary>
	public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

	static bool Ready(string op)
	{
		if ((state == State.Master || state == State.Lobby) && !joining) return joining = true;
		Debug.LogError($"{op} failed. Client is not on the master server or is busy (state {state}).");
		return false;
	}

	static void ToMaster()
	{
		state = State.Master;
		Broadcast("OnConnectedToMaster");
		if (autoJoinLobby) JoinLobby();
	}

	static void Join(Room r, bool created)
	{
		joining = false;
		r.Add(player);
		room = r;
		state = State.Room;
		if (created) Broadcast("OnCreatedRoom");
		Broadcast("OnJoinedRoom");
	}

	static void Fail(string message, short code, string text)
	{
		joining = false;
		Broadcast(message, (object)new object[] { code, text });
	}

	static void Leave(State next)
	{
		room.Remove(player);
		if (room.PlayerCount == 0) rooms.Remove(room);
		room = null;
		player.ID = -1;
		state = next;
		if (autoCleanUpPlayerObjects) foreach (var go in instantiated) if (go) Object.Destroy(go);
		instantiated.Clear();
		Broadcast("OnLeftRoom");
	}

	static void Later(Action run) => later.Add((Time.frameCount + 1, session, run));

	static void Tick()
	{
		var due = later.FindAll(x => x.At <= Time.frameCount);
		later.RemoveAll(x => x.At <= Time.frameCount);
		foreach (var op in due) if (op.Session == session) op.Run();
		if (!inRoom || Time.time + 1e-4f < nextSerialize) return;
		nextSerialize = Time.time + 1f / Math.Max(1, sendRateOnSerialize);
		foreach (var view in EngineLoop.behaviours.OfType<PhotonView>().ToList())
			if (view && view.isMine && view.gameObject.activeInHierarchy) view.SerializeWrite();
	}

	/// <summary>Calls the named message on every live MonoBehaviour of an active object.</summary>
	internal static void Broadcast(string message, params object[] args)
	{
		foreach (var mb in EngineLoop.behaviours.ToList())
			if (mb && mb.gameObject.activeInHierarchy) mb.Send(message, args);
	}

	internal static void Reset()
	{
		(session, room, player.ID, state, joining) = (session + 1, null, -1, State.Disconnected, false);
		later.Clear(); rooms.Clear(); instantiated.Clear();
	}
}

/// <summary>
/// The host's side of the in-process server: remote players in the current room (they send nothing) and rooms of remote players;
/// for tests, a remote player's objects as copies here, and what their owner sends them.
/// </summary>
public static class PhotonHost
{
	/// <summary>A remote player joins the current room (OnPhotonPlayerConnected); null when not in a room or the room is closed or full.</summary>
	public static PhotonPlayer AddRemotePlayer(string name)
	{
		var r = PhotonNetwork.room;
		if (r == null || !r.IsOpen || r.Full) { Debug.LogWarning($"AddRemotePlayer({name}): not in a room, or the room is closed or full."); return null; }
		var p = r.Add(new PhotonPlayer(false, 0, name));
		PhotonNetwork.Broadcast("OnPhotonPlayerConnected", p);
		return p;
	}

	/// <summary>The first remote player of that name leaves: its copies go (autoCleanUpPlayerObjects), then OnPhotonPlayerDisconnected, then OnMasterClientSwitched if it was master.</summary>
	public static bool RemoveRemotePlayer(string name)
	{
		var r = PhotonNetwork.room;
		var p = Remote(name);
		if (p == null) return false;
		if (PhotonNetwork.autoCleanUpPlayerObjects) PhotonNetwork.DestroyPlayerObjects(p.ID);
		var switched = r.Remove(p);
		PhotonNetwork.Broadcast("OnPhotonPlayerDisconnected", p);
		if (switched) PhotonNetwork.Broadcast("OnMasterClientSwitched", PhotonNetwork.masterClient);
		return true;
	}

	/// <summary>A room made by other clients, for this one to find and join; the first remote player is master.</summary>
	public static Room CreateRoom(string name, RoomOptions options, params string[] remotePlayers)
	{
		var r = new Room(name ?? Guid.NewGuid().ToString(), options ?? new RoomOptions());
		foreach (var n in remotePlayers) r.Add(new PhotonPlayer(false, 0, n));
		PhotonNetwork.rooms.Add(r);
		return r;
	}

	/// <summary>The copy here of an object the remote player of that name makes with PhotonNetwork.Instantiate on their client.</summary>
	public static GameObject Instantiate(string owner, string prefabName, Vector3 position, Quaternion rotation) =>
		PhotonNetwork.Instantiate(Remote(owner), prefabName, position, rotation, null);

	/// <summary>One serialization the owner of the copy sends: its observed components read the values in order.</summary>
	public static void Serialize(GameObject copy, params object[] data) => copy.GetComponent<PhotonView>().SerializeRead(data);

	/// <summary>An RPC the owner of the copy sends to it.</summary>
	public static void RPC(GameObject copy, string methodName, params object[] parameters)
	{
		var view = copy.GetComponent<PhotonView>();
		view.Execute(methodName, parameters, view.owner);
	}

	static PhotonPlayer Remote(string name) => PhotonNetwork.room?.players.FirstOrDefault(x => !x.IsLocal && x.NickName == name);

	/// <summary>Disconnected, no rooms, no pending answers; no callbacks.</summary>
	public static void Reset() => PhotonNetwork.Reset();
}
