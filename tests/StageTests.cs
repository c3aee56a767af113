using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityGame.App.Action;
using UnityGame.App.Action.Collision;
using UnityGame.App.Action.Object;
using UnityGame.App.Network;
using UnityGame.Data;
using UnityGame.Utility;
using Xunit;
using No = UnityGame.Data.FloorData.FloorNo;
using Shot = UnityGame.App.Action.Shell.Shell;

namespace Tests
{
	public class StageTests
	{
		/// <summary>Sends the end time, as GameTime does after the hurry-up.</summary>
		public class Clock : MonoBehaviour, IObservableEx<float>
		{
			public readonly Subject<float> End = new Subject<float>();
			public System.IObservable<float> OnStream() => End;
		}

		/// <summary>A body that takes hits and notes the warp it enters, as Warper looks it up.</summary>
		public class Body : MonoBehaviour, ICollisionReceiver
		{
			public readonly List<HitParam> Hits = new List<HitParam>();
			public Warp Warp;
			public void OnHit(HitParam p) => Hits.Add(p);
			void OnTriggerEnter(Collider c) => Warp = c.attachedRigidbody ? c.attachedRigidbody.GetComponent<Warp>() : Warp;
		}

		static object Call(string method, params object[] args) =>
			typeof(Host.Scenes).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

		/// <summary>Stage 0 from the host's prefabs, in a scene of its own.</summary>
		static Play Open(out Stage stage, out Clock clock)
		{
			Clock c = null;
			var play = new Play("StageTest", setup: () =>
			{
				Config.StageId = 0;
				Call("RegisterStage");
				UnityEngine.SceneManagement.SceneManager.RegisterScene("StageTest", () =>
					Call("StageNode", (c = new GameObject("GameTime").AddComponent<Clock>()).gameObject));
			});
			(stage, clock) = (GameObject.FindWithTag("Stage").GetComponent<Stage>(), c);
			return play;
		}

		/// <summary>A player-like body (slot 1 offline) on a cell centre.</summary>
		static Body Put(float x, float z)
		{
			var go = new GameObject("Body", typeof(Rigidbody), typeof(NetworkAction));
			go.transform.position = new Vector3(x, 0, z);
			var box = go.AddComponent<BoxCollider>();
			(box.isTrigger, box.size) = (true, Vector3.one * 0.8f);
			return go.AddComponent<Body>();
		}

		static Shot Fire(Vector3 from, int id)
		{
			var shell = Object.Instantiate(Resources.Load<GameObject>("Shell"), from + Vector3.up * 0.3f, Quaternion.identity).GetComponent<Shot>();
			shell.SetParam(new Shot.Param { Dir = Vector3.forward, ID = id, Life = 2, Damage = 10 });
			return shell;
		}

		[Fact]
		public void Warp_LeadsToItsPartner_AndLeavesOnAPassableSide()
		{
			using var play = Open(out var stage, out _);
			var warps = Object.FindObjectsOfType<Warp>();
			Assert.Equal((new Vector3(2, 0, 3), new Vector3(6, 0, 5)), (warps[0].transform.position, warps[1].transform.position));
			var body = Put(2.5f, 3.5f);
			EngineLoop.Step();
			Assert.Same(warps[0], body.Warp);
			Assert.Same(warps[1], body.Warp.GetWarpTo());
			Assert.Same(warps[0], warps[1].GetWarpTo());
			Assert.Equal(Vector3.forward, warps[1].GetValidDir());
			Assert.Equal(Vector3.back, warps[0].GetValidDir());
		}

		[Fact]
		public void Shell_PassesItsShooter_BreaksABlock_AndHitsAnotherPlayer()
		{
			using var play = Open(out var stage, out _);
			var body = Put(4.5f, 2.5f);
			Assert.NotNull(stage.GetBlock(4, 3));
			var shell = Fire(body.transform.position, 1);
			EngineLoop.Run(0.5f);
			Assert.Empty(body.Hits);
			Assert.Null(stage.GetBlock(4, 3));
			Assert.False(shell);
			Fire(body.transform.position, 2);
			EngineLoop.Run(0.1f);
			Assert.Equal((2, 10), (body.Hits.Single().ID, body.Hits[0].Damage));
		}

		[Fact]
		public void SuddenDeath_ErodesFromTheOutsideIn_AndSparesCliffsAndBridges()
		{
			using var play = Open(out var stage, out var clock);
			var floor = stage.Floor;
			var warp = Object.FindObjectsOfType<Warp>()[0];
			clock.End.OnNext(PhotonUtility.Time + 40);
			EngineLoop.Run(11);
			Assert.Equal((No.Break, No.Break, No.Normal), (floor.GetNo(1, 1), floor.GetNo(7, 5), floor.GetNo(2, 2)));
			Assert.Null(stage.GetBlock(7, 5));
			Assert.True(warp);
			EngineLoop.Run(10);
			Assert.Equal((No.Break, No.Normal), (floor.GetNo(2, 2), floor.GetNo(3, 3)));
			Assert.False(warp);
			EngineLoop.Run(10);
			Assert.Equal((No.Break, No.Break), (floor.GetNo(3, 3), floor.GetNo(4, 3)));
			Assert.Equal((No.Bridge, No.Cliff, No.FixedBlock), (floor.GetNo(4, 4), floor.GetNo(3, 4), floor.GetNo(0, 4)));
			var tiles = stage.GetComponentsInChildren<SpriteRenderer>().Select(x => x.sprite.name).ToList();
			Assert.Equal((44, 0), (tiles.Count(x => x == "Break"), tiles.Count(x => x == "Floor")));
			Assert.Equal(No.Normal, Resources.Load<DataStage>("Data/DataStage").StageData[0].Floor.GetNo(1, 1));
		}
	}
}
