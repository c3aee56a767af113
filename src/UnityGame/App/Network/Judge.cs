/*
 * Decides each client's placing. Start keeps the IDs still standing and, every frame until
 * decided, finds each player's object by the tag "Player" plus its slot. A player whose Life was
 * seen before and is now gone counts as dead, and the local player's own death emits Lose with its
 * rank. The match ends at the clock's end time, ranking survivors by Life rate, or when survivors
 * fall to one (zero when alone). Then StreamExit fires once and the checks stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using PhotonRx;
using UnityGame.App.Action;
using UnityGame.App.Action.Player;
using UnityGame.Utility;

namespace UnityGame.App.Network
{
    /// <summary>
    /// Decides the match: the local player loses when it dies and wins as the last one standing;
    /// at the end time the players still standing are placed by their vitality.
    /// </summary>
    public class Judge : MonoBehaviour
    {
        public enum Event { Win, Lose }

        /// <summary>
        /// The clock, which streams the end time.
        /// </summary>
        [SerializeField]
        GameObject _GameTime;

        readonly Subject<Event> _StreamEvent = new Subject<Event>();
        readonly Subject<int> _StreamRank = new Subject<int>();
        readonly Subject<Unit> _StreamExit = new Subject<Unit>();

        public IObservable<Event> StreamEvent => _StreamEvent;
        public IObservable<int> StreamRank => _StreamRank;
        public IObservable<Unit> StreamExit => _StreamExit;

        void Start()
        {
            var players = PhotonNetwork.playerList.Select(x => x.ID).ToList();
            var slots = players.ToDictionary(x => x, x => x.OwnerID());
            BattleLog.PlayerNum = players.Count;
            // A player counts as dead only after its object was seen once, so objects not yet
            // spawned end no one.
            var seen = new Dictionary<int, Life>();
            var decided = false;
            var endTime = float.MaxValue;
            _GameTime.GetComponent<IObservableEx<float>>().OnStream().Subscribe(x => endTime = x);

            Action<Event, int> place = (ev, rank) =>
            {
                _StreamEvent.OnNext(ev);
                _StreamRank.OnNext(rank);
            };
            Action<int> dead = id =>
            {
                players.Remove(id);
                // Rank is the survivor count plus one: of 4 players, the first to die is 4th.
                if (id == PhotonNetwork.player.ID) place(Event.Lose, players.Count + 1);
                else if (seen[id].LastAttacker == PhotonUtility.MyID) BattleLog.Kill++;
            };
            // A player who leaves is dropped without a rank or a kill.
            this.OnPhotonPlayerDisconnectedAsObservable().Subscribe(x => players.Remove(x.ID));

            this.UpdateAsObservable().Where(_ => !decided).Subscribe(_ =>
            {
                // Iterates a copy, because dead removes entries from players.
                foreach (var id in players.ToList())
                {
                    var obj = GameObject.FindGameObjectWithTag("Player" + slots[id]);
                    if (obj) seen[id] = obj.GetComponent<Life>();
                    else if (seen.ContainsKey(id)) dead(id);
                }
                var me = players.Contains(PhotonNetwork.player.ID);
                if (PhotonUtility.Time >= endTime)
                {
                    // Only strictly higher rates rank above, so ties share a place. With rates of
                    // 0.8 for this player and 0.9 and 0.8 for the others, this player ranks 2.
                    var rank = 1 + players.Count(x => Rate(x, seen) > Rate(PhotonNetwork.player.ID, seen));
                    if (me) place(rank == 1 ? Event.Win : Event.Lose, rank);
                }
                else if (players.Count > (BattleLog.PlayerNum > 1 ? 1 : 0)) return;
                else if (me) place(Event.Win, 1);
                decided = true;
                _StreamExit.OnNext(Unit.Default);
            });
        }

        /// <summary>
        /// The vitality left; full for a player with no object here.
        /// </summary>
        static float Rate(int id, Dictionary<int, Life> seen)
        {
            float rate = 1;
            // ReactiveProperty hands over its current value on subscribe, so rate is set before
            // returning. A missing or destroyed Life counts as full.
            if (seen.TryGetValue(id, out var life) && life) life.OnChangeRate().First().Subscribe(x => rate = x);
            return rate;
        }
    }
}
