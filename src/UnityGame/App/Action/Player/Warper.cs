/*
 * Teleports the owned player between linked warp points. Entering a warp's trigger moves the
 * player beside its destination, emits the destination's valid direction to OnChanger listeners,
 * sends the new position to other clients and optionally plays a sound. The destination is
 * remembered so that arriving inside its trigger does not warp back; leaving that trigger clears
 * it. Remote copies only apply positions received by RPC.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;

using UnityGame.App.Action.Object;
using UnityGame.App.Manager;

namespace UnityGame.App.Action.Player
{

public class Warper : NetworkAction, IChanger
{
    [SerializeField]
    bool _IsSe = true;

    Subject<Vector3> _StreamChange;


	private void Start()
	{
		Warp warp = null;

        this.OnTriggerEnterAsObservable()
            .Where(_ => IsMine)
            .Where(x => x.attachedRigidbody)
            .Select(x => x.attachedRigidbody.GetComponent<Warp>())
			.Where(x => x)
			.Where(x => x != warp)
			.Subscribe(x =>
        {
            warp = x.GetWarpTo();
			if (warp)
			{
				// Height is kept; only x and z move, each half a unit past the destination's
				// position.
				transform.SetPositionX(warp.transform.position.x + 0.5f);
				transform.SetPositionZ(warp.transform.position.z + 0.5f);

				var dir = warp.GetValidDir();
				if (dir.HasValue) _StreamChange?.OnNext(dir.Value);

	            RPC(PhotonTargets.Others, transform.position);

				if (_IsSe) SoundManager.Instance?.PlaySe(SoundManager.Se.Warp);
			}
        });


        this.OnTriggerExitAsObservable()
            .Where(x => IsMine)
			.Where(x => warp)
            .Where(x => x.attachedRigidbody)
            .Select(x => x.attachedRigidbody.GetComponent<Warp>())
			.Where(x => x == warp)
			.Subscribe(_ =>
        {
            warp = null;
        });


		ReceiveRPCAsObservable()
            .Select(x => (Vector3)x[0])
            .Subscribe(x =>
            {
                transform.position = x;
            });
	}


	IObservable<Vector3> IChanger.OnChanger()
	{
		return _StreamChange ?? (_StreamChange = new Subject<Vector3>());
	}

}

}
