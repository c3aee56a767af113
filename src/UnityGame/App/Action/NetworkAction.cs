using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.Utility;

namespace UnityGame.App.Action
{
    /// <summary>
    /// A component synced through the object's PhotonView: RPCs go through its RPCReceiver, keyed
    /// per component type; serialization comes as streams.
    /// </summary>
    public class NetworkAction : ActionBase, IPunObservable
    {
        PhotonView _View;
        Subject<PhotonStream> _Write, _Read;

        /// <summary>
        /// True when the component does not run on copies this client does not control; never
        /// offline or on a scene view.
        /// </summary>
        protected virtual bool _IsClientDisable => false;

        string Key => GetType().Name;

        public bool IsMine => !_View || _View.isMine;
        public bool IsMaster => PhotonNetwork.isMasterClient;

        /// <summary>
        /// The owner's 1-based slot; on a scene view, this client's.
        /// </summary>
        public int ID => !_View || _View.isSceneView || !PhotonNetwork.inRoom ? PhotonUtility.MyID : _View.ownerId.OwnerID();

        /// <summary>
        /// The Photon ID of the owner.
        /// </summary>
        public int OwnerID => _View ? _View.ownerId : 0;

        /// <summary>
        /// Players in the room at the start; 1 offline.
        /// </summary>
        public int PlayerCount { get; private set; } = 1;

        protected virtual void Awake()
        {
            _View = GetComponent<PhotonView>();
            if (PhotonNetwork.inRoom) PlayerCount = PhotonNetwork.room.PlayerCount;
            if (_IsClientDisable && !IsMine && !_View.isSceneView) enabled = false;
        }

        /// <summary>
        /// Sends to this component on the targets; enums travel as ints.
        /// </summary>
        public void RPC(PhotonTargets target, params object[] args)
        {
            var values = args.Select(x => x is Enum ? Convert.ToInt32(x) : x).ToArray();
            _View.RPC(nameof(RPCReceiver.OnReceiveRPC), target, Key, values);
        }

        public IObservable<object[]> ReceiveRPCAsObservable() =>
            GetComponent<RPCReceiver>().ReceiveRPCAsObservable().Where(x => x.Param0 == Key).Select(x => x.Param1);

        public IObservable<PhotonStream> SerializeViewWrite() => _Write ?? (_Write = new Subject<PhotonStream>());

        public IObservable<PhotonStream> SerializeViewRead() => _Read ?? (_Read = new Subject<PhotonStream>());

        void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) => (stream.isWriting ? _Write : _Read)?.OnNext(stream);

        /// <summary>
        /// Creates the prefab for everybody in a room, else here alone.
        /// </summary>
        protected void Instantiate(string prefab, Vector3 pos, Quaternion rot, Action<GameObject> onCreated)
        {
            var go = PhotonNetwork.inRoom
                ? PhotonNetwork.Instantiate(prefab, pos, rot, 0)
                : Instantiate(Resources.Load<GameObject>(prefab), pos, rot);
            onCreated?.Invoke(go);
        }
    }
}
