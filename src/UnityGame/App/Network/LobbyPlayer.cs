/*
 * Spawns a networked lobby avatar for one Photon player and a separate UI object, and keeps both
 * in step with the owner's data. The shared locals playerId, avatarData, stampId, stampIdReq and
 * isShow are captured by two closures. The load closure reloads avatar parts, applies a changed
 * stamp and reveals the object. The update closure places the avatar at the lobby slot for its
 * owner and tells the UI which slot it is in. The owner writes its ID, three avatar part IDs and
 * the applied stamp through Photon serialization, and remote copies read them back, then run load
 * and update.
 */
using UnityGame.App.Action;
using System.Linq;
using UnityEngine;
using UnityGame.App.Presenter;
using UnityGame.App.Manager;
using UnityGame.Ad;
using UnityGame.Data;
using UnityGame.Core;
using UnityGame.Develop;
using UnityGame.Utility;
using UniRx;
using UniRx.Triggers;
using PhotonRx;

namespace UnityGame.App.Network
{
    public class LobbyPlayer : NetworkAction
    {
        [SerializeField] private DataLobby _DataLobby;
        [SerializeField] private DataAvatar _DataAvatar;
        [SerializeField] private DataStamp _DataStamp;
        [SerializeField] private GameObject _PrefabUI;
        [SerializeField] private Transform _Avatar;

        protected override void Awake()
        {
            // Stays 0 until the instantiation message or a serialized read supplies it; the stamp
            // step of load and all of update are skipped while it is not positive.
            var playerId = 0;

            this.OnPhotonInstantiateAsObservable()
                .Subscribe(x => { playerId = x.sender.ID; });

            base.Awake();

            var avatarData = new AvatarData();
            var avatar = new Presenter.Avatar(_DataAvatar, _Avatar, _DataLobby.Scale, "Avatar");

            var stampId = -1;
            var stampIdReq = -1;

            // Only the owning instance starts from the saved avatar; remote copies keep a fresh
            // AvatarData whose Ids are filled from the stream.
            if (SaveManager.Instance != null && IsMine)
            {
                avatarData = SaveManager.Instance.Game.Avatar;
            }

            var go = Instantiate(_PrefabUI);

            var ui = go.GetComponent<Presenter.LobbyPlayer>();
            
            var streamUpdateStamp = new ReactiveProperty<PrefabAvatar>();
            var isShow = false;

            ui.StreamUpdateStamp = streamUpdateStamp;

            UnityEngine.Events.UnityAction load = () =>
            {
                // On the owner, the sound effect plays once, when the Character part finishes
                // loading.
                avatar.Load(avatarData, false)
                    .Where(_ => IsMine)
                    .Where(x => x == AvatarParts.Character)
                    .First()
                    .Subscribe(_ =>
                    {
                        avatar.PlaySe();
                    });

                // Example: stampId -1 and stampIdReq 3 after a pick, so stampId becomes 3 and
                // prefab "Stamp/3" is pushed to the UI; a later load with the same request skips
                // this block.
                if (stampId != stampIdReq && playerId > 0)
                {
                    stampId = stampIdReq;
                    
                    // If no stamp has this number, stampId has still been updated, so the same
                    // request is not retried.
                    var stampData = _DataStamp.StampData.Where(x => x.No == stampId).FirstOrDefault();

                    if (stampData != null)
                    {
                        var prefabStamp = Resources.Load<GameObject>($"Stamp/{stampData.No}");
                        
                        streamUpdateStamp.Value = prefabStamp.GetComponent<PrefabAvatar>();
                        
                        avatar.PlaySe();
                    }
                }

                // isShow makes the children activate and the appear trigger fire only on the first
                // load.
                if (!isShow)
                {
                    isShow = true;
                
                    gameObject.SetActiveChild(true);
                    GetComponentInChildren<Animator>().SetTrigger("IsAppear");
                }
            };

            this.OnDestroyAsObservable()
                .Subscribe(_ =>
                {
                    avatar.Destroy();
                });

            // UI的に状態を更新したい際はStreamにactionを送る
            var streamUpdate = new Subject<int>();

            ui.StreamUpdate = streamUpdate;
            ui.Parent = transform;

            UnityEngine.Events.UnityAction update = () =>
            {
                if (playerId <= 0)
                {
                return;
                }

                // Slot index is OwnerID minus one, e.g. OwnerID 2 gives AvaterPos[1]; an
                // out-of-range slot leaves the position unchanged.
                var id = playerId.OwnerID() - 1;

                if (id < 0 || id >= _DataLobby.AvaterPos.Count())
                {
                return;
                }
                
                transform.position = _DataLobby.AvaterPos[id] * ScreenUtility.ScalingAspect();

                streamUpdate.OnNext(id);
            };

            // UIの破棄
            this.OnDestroyAsObservable()
                .Subscribe(_ =>
                {
                    Destroy(go);
                });

            // Joins, connects and disconnects can change owner IDs, so each one repositions the
            // avatar.
            this.OnPhotonPlayerConnectedAsObservable()
                .Subscribe(_ => { update(); })
                .AddTo(this);

            this.OnJoinedRoomAsObservable()
                .Subscribe(_ => { update(); })
                .AddTo(this);

            this.OnPhotonPlayerDisconnectedAsObservable()
                .Subscribe(_ => { update(); })
                .AddTo(this);

            // Completing the subject lets UI subscribers to StreamUpdate finish when this object
            // goes away.
            this.OnDestroyAsObservable()
                .Subscribe(_ => { streamUpdate.OnCompleted(); })
                .AddTo(this);

            // The read order must match the write order below: player ID, three avatar part IDs,
            // then the stamp.
            this.SerializeViewRead()
                .Subscribe(x =>
                {
                    playerId        = (int)x.ReceiveNext();
                    avatarData.Ids[0] = (int)x.ReceiveNext();
                    avatarData.Ids[1] = (int)x.ReceiveNext();
                    avatarData.Ids[2] = (int)x.ReceiveNext();
                    stampIdReq      = (int)x.ReceiveNext();

                    load();
                    update();
                });

            this.SerializeViewWrite()
                .Subscribe(x =>
                {
                    x.SendNext(playerId);
                    x.SendNext(avatarData.Ids[0]);
                    x.SendNext(avatarData.Ids[1]);
                    x.SendNext(avatarData.Ids[2]);
                    // Sends the applied stampId, not stampIdReq, so remote copies only get a stamp
                    // that passed the change check in load.
                    x.SendNext(stampId);
                });

            if (IsMine)
            {
                // Only the owner listens to the stamp picker, found under the "Lobby/Root" tagged
                // object, including inactive children.
                GameObject.FindWithTag("Lobby/Root").GetComponentInChildren<StampPresenter>(true).OnSelected()
                    .Subscribe(x =>
                    {
                        stampIdReq = x;
                        load();
                    })
                    .AddTo(this);
            }

            // Children stay hidden until the first load reveals them.
            gameObject.SetActiveChild(false);

            // Both closures are handed to NextFrameAction, update first, so the owner is placed
            // and shown without waiting for a network read.
            NextFrameAction(update);
            NextFrameAction(load);
        }
    }
}
