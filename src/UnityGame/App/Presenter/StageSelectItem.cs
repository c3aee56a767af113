/*
 * List entry for one stage: builds its label from the stage and design texts, then loads the stage
 * prefab and adds its default sprite, flagged when the stage is not unlocked.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.Core.UI;
using UnityGame.Data;
using UnityGame.Utility;
using UnityGame.Core;
using UnityGame.App.Manager;

namespace UnityGame.App.Presenter
{
    public class StageSelectItem : ScrollItem
    {
		[SerializeField]
		private Text _TextName;

		public StageData StageData { get; set; }

		/// <summary>
		/// StageData must be set before Start runs; StageSelectPresenter assigns it right after
		/// creating the item.
		/// </summary>
		private void Start()
		{
			// テキスト
			_TextName.text = TextData.Get($"Stage{StageData.No}");

			// デザイン
			var design = TextData.Get($"StageDesign{(int)StageData.LocalBattle.Design}");
			_TextName.text = _TextName.text.Replace("{design}", design);

			var save = SaveManager.Instance.Game.ReleaseIds;

			Resources.LoadAsync<GameObject>($"Stage/{StageData.No}")
				.AsAsyncOperationObservable()
				.Where(x => { return x.isDone;})
				.Select(x => { return x.asset as GameObject; })
				.FirstOrDefault()
				.Where(x => { return x != null; })
				.Subscribe(x =>
				{
					var avatar = x.GetComponent<PrefabAvatar>();

					// Unlocked means a Free release type, or a saved release id with the Stage
					// category and this stage number.
					bool isClear = (StageData.ReleaseData.Type == ReleaseData.ReleaseType.Free)
						|| save.Any(y => y.Category == ReleaseId.CategoryId.Stage && y.Id == StageData.No);

					this.AddImage(avatar.Data, !isClear);
				});
		}
	}
}
