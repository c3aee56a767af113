/*
 * Scores the match that just ended, shows the reward and records it when the scene starts. The
 * static BattleLog holds the finished match, while save.Game.BattleLog keeps running totals. Both
 * reward tables come from _DataBattle and are picked by whether the match was ranked. The reward
 * is credited and saved, and then the static log is reset, so every read of it must come before
 * that. The lobby and top buttons share one guarded fade-out transition, and the video button
 * credits the reward a second time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Ad;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Scene
{
    public class Result : Base
    {
        [SerializeField]
        DataBattle _DataBattle;
        [SerializeField]
        DataLobby _DataLobby;
        [SerializeField]
        Button _BtnLobby;
        [SerializeField]
        Button _BtnTop;
        [SerializeField]
        Button _BtnVideo;
        [SerializeField]
        Text _TextScore;
        [SerializeField]
        Text _TextScoreTotal;
        [SerializeField]
        Text _TextKillScore;

        [SerializeField]
        List<GameObject> _ListAnim;

        void Start ()
        {
            // Both navigation buttons share this flag. The first call sets it, so any later press
            // from either button is ignored while the white fade-out runs; the scene change itself
            // happens only in the fade callback.
            bool isTransition = false;
            var transition = new UnityAction<Type, object>((type, param) =>
            {
                if (isTransition) return;
                isTransition = true;

                FadeManager.Instance.WhiteOut(1.0f, () =>
                {
                    SceneManager.Instance.Change(type.Name, true, param);
                });

                PlaySe();
                AdRectangle.Hide();
                AdBanner.PreLoad();
            });

            bool isRank = Config.IsRank();
            int totalScore = 0;

            var save = SaveManager.Instance;

            // The CoinTotal read here already includes this match's reward, because Start credits
            // it before any click can arrive. Ranked play passes no parameter to Lobby; local play
            // requests ConnectType.Both.
            _BtnLobby    .OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => { Config.MatchingClass = _DataLobby.GetMatchingClass(SaveManager.Instance.Game.BattleLog.CoinTotal); transition(typeof(Lobby), (isRank ? null : new Local.SceneParam { ConnectType = Local.ConnectType.Both })); });
            _BtnTop      .OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => transition(typeof(Top),    null));
            // totalScore is final by the time a click can happen, so the video callback credits it
            // again and shows the doubled figure. For example, 120 + 30 = 150 displays 300 and
            // adds another 150 to coins. Hiding the button after the reward stops further presses.
            _BtnVideo    .OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => AdVideo.Show(() =>
                                                                                {
                                                                                    _BtnVideo.gameObject.SetActive(false);
                                                                                    _TextScoreTotal.text = string.Format("{0}", totalScore * 2);
                                                                                    save.Coin += totalScore;
                                                                                    save.Game.BattleLog.CoinTotal += totalScore;

                                                                                    save.Save();
                                                                                }));
            // The video button is usable and animated only while StreamLoad last pushed true;
            // AddTo ends this subscription with the component.
            AdVideo.StreamLoad                  .Subscribe(x => { _BtnVideo.interactable = x; _BtnVideo.GetComponent<Animator>().enabled = x; }).AddTo(this);

            var data = (isRank ? _DataBattle.RankMatch : _DataBattle.LocalMatch);
            int rankOffset = Mathf.Clamp(Define.PlayerMax - BattleLog.PlayerNum, 0, 3);
            // Rank reward index is shifted by PlayerMax - PlayerNum (clamped 0..3), so fewer players
            // start deeper in the table; e.g. 3 players, rank 1 reads Ranking[1], and the sum is
            // clamped so a large rank never exceeds the table.
            int rank = (BattleLog.Ranking > 0 ? data.Ranking[rankOffset + Mathf.Clamp(BattleLog.Ranking, 1, data.Ranking.Length) - 1] : 0);
            // Kills past the table's length all pay the last entry. For example, 7 kills with a
            // 5-entry table reads Kill[4]; no kills pays 0.
            int kill = (BattleLog.Kill    > 0 ? data.Kill   [Mathf.Clamp(BattleLog.Kill,    1, data.Kill   .Length) - 1] : 0);

            totalScore = rank + kill;

            _TextScore.text      = string.Format("{0}", rank);
            _TextKillScore.text  = string.Format("{0}", kill);
            _TextScoreTotal.text = string.Format("{0}", totalScore);

            // The reward texts start hidden and pop in after the first Showed event, at 0, 0.3 and
            // 1.0 seconds. Each grows over 0.2 s (the third to 1.5x) and settles back in 0.1 s.
            // Each is activated in setOnStart, so it appears only when its delay ends. _ListAnim
            // needs at least three entries.
            _ListAnim.ForEach(x => x.SetActive(false));

            _Stream.Where(x => x.Event == SceneEvent.Showed).First().Subscribe(_ =>
            {
                LeanTween.scale(_ListAnim[0], Vector3.one * 1.2f, 0.2f).setOnComplete(() => { LeanTween.scale(_ListAnim[0], Vector3.one, 0.1f); }).setDelay(0.0f).setOnStart(() => { _ListAnim[0].SetActive(true); });
                LeanTween.scale(_ListAnim[1], Vector3.one * 1.2f, 0.2f).setOnComplete(() => { LeanTween.scale(_ListAnim[1], Vector3.one, 0.1f); }).setDelay(0.3f).setOnStart(() => { _ListAnim[1].SetActive(true); });
                LeanTween.scale(_ListAnim[2], Vector3.one * 1.5f, 0.2f).setOnComplete(() => { LeanTween.scale(_ListAnim[2], Vector3.one, 0.1f); }).setDelay(1.0f).setOnStart(() => { _ListAnim[2].SetActive(true); });
            });

            // Ranking 0 maps to index 0, like first place, but it still counts as a loss below,
            // since only Ranking 1 is a win.
            int index = Mathf.Max(BattleLog.Ranking - 1, 0);

            var log = save.Game.BattleLog;
            log.Count++;
            if (BattleLog.Ranking == 1)
            {
                log.Win++;
            }
            else
            {
                log.Lose++;
            }
            log.RankCount[index]++;
            log.Kill += BattleLog.Kill;
            save.Coin += totalScore;
            save.Game.BattleLog.CoinTotal += totalScore;

            if (!isRank)
            {
                var localLog = save.Game.LocalBattle;
                localLog.Count++;
                localLog.RankCount[index]++;
                localLog.Kill += BattleLog.Kill;
            }

            // Saved before BattleLog.Reset, which clears the static values read above.
            save.Save();

            BattleLog.Reset();

            if (isRank) { RakutenBadge.LogAction(); }

            AdRectangle.Show();
        }
    }
}
