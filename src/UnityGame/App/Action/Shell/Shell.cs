using UniRx;
using UnityEngine;
using UnityGame.App.Action.Collision;

namespace UnityGame.App.Action.Shell
{
    /// <summary>
    /// A shot: flies straight for its life and hits what it meets, but not its shooter. Its copies
    /// get its param from it.
    /// </summary>
    public class Shell : NetworkAction
    {
        /// <summary>
        /// What the shooter gives the shell.
        /// </summary>
        public class Param
        {
            public Vector3 Dir;
            /// <summary>The shooter's slot.</summary>
            public int ID;
            /// <summary>Seconds of flight.</summary>
            public float Life;
            public int Damage;
        }

        #region Define Field
        /// <summary>Units per second.</summary>
        [SerializeField]
        private float _Speed = 6f;

        private Param _Param;
        private float _Time;
        #endregion

        public void SetParam(Param p)
        {
            _Param = p;
            RPC(PhotonTargets.Others, p.Dir, p.ID, p.Life, p.Damage);
        }

        /// <summary>
        /// Gone here, and on the other clients when it is this client's.
        /// </summary>
        void Spend()
        {
            if (PhotonNetwork.inRoom && IsMine) PhotonNetwork.Destroy(gameObject);
            else Destroy(gameObject);
        }

        #region MonoBehaviour Event
        protected override void Awake()
        {
            base.Awake();
            ReceiveRPCAsObservable().Subscribe(x => _Param = new Param { Dir = (Vector3)x[0], ID = (int)x[1], Life = (float)x[2], Damage = (int)x[3] });
        }

        private void Update()
        {
            if (_Param == null) return;
            transform.position += _Param.Dir * _Speed * Time.deltaTime;
            _Time += Time.deltaTime;
            if (_Time >= _Param.Life) Spend();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (_Param == null) return;
            if (other.GetComponent<NetworkAction>()?.ID == _Param.ID) return;

            var receivers = other.GetComponents<ICollisionReceiver>();
            if (receivers.Length > 0)
            {
                var hit = new HitParam { ID = _Param.ID, Attacker = transform, Damage = _Param.Damage };
                foreach (var receiver in receivers) receiver.OnHit(hit);
            }
            // Solid things that take no hits, such as fixed blocks, stop it too.
            else if (other.isTrigger) return;

            // Spent: later overlaps in this frame do nothing.
            _Param = null;
            Spend();
        }
        #endregion
    }
}
