using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// When the player plays: from the countdown's start until it dies or the match ends.
    /// </summary>
    public class PlayState : MonoBehaviour, IPlay, IStop
    {
        IObservable<bool> IPlay.OnPlay() =>
            FindObjectsOfType<MonoBehaviour>().OfType<IPlay>().First(x => x != (IPlay)this).OnPlay().Where(x => x).First();

        IObservable<Unit> IStop.OnStop()
        {
            var dead = GetComponent<Provider>().StreamDead;
            var judge = GameObject.FindGameObjectWithTag("Judge")?.GetComponent<Network.Judge>();
            return judge ? dead.Merge(judge.StreamExit) : dead;
        }
    }
}
