using UnityEngine;
using UnityGame.App.Action.Object;
using UnityGame.Data;
using Xunit;
using No = UnityGame.Data.FloorData.FloorNo;

namespace Tests
{
	public class StageTests
	{
		[Fact]
		public void SuddenDeath_ErodesFromTheOutsideIn_AndSparesCliffsAndBridges()
		{
			// Stage 0: sudden death runs from the hurry-up (about 65 s) to the end (about 125 s), a ring every 15 s.
			using var play = new Play("Battle", setup: UnityGame.App.Network.Config.Reset).Do("wait 88");
			var floor = GameObject.FindWithTag("Stage").GetComponent<Stage>().Floor;
			Assert.Equal((No.Break, No.Normal), (floor.GetNo(1, 1), floor.GetNo(2, 2)));
			play.Do("wait 15");
			Assert.Equal((No.Break, No.Normal), (floor.GetNo(2, 2), floor.GetNo(3, 3)));
			play.Do("wait 15");
			Assert.Equal((No.Break, No.Cliff, No.Bridge), (floor.GetNo(3, 3), floor.GetNo(3, 4), floor.GetNo(4, 4)));
			Assert.Equal(No.Normal, Resources.Load<DataStage>("Data/DataStage").StageData[0].Floor.GetNo(1, 1));
		}
	}
}
