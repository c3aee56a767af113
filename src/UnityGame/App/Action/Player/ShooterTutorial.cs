/*
 * Tutorial version of the shooter: firing is gated by the parent Tutorial's boolean shot stream
 * instead of play and stop events. Interval, shell life and damage come from the initial values in
 * the serialized ability data rather than a live Ability component. Shots otherwise follow the
 * same touch-up or long-tap path and report their direction through OnShot.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.Data;

using UnityGame.App.Scene;
using UnityGame.App.Action.Shell;

using UnityGame.Touch;

namespace UnityGame.App.Action.Player
{

public class ShooterTutorial : NetworkAction, IShooter
{
    protected override bool _IsClientDisable { get { return true; } }

    [SerializeField]
    private DataAbility _DataAbility;

    private Subject<Vector3> _StreamTap;


	private void Start()
	{
        bool isPlaying = false;

        GetComponentInParent<Tutorial>()
            .OnShot()
            .Subscribe(x =>
        {
            isPlaying = x;
        }).AddTo(this);

        Provider provider = GetComponent<Provider>();

        float time = 0f;

		// Each value is the Init of the first powerup entry of that type; the ShellNumUp entry
		// supplies the seconds between shots.
		float interval = _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type== ItemType.ShellNumUp).Init;
        float life = _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type== ItemType.ShellLifeUp).Init;
        float damage = _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type== ItemType.AttackUp).Init;

		var touch = GetComponent<IObservableTouchUp>();
		if (null == touch) return;

        touch.OnTouchUp()
			.Merge(GetComponent<IObservableLongTap>()?.OnLongTap())
			.Where(_ => isPlaying)
			.Where(_ => Time.time - time >= interval)
			.Subscribe(_ =>
			{
                time = Time.time;
                // The offset is rotated by the facing, so after a 90-degree turn about Y, (0, 0.3,
                // 0.2) becomes (0.2, 0.3, 0) from the weapon.
                var pos = provider.Avatar.Weapon.transform.position + provider.Rotation * new Vector3(0f, 0.3f, 0.2f);

                Instantiate("Shell", pos, provider.Rotation, go =>
                {
                    // Damage is truncated to int, so an Init of 2.9 deals 2.
                    go.GetComponent<Shell.Shell>().SetParam(new Shell.Shell.Param
                    {
                        Dir = provider.Direction,
                        ID = ID,
                        Life = life,
                        Damage = (int)damage,
                    });
                });

                _StreamTap?.OnNext(provider.Direction);
            });
	}


	IObservable<Vector3> IShooter.OnShot()
	{
		return _StreamTap ?? (_StreamTap = new Subject<Vector3>());
	}

}

}
