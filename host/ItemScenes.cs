// The item lists: the title's avatar panel (body, weapon, option) and stamp list, the stage list, and their cells.
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Data;

namespace Host
{
	public static partial class Scenes
	{
		static partial void RegisterItems()
		{
			Resources.RegisterPrefab("UI/AvatarItem", () => Cell<AvatarItem>("AvatarItem"));
			Resources.RegisterPrefab("UI/StampItem", () => Cell<StampItem>("StampItem"));
			Resources.RegisterPrefab("UI/StageSelectItem", StageCell);
			Resources.RegisterPrefab("UI/StageList", () =>
			{
				var root = Node("StageList", null, typeof(RectTransform));
				StageList(root, root.transform);
				return root;
			});
		}

		/// <summary>The avatar panel and the button that opens it; the title avatar is hidden while the panel is open.</summary>
		static partial void TopItems(Transform canvas)
		{
			var holder = canvas.Find("Avatar").gameObject;
			var panel = Node("AvatarPanel", canvas, typeof(RectTransform));
			panel.SetActive(false);
			var open = Button(canvas, "ButtonAvatar", () => { holder.SetActive(false); panel.SetActive(true); }, "");
			open.GetComponentInChildren<Text>().gameObject.AddComponent<TextSetter>().Set("_VariableName", "Top_Avatar");
			foreach (var part in new[] { AvatarParts.Character, AvatarParts.Weapon, AvatarParts.Option })
			{
				var list = Node(part.ToString(), panel.transform, typeof(RectTransform));
				ItemList<AvatarPresenter>(list, list.transform, "UI/AvatarItem", true)
					.Set("_DataAvatar", Data<DataAvatar>()).Set("_AvatarParts", part).Set("_Scaling", 0.5f);
			}
			StampList(Node("Stamp", panel.transform, typeof(RectTransform)).transform, true);
			var close = Button(panel.transform, "ButtonClose", () => { panel.SetActive(false); holder.SetActive(true); }, "");
			close.GetComponentInChildren<Text>(true).gameObject.AddComponent<TextSetter>().Set("_VariableName", "Text_CmnBack");
		}

		/// <summary>A stamp list under the parent; without decide a tap chooses a stamp (the lobby's use).</summary>
		internal static StampPresenter StampList(Transform parent, bool decide) =>
			ItemList<StampPresenter>(parent.gameObject, parent, "UI/StampItem", decide).Set("_DataStamp", Data<DataStamp>());

		/// <summary>The stage list: its presenter on the owner (LocalStage reads it from its own object), the list under the given transform.</summary>
		internal static StageSelectPresenter StageList(GameObject owner, Transform under) =>
			ItemList<StageSelectPresenter>(owner, under, "UI/StageSelectItem", true).Set("_DataStage", Data<DataStage>());

		/// <summary>
		/// An ItemPresenter on the owner; under the given transform the cells' parent "List" with its trailing "Space"
		/// (new cells go before it), and with decide the button and the lock panel ("Text", "Coin" with its icon and text).
		/// </summary>
		static T ItemList<T>(GameObject owner, Transform under, string cell, bool decide) where T : ItemPresenter
		{
			var list = Node("List", under, typeof(RectTransform)).transform;
			Node("Space", list, typeof(RectTransform));
			var presenter = owner.AddComponent<T>().Set("_Parent", list).Set("_PrefabItem", Resources.Load<GameObject>(cell));
			if (!decide) return presenter;
			var button = Button(under, "ButtonDecide", null, "");
			button.interactable = false;
			button.GetComponentInChildren<Text>(true).gameObject.AddComponent<TextSetter>().Set("_VariableName", "Skin1");
			var locked = Node("Lock", under, typeof(RectTransform));
			Label(locked.transform, "Text");
			var coin = Node("Coin", locked.transform, typeof(RectTransform)).transform;
			Node("Icon", coin, typeof(RectTransform)).AddComponent<Image>().sprite = Sprite("Coin");
			Label(coin, "Text");
			locked.SetActive(false);
			return presenter.Set("_Decide", button).Set("_LockObject", locked);
		}

		/// <summary>A list cell: a button, with its selection mark and cursor hidden.</summary>
		static GameObject Cell<T>(string name) where T : ScrollItem
		{
			var root = Node(name, null, typeof(RectTransform), typeof(Image));
			root.AddComponent<Button>();
			GameObject Mark(string mark)
			{
				var image = Node(mark, root.transform, typeof(RectTransform)).AddComponent<Image>();
				image.sprite = Sprite(mark);
				image.gameObject.SetActive(false);
				return image.gameObject;
			}
			root.AddComponent<T>().Set("_Check", Mark("Check")).Set("_Cursor", Mark("Cursor"));
			root.AddComponent<CellName>();
			return root;
		}

		static GameObject StageCell()
		{
			var cell = Cell<StageSelectItem>("StageSelectItem");
			cell.GetComponent<StageSelectItem>().Set("_TextName", Label(cell.transform, "Name"));
			return cell;
		}

		/// <summary>
		/// Names a cell "Item{No}" after its data, so that a typed path reaches each one (in Unity the player taps where it is drawn;
		/// here every clone would be "…(Clone)").
		/// </summary>
		sealed class CellName : MonoBehaviour
		{
			void Start() => name = "Item" + (GetComponent<ScrollItem>() switch
			{
				AvatarItem x => x.AvatarData.No,
				StampItem x => x.StampData.No,
				StageSelectItem x => x.StageData.No,
				_ => transform.GetSiblingIndex(),
			});
		}
	}
}
