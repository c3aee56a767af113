/*
 * Spawns the local player at the stage's start point, then synchronizes the match start across
 * clients. The master keeps a ready flag per player in syncReady. A slot is set when that player
 * sends Loaded after its fade-in, or when that player disconnects first. Once every flag is true,
 * the master broadcasts Ready with a start time CountdownSec ahead. Each client takes the first
 * Ready, or falls back to its own clock after TimeoutSec. It stores the start time in
 * _StreamStartTime, which OnStream exposes.
 */
using UnityGame.App.Action;
using System;
using System.Linq;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Develop;
using UnityGame.Utility;
using UniRx;
using UniRx.Triggers;
using PhotonRx;

namespace UnityGame.App.Network
{
    public class Standby : NetworkAction, IObservableEx<float>
    {
        private enum Event
        {
            Loaded = 0,
            Ready = 1,
        }
        
        private const float CountdownSec = 4.0f;
        private const float TimeoutSec = 10.0f;

        [SerializeField] private DataStage _DataStage;

        /// <summary>
        /// -1 means the start time is not decided yet.
        /// </summary>
        private ReactiveProperty<float> _StreamStartTime {get;} = new ReactiveProperty<float>(-1);

        protected override bool _IsClientDisable => true;

        private void Start()
        {
            var stage = _DataStage.StageData.FirstOrDefault(x => x.No == Config.StageId);

            PhotonNetwork.automaticallySyncScene = false;

            if (PhotonNetwork.inRoom)
            {
                // ID is 1-based here, so ID 1 uses StartSet[0].
                var set = stage.StartSet[ID - 1];
                var obj = PhotonNetwork.Instantiate("Player", set.Pos, Quaternion.identity, 0);

                obj.GetComponent<Provider>().Rotation = set.Rot;
            }
            else
            {
                // Offline, the loop runs once, so only the first start set gets a player.
                for (var i = 0; i < 1; i++)
                {
                    var set = stage.StartSet[i];
                    var go = Instantiate(Resources.Load<GameObject>("Player"), set.Pos, Quaternion.identity);

                    go.GetComponent<Provider>().Rotation = set.Rot;
                }
            }

            var syncReady = new bool[PlayerCount];
            // Disconnects map a player to its 1-based position in this sorted ID list, captured at
            // start. Example: with IDs [1,4,7], ID 4 leaving gives slot 2; an unknown ID gives
            // IndexOf -1, then 0, which the filter drops.
            var playerList = PhotonNetwork.playerList.OrderBy(x => x.ID).Select(x => x.ID).ToArray();
            var canceller = new SingleAssignmentDisposable();
            var streamDisconnect = this.OnPhotonPlayerDisconnectedAsObservable()
                .Where(_ => IsMaster)
                .Select(x => Array.IndexOf(playerList, x.ID) + 1)
                .Where(id => id > 0 && id <= syncReady.Length && !syncReady[id - 1]);

            // The master checks every frame and sends Ready on each frame once all flags are true,
            // until the Ready handler disposes this subscription.
            canceller.Disposable = this.UpdateAsObservable()
                .Where(_ => IsMaster)
                .Subscribe(_ =>
                {
                    if (syncReady.Any(x => !x))
                    {
                        return;
                    }

                    // Example: at time 10 the start is 14; the value wraps into the range 0 to
                    // uint.MaxValue/1000.
                    var time = Mathf.Repeat(PhotonUtility.Time + CountdownSec, uint.MaxValue / 1000f);

                    RPC(PhotonTargets.All, Event.Ready, time);
                });

            // ロードの完了を受け取る
            ReceiveRPCAsObservable()
                .Where(_ => IsMaster)
                .Where(x => (Event)x[0] == Event.Loaded).Select(x => (int)x[1])
                .Where(id => id > 0 && id <= syncReady.Length)
                .Merge(streamDisconnect)
                .Subscribe(id =>
                {
                    syncReady[id - 1] = true;
                });

            // マスタークライアントからの通知を受け取る
            ReceiveRPCAsObservable()
                .Where(x => (Event)x[0] == Event.Ready)
                .First()
                .Timeout(TimeSpan.FromSeconds(TimeoutSec))
                .Select(x => (float)x[1])
                .Subscribe(x =>
                {
                    canceller.Dispose();

                    _StreamStartTime.Value = x;
                },
                    _ =>
                    {
                        canceller.Dispose();

                        _StreamStartTime.Value = PhotonUtility.Time + CountdownSec;
                    });

            this.SerializeViewWrite()
                .Subscribe(x =>
                {
                    // Flags are written in index order; the read below expects the same count.
                    syncReady.ToList().ForEach(ready => { x.SendNext(ready); });
                });

            this.SerializeViewRead()
                .Subscribe(x =>
                {
                    for (var i = 0; i < syncReady.Length; i++)
                    {
                        syncReady[i] = (bool)x.ReceiveNext();
                    }
                });

            UnityEngine.Events.UnityAction complete = () =>
            {
                // Runs after the fade-in finishes, telling the master this client's slot is
                // loaded.
                RPC(PhotonTargets.MasterClient, Event.Loaded, ID);
            };

            FadeManager.Instance.WhiteIn(1, complete);

            // 誰かが切断した際
            this.OnPhotonPlayerDisconnectedAsObservable()
                .Subscribe(x => { UnityGame.Develop.Logger.Log($"{x.NickName} is left."); });

            // 切断された際
            this.OnDisconnectedFromPhotonAsObservable()
                .Subscribe(_ => { UnityGame.Develop.Logger.Log("disconected."); });
        }

        IObservable<float> IObservableEx<float>.OnStream()
        {
            return _StreamStartTime;
        }
    }
}
