/*
 * Builds the match's stage from the StageData entry for Network.Config.StageId and erodes it
 * toward the end time. Awake copies that floor into Floor, creates one object per cell at (x, 0,
 * y), adds a Block under each block cell and pairs the warps. Start takes the first end time from
 * the clock and runs SuddenDeath. Break rewrites Floor, _Cells and _Blocks together, so GetBlock
 * and readers of Floor see a broken cell at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// The stage: its floor from the data, built as one object per cell, and worn away by sudden death.
    /// </summary>
    public class Stage : MonoBehaviour
    {
        #region Define Field
        [SerializeField]
        private DataStage _DataStage;

        /// <summary>The clock that announces the match end time.</summary>
        [SerializeField]
        private GameObject _GameTime;

        /// <summary>
        /// Block cells get _PrefabFloor plus a _PrefabBlock child, and any number that Create does
        /// not list gets _PrefabBreak.
        /// </summary>
        [SerializeField]
        private GameObject _PrefabFloor;
        [SerializeField]
        private GameObject _PrefabFixedBlock;
        [SerializeField]
        private GameObject _PrefabBlock;
        [SerializeField]
        private GameObject _PrefabWarp;
        [SerializeField]
        private GameObject _PrefabCliff;
        [SerializeField]
        private GameObject _PrefabBridge;
        [SerializeField]
        private GameObject _PrefabBreak;

        /// <summary>
        /// The live object for each (column, row). Create overwrites an entry without destroying
        /// the old object.
        /// </summary>
        private Dictionary<Vector2Int, GameObject> _Cells = new Dictionary<Vector2Int, GameObject>();
        /// <summary>
        /// Filled only in Awake. A block destroyed or hidden elsewhere stays in this map, and
        /// GetBlock filters it out.
        /// </summary>
        private Dictionary<Vector2Int, Block> _Blocks = new Dictionary<Vector2Int, Block>();
        #endregion

        /// <summary>
        /// This match's copy of the stage's floor.
        /// </summary>
        public FloorData Floor { get; private set; }

        #region MonoBehaviour Event
        private void Awake()
        {
            var floor = _DataStage.StageData.First(x => x.No == Network.Config.StageId).Floor;
            // Each row is copied to a new list, so Floor shares no row list with the data asset.
            Floor = new FloorData { Value = floor.Value.Select(x => new FloorData.FloorDataSub { Value = x.Value.ToList() }).ToList() };

            // The warp still waiting for a partner. With warps A, B and C in scan order, A links
            // with B and C stays unlinked.
            Warp single = null;
            foreach (var cell in Cells())
            {
                var no = Floor.GetNo(cell.x, cell.y);
                var obj = Create(no, cell);
                if (no == FloorData.FloorNo.Block)
                {
                    // The block is a child of the cell object, so Break's Destroy removes it too.
                    _Blocks[cell] = Instantiate(_PrefabBlock, obj.transform.position, Quaternion.identity, obj.transform).GetComponent<Block>();
                }
                else if (no == FloorData.FloorNo.Warp)
                {
                    // Warp cells pair up in order of appearance.
                    var warp = obj.GetComponent<Warp>();
                    if (single)
                    {
                        single.SetWarpTo(warp);
                        warp.SetWarpTo(single);
                        single = null;
                    }
                    else
                    {
                        single = warp;
                    }
                }
            }
        }

        private void Start()
        {
            if (!_GameTime) return;
            // Only the first end time counts, and the PhotonUtility.Time at that moment becomes
            // the start of sudden death.
            _GameTime.GetComponent<IObservableEx<float>>().OnStream()
                .First()
                .Subscribe(end => StartCoroutine(SuddenDeath(PhotonUtility.Time, end)))
                .AddTo(this);
        }
        #endregion

        /// <summary>
        /// The standing block at the cell, or null.
        /// </summary>
        public Block GetBlock(int x, int y)
        {
            return _Blocks.TryGetValue(new Vector2Int(x, y), out var block) && block && block.gameObject.activeSelf ? block : null;
        }

        IEnumerable<Vector2Int> Cells()
        {
            // Rows may differ in length, so each row is scanned to its own count.
            for (int y = 0; y < Floor.Value.Count; y++)
                for (int x = 0; x < Floor.Value[y].Value.Count; x++)
                    yield return new Vector2Int(x, y);
        }

        /// <summary>
        /// The cell's object at its corner, (x, 0, y).
        /// </summary>
        GameObject Create(FloorData.FloorNo no, Vector2Int cell)
        {
            GameObject prefab;
            switch (no)
            {
                case FloorData.FloorNo.Normal:
                case FloorData.FloorNo.Block: prefab = _PrefabFloor; break;
                case FloorData.FloorNo.FixedBlock: prefab = _PrefabFixedBlock; break;
                case FloorData.FloorNo.Warp: prefab = _PrefabWarp; break;
                case FloorData.FloorNo.Cliff: prefab = _PrefabCliff; break;
                case FloorData.FloorNo.Bridge: prefab = _PrefabBridge; break;
                default: prefab = _PrefabBreak; break;
            }
            return _Cells[cell] = Instantiate(prefab, new Vector3(cell.x, 0f, cell.y), Quaternion.identity, transform);
        }

        /// <summary>
        /// Breaks the erodible cells ring by ring from the outside in, evenly spaced between now and the end time.
        /// </summary>
        IEnumerator SuddenDeath(float start, float end)
        {
            // A cell's ring is its distance to the nearest edge: in 5 rows of 5, cell (1, 3) gives
            // min(1, 3, 3, 1) = 1. A ring with no IsSuddenDeath cell takes no step.
            int h = Floor.Value.Count;
            var rings = Cells()
                .Where(c => FloorData.IsSuddenDeath(Floor.GetNo(c.x, c.y)))
                .GroupBy(c => Mathf.Min(Mathf.Min(c.x, c.y), Mathf.Min(Floor.Value[c.y].Value.Count - 1 - c.x, h - 1 - c.y)))
                .OrderBy(x => x.Key)
                .ToList();
            for (int i = 0; i < rings.Count; i++)
            {
                // Steps fall strictly inside the interval: 3 rings from 0 to 90 break at 22.5, 45
                // and 67.5.
                float at = start + (end - start) * (i + 1) / (rings.Count + 1);
                while (PhotonUtility.Time < at) yield return null;
                foreach (var cell in rings[i]) Break(cell);
            }
        }

        void Break(Vector2Int cell)
        {
            // Life checks this number under its player each frame, so each client's own player
            // standing here dies.
            Floor.SetNo(cell.x, cell.y, FloorData.FloorNo.Break);
            _Blocks.Remove(cell);
            Destroy(_Cells[cell]);
            Create(FloorData.FloorNo.Break, cell);
        }
    }
}
