using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// The player's shooting power, from the ability data.
    /// </summary>
    public class Ability : MonoBehaviour
    {
        [SerializeField]
        DataAbility _DataAbility;

        /// <summary>
        /// The highest level of an item type.
        /// </summary>
        [SerializeField]
        int _MaxLevel = 3;

        float Init(ItemType type) => _DataAbility.AbilityPowerup.First(x => x.Type == type).Init;

        /// <summary>
        /// The least seconds between shots.
        /// </summary>
        public float ShellInterval => Init(ItemType.ShellNumUp);

        public float ShellLife => Init(ItemType.ShellLifeUp);

        public int Damage => (int)Init(ItemType.AttackUp);

        public ReactiveProperty<bool> IsStar { get; } = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> IsSkull { get; } = new ReactiveProperty<bool>();

        /// <summary>
        /// The level of the item type, and the highest; every type starts at level 1.
        /// </summary>
        public Param2<int, int> GetHudData(ItemType type) => new Param2<int, int>(1, _MaxLevel);
    }
}
