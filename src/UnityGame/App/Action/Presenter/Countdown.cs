/*
 * Shows the start countdown and signals when play begins. It waits for the first non-negative
 * start time from the Standby object. Each frame it then shows the sprite for the whole seconds
 * remaining, animating each new digit. When time runs out it closes, stops its update subscription
 * and sets the play stream to true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;
using UnityGame.Core.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;

namespace UnityGame.App.Action.Presenter {

public class Countdown : UIBase, IPlay
{
    [SerializeField]
    private Image _Image;
    [SerializeField]
    private Sprite[] _Sprites;

    /// <summary>
    /// Starts false; as a ReactiveProperty it hands its current value to each new subscriber.
    /// </summary>
    private ReactiveProperty<bool> _Stream = new ReactiveProperty<bool>();


    void Start()
    {
        var updateStream = gameObject.UpdateAsObservable();

        GameObject.FindWithTag("Standby")
            .GetComponent<IObservableEx<float>>().OnStream()
            .Where(x => x >= 0f)
            .First()
            .Subscribe(startTime =>
        {
            System.IDisposable disposable = null;
            int old = -1;
            var rect = _Image.gameObject.GetRectTransform();

            disposable = updateStream
                .Subscribe(_ =>
                {
                    float rem = startTime - PhotonUtility.Time; 

                    // Remaining time is clamped into the sprite range, e.g. 2.7 seconds selects
                    // sprite 2 and 0.4 selects sprite 0.
                    int no = Mathf.Clamp(Mathf.FloorToInt(rem), 0, _Sprites.Length - 1);

                    if (no != old)
                    {
                        old = no;
                        _Image.sprite = _Sprites[no];
                        _Image.SetNativeSize();
                        _Image.enabled = true;

                        rect.localScale = Vector3.one * 0.01f;
 
                        // max is the fraction of the current second still left. The tween steps
                        // use 0.3, 0.1, 0.4 and 0.2 of it, summing to one. With 0.7 left, the
                        // digit pops in 0.21 s, settles in 0.07 s, then fades over 0.14 s after a
                        // 0.28 s delay.
                        float max = rem - no;
                        LeanTween.cancel(rect);
                        LeanTween.alpha(rect, 1f, 0f);
                        LeanTween.scale(rect, Vector3.one * 1.1f, 0.3f * max)
                            .setOnComplete(__=>
                            {
                                LeanTween.scale(rect, Vector3.one * 1f, 0.1f * max)
                                .setOnComplete(___=>
                                {
                                    LeanTween.alpha(rect, 0f, 0.2f * max)
                                        .setDelay(0.4f * max);
                                });
                            });
                    } 

                    if (rem <= 0f)
                    {
                        Close();
                        disposable.Dispose();
                        _Stream.Value = true;
                    }
                });

        });


        _Stream.Value = false;
        _Image.enabled = false;
        Open();
    }

    IObservable<bool> IPlay.OnPlay()
    {
        return _Stream;
    }
}

}
