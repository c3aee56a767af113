using System;
using UniRx;

namespace UnityGame.App.Action
{
    /// <summary>
    /// The player's vitality.
    /// </summary>
    public interface IVitality
    {
        /// <summary>
        /// The rate left, from 1 to 0.
        /// </summary>
        IObservable<float> OnChangeRate();

        /// <summary>
        /// Fires when the player is gone.
        /// </summary>
        IObservable<Unit> OnDestroy();
    }
}
