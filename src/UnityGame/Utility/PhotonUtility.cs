using System.Linq;

namespace UnityGame.Utility
{
	/// <summary>
	/// Slots and the shared clock of the room.
	/// </summary>
	public static class PhotonUtility
	{
		/// <summary>
		/// The local player's 1-based slot; 1 offline.
		/// </summary>
		public static int MyID => PhotonNetwork.inRoom ? PhotonNetwork.player.ID.OwnerID() : 1;

		/// <summary>
		/// Seconds on the server clock in a room (wrapping at uint.MaxValue / 1000), else the local clock.
		/// </summary>
		public static float Time => PhotonNetwork.inRoom ? (float)(PhotonNetwork.time % (uint.MaxValue / 1000d)) : UnityEngine.Time.time;

		/// <summary>
		/// The 1-based slot of a Photon player ID, by ascending ID; 0 when absent.
		/// </summary>
		public static int OwnerID(this int photonPlayerId) =>
			PhotonNetwork.playerList.OrderBy(x => x.ID).ToList().FindIndex(x => x.ID == photonPlayerId) + 1;
	}
}
