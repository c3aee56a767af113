using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityGame.App.Action.Object;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// Moves the player cell by cell over the floor in the direction the pointer is dragged, while
    /// it plays (in the tutorial: in the directions the tutorial allows); it stops before a cell
    /// that can't be entered, and finishes its step on release. Out of a warp it steps to the
    /// heading the warp gives.
    /// </summary>
    public class Mover : NetworkAction, IMover
    {
        /// <summary>
        /// Cells a second.
        /// </summary>
        [SerializeField]
        float _Speed = 3f;

        /// <summary>
        /// Pixels the pointer must be dragged to give a direction.
        /// </summary>
        [SerializeField]
        float _DragPixels = 10f;

        readonly ReactiveProperty<Vector3> _StreamSpeed = new ReactiveProperty<Vector3>();
        Vector3 _Dir;
        Vector3? _Target;
        Vector3 _PressPos;
        bool _IsPlaying;
        Stage _Stage;
        HashSet<Vector3> _Allowed;

        protected override bool _IsClientDisable => true;

        public IObservable<Vector3> OnSpeed() => _StreamSpeed;

        /// <summary>
        /// Copies stay disabled, so they take the owner's position from here.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            SerializeViewWrite().Subscribe(x => x.SendNext(transform.position));
            SerializeViewRead().Subscribe(x => transform.position = (Vector3)x.ReceiveNext());
        }

        void Start()
        {
            _Stage = GameObject.FindWithTag("Stage")?.GetComponent<Stage>();
            GetComponent<IPlay>()?.OnPlay().Subscribe(_ => _IsPlaying = true).AddTo(this);
            GetComponent<IStop>()?.OnStop().Subscribe(_ => _IsPlaying = false).AddTo(this);
            var tutorial = GetComponentInParent<Scene.Tutorial>();
            if (tutorial)
            {
                _IsPlaying = true;
                _Allowed = new HashSet<Vector3>();
                tutorial.OnMove().Subscribe(x =>
                {
                    if (x == Scene.TutorialMove.Stop) _Allowed.Clear();
                    else _Allowed.Add(x == Scene.TutorialMove.Up ? Vector3.forward : x == Scene.TutorialMove.Right ? Vector3.right : Vector3.left);
                }).AddTo(this);
            }
            GetComponent<IChanger>()?.OnChanger().Subscribe(x =>
            {
                _Dir = x;
                _Target = CanEnter(transform.position + x) ? transform.position + x : null;
            }).AddTo(this);
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0)) _PressPos = Input.mousePosition;
            var drag = Input.mousePosition - _PressPos;
            if (Input.GetMouseButton(0) && drag.magnitude > _DragPixels)
                _Dir = Mathf.Abs(drag.x) > Mathf.Abs(drag.y) ? new Vector3(Mathf.Sign(drag.x), 0, 0) : new Vector3(0, 0, Mathf.Sign(drag.y));
            else if (!Input.GetMouseButton(0) && _Target == null) _Dir = Vector3.zero;
            if (!_IsPlaying || (_Allowed != null && !_Allowed.Contains(_Dir))) _Dir = Vector3.zero;
            if (_Target == null && _Dir != Vector3.zero && CanEnter(transform.position + _Dir)) _Target = transform.position + _Dir;
            if (_Target == null)
            {
                _StreamSpeed.Value = Vector3.zero;
                return;
            }
            var to = _Target.Value - transform.position;
            var step = _Speed * Time.deltaTime;
            transform.position = to.magnitude <= step ? _Target.Value : transform.position + to.normalized * step;
            _StreamSpeed.Value = to.normalized * _Speed;
            if (transform.position == _Target.Value) _Target = null;
        }

        bool CanEnter(Vector3 pos)
        {
            int x = Mathf.FloorToInt(pos.x), y = Mathf.FloorToInt(pos.z);
            return !_Stage || (_Stage.Floor.IsValid(x, y) && !_Stage.GetBlock(x, y));
        }
    }
}
