// The stage side of the battle: the floor's prefabs, the shell, the hit effect, and the stage object.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGame.App.Action.Object;
using UnityGame.App.Manager;
using UnityGame.Data;
using Presenter = UnityGame.App.Action.Presenter;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterStage()
		{
			Resources.RegisterPrefab("Shell", ShellPrefab);
			Resources.RegisterPrefab("Floor/Normal", () => Tile("Floor"));
			Resources.RegisterPrefab("Floor/FixedBlock", FixedBlockPrefab);
			Resources.RegisterPrefab("Floor/Block", BlockPrefab);
			Resources.RegisterPrefab("Floor/Warp", WarpPrefab);
			Resources.RegisterPrefab("Floor/Cliff", () => CliffNode(null));
			Resources.RegisterPrefab("Floor/Bridge", () => { var bridge = Tile("Bridge"); CliffNode(bridge.transform); return bridge; });
			Resources.RegisterPrefab("Floor/Break", () => Tile("Break"));
			Resources.RegisterPrefab("Effect/PlayerHit", () => Tile("PlayerHit"));
		}

		/// <summary>The stage tagged "Stage", sudden death following the clock; and the effect manager if there is none.</summary>
		internal static GameObject StageNode(GameObject gameTime)
		{
			if (EffectManager.Instance == null)
				Node("EffectManager").AddComponent<EffectManager>().Set("_Effects", new List<GameObject> { Resources.Load<GameObject>("Effect/PlayerHit") });
			// Inactive while the Inspector's fields are set, so Awake sees them wherever this is called.
			var stage = Node("Stage");
			stage.tag = "Stage";
			stage.SetActive(false);
			stage.AddComponent<Stage>().Set("_DataStage", Data<DataStage>()).Set("_GameTime", gameTime)
				.Set("_PrefabFloor", Resources.Load<GameObject>("Floor/Normal"))
				.Set("_PrefabFixedBlock", Resources.Load<GameObject>("Floor/FixedBlock"))
				.Set("_PrefabBlock", Resources.Load<GameObject>("Floor/Block"))
				.Set("_PrefabWarp", Resources.Load<GameObject>("Floor/Warp"))
				.Set("_PrefabCliff", Resources.Load<GameObject>("Floor/Cliff"))
				.Set("_PrefabBridge", Resources.Load<GameObject>("Floor/Bridge"))
				.Set("_PrefabBreak", Resources.Load<GameObject>("Floor/Break"));
			stage.SetActive(true);
			return stage;
		}

		static GameObject Tile(string sprite, Transform parent = null)
		{
			var tile = Node(sprite, parent);
			tile.AddComponent<SpriteRenderer>().sprite = Sprite(sprite);
			return tile;
		}

		/// <summary>A solid one-cell box over the cell whose corner is the object's position.</summary>
		static void Solid(GameObject go)
		{
			var box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0.5f, 0.5f, 0.5f);
		}

		static GameObject ShellPrefab()
		{
			var shell = Node("Shell", null, typeof(PhotonView), typeof(UnityGame.App.Action.RPCReceiver), typeof(UnityGame.App.Action.Shell.Shell), typeof(Rigidbody));
			var sphere = shell.AddComponent<SphereCollider>();
			sphere.radius = 0.15f;
			sphere.isTrigger = true;
			Tile("Shell", shell.transform);
			return shell;
		}

		/// <summary>A wall with the design's animated decoration on it.</summary>
		static GameObject FixedBlockPrefab()
		{
			var wall = Tile("FixedBlock");
			Solid(wall);
			Tile("Decoration", wall.transform).AddComponent<Presenter.StageObject>();
			return wall;
		}

		static GameObject BlockPrefab()
		{
			var block = Tile("Block");
			Solid(block);
			block.AddComponent<Block>();
			return block;
		}

		/// <summary>The tile triggers near its centre; its sprite is drawn through the mask.</summary>
		static GameObject WarpPrefab()
		{
			var warp = Node("Warp", null, typeof(Warp), typeof(Rigidbody));
			warp.GetComponent<Rigidbody>().isKinematic = true;
			var box = warp.AddComponent<BoxCollider>();
			box.center = new Vector3(0.5f, 0f, 0.5f);
			box.size = new Vector3(0.5f, 1f, 0.5f);
			box.isTrigger = true;
			warp.AddComponent<Presenter.Warp>().Set("_MaskTex", Sprite("WarpMask"));
			Tile("Warp", warp.transform).GetComponent<SpriteRenderer>().sharedMaterial = new Material { name = "MaskCustomWarp" };
			return warp;
		}

		/// <summary>A cliff edge; the presenter picks one of its 11 sprites from the neighbours.</summary>
		static GameObject CliffNode(Transform parent)
		{
			var cliff = Tile("Cliff", parent);
			var shapes = new[] { "TBRL", "TB", "RL", "TR", "TL", "BR", "BL", "T", "B", "R", "L" };
			cliff.AddComponent<Presenter.Cliff>().Set("_Sprites", shapes.Select(x => Sprite("Cliff" + x)).ToList());
			return cliff;
		}
	}
}
