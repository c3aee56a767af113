/*
 * Fills the battle record screen once at start from the saved BattleLog: total coins, current
 * ranking, the count of each of four finishing places, kills and battles played. Each number is
 * put into a localized template by replacing its {n} token; unit1 formats the ranking, unit3
 * formats kills, and unit2 formats every count.
 */
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityEngine.UI;


namespace UnityGame.App.Presenter
{
	public class BattleLog : UIBase
	{
		[SerializeField] Text _TextScore = null;
		[SerializeField] Text _TextRank = null;
		[SerializeField] Text _TextRank1 = null;
		[SerializeField] Text _TextRank2 = null;
		[SerializeField] Text _TextRank3 = null;
		[SerializeField] Text _TextRank4 = null;
		[SerializeField] Text _TextKill = null;
		[SerializeField] Text _TextCount = null;


		void Start()
		{
			var log = SaveManager.Instance.Game.BattleLog;

			var unit1 = TextData.Get( "BattleLog_Unit1" );
			var unit2 = TextData.Get( "BattleLog_Unit2" );
			var unit3 = TextData.Get( "BattleLog_Unit3" );

			_TextScore.text = $"{SaveManager.Instance.Game.BattleLog.CoinTotal}";
			_TextRank .text = unit1.Replace( "{n}", $"{log.Ranking}" );
			// RankCount needs at least four entries, with index 0 being first place.
			_TextRank1.text = unit2.Replace( "{n}", $"{log.RankCount[ 0 ]}" );
			_TextRank2.text = unit2.Replace( "{n}", $"{log.RankCount[ 1 ]}" );
			_TextRank3.text = unit2.Replace( "{n}", $"{log.RankCount[ 2 ]}" );
			_TextRank4.text = unit2.Replace( "{n}", $"{log.RankCount[ 3 ]}" );
			_TextKill .text = unit3.Replace( "{n}", $"{log.Kill}" );
			_TextCount.text = unit2.Replace( "{n}", $"{log.Count}" );
		}
	}
}
