/*
 * Resolves layout values for an avatar part against a body asset's parameter list. Each lookup
 * filters parameters by type, part, number, index and sometimes direction, and returns the first
 * match or null. GetAvatarParameter falls back to the body entry for the number named by the
 * part's Reference parameter. CalcOffset, GetRotation and GetScale combine these lookups with the
 * part's own parameters, and a missing entry counts as zero for offsets and rotation or one for
 * scale. ApplyReferenceParameter expands Reference parameters into a list in place, recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App.Presenter
{
    public static class AvatarUtil
    {
        /// <summary>
        /// オプションの接続先となる本体側のジョイント情報を取得する
        /// </summary>
        /// <param name="body"></param>
        /// <param name="option"></param>
        /// <param name="dir"></param>
        /// <param name="dataIndex"></param>
        /// <returns></returns>
        public static AvatarParameter GetOptionJointParam(AvatarAsset body, AvatarAsset option, DirectionType dir, int dataIndex = 0)
        {
            // Only the option's first Joint at dataIndex counts. Its JointType selects the body
            // joint facing dir, and when the option has no such joint the result is null.
            var qOption = option.Parameters
                .Where(x => x.ParameterType == ParameterType.Joint)
                .Where(x => x.Index == dataIndex)
                .FirstOrDefault();
            if (qOption == null) return null;
            return body.Parameters
                .Where(x => x.ParameterType == ParameterType.Joint)
                .Where(x => x.JointType == qOption.JointType)
                .Where(x => x.Direction == dir)
                .FirstOrDefault();
        }
        
        /// <summary>
        /// 差分情報の検索
        /// 同じアバターにひも付いたデータに関しては優先する
        /// </summary>
        /// <param name="type">差分タイプ</param>
        /// <param name="parts">パーツ</param>
        /// <param name="selfData">差分情報が当たるオプションデータ</param>
        /// <param name="dataIndex"> </param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static AvatarParameter GetAvatarParameter(AvatarAsset body, ParameterType type, AvatarParts parts, AvatarAsset selfData, int dataIndex = 0)
        {
            // First attempt: a body parameter written for this exact part number.
            var opt = body.Parameters
                .Where(x => x.ParameterType == type)
                .Where(x => x.AvatarParts == parts)
                .Where(x => x.No == selfData.No)
                .Where(x => x.Index == dataIndex)
                .FirstOrDefault();
            
            // This search can only match when selfData has a Reference at dataIndex. The outer Any
            // guarantees that the inner FirstOrDefault finds that Reference before .No is read.
            // For example, option No 7 with Reference No 2 uses the body's entry for No 2 when
            // none exists for No 7.
            var fallback = body.Parameters
                .Where(x => selfData.Parameters.Any(y => y.ParameterType == ParameterType.Reference && y.Index == dataIndex))
                .Where(x => x.ParameterType == type)
                .Where(x => x.AvatarParts == parts)
                .Where(x => x.No == selfData.Parameters
                    .Where(y => y.Index == dataIndex)
                    .Where(y => y.ParameterType == ParameterType.Reference)
                    .FirstOrDefault().No)
                .FirstOrDefault();
            
            // An exact-number match takes priority over the referenced one.
            return opt ?? fallback;
        }

        /// <summary>
        /// 差分情報の検索
        /// </summary>
        /// <param name="body">本体データ</param>
        /// <param name="type">差分タイプ</param>
        /// <param name="parts">パーツ</param>
        /// <param name="dir">向き</param>
        /// <param name="selfData">差分情報を所持するデータ</param>
        /// <returns></returns>
        public static AvatarParameter GetAvatarParameter(AvatarAsset body, ParameterType type, AvatarParts parts, AvatarAsset selfData, DirectionType dir, int dataIndex = 0)
        {
            // Same two-step search as the overload above, with a direction filter added to both
            // the exact and the referenced query.
            var opt = body.Parameters
                .Where(x => x.ParameterType == type)
                .Where(x => x.AvatarParts == parts)
                .Where(x => x.No == selfData.No)
                .Where(x => x.Direction == dir)
                .Where(x => x.Index == dataIndex)
                .FirstOrDefault();
            
            var fallback = body.Parameters
                .Where(x => selfData.Parameters.Any(y => y.ParameterType == ParameterType.Reference && y.Index == dataIndex))
                .Where(x => x.ParameterType == type)
                .Where(x => x.AvatarParts == parts)
                .Where(x => x.No == selfData.Parameters
                    .Where(y => y.Index == dataIndex)
                    .Where(y => y.ParameterType == ParameterType.Reference)
                    .FirstOrDefault().No)
                .Where(x => x.Direction == dir)
                .FirstOrDefault();
            
            return opt ?? fallback;
        }
        
        /// <summary>
        /// 手の移動量を取得する
        /// </summary>
        /// <param name="body"></param>
        /// <param name="dt"></param>
        /// <param name="dataIndex"></param>
        /// <returns></returns>
        public static AvatarParameter GetHandOffset(AvatarAsset body, DirectionType dt, int dataIndex = 0)
        {
            // Only right-hand Character offsets are considered.
            return body.Parameters
                .Where(x => x.ParameterType == ParameterType.Offset)
                .Where(x => x.Direction == dt)
                .Where(x => x.AvatarParts == AvatarParts.Character)
                .Where(x => x.AvatarKind == AvatarKind.HandR)
                .Where(x => x.Index == dataIndex)
                .FirstOrDefault();
        }
        
        /// <summary>
        /// Adds up to five terms. Example: body joint (10,5) plus option joint (2,0) plus option
        /// Offset (0,3), with no body per-part entry, gives (12,8). A weapon also adds the body's
        /// hand offset.
        /// </summary>
        public static Vector2 CalcOffset(AvatarAsset body, AvatarAsset data, DirectionType dt, int dataIndex = 0)
        {
            var ret = Vector2.zero;
            var opt = GetOptionJointParam(body, data, dt, dataIndex);
            if (opt != null)
            {
                // The option's own Joint offset is added only when a matching body joint was
                // found.
                ret += opt.Offset;
                
                // 大きさ用のオフセットを計算
                ret += data.Parameters
                    .FirstOrDefault(y => y.ParameterType == ParameterType.Joint 
                                         && y.Index == dataIndex)
                    ?.Offset ?? Vector2.zero;
            }

            // オプション部分のオフセットを加算
            ret += data.Parameters
                .FirstOrDefault(y => y.ParameterType == ParameterType.Offset
                                     && y.Direction == dt
                                     && y.Index == dataIndex)
                ?.Offset ?? Vector2.zero;
            
            // 本体側で独自にパーツ調整が必要な場合を追加
            ret += GetAvatarParameter(body, ParameterType.Offset, data.AvatarParts, data, dt, dataIndex)
                ?.Offset ?? Vector2.zero;

            // 関数名から外れるけど、武器物理用のハンドオフセット
            if (data.AvatarParts == AvatarParts.Weapon)
            {
                // Weapons are also shifted by the body's right-hand offset for this direction and
                // index.
                ret += GetHandOffset(body, dt, dataIndex)?.Offset ?? Vector2.zero;
            }

            return ret;
        }
        
        /// <summary>
        /// 回転値を求める
        /// </summary>
        /// <param name="body"></param>
        /// <param name="data"></param>
        /// <param name="dt"></param>
        /// <param name="dataIndex"></param>
        /// <returns></returns>
        public static float GetRotation(AvatarAsset body, AvatarAsset data, DirectionType dt, int dataIndex)
        {
            // Body rotation for this part plus the part's own first Rotation for dt. That second
            // lookup has no index filter, so any index matches.
            var ret = GetAvatarParameter(body, ParameterType.Rotation, data.AvatarParts, data, dt, dataIndex)
                          ?.ValueF ?? 0F;
            
            ret += data.Parameters
                .Where(x => x.ParameterType == ParameterType.Rotation)
                .Where(x => x.Direction == dt)
                .FirstOrDefault()?.ValueF ?? 0F;

            return ret;
        }
        
        
        /// <summary>
        /// ObjectのScaleを求める
        /// </summary>
        /// <param name="body"></param>
        /// <param name="data"></param>
        /// <param name="dt"></param>
        /// <param name="dataIndex"></param>
        /// <returns></returns>
        public static Vector3 GetScale(AvatarAsset body, AvatarAsset data, DirectionType dt, int dataIndex = 0)
        {
            var ret = Vector3.one;
            // A uniform factor comes from the direction-free overload, then per-axis factors from
            // the directional one. Example: Scale 2 and ScaleX 0.5 give (1,2,2). The z axis only
            // ever gets the uniform factor.
            ret *= GetAvatarParameter(body, ParameterType.Scale, data.AvatarParts, data, dataIndex)
                       ?.ValueF ?? 1.0F;
            
            ret.x *= GetAvatarParameter(body, ParameterType.ScaleX, data.AvatarParts, data, dt, dataIndex)
                          ?.ValueF ?? 1.0F;
            ret.y *= GetAvatarParameter(body, ParameterType.ScaleY, data.AvatarParts, data, dt, dataIndex)
                          ?.ValueF ?? 1.0F;
            return ret;
        }

        /// <summary>
        /// Appends the parameters of each referenced asset of part ap to data in place. Those
        /// parameters are expanded first, so nested references are resolved too.
        /// </summary>
        public static void ApplyReferenceParameter(DataAvatar org, List<AvatarParameter> data, AvatarParts ap)
        {
            // 参照パラメータがあったら
            if (data != null)
            {
                if (data.Any(x => x.ParameterType == ParameterType.Reference))
                {
                    // ToList takes a snapshot before AddRange grows data, so the list is not
                    // changed while it is being enumerated.
                    var findParam = data.Where(x => x.ParameterType == ParameterType.Reference);
                    findParam.ToList().ForEach(y =>
                    {
                        // パーツ + IDからパラメータを取得する
                        var refParam = org.AvatarData
                            .Where(x => x.AvatarParts == ap)
                            .Where(x => x.No == y.No)
                            .Select(x => x.DeepCopy().Parameters)
                            .FirstOrDefault();
                        // With Index 0 the copied indexes are kept. A positive Index moves every
                        // copied parameter to that slot.
                        if (y.Index > 0)
                        {
                            // index指定があったらそちらを適用する
                            refParam.ForEach(x =>
                            {
                                x.Index = y.Index;
                            });
                        }

                        // Nested references are expanded before the list is merged into data.
                        ApplyReferenceParameter(org, refParam, ap);

                        // Added after the existing entries, so FirstOrDefault lookups find the
                        // asset's own parameters before the referenced ones.
                        data.AddRange(refParam);
                    });
                }
            }
        }
    }
}
