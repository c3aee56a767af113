/*
 * Builds the stage list and reports the chosen stage. Items exist only for stages with
 * non-negative No and local battle Order, sorted by Order; selecting an item updates the release
 * display, and deciding checks the release, stores the design id and sends the stage number on
 * _StreamSelect.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityGame.Core.UI;
using UnityGame.Core;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    public class StageSelectPresenter : ItemPresenter
    {
		[SerializeField]
		private DataStage _DataStage;

		private void Start()
		{
			StageSelectItem selecting = null;

			// E.g. orders 2, 0 and -1 give two items with order 0 first; the stage with -1 is
			// skipped.
			_DataStage.StageData
				.Where(x => { return x.No >= 0; })
				.Where(x => { return x.LocalBattle.Order >= 0; })
				.OrderBy(x => { return x.LocalBattle.Order; })
				.ToList()
				.ForEach(x =>
				{
					var item = Create() as StageSelectItem;

					if (_Decide)
					{
						item.OnSelecting().Subscribe(_ =>
						{
							UpdateDisplay(x.ReleaseData, x.No, -1);
							selecting = item;
						});
					}

					item.StageData = x;
				});

			// 決定選択
			OnClick()?.Where(_ => (selecting != null))
				.Subscribe(_ =>
					{
						var stage = selecting.StageData;

						CheckRelease(stage.ReleaseData, stage.No, selecting, () =>
						{
							Check(selecting);

							// ステージデザイン
							Config.DesignId = (int)stage.LocalBattle.Design;
							_StreamSelect?.OnNext(stage.No);
						});
					});
		}

		protected override ReleaseId.CategoryId GetCategory()
		{
			return ReleaseId.CategoryId.Stage;
		}

		protected override string GetEnableText()
		{
			return TextData.Get("Common_Decide4");
		}
	}
}
