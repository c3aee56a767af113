/*
 * Builds a layered sprite character from three part slots (body, weapon and option) under one
 * parent transform. It uses UI Image objects when the parent sits under a RectTransform and
 * SpriteRenderers otherwise. Load compares the requested ids with those last applied and starts an
 * asynchronous Resources load for each changed slot; each finished load is published on a subject.
 * Subscribers to that subject build the hands when the body arrives, then republish weapon and
 * option so they are placed against the body's data. Per-slot state in _AvatarPartsData is shared
 * by the accessors, effects and teardown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Presenter
{
	public class Avatar
	{
		/// <summary>
		/// Per-slot holder for the created sprite objects, the asset data, the pending load
		/// subscription, the loaded prefab component and the current effect. Destroy removes only
		/// scene objects and leaves Data and PrefabAvatar in place; Dispose only cancels a pending
		/// load.
		/// </summary>
		class AvatarPartsData
		{
            public List<GameObject> Objects { get; set; } = new List<GameObject>();
            public AvatarAsset Data { get; set; }
			public IDisposable Disposable { get; set; }
			public PrefabAvatar PrefabAvatar { get; set; }
			public PrefabAvatar.EffectType EffectType { get; set; }
			public GameObject Effect { get; set; }

			public void Destroy()
			{
                Objects.ForEach(x => {
                    UnityEngine.Object.Destroy(x);
                });
                Objects.Clear();

                UnityEngine.Object.Destroy(Effect);
                Effect = null;
			}

			public void Dispose()
			{
                Disposable?.Dispose();
                Disposable = null;
			}
		}

		/// <summary>
		/// Converts world-unit offsets into anchored UI units, so an offset of 0.5 at scaling 1
		/// becomes 50.
		/// </summary>
		private const float ScaleWorldToScreen = 100f;

		/// <summary>
		/// Base offsets for _Hands entries 0 and 1, added to the body's hand offset before scaling.
		/// </summary>
		private readonly Vector2[] HandOffset = { new Vector2(-0.383f, -0.2f), new Vector2(0.5167f, -0.2f) };

		private DataAvatar _DataAvatar;
		/// <summary>
		/// Ids last requested per slot, indexed as (int)AvatarParts, and compared with each new
		/// request to find changed slots.
		/// </summary>
		private AvatarData _Avatar = new AvatarData();
		/// <summary>
		/// Indexed by (int)AvatarParts; an entry stays null until its slot is first loaded, so
		/// every reader null-checks it.
		/// </summary>
		private AvatarPartsData[] _AvatarPartsData = new AvatarPartsData[3];
		private Transform _Parent;
		private GameObject[] _Hands = new GameObject[2];
		/// <summary>
		/// Multiplies the scale and position of every created object and effect.
		/// </summary>
		private float _Scaling = 0f;
		/// <summary>
		/// Sorting layer name for SpriteRenderers and for effects outside UI; null or empty leaves
		/// their layers unchanged.
		/// </summary>
		private string _Sorting = null;

		public Avatar(DataAvatar data, Transform parent, float scaling, string sorting = null)
		{
			_DataAvatar = data;
			_Parent = parent;
			_Scaling = scaling;
			_Sorting = sorting;
		}

		public GameObject Body
		{
			get { return GetObject(AvatarParts.Character); }
		}

		public GameObject[] Hands
		{
			get { return _Hands; }
		}

		public GameObject Weapon
		{
			get { return GetObject(AvatarParts.Weapon); }
		}

		public List<GameObject> Options
		{
			get { return _AvatarPartsData[(int)AvatarParts.Option]?.Objects; }
		}

        public PrefabAvatar BodySprites
		{
			get { return _AvatarPartsData[(int)AvatarParts.Character]?.PrefabAvatar; }
		}

		public PrefabAvatar OptionSprites
		{
			get { return _AvatarPartsData[(int)AvatarParts.Option]?.PrefabAvatar; }
		}

		public AvatarAsset BodyData
		{
			get { return _AvatarPartsData[(int)AvatarParts.Character]?.Data; }
		}

        public AvatarAsset WeaponData
		{
			get { return _AvatarPartsData[(int)AvatarParts.Weapon]?.Data; }
		}

        public AvatarAsset OptionData
		{
			get { return _AvatarPartsData[(int)AvatarParts.Option]?.Data; }
		}

		public float Scaling
		{
			get { return _Scaling; }
		}

		/// <summary>
		/// A null slot makes the lifted comparison false, so a slot that was never loaded, or one
		/// with too few objects, yields null instead of throwing.
		/// </summary>
		private GameObject GetObject(AvatarParts ap, int index = 0)
		{
			return _AvatarPartsData[(int)ap]?.Objects.Count > index ? _AvatarPartsData[(int)ap]?.Objects[index] : null;
		}

		/// <summary>
		/// Only slots whose id changed are reloaded, unless forceupdate is set. The returned
		/// subject does not replay, so a caller sees only completions that happen after it
		/// subscribes.
		/// </summary>
		public IObservable<AvatarParts> Load(AvatarData req, bool forceupdate = false)
		{
            // 生成関数.
            var create = new Func<Sprite, Sort.Type, GameObject>((s, sort) => {
                // Each part becomes a new child of _Parent with zeroed position and rotation,
                // scaled by _Scaling.
                var go = new GameObject();
                // 親.
                go.transform.SetParent(_Parent);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one * _Scaling;
                go.transform.localRotation = Quaternion.identity;

                // The test looks at _Parent and its ancestors, so any RectTransform above it
                // selects the UI path.
                if(_Parent.GetComponentInParent<RectTransform>()) {
                    var img = go.AddComponent<Image>();
                    var canvas = go.AddComponent<Canvas>();
                    img.sprite = s;
                    img.SetNativeSize();

                    // Sorting is applied once, on the object's first Update. overrideSorting lets
                    // each part keep its own order while using the root canvas's sorting layer.
                    go.UpdateAsObservable().First().Subscribe(_ => {
                        canvas.overrideSorting = true;
                        canvas.sortingLayerID = canvas.rootCanvas.sortingLayerID;
                        canvas.sortingOrder = Sort.GetValue(sort);

                    });
                } else {
                    // World-space path: the sort order is set at once, and SetupSprite below
                    // applies the layer name.
                    var sr = go.AddComponent<SpriteRenderer>();
                    sr.sprite = s;
                    sr.sortingOrder = Sort.GetValue(sort);
                }

                // スプライトのソートレイヤー適用.
                SetupSprite(go);

                return go;
            });

            // 読み込みストリーム.
            var loadStream = new Subject<AvatarParts>();

            // 読み込み関数.
			var load = new UnityAction<AvatarAsset, AvatarParts>((data, parts) => {
                // Parts data is created lazily per slot and always emptied before loading, and a
                // load still pending for the slot is cancelled, so a null asset leaves the slot
                // empty rather than showing the old part.
                var apd = _AvatarPartsData[(int)parts] ?? (_AvatarPartsData[(int)parts] = new AvatarPartsData());
                apd.Destroy();
                apd.Dispose();

				// A null asset means the id has no matching entry, so the slot has just been
				// emptied and nothing is loaded.
				if(data == null) {
                    // The body's hands go with it; its data stays, as weapon and option placement read it.
                    if(parts == AvatarParts.Character) {
                        Enumerable.Range(0, _Hands.Length).ToList().ForEach(idx => {
                            UnityEngine.Object.Destroy(_Hands[idx]);
                            _Hands[idx] = null;
                        });
                    }
                    return;
                }
				
                // Resource path built from the part and its number; for example Weapon and No 3
                // give "Weapon/3".
                var name = string.Format("{0}/{1}", data.AvatarParts, data.No);
                // BackMost remains only for a part value that the switch does not list.
                var sortType = Sort.Type.BackMost;
                switch(parts) {
                    case AvatarParts.Character: sortType = Sort.Type.Body; break;
                    case AvatarParts.Weapon: sortType = Sort.Type.Weapon; break;
                    case AvatarParts.Option: sortType = Sort.Type.Option; break;
                }

                // The subscription is kept on the slot so that a later Load for the same slot
                // cancels this one before it completes.
                apd.Disposable = Resources.LoadAsync(name)
                                    .AsAsyncOperationObservable()
                                    .Where(x => x.isDone)
                                    .Select(x => x.asset as GameObject)
                                    .FirstOrDefault()
                                    .Subscribe(x => {
                                        var pa = x.GetComponent<PrefabAvatar>();
                                        apd.PrefabAvatar = pa;
                                        // The stream has delivered its value, so the handle is
                                        // released here; Data is set only once loading succeeds.
                                        apd.Dispose();

                                        apd.Data = data;
                                        // スプライト作成.
                                        Enumerable.Range(0, pa.Count)
                                                  .ToList()
                                                  .ForEach(i => {
                                                      // A sorting parameter for sprite index i overrides
                                                      // the order. Because sortType is shared, an override
                                                      // also applies to later indices that have none.
                                                      var p = data.Parameters
                                                                    .Where(y => y.ParameterType == ParameterType.SortingOrder
                                                                             && y.Direction == DirectionType.Default
                                                                             && y.Index == i)
                                                                    .FirstOrDefault();
                                                      sortType = p?.SortingType ?? sortType;

                                                      var go = create(pa.Get(AvatarKind.Default, i), sortType);
                                                      go.name = name;
                                                      apd.Objects.Add(go);
                                                  });

                                        // SE設定.
                                        if(pa.Se != null) {
                                            // The sound is attached to the first object, which is
                                            // the Body object that PlaySe looks up.
                                            var audio = apd.Objects[0].AddComponent<AudioSource>();
                                            audio.playOnAwake = false;
                                            audio.clip = pa.Se;
                                        }

                                        // エフェクト作成.
                                        CreateEffect(PrefabAvatar.EffectType.Default, parts);

                                        // 読み込み完了.
                                        loadStream.OnNext(parts);
                                    });
			});

            // 差分チェック.
			Enumerable.Range(0, 3)
                      .ToList()
                      .ForEach(i =>
                      {
                          // For example, current ids {1,2,0} and a request of {1,5,0} reload only
                          // index 1; forceupdate reloads all three.
                          if (_Avatar.Ids[i] == req.Ids[i] && !forceupdate)
                          {
                              return;
                          }

                          _Avatar.Ids[i] = req.Ids[i];
                          // Matches by part and number; an unknown id yields null, which empties
                          // the slot in load.
                          var data = _DataAvatar.AvatarData
                                                .Where(x => x.AvatarParts == (AvatarParts)i)
                                                .Where(x => x.No == _Avatar.Ids[i])
                                                .FirstOrDefault()
                                                ?.DeepCopy();

                          AvatarUtil.ApplyReferenceParameter(_DataAvatar
                                                            , data?.Parameters
                                                            , (AvatarParts)i);

                          load(data, (AvatarParts)i);
                      });

            // 手の生成.
            loadStream.Where(x => x == AvatarParts.Character)
                      .Subscribe(_ => {
                          Enumerable.Range(0, _Hands.Length).ToList().ForEach(idx => {
                            if (_Hands[idx] != null)
                            {
                                UnityEngine.Object.Destroy(_Hands[idx]);
                                _Hands[idx] = null;
                            }

                            var hand = _AvatarPartsData[(int)AvatarParts.Character].PrefabAvatar.Get((AvatarKind)(1 + idx), 0);
                            // A body with no sprite for this hand leaves the entry null.
                            if(hand == null) { return; }

                            _Hands[idx] = create(hand, Sort.Type.Hand);
                            _Hands[idx].name = ((AvatarKind)(1 + idx)).ToString();

                            // Example: index 0 with no body hand offset and scaling 1 gives
                            // anchoredPosition (-38.3, -20) in UI, or localPosition (-0.383, -0.2)
                            // otherwise.
                            var offset = HandOffset[idx] + (AvatarUtil.GetHandOffset(BodyData, DirectionType.Default, 0)?.Offset ?? Vector2.zero);
                            if (_Hands[idx].transform is RectTransform)
                            {
                                _Hands[idx].GetRectTransform().anchoredPosition = offset * ScaleWorldToScreen * _Scaling;
                            }
                            else
                            {
                                _Hands[idx].transform.localPosition = offset * _Scaling;
                            }
                          });

                          // Weapon and option are republished so that they are repositioned
                          // against the new body data even when their own ids did not change.
                          loadStream.OnNext(AvatarParts.Weapon);
                          loadStream.OnNext(AvatarParts.Option);
                      });

            // Weapon / Option.
            loadStream.Where(x => x != AvatarParts.Character)
                      .Where(x => _AvatarPartsData[(int)x] != null)
                      .Select(x => new Param2<AvatarParts, AvatarPartsData>(x, _AvatarPartsData[(int)x]))
                      .Where(x => x.Param1.Data != null && x.Param1.Objects.Count > 0)
                      .Subscribe(x => {
                          Enumerable.Range(0, x.Param1.Objects.Count).ToList().ForEach(i => {
                              // Position, scale and rotation per object come from the body data
                              // paired with the part data, so they change with the current body.
                              var pos = AvatarUtil.CalcOffset(BodyData
                                                            , x.Param1.Data
                                                            , DirectionType.Default
                                                            , i);

                              if (x.Param1.Objects[i].transform is RectTransform)
                              {
                                  x.Param1.Objects[i].GetRectTransform().anchoredPosition = new Vector2(pos.x, pos.y) * ScaleWorldToScreen * _Scaling;
                              }
                              else
                              {
                                  x.Param1.Objects[i].transform.localPosition = new Vector3(pos.x, pos.y, 0f) * _Scaling;
                              }

                              // Replaces the uniform scale set in create.
                              x.Param1.Objects[i].transform.localScale = AvatarUtil.GetScale(BodyData
                                                                                           , x.Param1.Data
                                                                                           , DirectionType.Default
                                                                                           , i) * _Scaling;

                              var rotate = AvatarUtil.GetRotation(BodyData
                                                                , x.Param1.Data
                                                                , DirectionType.Default
                                                                , i);

                              x.Param1.Objects[i].transform.localRotation = Quaternion.Euler(0,0,rotate);
                          });
                      });

            return loadStream;
		}
        
        // スプライトのソートレイヤー適用.
        private void SetupSprite(GameObject go)
        {
            var list = go.GetComponentsInChildren<SpriteRenderer>().ToList();
            list.ForEach(x => {
                if(!string.IsNullOrEmpty(_Sorting)) {
                    x.sortingLayerName = _Sorting;
                }
            });
        }

		/// <summary>
		/// Removes every created object and cancels pending loads; the Data held in each slot is
		/// kept.
		/// </summary>
		public void Destroy()
		{
			_AvatarPartsData.ToList()
			                .ForEach(x => {
								x?.Destroy();
								x?.Dispose();
							});
                        
            // Unity's bool conversion skips null and already destroyed hands.
            _Hands.Where(x => x).ToList().ForEach(x => UnityEngine.Object.Destroy(x));
		}

		/// <summary>
		/// 本体SE再生.
		/// </summary>
		public void PlaySe()
		{
			// Does nothing when the save manager is missing or sound effects are turned off in its
			// config.
			if(SaveManager.Instance == null || !SaveManager.Instance.Config.IsSe) { return; }

			var go = Body;
			if(go == null) { return; } 

			var audio = go.GetComponent<AudioSource>();
			if(audio == null) { return; } 

			audio.Play();
		}

		/// <summary>
		/// et indexes the prefab's effect list. An effect of the same type that already exists is
		/// kept, and one of a different type is replaced.
		/// </summary>
		public void CreateEffect(PrefabAvatar.EffectType et, AvatarParts ap)
		{
			var apd = _AvatarPartsData[(int)ap];
            var pa = apd?.PrefabAvatar;
			if(pa == null || pa.Effect == null || pa.Effect.Count <= (int)et) { return; }

			var effect = pa.Effect[(int)et];
			if(effect == null) { return; }

			if(apd.Effect != null && apd.EffectType == et) { return; }

			if(apd.EffectType != et && apd.Effect != null) {
				UnityEngine.Object.Destroy(apd.Effect);
			}

			// This test checks _Parent itself, unlike the ancestor test in Load. In UI the effect
			// is reset to the parent's origin at 100x scale before _Scaling applies.
			if(_Parent is RectTransform) {
				apd.Effect = UnityEngine.Object.Instantiate(effect, _Parent, true);
				apd.Effect.transform.localPosition = Vector3.zero;
				apd.Effect.transform.localScale = Vector3.one * ScaleWorldToScreen;
			} else {
				apd.Effect = UnityEngine.Object.Instantiate(effect, _Parent);
			}
			apd.EffectType = et;

			apd.Effect.transform.localScale *= _Scaling;

			var list = apd.Effect.GetComponentsInChildren<ParticleSystem>().ToList();
			list.ForEach(y => {
				var renderer = y.GetComponent<ParticleSystemRenderer>();
				
				if(_Parent is RectTransform) {
					// In UI, particles take the root canvas's sorting layer so they render within
					// the same layer as the UI sprites.
					renderer.sortingLayerID = _Parent.GetComponentInParent<Canvas>().rootCanvas.sortingLayerID;
				}
				else if(!string.IsNullOrEmpty(_Sorting)) {
					renderer.sortingLayerName = _Sorting;
				}
			});
		}

		/// <summary>
		/// Shows or hides existing effects without destroying them, so CreateEffect still sees them
		/// as present.
		/// </summary>
		public void SetActiveEffect(bool active)
		{
			if(_AvatarPartsData == null) { return; }

			var list = _AvatarPartsData.ToList();
			list.ForEach(x => {
				if(x == null) { return; }
				var effect = x.Effect;
				if(effect == null) { return; }
				effect.SetActive(active);
			});
		}
	}
}
