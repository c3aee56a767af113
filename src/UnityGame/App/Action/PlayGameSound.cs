using UnityEngine;

using UnityGame.App.Network;
using UnityGame.App.Manager;

namespace UnityGame.App.Action
{

public class PlayGameSound : MonoBehaviour
{
    private void Start()
    {
        SoundManager.Bgm bgm = SoundManager.Bgm.Battle;
        // Design ids other than 0, 1 or 2 keep the default Battle track.
        switch (Config.DesignId)
        {
            case 0: bgm = SoundManager.Bgm.Battle; break;
            case 1: bgm = SoundManager.Bgm.Battle2; break;
            case 2: bgm = SoundManager.Bgm.Battle3; break;
        }
        SoundManager.Instance?.PlayBgm(bgm);
    }
}

}
