/*
 * Keeps its Animator and parent Canvas disabled until no screen fade is running, then enables them
 * once. It also draws a bar at 100 UI units per 1.0 of rate. The frame width follows the largest
 * rate seen so far, and the fill width follows the current rate.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;

namespace UnityGame.App.Action.Presenter
{
    /// <summary>
    /// [Presenter] プレイヤー情報表示
    /// </summary>
    public class PlayerInfo : MonoBehaviour
    {
        #region Define Field
        /// <summary>枠.</summary>
        [SerializeField, Tooltip("枠")]
        private RectTransform _Frame = null;

        /// <summary>ゲージ.</summary>
        [SerializeField, Tooltip("ゲージ")]
        private RectTransform _Gauge = null;
        #endregion

        #region private Field
        /// <summary>値の最大.</summary>
        private float _Max = 1;
        #endregion

        #region MonoBehaviour Event
        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // The subscription is made before the disable below, and UpdateAsObservable first
            // fires on a later frame. The component is therefore hidden on its first frame.
            // First() ends the subscription after the first non-fading frame.
            var anim = this.GetComponent<Animator>();
            var canvas = this.GetComponentInParent<Canvas>();
            this.UpdateAsObservable().Where(_ => FadeManager.Instance.IsFading == false).First().Subscribe(_ =>
            {
                anim.enabled = canvas.enabled = true;
            });
            anim.enabled = canvas.enabled = false;
        }
        #endregion

        /// <summary>
        /// ゲージ表示切り替え
        /// </summary>
        /// <param name="active">枠表示</param>
        public void SetGauge(bool active)
        {
            // Only the frame is toggled, and a missing frame is tolerated here.
            if (_Frame != null)
            {
                _Frame.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// 値の設定
        /// </summary>
        /// <param name="rate">ゲージ量</param>
        public void SetValue(float rate)
        {
            // `_Max` starts at 1 and never shrinks. For example, rate 1.5 then 0.8 gives a frame
            // 150 wide and a fill 80 wide.
            _Max = Mathf.Max(_Max, rate);
            _Frame.sizeDelta = new Vector2(_Max * 100, _Frame.sizeDelta.y);
            _Gauge.sizeDelta = new Vector2(rate * 100, _Gauge.sizeDelta.y);
            // Moves the fill left by half the frame width, for example to x = -75 for a 150-wide
            // frame.
            _Gauge.SetLocalPositionX(-_Frame.sizeDelta.x * 0.5f);
        }
    }
}
