/*
 * Tab screen with two buttons, each opening a UI by name from Name at the same index as in _Btn.
 * The static _Index keeps the last chosen tab, so reopening this scene in the same run starts on
 * it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Ad;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Core.UI;

namespace UnityGame.App.Scene
{
    public class Setting : Base
    {
        [SerializeField]
        Button[] _Btn;

        readonly string[] Name = new string[]
        {
            typeof(Presenter.Setting).Name,
            typeof(Presenter.BattleLog).Name
        };

        static int _Index = 0;

        void Start()
        {
            PopupParam preParam = null;
            // Closes the previous tab's UI before showing the next, so only one is open at a time.
            // isFirst suppresses the sound for the automatic opening in Start.
            var openUI = new UnityAction<int, bool>((index, isFirst) =>
            {
                if (preParam != null) { preParam.UIBase.Close(); }

                _Index = index;

                preParam = UIManager.Instance.Show(Name[_Index]);

                _Btn.ToList().ForEach(x =>
                {
                    int no = _Btn.ToList().IndexOf(x);
                    // The selected tab hides its background image and gets white text. Its parent
                    // is moved to the last sibling so it draws over the others.
                    x.GetComponent<Image>().enabled = (index != no);
                    x.GetComponentInChildren<Text>().color = (index == no ? Color.white : new Color(0.7176471f, 0.72156864f, 0.72156864f));
                    if (no == index) { x.transform.parent.SetAsLastSibling(); }
                });

                if (!isFirst) { PlaySe(); }
            });

            _Btn[0 ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => openUI(0, false));
            _Btn[1 ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => openUI(1, false));

            openUI(_Index, true);

            AdBanner.Show();
        }
    }
}
