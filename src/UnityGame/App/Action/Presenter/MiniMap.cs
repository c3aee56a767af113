/*
 * Shows either the map button or the close button, and swaps them with a shrink-out then pop-in
 * animation when one is pressed. The visible state is read from and written to the `IsShowMap`
 * flag of the save config. Pressing the map button hides the map and stores false. Pressing the
 * close button stores true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

namespace UnityGame.App.Action.Presenter
{
    /// <summary>
    /// ミニマップ処理
    /// </summary>
    public class MiniMap : MonoBehaviour
    {
        #region Define Field
        /// <summary>マップボタン.</summary>
        [SerializeField]
        private Button _BtnMap = null;

        /// <summary>閉じるボタン.</summary>
        [SerializeField]
        private Button _BtnClose = null;
        #endregion

        #region MonoBehaviour Event
        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // Takes the outgoing button first and the incoming button second. Running tweens on
            // both are cancelled so a new swap does not fight a half-finished one. Both buttons
            // stay non-interactable until the incoming one appears. Timing: the outgoing button
            // grows to 1.1 in 0.1s and shrinks to 0.01 in 0.2s. The incoming button then grows
            // from 0.01 to 1.1 in 0.2s and settles to 1 in 0.1s, 0.6s in all.
            var anim = new UnityEngine.Events.UnityAction<Button, Button>((btn0, btn1) =>
            {
                LeanTween.cancel(btn0.gameObject);
                LeanTween.cancel(btn1.gameObject);
                btn0.interactable = false;
                btn1.interactable = false;
                btn1.transform.localScale = Vector3.one;
                LeanTween.scale(btn0.gameObject, Vector3.one * 1.1f, 0.1f).setOnComplete(() =>
                {
                    LeanTween.scale(btn0.gameObject, Vector3.one * 0.01f, 0.2f).setOnComplete(() =>
                    {
                        btn0.gameObject.SetActive(false);
                        btn1.gameObject.SetActive(true);
                        btn1.transform.localScale = Vector3.one * 0.01f;
                        btn1.interactable = true;
                        LeanTween.scale(btn1.gameObject, Vector3.one * 1.1f, 0.1f * 2f).setOnComplete(() =>
                        {
                            LeanTween.scale(btn1.gameObject, Vector3.one * 1f, 0.1f);
                        });
                    });
                });
            });

            var save = App.Manager.SaveManager.Instance.Config;
            // ThrottleFirst drops further clicks within 0.1s of one that was accepted.
            this._BtnMap.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                anim(_BtnMap, _BtnClose);
                save.IsShowMap = false;
            });

            this._BtnClose.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                anim(_BtnClose, _BtnMap);
                save.IsShowMap = true;
            });

            // Exactly one button starts active: the map button when `IsShowMap` is true, otherwise
            // the close button.
            this._BtnMap.gameObject.SetActive(save.IsShowMap);
            this._BtnClose.gameObject.SetActive(!save.IsShowMap);
        }
        #endregion
    }
}
