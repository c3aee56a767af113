/*
 * Fires shells from the player on touch-up or long-tap input while play is active. A local
 * isPlaying flag is set by the play stream and cleared by the stop stream. A last-shot time
 * enforces the ability's shell interval. Each shot spawns a networked "Shell", passes it
 * direction, owner ID, life and damage, then reports the direction to OnShot subscribers.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.App.Action.Shell;
using UnityGame.Touch;

namespace UnityGame.App.Action.Player
{

public class Shooter : NetworkAction, IShooter
{
    protected override bool _IsClientDisable { get { return true; } }

    private Subject<Vector3> _StreamTap;


	private void Start()
	{
        bool isPlaying = false;

        GetComponent<IPlay>().OnPlay().Subscribe(_ =>
        {
            isPlaying = true;
        }).AddTo(this);

        GetComponent<IStop>().OnStop().Subscribe(_ =>
        {
            isPlaying = false;
        }).AddTo(this);

        Ability ability = GetComponent<Ability>();
        Provider provider = GetComponent<Provider>();

        // Starts at zero, so the first shot is allowed only once Time.time reaches ShellInterval.
        float time = 0f;

		var touch = GetComponent<IObservableTouchUp>();
		// Without a touch source no input pipeline is built, though the play and stop
		// subscriptions above stay active.
		if (null == touch) return;

        touch.OnTouchUp()
			.Merge(GetComponent<IObservableLongTap>()?.OnLongTap())
			.Where(_ => isPlaying)
			.Where(_ => Time.time - time >= ability.ShellInterval)
			.Subscribe(_ =>
			{
                time = Time.time;

                var pos = transform.position + new Vector3(0f, 0.3f, 0.15f);

                Instantiate("Shell", pos, provider.Rotation, go =>
                {
                    go.GetComponent<Shell.Shell>().SetParam(new Shell.Shell.Param
                    {
                        Dir = provider.Direction,
                        ID = ID,
                        Life = ability.ShellLife,
                        Damage = ability.Damage,
                    });
                });

                // Reaches listeners only after OnShot has created the subject; earlier shots go
                // unreported.
                _StreamTap?.OnNext(provider.Direction);
            });
	}


	IObservable<Vector3> IShooter.OnShot()
	{
		return _StreamTap ?? (_StreamTap = new Subject<Vector3>());
	}

}

}
