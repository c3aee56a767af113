namespace UnityGame.App.Network
{
    /// <summary>
    /// What the lobby controller reports to the lobby scene.
    /// </summary>
    public enum LobbyEvent
    {
        /// <summary>
        /// The player leaves the lobby.
        /// </summary>
        Leave,
        /// <summary>
        /// The connection failed or dropped.
        /// </summary>
        Error,
    }
}
