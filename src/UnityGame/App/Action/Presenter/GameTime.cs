/*
 * Runs the match clock. A non-negative start time from the standby object sets the end 120 seconds
 * later, and each frame the remaining whole seconds are shown as minutes and seconds. Inside the
 * last 60 seconds the hurry-up banner plays once and sudden-death music starts; when the banner's
 * animation ends, the end time is emitted through OnStream. The Judge's exit signal stops the
 * clock updates and hides the banner.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;

using UnityGame.App.Network;
using UnityGame.App.Manager;

namespace UnityGame.App.Action.Presenter
{

public class GameTime : MonoBehaviour, IObservableEx<float>
{
    private const float GamePlaySec = 120f;
    private const float SuddenDeathSec = 60f;

    [SerializeField]
    private GameObject _Standby;

    [SerializeField]
    private Text _TextTime;
    [SerializeField]
    private GameObject _Hurryup;

    private Subject<float> _StreamHurryup;


    void Start()
    {
        float endTime = -1f;

        _Standby.GetComponent<IObservableEx<float>>().OnStream()
            .Where(x => x >= 0f)
            .Subscribe(x =>
            { 
                endTime = x + GamePlaySec;
            });


        bool isHurryup = false;

        var disposable = this.UpdateAsObservable()
            .Subscribe(_ =>
            {
                int rem = Mathf.Max(Mathf.CeilToInt(endTime - PhotonUtility.Time), 0);

                // Blank before a start time exists, or while the start is still ahead and more
                // than 120 seconds remain.
                if (rem > GamePlaySec || endTime < 0f)
                {
                    _TextTime.text = string.Empty;
                }
                else
                {
                    // e.g. 75 seconds shows "1:15" and 5 shows "0:05".
                    _TextTime.text = $"{rem/60}:{rem%60:00}";
                }


                // The flag limits this to one trigger. A rem of 0, which also covers the
                // not-started case, never starts it.
                if (isHurryup == false && rem > 0 && rem <= SuddenDeathSec)
                {
                    isHurryup = true;

                    _Hurryup.SetActive(true);
                    _Hurryup.UpdateAsObservable()
                        .Select(__ => _Hurryup.GetComponent<Animator>())
                        .Select(x => x.GetCurrentAnimatorStateInfo(0))
                        .Where(x => x.IsName("Play") && x.normalizedTime >= 1f)
                        .First()
                        .Subscribe(__ =>
                        { 
                            _Hurryup.SetActive(false);
                            // Nothing is emitted unless OnStream was called first, since the
                            // subject is created lazily there.
                            _StreamHurryup?.OnNext(endTime);
                        });

                    SoundManager.Instance.PlayBgm(SoundManager.Bgm.Suddendeath, 1f);
                } 
            });

        GameObject.FindGameObjectWithTag("Judge").GetComponent<Judge>()
            .StreamExit
            .Subscribe(_ =>
            {
                disposable.Dispose();

                _Hurryup.SetActive(false);
            });
    }


    IObservable<float> IObservableEx<float>.OnStream()
    {
        return _StreamHurryup ?? (_StreamHurryup = new Subject<float>());
    }

}

}
