/*
 * Shows the player's avatar on a podium chosen by the battle ranking and plays that rank's effect
 * and sounds. The scene then moves to Result either on a tap or after five seconds, whichever
 * comes first.
 */
namespace UnityGame.App.Scene
{
  using System;
  using BattleLog = UnityGame.App.Action.BattleLog;
  using System.Linq;

  using UniRx;
  using UniRx.Triggers;

  using UnityEngine;
  using UnityEngine.Events;
  using UnityEngine.EventSystems;
  using UnityEngine.UI;

  using UnityGame.App.Action;
  using UnityGame.App.Manager;
  using UnityGame.App.Presenter;
  using UnityGame.Core;
  using UnityGame.Data;

  public class Awards : Base
  {
    [Serializable]
    private class Setting
    {
      public Sprite Podium;

      public GameObject Effect;

      public SoundManager.Bgm Bgm;

      public SoundManager.Se Se;
    }

    [SerializeField]
    private DataAvatar _DataAvatar;

    [SerializeField]
    private RectTransform _Avatar;

    [SerializeField]
    private GameObject _Bg;

    [SerializeField]
    private Image _ImageRanking;

    [SerializeField]
    private GameObject _Light;

    [SerializeField]
    private Setting[] _Setting;

    private void Start()
    {
      var avatar = new Presenter.Avatar(this._DataAvatar, this._Avatar, 1f);
      avatar.Load(SaveManager.Instance.Game.Avatar, false);

      var isTransition = false;
      // A press already held when the scene opens is recorded, so its release is consumed here
      // rather than counted as a tap.
      var isTapping = Input.GetMouseButtonDown(0) || Input.GetMouseButton(0);
      var updater = this.UpdateAsObservable().Where(_ => Input.GetMouseButtonUp(0));
      var es = this.GetComponentInChildren<EventSystem>();

      // The transition is ignored while the EventSystem is disabled, and isTransition lets it
      // change scenes at most once.
      UnityAction transition = () =>
        {
          if (!es.enabled)
          {
            return;
          }

          if (isTransition)
          {
            return;
          }

          isTransition = true;
          SceneManager.Instance.Change(typeof(Result).Name);
        };

      updater.Where(_ => !isTapping).Subscribe(_ => transition());
      updater.Where(_ => isTapping).Subscribe(_ => isTapping = false);

      // The timer starts the transition after five seconds unless a tap has already done so.
      Observable.Timer(TimeSpan.FromSeconds(5.0)).First().Where(_ => !isTransition).Subscribe(_ => transition());

      // Ranking 1 maps to index 0, ranking 3 maps to index 2, and rankings below 1 clamp to 0.
      // Indices 0 to 2 show the light, and higher ones show the background.
      int n = Mathf.Max(BattleLog.Ranking - 1, 0);
      this._Bg.SetActive(n > 2);
      this._Light.SetActive(n <= 2);
      this._ImageRanking.sprite = this._Setting[n].Podium;
      if (this._Setting[n].Effect)
      {
        this._Setting[n].Effect.SetActive(true);
      }

      // A Bgm or Se value of None or lower skips playback. With no SoundManager instance, nothing
      // plays.
      if (this._Setting[n].Bgm > SoundManager.Bgm.None)
      {
        SoundManager.Instance?.PlayBgm(this._Setting[n].Bgm);
      }

      if (this._Setting[n].Se > SoundManager.Se.None)
      {
        SoundManager.Instance?.PlaySe(this._Setting[n].Se);
      }

      // Only fourth place sets the avatar's sad animation trigger.
      switch (BattleLog.Ranking)
      {
        case 4:
          {
            this._Avatar.GetComponentInChildren<Animator>().SetTrigger("IsSad");
            break;
          }
      }
    }
  }
}
