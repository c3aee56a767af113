/*
 * Drives a warp effect on child sprites. One frame after start, it collects the SpriteRenderers
 * whose shared material name starts with "MaskCustom", including inactive ones, and gives them the
 * mask texture. Every frame after that, it writes a decreasing `_Angle` to each of them.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using System.Linq;

namespace UnityGame.App.Action.Presenter
{
    /// <summary>
    /// ワープ演出
    /// </summary>
    public class Warp : MonoBehaviour
    {
        #region Define Field
        /// <summary>マスク.</summary>
        [SerializeField]
        private Sprite _MaskTex = null;
        #endregion

        #region MonoBehaviour Event
        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            var renderers = new List<SpriteRenderer>();
            var mbp = new MaterialPropertyBlock();
            // Waiting one frame lets the search include children that appear after Start.
            Observable.Return(Unit.Default).DelayFrame(1).Subscribe(_ => 
            {
                renderers = this.GetComponentsInChildren<SpriteRenderer>(true).Where(x => x.sharedMaterial.name.StartsWith("MaskCustom")).ToList();
                renderers.ForEach(x =>
                {
                    // The shared block is refilled from each renderer first, so one renderer's
                    // values are not carried to the next.
                    x.GetPropertyBlock(mbp);
                    mbp.SetTexture("_AlphaTex", _MaskTex.texture);
                    x.SetPropertyBlock(mbp);
                });
            });
            var time = 0f;
            // Does nothing until at least one renderer was found.
            this.UpdateAsObservable().Where(_ => renderers.Count > 0).Subscribe(_ => 
            {
                time -= Time.deltaTime;
                renderers.ForEach(x =>
                {
                    x.GetPropertyBlock(mbp);
                    // `time` only decreases, and Repeat wraps it into [0, π). For example, -0.5
                    // gives about 2.64, so the angle counts down and then jumps back near π.
                    mbp.SetFloat("_Angle", Mathf.Repeat(time, Mathf.PI));
                    x.SetPropertyBlock(mbp);
                });
            });
        }
        #endregion
    }
}
