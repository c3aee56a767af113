/*
 * Fills the list with one AvatarItem per asset of the configured part, wires selection to the
 * saved avatar ids, and gives the first cursor to the entry whose number is currently saved. With
 * _Decide set, selecting an item only previews it and remembers it. The OK click then passes it
 * through CheckRelease, whose callback writes the id, saves and publishes it. Without _Decide, a
 * selection writes the id at once and publishes it, with no Save call. Each item gets a
 * deep-copied asset whose Reference parameters are expanded by AvatarUtil.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.App.Manager;
using UnityGame.Data;

namespace UnityGame.App.Presenter
{
    public class AvatarPresenter : ItemPresenter
    {
        [SerializeField] private DataAvatar _DataAvatar = default;
        [SerializeField] private AvatarParts _AvatarParts = default;
        [SerializeField] private float _Scaling = 1.0f;

        public AvatarParts AvatarParts => _AvatarParts;

        private void Start()
        {
            var save = SaveManager.Instance.Game;
            var saveAvatar = save.Avatar;
            var assets = _DataAvatar.AvatarData.Where(x => x.AvatarParts == _AvatarParts).ToList();
            // Option lists get an extra entry with No 0 at the front, which offers the "none"
            // choice.
            if (_AvatarParts == AvatarParts.Option)
            {
                // オプションだけはなしという選択が
                assets.Insert(0, new AvatarAsset() { No  = 0, AvatarParts = AvatarParts.Option });
            }
            
            // Shared by every item subscription and the OK handler. It holds the most recently
            // previewed item and stays null until something is selected.
            AvatarItem selecting = null;
            assets.ForEach(x =>
            {
                var item = Create() as AvatarItem;
                if (_Decide)
                {
                    item.OnSelecting()
                        .Subscribe(_ =>
                        {
                            // Ids is indexed by the part's integer value, so each AvatarParts
                            // value used here must be a valid index into the saved id array.
                            UpdateDisplay(x.ReleaseData, x.No, saveAvatar.Ids[(int)_AvatarParts], false);
                            selecting = item;
                            _StreamSelect?.OnNext(x.No);
                        });
                }
                else
                {
                    item.OnSelected()
                        .Subscribe(_ =>
                        {
                            // Changes only the in-memory save. Unlike the OK path, it never calls
                            // Save.
                            saveAvatar.Ids[(int)_AvatarParts] = x.No;
                            _StreamSelect?.OnNext(x.No);
                        });
                }

                var copy = x.DeepCopy();
                AvatarUtil.ApplyReferenceParameter(_DataAvatar, copy?.Parameters, _AvatarParts);
                item.AvatarData = copy;
                item.Scaling = _Scaling;

                // 初期カーソル
                if (saveAvatar.Ids[(int)_AvatarParts] == x.No)
                {
                    // Only the entry whose number equals the saved id is checked and cursored. For
                    // Option with a saved 0, that is the inserted "none" entry.
                    Check(item);
                    item.FirstCursor = true;
                }
            });
            
            // 外部に対してOKを押してもらう
            var click = OnClick();
            // OnClick may return null, and then no OK handling is set up. Clicks made before any
            // selection are filtered out.
            click?.Where(__ => selecting != null).Subscribe(_ =>
            {
                // アバターのDataオブジェクトが欲しいだけ
                var asset = selecting.AvatarData;
                // The save-and-publish step is handed to CheckRelease as a callback rather than
                // run here.
                CheckRelease(asset.ReleaseData, asset.No, selecting,
                    () =>
                    {
                        Check(selecting);
                        saveAvatar.Ids[(int)_AvatarParts] = asset.No;
                        SaveManager.Instance.Save();
                        _StreamSelect?.OnNext(asset.No);
                    });
                
            });
        }

        /// <summary>
        /// Maps the configured part to its release category.
        /// </summary>
        protected override ReleaseId.CategoryId GetCategory()
        {
            return ReleaseId.GetCategory(_AvatarParts);
        }
    }
}
