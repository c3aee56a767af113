/*
 * Hides the panel at start by making it transparent and raising it 300 units. On each non-negative
 * start time from the Standby object it tweens back to its original height and full opacity over
 * half a second.
 */
using UnityEngine;

using UniRx;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Action.Presenter
{

public class GameStartFader : MonoBehaviour
{
    private const float MoveSec = 0.5f;


    void Start()
    {
        var cg = GetComponent<CanvasGroup>();
        var rect = gameObject.GetRectTransform();

        float posY = rect.localPosition.y;
        cg.alpha = 0f;
        rect.AddLocalPositionY(300f);

        GameObject.FindWithTag("Standby")
            .GetComponent<IObservableEx<float>>().OnStream()
            .Where(x => x >= 0f)
            .Subscribe(x =>
            {
                LeanTween.alphaCanvas(cg, 1f, MoveSec);
                LeanTween.moveLocalY(gameObject, posY, MoveSec);
            });
    }
}

}
