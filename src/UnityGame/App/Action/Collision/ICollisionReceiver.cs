namespace UnityGame.App.Action.Collision
{
    /// <summary>
    /// Something a shell can hit.
    /// </summary>
    public interface ICollisionReceiver
    {
        void OnHit(HitParam param);
    }
}
