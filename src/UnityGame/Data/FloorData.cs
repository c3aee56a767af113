using System.Linq;

namespace UnityGame.Data
{
	/// <summary>
	/// 床データ.
	/// </summary>
	[System.Serializable]
	public class FloorData
	{
		/// <summary>
		/// 床データ配列.
		/// </summary>
		public System.Collections.Generic.List<FloorDataSub> Value;

		/// <summary>
		/// 床データ.
		/// </summary>
		public enum FloorNo {
			/// <summary>
			/// 不正
			/// </summary>
			Invalid = -1,
			/// <summary>
			/// 通常
			/// </summary>
			Normal = 0,
			/// <summary>
			/// ブロック不可
			/// </summary>
			FixedBlock = 1,
			/// <summary>
			/// ブロック可
			/// </summary>
			Block = 2,
			/// <summary>
			/// ギミック
			/// </summary>
			Gimmick = 100,
			/// <summary>
			/// ワープ
			/// </summary>
			Warp = Gimmick + 0,
			/// <summary>
			/// 断崖
			/// </summary>
			Cliff = Gimmick + 1,
			/// <summary>
			/// 橋
			/// </summary>
			Bridge = Gimmick + 2,
			/// <summary>
			/// 毒沼
			/// </summary>
			Break = Gimmick + 100,
		}

		/// <summary>
		/// 有効か判定.
		/// </summary>
		/// <returns><c>true</c>, if valid was ised, <c>false</c> otherwise.</returns>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		public bool IsValid(int x, int y)
		{
			// Rows may differ in length, so x is checked against row y itself; any out-of-range
			// coordinate is treated as impassable rather than throwing.
			if (x < 0 || y < 0 || y >= Value.Count || x >= Value[y].Value.Count)
			{
				return false;
			}
			return IsPassage(Value[y].Value[x]);
		}

		/// <summary>
		/// プレイヤーが通過可能か判定.
		/// </summary>
		/// <returns><c>true</c>, if passage was ised, <c>false</c> otherwise.</returns>
		/// <param name="v">V.</param>
		public static bool IsPassage(int v)
		{
			// Values not in the enum still cast without error and fall through to false, so
			// unknown floor codes block movement.
			FloorNo no = (FloorNo)v;
			switch (no) {
				case FloorNo.Normal:
				case FloorNo.Block:
				// Gimmick and Warp share the value 100, so this case also covers Warp; Cliff (101)
				// and Break (200) stay impassable.
				case FloorNo.Gimmick:
				case FloorNo.Bridge:
					return true;
			}
			return false;
		}

		/// <summary>
		/// 突然死で侵食できる床か判定.
		/// </summary>
		/// <returns><c>true</c>, if sudden death was ised, <c>false</c> otherwise.</returns>
		/// <param name="v">V.</param>
		public static bool IsSuddenDeath(FloorNo v)
		{
			// Bridge is passable but left out here, so sudden death never erodes a bridge.
			switch (v) {
				case FloorNo.Normal:
				case FloorNo.Block:
				case FloorNo.Gimmick:
					return true;
			}
			return false;
		}

		/// <summary>
		/// ブロック数取得.
		/// </summary>
		/// <returns>The block.</returns>
		public int GetBlockNum()
		{
			// Counts only cells equal to Block (2); FixedBlock (1) is excluded.
			return Value.Sum(x => 
				x.Value.Count(y => 
					y == (int)FloorData.FloorNo.Block
				)
			);
		}

		/// <summary>
		/// 床の種類を取得.
		/// </summary>
		/// <returns>床の種類.</returns>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		public FloorNo GetNo(int x, int y)
		{
			// Out-of-range coordinates return Invalid (-1) instead of throwing, so callers can
			// probe neighbours past the edge.
			if (x < 0 || y < 0 || y >= Value.Count || x >= Value[y].Value.Count)
			{
				return FloorNo.Invalid;
			}
			return (FloorNo)Value[y].Value[x];
		}

		/// <summary>
		/// 床の種類を設定.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="no">床の種類.</param>
		public void SetNo(int x, int y, FloorNo no)
		{
			// Writes outside the grid are silently ignored; the grid never grows.
			if (x < 0 || y < 0 || y >= Value.Count || x >= Value [y].Value.Count) {
				return;
			}
			Value[y].Value[x] = (int)no;
		}

		/// <summary>
		/// 床データのサブクラス.
		/// </summary>
		[System.Serializable]
		public class FloorDataSub
		{
			/// <summary>
			/// １行分.
			/// </summary>
			public System.Collections.Generic.List<int> Value;
		}
	}
}
