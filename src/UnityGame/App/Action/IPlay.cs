using System;

namespace UnityGame.App.Action
{
    /// <summary>
    /// Tells when play starts.
    /// </summary>
    public interface IPlay
    {
        IObservable<bool> OnPlay();
    }
}
