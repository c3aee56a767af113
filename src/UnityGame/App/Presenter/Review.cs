/*
 * After a battle won in first place, checks the review entries against the battle log and, on a
 * match, runs a short chain of MessagePopups asking about a review. The rectangle ad is hidden
 * while the chain is open and shown again at its end.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.App.Action;
using UnityGame.Core;
using UnityGame.Utility;
using System.Linq;
using UnityGame.Data;
using UnityGame.Core.UI;
using UnityEngine.Events;
using UnityGame.Ad;

namespace UnityGame.App.Presenter
{
    public class Review : ActionBase
    {
		[SerializeField]
		private DataSystem _DataSystem;

		private void Start()
		{
			Observable.Return(Unit.Default)
				.Where(_ => { return Action.BattleLog.Ranking == 1; })
				.DelayFrame(1)
				.Subscribe(_ =>
				{
					var log = SaveManager.Instance.Game.BattleLog;

					// Matches when the log's battle count is at most the entry's Limit and
					// RankCount[0] equals its Count exactly; e.g. Limit 10 and Count 3 match only
					// with at most 10 battles and RankCount[0] at 3.
					var find = _DataSystem.Reviews
						.Where(x => { return (log.Count <= x.Limit); })
						.Where(x => { return (log.RankCount[0] == x.Count); })
						.FirstOrDefault();
					if(find != null) ShowReview();
				});
		}

		void ShowReview()
		{


			UnityAction<bool> checkShow = (isShow) =>
			{
				if (isShow)
					UnityGame.Ad.AdRectangle.Show();
				else
					UnityGame.Ad.AdRectangle.Hide();
			};

			// 初めに質問するか
			var p = MessagePopup.GetParamTwo(TextData.Get("Review1"), "Common_No", "Common_Yes");
			// Setting IsContinue stops the first popup from closing itself after this callback;
			// the follow-up popup is shown on the next frame.
			p.Callback0 = () =>
			{
				p.IsContinue = true;

				NextFrameAction(() =>
				{
					// いいえを押した場合、メッセージを表示
					p = MessagePopup.GetParamOne(TextData.Get("Review3"));
					p.Callback0 = () =>
					{
						checkShow(true);
					};
					UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(p));
				});
			};
			p.Callback1 = () =>
			{
				p.IsContinue = true;

				NextFrameAction(() =>
				{
					// はいを押した場合、レビューを求める
					p = MessagePopup.GetParamTwo(TextData.Get("Review2"), "Review2_No", "Review2_Yes");
					p.Callback0 = () =>
					{
						checkShow(true);
					};
					p.Callback1 = () =>
					{
                        Plugins.ShowReviewPage("YOUR_APP_STORE_ID");
						checkShow(true);
					};
					UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(p));
				});
			};



			UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(p));
			// Hides the ad once the first popup is requested; each final button calls
			// checkShow(true) to bring it back.
			checkShow?.Invoke(false);
		}
    }
}
