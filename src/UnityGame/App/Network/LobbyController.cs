using System;
using System.Linq;
using ExitGames.Client.Photon;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Network
{
    /// <summary>
    /// Runs the lobby room: leaving by the back button, and the start of the battle once the room
    /// is full, or once the wait is over with two or more players.
    /// </summary>
    public class LobbyController : MonoBehaviour, IObservableEx<LobbyEvent>
    {
        const string KeyStage = "Stage", KeyDesign = "Design";

        [SerializeField]
        Button _BtnBack;

        [SerializeField]
        DataStage _DataStage;

        /// <summary>
        /// Seconds the room waits for more players.
        /// </summary>
        [SerializeField]
        float _WaitSec = 20f;

        /// <summary>
        /// The scene the battle is played in.
        /// </summary>
        [SerializeField]
        string _BattleScene = "Battle";

        readonly Subject<LobbyEvent> _Stream = new Subject<LobbyEvent>();
        float _Wait;
        bool _IsStarted;

        IObservable<LobbyEvent> IObservableEx<LobbyEvent>.OnStream() => _Stream;

        void Start()
        {
            _BtnBack.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => !_IsStarted)
                .Subscribe(_ => _Stream.OnNext(LobbyEvent.Leave));
        }

        void Update()
        {
            if (_IsStarted || !PhotonNetwork.inRoom || !PhotonNetwork.isMasterClient) return;
            _Wait += Time.deltaTime;
            var count = PhotonNetwork.room.PlayerCount;
            if (count >= App.Define.PlayerMax || (_Wait >= _WaitSec && count >= 2)) StartBattle();
        }

        /// <summary>
        /// The master closes the room, puts the stage into it and loads the battle for everybody.
        /// </summary>
        void StartBattle()
        {
            _IsStarted = true;
            var room = PhotonNetwork.room;
            room.IsOpen = false;
            var stageId = Config.StageId;
            var designId = Config.DesignId;
            if (Config.IsRank())
            {
                var stages = _DataStage.StageData.Where(x => x.Matching.Class.Contains(Config.MatchingClass)).ToList();
                var stage = stages[UnityEngine.Random.Range(0, stages.Count)];
                stageId = stage.No;
                designId = (int)stage.LocalBattle.Design;
            }
            room.SetCustomProperties(new Hashtable { [KeyStage] = stageId, [KeyDesign] = designId });
            PhotonNetwork.LoadLevel(_BattleScene);
        }

        /// <summary>
        /// Every client takes the stage from the room.
        /// </summary>
        void OnPhotonCustomRoomPropertiesChanged(Hashtable changed)
        {
            if (changed[KeyStage] is int stage) Config.StageId = stage;
            if (changed[KeyDesign] is int design) Config.DesignId = design;
            _IsStarted = true;
        }
    }
}
