// Stand-in for Photon PUN 1: PhotonView (RPCs, serialization), PhotonStream, PhotonMessageInfo, IPunObservable and namespace Photon.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view) { sender = player; this.timestamp = timestamp; photonView = view; }
}

/// <summary>The values a view's observed components write (owner) or read (remote copies), in order.</summary>
public class PhotonStream
{
	readonly List<object> data;
	int read;

	public PhotonStream(bool write, object[] incomingData) => (isWriting, data) = (write, incomingData?.ToList() ?? new List<object>());

	public bool isWriting { get; }
	public bool isReading => !isWriting;

	public void SendNext(object obj) { if (isWriting) data.Add(obj); else Debug.LogError("Error: you cannot write/send to a stream that is in reading mode"); }
	public object ReceiveNext() => isReading && read < data.Count ? data[read++] : null;
}

public class PhotonView : MonoBehaviour
{
	/// <summary>Public fields, so Instantiate copies what PhotonNetwork.Instantiate sets on the prefab.</summary>
	public int viewID;
	public int ownerId;
	public object[] instantiationData;

	public bool isSceneView => ownerId == 0;
	internal PhotonPlayer owner => PhotonNetwork.playerList.FirstOrDefault(x => x.ID == ownerId);
	/// <summary>Owned by this client, a scene view while this client is master, or anything outside a room.</summary>
	public bool isMine => !PhotonNetwork.inRoom || ownerId == PhotonNetwork.player.ID || (isSceneView && PhotonNetwork.isMasterClient);

	/// <summary>Runs the [PunRPC] method on this object now when the target includes this client; remote clients do not exist.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered)
			Execute(methodName, parameters ?? new object[0], PhotonNetwork.player);
	}

	internal void Execute(string methodName, object[] args, PhotonPlayer sender)
	{
		var info = new PhotonMessageInfo(sender, PhotonNetwork.time, this);
		int calls = 0;
		foreach (var mb in GetComponents<MonoBehaviour>())
			foreach (var m in mb ? mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : new MethodInfo[0])
			{
				if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
				var call = Bind(m.GetParameters(), args, info);
				if (call == null) continue;
				calls++;
				try { m.Invoke(mb, call); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		if (calls == 0) Debug.LogError($"PhotonView with ID {viewID} has no method \"{methodName}\" marked with the [PunRPC] attribute that takes {args.Length} argument(s).");
	}

	/// <summary>The call's arguments: a trailing params array packed, a trailing PhotonMessageInfo added; null when they do not fit.</summary>
	static object[] Bind(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
	{
		var list = args.ToList();
		int n = ps.Length;
		bool withInfo = n > 0 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo);
		if (withInfo) n--;
		if (n > 0 && ps[n - 1].IsDefined(typeof(ParamArrayAttribute)) && list.Count >= n - 1
			&& !(list.Count == n && (list[n - 1] == null || ps[n - 1].ParameterType.IsInstanceOfType(list[n - 1]))))
		{
			var type = ps[n - 1].ParameterType.GetElementType();
			var rest = list.Skip(n - 1).ToList();
			if (rest.Any(x => x == null ? type.IsValueType : !type.IsInstanceOfType(x))) return null;
			var array = Array.CreateInstance(type, rest.Count);
			for (int i = 0; i < rest.Count; i++) array.SetValue(rest[i], i);
			list.RemoveRange(n - 1, rest.Count);
			list.Add(array);
		}
		if (list.Count != n) return null;
		for (int i = 0; i < n; i++)
			if (list[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(list[i])) return null;
		if (withInfo) list.Add(info);
		return list.ToArray();
	}

	/// <summary>One serialization tick on the owner: every IPunObservable on this object writes to one stream.</summary>
	internal void SerializeWrite() => Serialize(new PhotonStream(true, null), PhotonNetwork.player);

	/// <summary>The owner's data reaching this copy: the same components read it in the same order.</summary>
	internal void SerializeRead(object[] data) => Serialize(new PhotonStream(false, data), owner);

	void Serialize(PhotonStream stream, PhotonPlayer sender)
	{
		var info = new PhotonMessageInfo(sender, PhotonNetwork.time, this);
		foreach (var o in GetComponents<Component>().OfType<IPunObservable>())
			try { o.OnPhotonSerializeView(stream, info); }
			catch (Exception e) { Debug.LogException(e); }
	}
}

namespace Photon
{
	/// <summary>PUN's MonoBehaviour base.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}
