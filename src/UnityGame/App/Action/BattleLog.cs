namespace UnityGame.App.Action
{
    /// <summary>
    /// The result of the last match.
    /// </summary>
    public static class BattleLog
    {
        /// <summary>
        /// The final placing; 0 while unknown.
        /// </summary>
        public static int Ranking { get; set; }
        /// <summary>
        /// Players the local player finished.
        /// </summary>
        public static int Kill { get; set; }
        /// <summary>
        /// Players at the start.
        /// </summary>
        public static int PlayerNum { get; set; }

        public static void Reset()
        {
            Ranking = 0;
            Kill = 0;
            PlayerNum = 0;
        }
    }
}
