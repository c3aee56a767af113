/*
 * Holds a player's hit points, from _Max down to zero, and publishes their fraction through
 * OnChangeRate. Only the owning client changes them: OnHit subtracts damage, and a Break cell of
 * the stage floor under the player sets them to zero. The network stream carries the value to the
 * other clients, which apply it through the same Set. At zero, OnDestroy fires once and the object
 * is destroyed.
 */
using System;
using UniRx;
using UnityEngine;
using UnityGame.App.Action.Collision;
using UnityGame.App.Action.Object;
using UnityGame.Data;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// The player's vitality: shells of others lower it, a broken floor ends it; at zero the player
    /// dies and is removed.
    /// </summary>
    public class Life : NetworkAction, IVitality, ICollisionReceiver
    {
        [SerializeField]
        int _Max = 100;

        readonly ReactiveProperty<float> _Rate = new ReactiveProperty<float>(1f);
        readonly Subject<Unit> _Destroy = new Subject<Unit>();
        int _Value;
        Stage _Stage;

        /// <summary>
        /// The slot of the last player whose shell hit this one.
        /// </summary>
        public int LastAttacker { get; private set; }

        public IObservable<float> OnChangeRate() => _Rate;

        IObservable<Unit> IVitality.OnDestroy() => _Destroy;

        protected override void Awake()
        {
            base.Awake();
            _Value = _Max;
            SerializeViewWrite().Subscribe(x => x.SendNext(_Value));
            SerializeViewRead().Subscribe(x => Set((int)x.ReceiveNext()));
        }

        void Start()
        {
            _Stage = GameObject.FindWithTag("Stage")?.GetComponent<Stage>();
        }

        void Update()
        {
            // Flooring x and z gives the cell, because Stage places cell (x, y) at (x, 0, y).
            if (IsMine && _Stage && _Stage.Floor.GetNo(Mathf.FloorToInt(transform.position.x), Mathf.FloorToInt(transform.position.z)) == FloorData.FloorNo.Break) Set(0);
        }

        void ICollisionReceiver.OnHit(HitParam param)
        {
            // Recorded on every client because Judge reads it to credit kills. Only the owner
            // applies the damage.
            LastAttacker = param.ID;
            if (!IsMine) return;
            Set(_Value - param.Damage);
        }

        void Set(int value)
        {
            if (_Value <= 0) return;
            _Value = Mathf.Max(value, 0);
            _Rate.Value = (float)_Value / _Max;
            if (_Value > 0) return;
            _Destroy.OnNext(Unit.Default);
            if (PhotonNetwork.inRoom && IsMine) PhotonNetwork.Destroy(gameObject);
            else Destroy(gameObject);
        }
    }
}
