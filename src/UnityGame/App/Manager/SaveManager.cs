using System;
using System.Collections.Generic;
using System.IO;
using UniRx;
using UnityEngine;

namespace UnityGame.App.Manager
{
	/// <summary>
	/// The saved data, kept as JSON under the persistent data path.
	/// </summary>
	public class SaveManager : Core.Singleton<SaveManager>
	{
		#region Data
		/// <summary>
		/// The player's progress.
		/// </summary>
		[Serializable]
		public class GameData
		{
			public string PlayerName = string.Empty;
			/// <summary>
			/// The ranking key, made once.
			/// </summary>
			public string Guid = string.Empty;
			/// <summary>
			/// The first body and weapon; option 0 is none.
			/// </summary>
			public AvatarData Avatar = new AvatarData { Ids = new[] { 1, 1, 0 } };
			public List<ReleaseId> ReleaseIds = new List<ReleaseId>();
			public BattleLogData BattleLog = new BattleLogData();
			public LocalBattleLog LocalBattle = new LocalBattleLog();
			public AdData Ad = new AdData();
		}

		/// <summary>
		/// Totals of the rank matches.
		/// </summary>
		[Serializable]
		public class BattleLogData
		{
			public int Count, Win, Lose, Kill, CoinTotal;
			/// <summary>
			/// The position on the online board.
			/// </summary>
			public int Ranking;
			public int[] RankCount = new int[Define.PlayerMax];
		}

		/// <summary>
		/// Totals of the local matches, and the last password.
		/// </summary>
		[Serializable]
		public class LocalBattleLog
		{
			public int Count, Kill;
			public int[] RankCount = new int[Define.PlayerMax];
			public string Password = string.Empty;
		}

		[Serializable]
		public class AdData
		{
			public int InterstitialCount;
		}

		/// <summary>
		/// The settings.
		/// </summary>
		[Serializable]
		public class ConfigData
		{
			public bool IsShowName = true, IsSe = true, IsBgm = true, IsTutorial, IsShowMap = true;
		}

		[Serializable]
		class SaveData
		{
			public GameData Game = new GameData();
			public ConfigData Config = new ConfigData();
			public int Coin;
		}
		#endregion

		SaveData _Data = new SaveData();
		readonly ReactiveProperty<int> _Coin = new ReactiveProperty<int>();

		static string FilePath => Path.Combine(Application.persistentDataPath, "save.json");

		public GameData Game => _Data.Game;
		public ConfigData Config => _Data.Config;

		/// <summary>
		/// The spendable balance.
		/// </summary>
		public int Coin
		{
			get => _Data.Coin;
			set => _Coin.Value = _Data.Coin = value;
		}

		/// <summary>
		/// The balance now and at each change.
		/// </summary>
		public IObservable<int> StreamCoin => _Coin;

		protected override void Awake()
		{
			base.Awake();
			if (File.Exists(FilePath)) JsonUtility.FromJsonOverwrite(File.ReadAllText(FilePath), _Data);
			_Coin.Value = _Data.Coin;
			if (string.IsNullOrEmpty(Game.Guid))
			{
				Game.Guid = System.Guid.NewGuid().ToString();
				Save();
			}
		}

		public void Save() => File.WriteAllText(FilePath, JsonUtility.ToJson(_Data));
	}
}
