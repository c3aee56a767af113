/*
 * Picks one of four facings from a direction vector and lays out the avatar's body, weapon, hands
 * and options for it, setting each part's visibility, flip, scaled position, rotation, sorting
 * order, sprite and width. The facing index (0 forward, 1 back, 2 right side, 3 left side) selects
 * a row from the setting tables. On the owning client the direction comes from mover speed and the
 * first shot. It is kept in a captured variable and written to the network stream, and remote
 * copies read it back and run the same update.
 */
using Photon;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Data;
using UnityEngine.Events;
using UnityGame.App.Manager;

namespace UnityGame.App.Action.Player
{
    /// <summary>
    /// All working state lives in the closures built in Start, so one instance drives only the
    /// avatar of its own Provider.
    /// </summary>
    public class Animator : NetworkAction
    {
        #region Setting

        /// <summary>
        /// アニメーションに使う値
        /// </summary>
        public class Setting
        {
            public bool Enabled { get; set; } = true;
            public Vector3 Pos { get; set; }
            public Vector3 Angle { get; set; }
            public bool FlipX { get; set; }
            public bool FlipY { get; set; }
            /// <summary>
            /// Max is a sentinel meaning the renderer's sortingOrder is left untouched.
            /// </summary>
            public Sort.Type Sort { get; set; } = global::UnityGame.Core.Sort.Type.Max;
            public SpriteDrawMode DrawMode { get; set; }
            /// <summary>
            /// A negative width skips draw mode, size and scale. Zero means the sprite's own width,
            /// and a positive value is a fixed width.
            /// </summary>
            public float SpriteSizeW { get; set; } = -1;
        }

        /// <summary>
        /// 体の向きによる設定
        /// </summary>
        readonly Setting[] BodySettings = new Setting[]
        {
            new Setting { FlipX = false },
            new Setting { FlipX = false },
            new Setting { FlipX = false },
            new Setting { FlipX = true },
        };

        /// <summary>
        /// 武器の向きでの設定
        /// </summary>
        public static readonly Setting[] WeaponSettings = new Setting[]
        {
            new Setting
            {
                // Entries follow the facing index. The two vertical facings tile the sprite to
                // width 0.85 behind everything, while the side facings use the sprite's own width
                // at Weapon order, mirrored for the left.
                Pos = new Vector3(0, 1.2f),
                Angle = new Vector3(0, 0, 75),
                FlipX = false,
                FlipY = true,
                Sort = Sort.Type.BackMost,
                DrawMode = SpriteDrawMode.Tiled,
                SpriteSizeW = 0.85f,
            },
            new Setting
            {
                Pos = new Vector3(0, -1.2f),
                Angle = new Vector3(0, 0, -105),
                FlipX = false,
                FlipY = true,
                Sort = Sort.Type.BackMost,
                DrawMode = SpriteDrawMode.Tiled,
                SpriteSizeW = 0.85f,
            },
            new Setting
            {
                Pos = new Vector3(0.2f, -0.71f),
                Angle = new Vector3(0, 0, 14),
                FlipX = false,
                FlipY = false,
                Sort = Sort.Type.Weapon,
                DrawMode = SpriteDrawMode.Simple,
                SpriteSizeW = 0,
            },
            new Setting
            {
                Pos = new Vector3(-0.2f, -0.71f),
                Angle = new Vector3(0, 0, -14),
                FlipX = true,
                FlipY = false,
                Sort = Sort.Type.Weapon,
                DrawMode = SpriteDrawMode.Simple,
                SpriteSizeW = 0,
            },
        };

        /// <summary>
        /// 手の向きでの設定
        /// </summary>
        readonly Setting[,] HandSettings = new Setting[2, 4]
        {
            {
                new Setting { FlipX = false, Enabled=false, Pos= Vector3.zero },
                new Setting { FlipX = false, Enabled=false, Pos= Vector3.zero },
                new Setting { FlipX = false, Enabled=true, Pos = new Vector3(-0.22f,-0.75f) },
                new Setting { FlipX = true, Enabled=true, Pos = new Vector3(0.22f,-0.75f) },
            },{
                new Setting { FlipX = false, Enabled=false, Pos= Vector3.zero },
                new Setting { FlipX = false, Enabled=false, Pos= Vector3.zero },
                new Setting { FlipX = false, Enabled=true, Pos = new Vector3(0.774f,-0.71f) },
                new Setting { FlipX = true, Enabled=true, Pos = new Vector3(-0.774f,-0.71f) },
            },
        };

        /// <summary>
        /// オプションの向きに応じた設定
        /// </summary>
        readonly Setting[] OptionSettings = new Setting[]
        {
            new Setting { FlipX = false },
            new Setting { FlipX = false },
            new Setting { FlipX = false },
            new Setting { FlipX = true },
        };

        #endregion

        /// <summary>
        /// しきい値
        /// </summary>
        const float Threshold = 0.1f;

        void Start()
        {
            var provider = GetComponent<Provider>();
            var avatar = provider.Avatar;

            //sprite_setting設定するアクション
            var spriteSetting = new UnityAction<SpriteRenderer, Setting , Sprite>((sr,setting,sprite) =>
            {
                if (!sr)
                    return;

                sr.enabled = setting.Enabled;
                sr.flipX = setting.FlipX;
                sr.flipY = setting.FlipY;
                // Table positions are in unscaled units, so Pos (0.2, -0.71) at Scaling 2 lands at
                // (0.4, -1.42).
                sr.transform.localPosition = setting.Pos * avatar.Scaling;
                sr.transform.SetLocalEulerAngleZ(setting.Angle.z);
                // Because of this check, a Setting that keeps the default Sort leaves whatever
                // order the renderer already has.
                if (setting.Sort < Sort.Type.Max)
                    sr.sortingOrder = Sort.GetValue(setting.Sort);

                // A null sprite keeps the current one; the weapon and hands always pass null.
                if (sprite)
                    sr.sprite = sprite;
                // Width can only be sized once a sprite is present, whether it was just assigned
                // or already there.
                if (setting.SpriteSizeW >= 0 && sr.sprite != null)
                {
                    sr.drawMode = setting.DrawMode;
                    var size = sr.size;
                    // With 0, the pixel width is divided by 100, so a 64-pixel-wide sprite gets
                    // width 0.64.
                    size.x = setting.SpriteSizeW == 0 ? sr.sprite.rect.width / 100 : setting.SpriteSizeW;
                    sr.size = size;
                    // The scale is reset only in this branch, so parts with SpriteSizeW below zero
                    // keep their existing scale.
                    sr.transform.localScale = Vector3.one * avatar.Scaling;
                }
            });

            // Adds a per-direction offset on top of the base position, so it must run after
            // spriteSetting, which overwrites localPosition. The x offset is mirrored when the
            // renderer is flipped.
            var offsetExtension = new UnityAction<SpriteRenderer, AvatarAsset, DirectionType, int>((sr, target, dt, index) =>
            {
                if (sr == null || target == null)
                    return;
                var offset = AvatarUtil.CalcOffset(avatar.BodyData, target, dt, index);
                sr.transform.localPosition += new Vector3(offset.x * (sr.flipX ? -1 : 1), offset.y) * avatar.Scaling;
            });


            // Remembers the last applied vector so repeated values, such as those read every
            // serialize tick, do no work.
            var oldDir = Vector3.zero;
            var update = new UnityAction<Vector3>(dir =>
            {
                if (oldDir == dir)
                    return;
                oldDir = dir;
                var index = 0;
                var dt = DirectionType.Forward;
                var ak = AvatarKind.Foward;
                // z is tested before x, so any vector with |z| above 0.1 faces forward or back.
                // For example (0.5, 0, 0.05) gives index 2, and a vector inside ±0.1 on both axes
                // keeps the default forward values.
                if (dir.z > Threshold)
                {
                    index = 0;
                    dt = DirectionType.Forward;
                    ak = AvatarKind.Foward;
                }
                else if (dir.z < -Threshold)
                {
                    index = 1;
                    dt = DirectionType.Backward;
                    ak = AvatarKind.Back;
                }
                else if (dir.x > Threshold)
                {
                    index = 2;
                    dt = DirectionType.Side;
                    ak = AvatarKind.Side;
                }
                else if (dir.x < -Threshold)
                {
                    index = 3;
                    dt = DirectionType.Side;
                    ak = AvatarKind.Side;
                }

                // Publishes the chosen index to other components through the Provider.
                provider.StreamAvatarDirection.Value = index;

                //新しい衣装表示アルゴリズム
                spriteSetting(avatar.Body?.GetSpriteRenderer(), BodySettings[index], avatar.BodySprites?.Get(ak, 0));
                spriteSetting(avatar.Weapon?.GetSpriteRenderer(), WeaponSettings[index],null);
                offsetExtension(avatar.Weapon?.GetSpriteRenderer(), avatar.WeaponData, dt, 0);

                var bodyData = avatar.BodyData;
                // Missing hands are dropped. Each remaining hand's row in HandSettings comes from
                // its position in avatar.Hands, so only positions 0 and 1 have rows.
                avatar.Hands.Select(x => x?.GetSpriteRenderer()).Where(x => x).ToList().ForEach(x =>
                {
                    var i = avatar.Hands.ToList().IndexOf(x.gameObject);
                    spriteSetting(x, HandSettings[i, index], null);

                    var hand = AvatarUtil.GetHandOffset(bodyData, dt);
                    if (hand != null)
                    {
                        var offset = hand.Offset;
                        // The body's hand offset is authored for one side and mirrored on x for
                        // the left facing.
                        offset.x *= index == 3 ? -1 : 1;
                        x.transform.localPosition += (Vector3)(offset * avatar.Scaling);
                    }
                });

                avatar.Options?.ForEach(obj =>
                {
                    var i = avatar.Options.IndexOf(obj);
                    var sr = obj.GetSpriteRenderer();
                    var optionData = avatar.OptionData;
                    if (sr != null && bodyData != null && optionData != null)
                    {
                        // The sprite kind comes from the first SpriteChange parameter on the body
                        // for this direction and the option's part, falling back to the facing's
                        // own kind.
                        var kind = bodyData.Parameters.Where(x => x.ParameterType == ParameterType.SpriteChange).Where(x => x.Direction == dt).Where(x => x.AvatarParts == optionData.AvatarParts).Select(x => x.AvatarKind).DefaultIfEmpty(ak).First();

                        spriteSetting(sr, OptionSettings[index], avatar.OptionSprites?.Get(kind, i));
                        offsetExtension(sr, optionData, dt, i);

                        //ソーティング設定
                        var sorting = AvatarUtil.GetAvatarParameter(bodyData, ParameterType.SortingOrder, AvatarParts.Option, optionData, dt, i);
                        // The body's SortingOrder parameter wins, then the option's own parameter
                        // for this direction and index, and otherwise Sort.Type.Option.
                        sr.sortingOrder = Sort.GetValue(sorting != null ? sorting.SortingType : optionData.Parameters.Where(x => x.ParameterType == ParameterType.SortingOrder).Where(x => x.Direction == dt).Where(x => x.Index == i).Select(x => x.SortingType).DefaultIfEmpty(Sort.Type.Option).First());

                        //スケール、回転設定
                        sr.transform.localScale = AvatarUtil.GetScale(bodyData, optionData, dt, i) * avatar.Scaling;
                        var rotation = AvatarUtil.GetRotation(bodyData, optionData, dt, i);
                        // Rotation keeps its sign only for the right side facing and is negated
                        // for every other facing.
                        sr.transform.localRotation = Quaternion.Euler(0, 0, rotation * (dt == DirectionType.Side && index != 3 ? 1 : -1));
                    }
                });
                // Runs on every accepted direction change, after all parts are laid out.
                avatar.CreateEffect(PrefabAvatar.EffectType.Battle, AvatarParts.Option);
            });

            var direction = Vector3.zero;
            // The IsMine filter applies only to speed; the first nonzero shot direction is merged
            // in after it. Zero vectors are dropped so the last facing stays.
            this.GetComponent<IMover>().OnSpeed()
                .Where(_ => IsMine)
                .Merge(this.GetComponent<IShooter>().OnShot().First())
                .Where(x => x != Vector3.zero)
                .Subscribe(x =>
                {
                    direction = x;
                    update(x);
                });
            // Each write sends the latest accepted direction, which is zero until the first input
            // arrives.
            SerializeViewWrite().Subscribe(x =>
            {
                x.SendNext(direction);
            });
            SerializeViewRead().Subscribe(x =>
            {
                // The incoming value goes through the same update, so the oldDir check skips
                // unchanged directions.
                update((Vector3)x.ReceiveNext());
            });
        }
    }
}
