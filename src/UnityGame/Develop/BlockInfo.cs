namespace UnityGame.Develop
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using UnityEngine;

	/// <summary>
	/// ブロックのジェネレーター設定用ツール.
	/// </summary>
	public class BlockInfo : MonoBehaviour
	{
		/// <summary>
		/// 出力ボタンのダミー.
		/// </summary>
		[Button("Output", "出力")]
		public int OutputDummy;

		/// <summary>
		/// 出力.
		/// </summary>
		private void Output()
		{
			// Blocks under inactive children are left out, so only active blocks are
			// listed.
			List<App.Action.Object.Block> blocks = this.GetComponentsInChildren<App.Action.Object.Block> ().ToList ();
			StringBuilder text = new StringBuilder ();
			blocks.ForEach(x =>
			{
				// World positions, one list entry per line; doubled braces emit literal braces,
				// e.g. "    - {x: 1, y: 0, z: 2}".
				text.Append (string.Format("    - {{x: {0}, y: {1}, z: {2}}}\n"
					, x.transform.position.x
					, x.transform.position.y
					, x.transform.position.z));
			});
			Debug.Log (text);
		}
	}
}
