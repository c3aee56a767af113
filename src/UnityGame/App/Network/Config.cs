using ExitGames.Client.Photon;
using UnityGame.Data;

namespace UnityGame.App.Network
{
    /// <summary>
    /// The current match setup; MatchingParam is the room filter and the room's properties.
    /// </summary>
    public static class Config
    {
        const string KeyClass = "Class", KeyLocal = "Local", KeyPassword = "Password";

        public static int DesignId { get; set; }
        public static int StageId { get; set; }
        public static MatchingClass MatchingClass { get; set; }
        public static Hashtable MatchingParam { get; private set; }

        public static void Reset()
        {
            DesignId = 0;
            StageId = 0;
            MatchingClass = default;
            MatchingParam = null;
        }

        /// <summary>
        /// A rank match in the class.
        /// </summary>
        public static void SetRank(MatchingClass c) => MatchingParam = new Hashtable { [KeyClass] = (int)c };

        /// <summary>
        /// A local match behind the password.
        /// </summary>
        public static void SetLocal(string password) => MatchingParam = new Hashtable { [KeyLocal] = true, [KeyPassword] = password };

        public static string GetPassword() => MatchingParam?[KeyPassword] as string;

        public static bool IsRank() => MatchingParam?[KeyClass] != null;

        public static bool IsLocal(Hashtable roomProps) => roomProps?[KeyLocal] is bool b && b;

        public static bool IsSamePassword(Hashtable roomProps) => roomProps?[KeyPassword] as string == GetPassword();
    }
}
