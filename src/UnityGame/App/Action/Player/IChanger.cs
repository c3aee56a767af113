using System;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// Turns the player.
    /// </summary>
    public interface IChanger
    {
        /// <summary>
        /// The new heading, after a warp.
        /// </summary>
        IObservable<Vector3> OnChanger();
    }
}
