/*
 * Tests for the avatar item panel on the title screen. Title seeds a save in a throwaway session,
 * reopens the title on that save and opens the panel. Each test clicks list cells and the decide
 * button, then checks the cell's gray lock tint, the button's label and state, and what
 * SaveManager holds afterwards. Several tests open one more session on the kept save to confirm
 * the change reached disk.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Manager;
using Xunit;
using Category = UnityGame.App.ReleaseId.CategoryId;

namespace Tests
{
	public class ItemTests
	{
		const string Panel = "Canvas/AvatarPanel/";
		/// <summary>
		/// Reads the live singleton, so it always reflects whichever Play session is currently
		/// open.
		/// </summary>
		static SaveManager Save => SaveManager.Instance;

		/// <summary>The title with a saved name and the save set up as given, its avatar panel open.</summary>
		static Play Title(Action<SaveManager.GameData> setup = null, int coin = 0)
		{
			// The first session only writes the save and is disposed before the second one loads
			// it with keepSave, so every test starts from this stored state. The coin balance is
			// set after setup runs, so setup cannot override it.
			using (new Play("Top")) { Save.Game.PlayerName = "Alice"; setup?.Invoke(Save.Game); Save.Coin = coin; Save.Save(); }
			return new Play("Top", keepSave: true).Do("click Canvas/ButtonAvatar");
		}

		static Button Decide(string list) => GameObject.Find(Panel + list + "/ButtonDecide").GetComponent<Button>();
		/// <summary>
		/// A cell counts as locked when any Image under it is tinted exactly Color.gray.
		/// </summary>
		static bool Locked(string cell) => GameObject.Find(cell).GetComponentsInChildren<Image>().Any(x => x.color == Color.gray);
		/// <summary>
		/// Checks the saved unlocks, matching on both category and id.
		/// </summary>
		static bool Released(Category category, int id) => Save.Game.ReleaseIds.Any(x => x.Category == category && x.Id == id);

		[Fact]
		public void ChooseAPart_DecideSavesIt_TheTitleAvatarShowsItWhenShownAgain()
		{
			using (var play = Title(x => x.ReleaseIds.Add(new ReleaseId { Category = Category.Option, Id = 1 })))
			{
				// No Canvas/Avatar object exists before a part has been decided.
				Assert.Null(GameObject.Find("Canvas/Avatar"));
				play.Do($"click {Panel}Option/List/Item1", $"click {Panel}Option/ButtonDecide");
				Assert.Equal(1, Save.Game.Avatar.Ids[2]);
				// Clicking the decided item again shows it as already equipped, with decide
				// disabled.
				play.Do($"click {Panel}Option/List/Item1");
				Assert.Equal("In use", play.Text(Panel + "Option/ButtonDecide/Text"));
				Assert.False(Decide("Option").interactable);
				play.Do($"click {Panel}ButtonClose");
				Assert.NotNull(GameObject.Find("Canvas/Avatar").transform.Cast<Transform>().FirstOrDefault(x => x.name == "Option/1"));
			}
			// The fresh session on the kept save shows that the decision was written to disk.
			using (new Play("Top", keepSave: true)) Assert.Equal(new[] { 1, 1, 1 }, Save.Game.Avatar.Ids);
		}

		[Fact]
		public void CoinItem_UnlocksWhenTheBalanceAllows_AndNotBefore()
		{
			const string cell = Panel + "Character/List/Item2";
			// A balance of 299 is one coin short of the 300 price that the lock panel shows.
			using (var play = Title(coin: 299).Do("click " + cell))
			{
				Assert.Equal("300", play.Text(Panel + "Character/Lock/Coin/Text"));
				Assert.Equal("Unlock", play.Text(Panel + "Character/ButtonDecide/Text"));
				Assert.False(Decide("Character").interactable);
				// Raising the balance alone does not refresh the panel; the cell is clicked again
				// so decide re-reads the coins.
				Save.Coin = 300;
				play.Do("click " + cell, $"click {Panel}Character/ButtonDecide");
				Assert.Equal(0, Save.Coin);
				// The Character list stores its unlocks under Category.Body.
				Assert.True(Released(Category.Body, 2));
				Assert.False(Locked(cell));
				Assert.Equal(1, Save.Game.Avatar.Ids[0]);
			}
			using (new Play("Top", keepSave: true)) { Assert.Equal(0, Save.Coin); Assert.True(Released(Category.Body, 2)); }
		}

		/// <summary>Locked at one short of the count, showing it; unlocked by decide once it is met.</summary>
		static void UnlocksAtTheCount(string list, int no, Category category, Action<SaveManager.GameData> below, string text, Action<SaveManager.GameData> met)
		{
			var cell = $"{Panel}{list}/List/Item{no}";
			// The cell is clicked before asserting, so the lock text shown is this cell's
			// condition.
			using var play = Title(below).Do("click " + cell);
			Assert.Equal(text, play.Text(Panel + list + "/Lock/Text"));
			Assert.False(Decide(list).interactable);
			Assert.True(Locked(cell));
			// The save is edited in place and the cell re-clicked so the panel re-evaluates the
			// condition.
			met(Save.Game);
			play.Do("click " + cell, $"click {Panel}{list}/ButtonDecide");
			Assert.True(Released(category, no));
			Assert.False(Locked(cell));
		}

		[Fact]
		public void LockedItem_ShowsItsCondition_DecideDisabledUntilItIsMet() =>
			UnlocksAtTheCount("Weapon", 2, Category.Weapon, x => x.LocalBattle.Count = 4, "Play 5 local battles (4/5)", x => x.LocalBattle.Count = 5);

		[Fact]
		public void RankBattles_AreAllBattlesLessLocalOnes() =>
			UnlocksAtTheCount("Character", 3, Category.Body, x => { x.BattleLog.Count = 12; x.LocalBattle.Count = 3; }, "Play 10 rank battles (9/10)", x => x.BattleLog.Count = 13);

		[Fact]
		public void RankFirstPlaces_LeaveOutLocalWins() =>
			UnlocksAtTheCount("Option", 2, Category.Option, x => { x.BattleLog.RankCount[0] = 1; x.LocalBattle.RankCount[0] = 1; }, "Win 1 rank battles (0/1)", x => x.BattleLog.RankCount[0] = 2);

		[Fact]
		public void PurchaseItem_StaysLocked()
		{
			// Even a balance of 100000 cannot unlock a purchase item; decide stays disabled.
			using var play = Title(coin: 100000).Do($"click {Panel}Weapon/List/Item3", $"click {Panel}Weapon/ButtonDecide");
			Assert.Equal("Buy", play.Text(Panel + "Weapon/ButtonDecide/Text"));
			Assert.False(Decide("Weapon").interactable);
			Assert.True(Locked(Panel + "Weapon/List/Item3"));
			Assert.Empty(Save.Game.ReleaseIds);
		}

		[Fact]
		public void StampList_MarksWhatIsUnlocked()
		{
			using var play = Title(x => x.ReleaseIds.AddRange(new[] { new ReleaseId { Category = Category.Stamp, Id = 3 }, new ReleaseId { Category = Category.Body, Id = 4 } }));
			// Only the Stamp release of id 3 counts, so stamps 0 to 3 are open and stamp 4 stays
			// locked despite the Body release with id 4.
			Assert.Equal(new[] { false, false, false, false, true, true }, Enumerable.Range(0, 6).Select(i => Locked($"{Panel}Stamp/List/Item{i}")));
		}

		/// <summary>The stage list as the LocalStage popup holds it: the "UI/StageList" prefab, here on the title canvas.</summary>
		[Fact]
		public void StageList_NamesStages_AndShowsWhatUnlocksThem()
		{
			using var play = Title(coin: 499);
			// The prefab is instantiated by hand, and the wait lets it build its list before
			// anything is read.
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/StageList"), GameObject.Find("Canvas").transform);
			const string list = "Canvas/StageList(Clone)/";
			play.Do("wait 0.2");
			Assert.Equal("Desert Cross", play.Text(list + "List/Item2/Name"));
			Assert.False(Locked(list + "List/Item0"));
			play.Do($"click {list}List/Item0");
			Assert.Equal("Select", play.Text(list + "ButtonDecide/Text"));
			play.Do($"click {list}List/Item1");
			// 499 coins is one short of the 500 shown, so decide stays disabled.
			Assert.Equal("500", play.Text(list + "Lock/Coin/Text"));
			Assert.False(GameObject.Find(list + "ButtonDecide").GetComponent<Button>().interactable);
			Assert.True(Locked(list + "List/Item1"));
		}
	}
}
