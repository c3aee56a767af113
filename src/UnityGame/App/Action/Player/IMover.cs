using System;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// Moves the player.
    /// </summary>
    public interface IMover
    {
        /// <summary>
        /// The move vector.
        /// </summary>
        IObservable<Vector3> OnSpeed();
    }
}
