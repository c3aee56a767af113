/*
 * Gives derived MonoBehaviours three ways to run a callback later as a coroutine on this
 * component: after one frame, after a delay, or repeatedly at an interval.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace UnityGame.App.Action
{
    /// <summary>
    /// Runs actions later, while this object is active.
    /// </summary>
    public class ActionBase : MonoBehaviour
    {
        protected void NextFrameAction(UnityAction action) => StartCoroutine(After(null, action));

        protected void DelayAction(float sec, UnityAction action) => StartCoroutine(After(new WaitForSeconds(sec), action));

        /// <summary>
        /// Every sec seconds from now on.
        /// </summary>
        protected void IntervalAction(float sec, UnityAction action) => StartCoroutine(Every(sec, action));

        static IEnumerator After(object wait, UnityAction action)
        {
            // Yielding null resumes on the next frame, and a WaitForSeconds resumes once its time
            // has passed; action then runs exactly once.
            yield return wait;
            action();
        }

        static IEnumerator Every(float sec, UnityAction action)
        {
            // The loop never ends by itself. The first call comes after sec and not at once, so a
            // sec of 0.5 calls at 0.5, 1.0, 1.5 and so on.
            while (true)
            {
                yield return new WaitForSeconds(sec);
                action();
            }
        }
    }
}
