/*
 * Plays a looping idle animation chosen by the stage design id. The animation starts after
 * `delaySec` and repeats every `interval` seconds through ActionBase's DelayAction and
 * IntervalAction. Snow gives a vertical squash bounce, Jungle a sway around Y, and Desert a bob
 * along local Z. Any other design id loops a no-op every 1 second.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGame.Utility;
using UnityGame.App.Network;

namespace UnityGame.App.Action.Presenter
{
    /// <summary>
    /// 背景を動かす処理
    /// </summary>
    public class StageObject : ActionBase
    {
        #region MonoBehaviour Event
        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // Default no-op, so unmatched design ids still run the loop without moving anything.
            var act = (UnityEngine.Events.UnityAction)(Utility.Utility.Nothing);
            var interval = 1f;
            var delaySec = 0f;
            switch (Config.DesignId)
            {
                case (int)StageDesign.Snow:
                    {
                        // 間隔
                        interval = 2.0f;
                        // 実行開始遅延
                        delaySec = Random.Range(0f, interval);
                        act = () =>
                        {
                            // The base scale is read on every run, so the bounce returns to
                            // whatever Y scale the object had when that run began. It takes 0.2s
                            // of the 2s interval.
                            var defaultScaleY = this.transform.localScale.y;
                            LeanTween.scaleY(this.gameObject, defaultScaleY + 0.1f, 0.1f).setOnComplete(() =>
                            {
                                LeanTween.scaleY(this.gameObject, defaultScaleY, 0.1f);
                            });
                        };
                    }
                    break;
                case (int)StageDesign.Jungle:
                    {
                        interval = 3.0f;
                        act = () =>
                        {
                            var defaultAngleY = this.transform.rotation.eulerAngles.y;
                            // Rotates 5 degrees past the current Y angle and back, ping-ponging
                            // with a loop count of 2 and 0.3s per leg.
                            LeanTween.rotateY(this.gameObject, defaultAngleY + 5.0f, 0.3f).setLoopPingPong(2);
                        };
                    }
                    break;
                case (int)StageDesign.Desert:
                    {
                        interval = 2.0f;
                        act = () =>
                        {
                            var defaultZ = this.transform.localPosition.z;
                            // First ping-pongs 0.025 forward in Z with a loop count of 2. When
                            // that finishes, it ping-pongs 0.05 once.
                            LeanTween.moveLocalZ(this.gameObject, defaultZ + 0.025f, 0.2f).setLoopPingPong(2).setOnComplete(() =>
                            {
                                LeanTween.moveLocalZ(this.gameObject, defaultZ + 0.05f, 0.2f).setLoopPingPong(1);
                            });
                        };
                    }
                    break;

            }
            DelayAction(delaySec, () => { IntervalAction(interval, act); });
        }
        #endregion
    }
}
