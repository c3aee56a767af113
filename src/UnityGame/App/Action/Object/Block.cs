using UnityEngine;
using UnityGame.App.Action.Collision;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// A breakable block: gone once hit.
    /// </summary>
    public class Block : MonoBehaviour, ICollisionReceiver
    {
        void ICollisionReceiver.OnHit(HitParam param)
        {
            gameObject.SetActive(false);
        }
    }
}
