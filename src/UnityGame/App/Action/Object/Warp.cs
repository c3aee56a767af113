using UnityEngine;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// A warp tile, paired with another by the stage.
    /// </summary>
    public class Warp : MonoBehaviour
    {
        /// <summary>
        /// The exit headings in order of preference: forward, back, right, left.
        /// </summary>
        static readonly Vector3[] Dirs = { Vector3.forward, Vector3.back, Vector3.right, Vector3.left };

        private Warp _WarpTo;

        /// <summary>
        /// The paired tile, or null when there is none or it is gone.
        /// </summary>
        public Warp GetWarpTo()
        {
            return _WarpTo && _WarpTo.gameObject.activeInHierarchy ? _WarpTo : null;
        }

        /// <summary>
        /// The first heading whose neighbour cell can be entered, or null.
        /// </summary>
        public Vector3? GetValidDir()
        {
            var stage = GetComponentInParent<Stage>();
            int x = Mathf.FloorToInt(transform.position.x);
            int y = Mathf.FloorToInt(transform.position.z);
            foreach (var dir in Dirs)
            {
                int nX = x + Mathf.RoundToInt(dir.x);
                int nY = y + Mathf.RoundToInt(dir.z);
                if (stage.Floor.IsValid(nX, nY) && stage.GetBlock(nX, nY) == null) return dir;
            }
            return null;
        }

        internal void SetWarpTo(Warp warp)
        {
            _WarpTo = warp;
        }
    }
}
