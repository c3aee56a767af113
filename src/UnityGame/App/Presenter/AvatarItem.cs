/*
 * Builds the preview for one avatar entry in a scroll list. In Start it loads the prefab for the
 * entry's part and number from Resources asynchronously, then adds sprite images through AddImage,
 * each scaled by Scaling, so AvatarData and Scaling must be set before Start runs. Lock state
 * comes from the release data and the saved release ids, and it is passed as AddImage's second
 * argument. Option parts add one image per prefab sprite, placed by Canvas parameters, and
 * characters also get two hand sprites at fixed offsets and angles.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Data;
using UnityEngine.Events;

namespace UnityGame.App.Presenter
{
    public class AvatarItem : ScrollItem
    {
        /// <summary>
        /// Index 0 is the left hand and index 1 the right, matching the HandL + idx lookup below.
        /// HandRot uses the same indexing.
        /// </summary>
        private readonly Vector3[] HandOffset = { new Vector3(-38.5f, -25.7f, 0), new Vector3(41.4f, -23f, 0) };      // 手指のオフセット
        private readonly float[] HandRot = { -45.81f, 118.7f };     // 左右で回転値が変わる

        public AvatarAsset AvatarData { get; set; }
        public float Scaling { get; set; }

        private void Start()
        {
            // Read once at Start, so the unlock check sees the release ids as they were when
            // loading began.
            var save = SaveManager.Instance.Game.ReleaseIds;
            
            // The path is the part name, then the number. For example, a Character part with No 3
            // loads "Character/3".
            Resources.LoadAsync<GameObject>($"{AvatarData.AvatarParts}/{AvatarData.No}")
                .AsAsyncOperationObservable()
                .Where(x => x.isDone)
                .Select(x => x.asset as GameObject)
                .FirstOrDefault()
                .Subscribe(x =>
                {
                    var ps = x.GetComponent<PrefabAvatar>();
                    // The entry is unlocked when it has no release data, when its release type is
                    // Free, or when a saved release id matches both its part and its number.
                    var isUnlock = AvatarData.ReleaseData == null
                                   || AvatarData.ReleaseData.Type == ReleaseData.ReleaseType.Free
                                   || save.Any(y => y.IsSame(AvatarData.AvatarParts) && y.Id == AvatarData.No);
                    if (AvatarData.AvatarParts == AvatarParts.Option)
                    {
                        // One image is added per prefab sprite. Index idx picks the Canvas
                        // parameter with the same Index, and an image with no such parameter stays
                        // at anchored position zero.
                        Enumerable.Range(0, ps.Count).ToList().ForEach(idx =>
                        {
                            var option = AddImage(ps.Get(AvatarKind.Default, idx), !isUnlock);
                            option.transform.localScale = Vector3.one * Scaling;
                            var rectTrans = option.GetRectTransform();
                            var param = AvatarData.Parameters.FirstOrDefault(y => y.ParameterType == ParameterType.Canvas && y.Index == idx);
                            rectTrans.anchoredPosition = param?.Offset ?? Vector2.zero;
                        });
                    }
                    else
                    {
                        var additive = AddImage(ps.Data, !isUnlock);
                        additive.transform.localScale = Vector3.one * Scaling;
                    }

                    if (AvatarData.AvatarParts == AvatarParts.Character)
                    {
                        Enumerable.Range(0, 2).ToList().ForEach(idx =>
                        {
                            // This relies on HandR directly following HandL in AvatarKind. A hand
                            // sprite that is missing is skipped.
                            var sprite = ps.Get(AvatarKind.HandL + idx, 0);
                            if (sprite == null) return;
                            var additive = AddImage(sprite, !isUnlock);
                            additive.transform.localScale = Vector3.one * Scaling;
                            additive.transform.localPosition = HandOffset[idx];
                            additive.transform.SetLocalEulerAngleZ(HandRot[idx]);
                        });
                    }
                })
                .AddTo(this);
        }
    }
}
