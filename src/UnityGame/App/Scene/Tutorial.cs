/*
 * Runs a scripted tutorial as one coroutine. Each step shows message pages, sets cursor animator
 * values and then waits on one of three things: the player's speed stream, a trigger entry with an
 * object named "1" to "4", or a block group being cleared. Move and shot commands go out through
 * subjects that OnMove and OnShot create on first request; until someone asks for them, the ?.
 * sends are dropped. The last step marks the tutorial done, saves and fades to Top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Action.Player;
using Animator = UnityEngine.Animator;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Utility;
using UniEx;

namespace UnityGame.App.Scene
{
    public class Tutorial : Base
    {
        [SerializeField]
        Animator _AnimatorCursor;
        [SerializeField]
        GameObject[] _Blocks1;
        [SerializeField]
        GameObject[] _Blocks2;
        [SerializeField]
        GameObject[] _MessageWindow;

        Subject<bool> _StreamShot;
        Subject<TutorialMove> _StreamMove;

        void Start()
        {
            StartCoroutine(StartTutorial());
        }
        
        /// <summary>
        /// The steps run strictly in order. Each yield waits for the first matching event, so the
        /// player must finish a step before the next commands are sent.
        /// </summary>
        IEnumerator StartTutorial()
        {
            // The player is found by the Player1 tag, and its trigger and speed streams are reused
            // by every later wait.
            var player          = GameObject.FindWithTag("Player1");
            var streamCollision = player.OnTriggerEnterAsObservable();
            var streamMover     = player.GetComponent<IMover>().OnSpeed();

            var idAnimDir = Animator.StringToHash("Dir");
            var idAnimOn  = Animator.StringToHash("On");

            _AnimatorCursor.gameObject.SetActive(true);

            FadeManager.Instance.WhiteIn(1.0f);

            yield return new WaitForSeconds(1.0f);

            yield return PlayText(textNo: 1, posIndex: 0);
            _StreamMove?.OnNext(TutorialMove.Up);
            _AnimatorCursor.SetInteger(idAnimDir, +0);
            // Waits for speed above 0.1 on z, then for the player to enter the trigger of the
            // object named "1".
            yield return streamMover.Where(x => x.z > +0.1f).First().ToYieldInstruction();
            _AnimatorCursor.SetInteger(idAnimDir, -1);
            yield return streamCollision.Where(x => x.gameObject.name.Equals("1")).First().ToYieldInstruction();
            yield return new WaitForSeconds(0.3f);
            _StreamMove?.OnNext(TutorialMove.Stop);
            _StreamMove?.OnNext(TutorialMove.Right);
            _AnimatorCursor.SetInteger(idAnimDir, +2);
            yield return streamMover.Where(x => x.x > +0.1f).First().ToYieldInstruction();
            _AnimatorCursor.SetInteger(idAnimDir, -1);
            yield return streamCollision.Where(x => x.gameObject.name.Equals("2")).First().ToYieldInstruction();

            yield return PlayText(textNo: 2, posIndex: 1);
            _StreamMove?.OnNext(TutorialMove.Stop);
            _StreamShot?.OnNext(true);
            _AnimatorCursor.SetInteger(idAnimDir, -1);
            _AnimatorCursor.SetBool(idAnimOn, true);
            // Polls every frame until no object in _Blocks1 is active; an empty array passes at
            // once.
            yield return this.UpdateAsObservable().Where(_ => !_Blocks1.Any(x => x.activeSelf)).First().ToYieldInstruction();
            _StreamMove?.OnNext(TutorialMove.Right);
            _StreamShot?.OnNext(false);
            _AnimatorCursor.SetInteger(idAnimDir, +2);
            _AnimatorCursor.SetBool(idAnimOn, false);
            yield return streamMover.Where(x => x.x > +0.1f).First().ToYieldInstruction();
            _AnimatorCursor.SetInteger(idAnimDir, -1);
            yield return streamCollision.Where(x => x.gameObject.name.Equals("3")).First().ToYieldInstruction();

            _StreamShot?.OnNext(false);
            _StreamMove?.OnNext(TutorialMove.Stop);
            _AnimatorCursor.SetBool(idAnimOn, false);
            yield return PlayText(textNo: 3, posIndex: 1);
            _StreamShot?.OnNext(true);
            _StreamMove?.OnNext(TutorialMove.Right);
            _StreamMove?.OnNext(TutorialMove.Left);
            _AnimatorCursor.SetInteger(idAnimDir, +2);
            _AnimatorCursor.SetBool(idAnimOn, true);
            yield return this.UpdateAsObservable().Where(_ => !_Blocks2.Any(x => x.activeSelf)).First().ToYieldInstruction();
            _AnimatorCursor.SetInteger(idAnimDir, +2);
            _AnimatorCursor.SetBool(idAnimOn, false);
            yield return streamCollision.Where(x => x.gameObject.name.Equals("4")).First().ToYieldInstruction();

            // The completion flag is saved before the fade starts, not in its callback.
            SaveManager.Instance.Config.IsTutorial = true;
            SaveManager.Instance.Save();
            FadeManager.Instance.WhiteOut(1.0f, () =>
            {
                SceneManager.Instance.Change(typeof(Top).Name, true, null);
            });
        }

        /// <summary>
        /// Shows the pages for one message in the window at posIndex, playing one typing animation
        /// per page until the player taps through all of them. The window is hidden again at the
        /// end.
        /// </summary>
        IEnumerator PlayText(int textNo, int posIndex)
        {
            var texts = GetTexts(textNo);

            var message = _MessageWindow[posIndex];

            _MessageWindow[posIndex].SetActive(true);
            var anim = message.GetComponentInChildren<TypefaceAnimator>();
            var text = message.GetComponentInChildren<Text>();
            var cg   = message.GetComponentInChildren<CanvasGroup>();

            bool isComplete = false;
            int index = 0;
            // isComplete follows the typing animation, so a tap can tell a finished page from one
            // that is still typing.
            anim.onStart.AddListener(() => { isComplete = false; });
            anim.onComplete.AddListener(() => { isComplete = true; });

            var setText = new UnityAction(() =>
            {
                text.text = texts[index++];
                // Typing takes one second per ten characters; for example, a 25-character page
                // types in 2.5 s.
                anim.duration = text.text.Length / 10.0f;
                anim.Play();
            });

            bool isLoop = true;

            index = 0;

            cg.alpha = 0.0f;
            LeanTween.alphaCanvas(cg, 1.0f, 0.5f);

            setText();

            // A press already held when the window opens is tracked, so its release is ignored
            // instead of skipping the first page.
            var isTapping = Input.GetMouseButtonDown(0) || Input.GetMouseButton(0);

            while (isLoop)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    if (isTapping)
                    {
                        isTapping = false;
                    }
                    else if (isComplete)
                    {
                        if (index < texts.Count)
                        {
                            setText();
                        }
                        else
                        {
                            // After the last page the window fades out, ignoring time scale. The
                            // loop ends only in that callback, which also cancels every running
                            // LeanTween tween.
                            LeanTween.alphaCanvas(cg, 0, 0.5f).setIgnoreTimeScale(true).setOnComplete(() =>
                            {
                                LeanTween.cancelAll();
                                isLoop = false;
                            });
                        }
                    }
                    else
                    {
                        // Tapping mid-animation jumps it to the end instead of advancing to the
                        // next page.
                        anim.progress = 1;
                    }
                }

                yield return null;
            }


            // The listeners are removed so a later PlayText call on the same window does not also
            // fire these closures.
            anim.onStart.RemoveAllListeners();
            anim.onComplete.RemoveAllListeners();
            _MessageWindow[posIndex].SetActive(false);
        }

        /// <summary>
        /// Collects Tutorial{textNo}_1, _2 and so on from TextData until the first empty or missing
        /// entry. For example, keys _1 and _2 present and _3 empty give two pages; anything after a
        /// gap is never read.
        /// </summary>
        List<string> GetTexts(int textNo)
        {
            var list = new List<string>();
            int index = 1;
            while (true)
            {
                var text = TextData.Get($"Tutorial{textNo}_{index++}");
                if (string.IsNullOrEmpty(text)) { break; }
                list.Add(text);
            }

            return list;
        }

        public IObservable<TutorialMove> OnMove() { return _StreamMove ?? (_StreamMove = new Subject<TutorialMove>()); }
        public IObservable<bool> OnShot()         { return _StreamShot ?? (_StreamShot = new Subject<bool>()); }
    }
}
