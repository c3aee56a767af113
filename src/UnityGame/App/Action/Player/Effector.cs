/*
 * Shows the star and skull status effects on every client, and glide effects and hit sparks. The
 * owner's Ability streams send an RPC to all clients, and each client's handler creates or
 * destroys the effect object. The star and skull handlers share the two instance variables, so
 * clearing one restores the white tint and avatar effect only when the other is absent. Glide
 * effects exist only on the owner and switch with movement direction.
 */
using UniRx;
using UnityEngine;
using UnityGame.App.Action.Collision;
using UnityGame.App.Manager;
using System.Collections.Generic;
using System.Linq;

namespace UnityGame.App.Action.Player
{
    public class Effector : NetworkAction, ICollisionReceiver
    {
        /// <summary>
        /// Sent as the first RPC argument; the second is the on/off flag.
        /// </summary>
        enum EventType
        {
            Star,
            Skull,
        }

        [SerializeField]
        GameObject _EffectStar;
        [SerializeField]
        GameObject _EffectSkull;
        [SerializeField]
        List<GameObject> _EffectGlide;

        /// <summary>
        /// しきい値
        /// </summary>
        const float Threshold = 0.1f;

        private void Start()
        {
            var ability = GetComponent<Ability>();

            // Hold the live effect instances; both RPC handlers read both variables.
            GameObject star = default;
            GameObject skull = default;
            var provider = GetComponent<Provider>();
            this.ReceiveRPCAsObservable()
                .Where(x => (EventType)x[0] == EventType.Star)
                .Select(x => (bool)x[1])
                .Subscribe(x =>
                {
                    // Any running effect is removed before a new one is shown, so repeated true
                    // values never stack instances. A false value only clears the effect; the
                    // skull's tint and hidden avatar effect stay while the skull is active.
                    if (star != null)
                    {
                        Destroy(star);
                        star = null;
                        if (skull == null)
                        {
                            GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y => y.color = Color.white);
                            provider.Avatar.SetActiveEffect(true);
                        }
                    }
                    if(x)
                    {
                        star = Instantiate(_EffectStar, transform);
                        provider.Avatar.SetActiveEffect(false);
                    }

                });
            this.ReceiveRPCAsObservable()
                .Where(x => (EventType)x[0] == EventType.Skull)
                .Select(x => (bool)x[1])
                .Subscribe(x =>
                {
                    if (skull != null)
                    {
                        Destroy(skull);
                        skull = null;
                        // The skull's purple tint is cleared as soon as the skull is removed, even
                        // while the star remains, since the star never tints.
                        GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y => y.color = Color.white);
                        if (star == null)
                            provider.Avatar.SetActiveEffect(true);
                    }
                    if(x)
                    {
                        skull = Instantiate(_EffectSkull, transform);
                        // Every child SpriteRenderer is tinted (0.5, 0, 1, 1) until the skull is
                        // cleared.
                        GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y => y.color = new Color(0.5f, 0, 1, 1));
                        provider.Avatar.SetActiveEffect(false);
                    }
                });

            // Only the owner sends. Because the target is All, the owner's own effect also goes
            // through the RPC handler above.
            ability.IsStar
                .Where(_ => IsMine)
                .Subscribe(x =>
                {
                    RPC(PhotonTargets.All, EventType.Star, x);
                });
            ability.IsSkull
                .Where(_ => IsMine)
                .Subscribe(x =>
                {
                    RPC(PhotonTargets.All, EventType.Skull, x);
                });

            if (IsMine)
            {
                var eftGlide = new List<GameObject>();
                var oldDir = Vector3.zero;
                // One child instance per prefab, all hidden at first. They are indexed 0 to 3 in
                // the same forward, back, right, left order as the facing checks.
                _EffectGlide.ForEach(x => 
                {
                    eftGlide.Add(Instantiate(x, transform));
                });
                eftGlide.ForEach(x => x?.SetActive(false));
                GetComponent<IMover>().OnSpeed().Subscribe(dir => 
                {
                    // A later zero vector hides every glide effect and shows none.
                    if (oldDir == dir)
                        return;

                    oldDir = dir;
                    eftGlide.ForEach(x => x?.SetActive(false));
                    if (dir.z > Threshold)
                        eftGlide[0]?.SetActive(true);
                    else if (dir.z < -Threshold)
                        eftGlide[1]?.SetActive(true);
                    else if (dir.x > Threshold)
                        eftGlide[2]?.SetActive(true);
                    else if (dir.x < -Threshold)
                        eftGlide[3]?.SetActive(true);
                });
            }

            // The avatar effect is hidden on death; only the star and skull handlers turn it back
            // on.
            provider.StreamDead.Subscribe(_ => 
            {
                provider.Avatar.SetActiveEffect(false);
            });
        }

        void ICollisionReceiver.OnHit(HitParam param)
        {
            // Hits with an ID of 0 or below show no effect.
            if (param.ID <= 0)
                return;
            // Places the effect 0.3 units behind the attacker along its own forward axis.
            var pos = param.Attacker.position + param.Attacker.rotation * new Vector3(0, 0, -0.3f);
            // The angle is the attacker's yaw plus 270 degrees in radians, so a yaw of 90 gives
            // 360 degrees, or 2π.
            EffectManager.Instance.Activate(EffectType.PlayerHit, pos, (param.Attacker.rotation.eulerAngles.y + 270) * Mathf.Deg2Rad, param.ID, OwnerID);
        }
    }
}
