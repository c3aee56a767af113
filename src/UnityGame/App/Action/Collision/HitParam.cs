using UnityEngine;

namespace UnityGame.App.Action.Collision
{
    /// <summary>
    /// A hit.
    /// </summary>
    public class HitParam
    {
        /// <summary>
        /// The attacker's slot; 0 or less gives no effect.
        /// </summary>
        public int ID;
        public Transform Attacker;
        public int Damage;
    }
}
