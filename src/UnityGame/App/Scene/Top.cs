/*
 * Title scene: resets Config, shows the saved avatar and sends the player to the lobby, with the
 * matching class chosen from the saved CoinTotal. A player with no saved name is first shown the
 * name popup. Closing that popup saves the name and goes straight to the lobby.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Ad;
using UnityGame.App.Action.Player;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Data;

namespace UnityGame.App.Scene
{
    public class Top : Base
    {
        [SerializeField]
        DataAvatar _DataAvatar;
        [SerializeField]
        DataLobby _DataLobby;
        [SerializeField]
        Button _BtnBattle;
        [SerializeField]
        Transform _Avatar;

        void Start ()
        {
            Config.Reset();

            var transitionBattleLobby = new UnityAction(() =>
            {
                var matchingClass = _DataLobby.GetMatchingClass(SaveManager.Instance.Game.BattleLog.CoinTotal);
                Config.MatchingClass = matchingClass;
                SceneManager.Instance.Change(typeof(Lobby).Name, true, typeof(Top).Name);
            });

            // The sound plays in Do before the scene change is requested.
            _BtnBattle
                .OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Do(_ => PlaySe())
                .Subscribe(_ => transitionBattleLobby());

            var avatar = new Presenter.Avatar(data: _DataAvatar, parent: _Avatar, scaling: 1.25f);
            avatar.Load(SaveManager.Instance.Game.Avatar);
            // Reloads the avatar whenever its object is re-enabled, so changes saved elsewhere are
            // shown.
            _Avatar.OnEnableAsObservable()
                    .Subscribe(_ => avatar.Load(SaveManager.Instance.Game.Avatar));

            var save = SaveManager.Instance;
            if (string.IsNullOrEmpty(save.Game.PlayerName))
            {
                // The popup gets an empty string as its parameter, and the close callback reads
                // back whatever string the popup left there.
                var uiParam = new PopupParam().SetParam(string.Empty);
                var param = UIManager.Instance.Show(typeof(Presenter.SettingName).Name, uiParam);
                param.SetClose(() =>
                {
                    save.Game.PlayerName = uiParam.GetParam<string>();
                    save.Save();

                    transitionBattleLobby();
                });
            }

            // Fades in only when a fade manager exists and no transition is already running.
            if (FadeManager.Instance && !FadeManager.Instance.IsTransition)
            {
                FadeManager.Instance.WhiteIn(1.0f);
            }

            AdBanner.Show();
        }
    }
}
