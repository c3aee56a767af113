using System;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// Fires shells.
    /// </summary>
    public interface IShooter
    {
        /// <summary>
        /// The direction of each shot.
        /// </summary>
        IObservable<Vector3> OnShot();
    }
}
