using System;
using System.Collections.Generic;
using System.Linq;
using NCMB;
using UnityEngine.Events;

namespace UnityGame.Utility
{
	/// <summary>
	/// The online scoreboard on NCMB: one record per player, keyed by the save's Guid.
	/// </summary>
	public class Ranking
	{
		/// <summary>
		/// One player's line on the board.
		/// </summary>
		public class RankingData
		{
			public string Guid;
			public string Name;
			public int Score;
		}

		const string ClassName = "Ranking";
		const string KeyGuid = "guid", KeyName = "name", KeyScore = "score", KeyBattleCount = "battleCount";

		/// <summary>
		/// Most lines fetched.
		/// </summary>
		const int ListMax = 100;

		/// <summary>
		/// The board of the last FetchRanking, best first.
		/// </summary>
		public List<RankingData> RankingList { get; private set; } = new List<RankingData>();

		/// <summary>
		/// Adds the player's record, or updates it when the Guid is already on the board.
		/// </summary>
		public void PostRanking(RankingData d, int battleCount, UnityAction onOk, UnityAction onError)
		{
			new NCMBQuery<NCMBObject>(ClassName).WhereEqualTo(KeyGuid, d.Guid).FindAsync((list, e) =>
			{
				if (e != null)
				{
					onError?.Invoke();
					return;
				}
				var record = list.FirstOrDefault() ?? new NCMBObject(ClassName);
				record[KeyGuid] = d.Guid;
				record[KeyName] = d.Name;
				record[KeyScore] = d.Score;
				record[KeyBattleCount] = battleCount;
				record.SaveAsync(x => (x == null ? onOk : onError)?.Invoke());
			});
		}

		/// <summary>
		/// The 1-based position of the score: one more than the records scoring higher. Nothing on error.
		/// </summary>
		public void FetchRank(int score, UnityAction<int> onRank)
		{
			new NCMBQuery<NCMBObject>(ClassName).WhereGreaterThan(KeyScore, score).CountAsync((n, e) =>
			{
				if (e == null)
				{
					onRank?.Invoke(n + 1);
				}
			});
		}

		/// <summary>
		/// Fills RankingList with the best records. Nothing on error.
		/// </summary>
		public void FetchRanking(UnityAction onDone)
		{
			var query = new NCMBQuery<NCMBObject>(ClassName).OrderByDescending(KeyScore);
			query.Limit = ListMax;
			query.FindAsync((list, e) =>
			{
				if (e != null)
				{
					return;
				}
				RankingList = list.Select(x => new RankingData
				{
					Guid = x[KeyGuid] as string,
					Name = x[KeyName] as string,
					Score = Convert.ToInt32(x[KeyScore]),
				}).ToList();
				onDone?.Invoke();
			});
		}
	}
}
