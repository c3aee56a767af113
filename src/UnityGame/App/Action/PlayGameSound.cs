/*
 * Chooses the battle music from the current stage design when the object starts, and asks the
 * sound manager to play it.
 */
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
        // Designs without a case keep the default Battle track.
        switch (Config.DesignId)
        {
            case (int)StageDesign.Snow: bgm = SoundManager.Bgm.Battle; break;
            case (int)StageDesign.Jungle: bgm = SoundManager.Bgm.Battle2; break;
            case (int)StageDesign.Desert: bgm = SoundManager.Bgm.Battle3; break;
        }
        // With no sound manager instance the call is skipped and no music starts.
        SoundManager.Instance?.PlayBgm(bgm);
    }
}

}
