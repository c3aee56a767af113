/*
 * Shows the result screen. The first Win or Lose event from the Judge opens the panel with the
 * matching banner. A later tap hides the banner and shows the exit button. Exiting disconnects
 * from Photon and changes to the Awards scene, guarded so this happens once. It also stores the
 * Judge's ranking. A disconnect before any verdict shows an error popup that leads back to Top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using PhotonRx;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.Core;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.App.Presenter;

namespace UnityGame.App.Action.Presenter
{
    /// <summary>
    /// 結果画面
    /// </summary>
    public class Result : UIBase
    {
        #region Define Field
        /// <summary>ボタン「終了」.</summary>
        [SerializeField]
        private Button _BtnExit = null;

        /// <summary>「勝ち」.</summary>
        [SerializeField]
        private GameObject _Win = null;

        /// <summary>「負け」.</summary>
        [SerializeField]
        private GameObject _Lose = null;
        #endregion

        #region MonoBehaviour Event
        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            bool isJudge = false;
            var judge = GameObject.FindGameObjectWithTag("Judge").GetComponent<Judge>();
            // `isJudge` is set by the first matching verdict, so any later Win or Lose events are
            // filtered out here.
            var streamResult = judge.StreamEvent.Where(_ => isJudge == false);
            var streamTap = this.UpdateAsObservable().Where(_ => Input.GetMouseButtonUp(0));

            IDisposable disposable = null;

            // 結果待機フラグ
            bool isResultWait = false;


            bool isExit = false;

            var open = new UnityEngine.Events.UnityAction<GameObject>((go) =>
            {
                Open();
                go.SetActive(true);
                // If the button is already down when the banner opens, the release of that same
                // press is ignored. This keeps the banner from closing at once.
                var isTapping = (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0));
                disposable = streamTap.Subscribe(__ =>
                {
                    if (isTapping)
                    {
                        isTapping = false;
                        return;
                    }
                    // Disposing inside the handler means only one qualifying tap is handled.
                    disposable.Dispose();

                    // 表示切り替え
                    go.gameObject.SetActive(false);
                    // After the Judge has signalled exit, the button stays hidden because the
                    // automatic exit below takes over.
                    if (!isExit) { this._BtnExit.gameObject.SetActive(true); }

                    // 結果画面待機開始
                    isResultWait = true;
                });

            });
            streamResult.Where(x => x == Judge.Event.Win).Do(_ => { isJudge = true; }).Subscribe(_ => 
            {
                open(_Win);
            });
            streamResult.Where(x => x == Judge.Event.Lose).Do(_ => { isJudge = true; }).Subscribe(_ =>
            {
                open(_Lose);
            });

            IDisposable countdown = null;
            bool isTransition = false;
            var exit = new UnityEngine.Events.UnityAction(() =>
            {
                // 待機終了
                countdown?.Dispose();

                // The button and the automatic exit can both call this. The flag keeps the scene
                // change to a single call.
                if (isTransition) { return; }
                isTransition = true;
                this._BtnExit.gameObject.SetActive(false);

                // プレイヤー退室処理
                if (PhotonNetwork.connected) { PhotonNetwork.Disconnect(); }

                // クリア報酬画面へ
                Core.Singleton<Manager.SceneManager>.Instance.Change(nameof(Awards), true);

                // Stops every running LeanTween tween, not only this screen's.
                LeanTween.cancelAll();
            });
            // Take(1) accepts one click only, and the decide sound plays before exiting.
            this._BtnExit.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Take(1).Do(_ => PlaySeDecide()).Subscribe(_ =>
            {
                exit();
            });
            // Hidden until the banner is dismissed.
            this._BtnExit.gameObject.SetActive(false);
            judge.StreamExit.Subscribe(_ =>
            {
                isExit = true;

                // 対戦相手が先に確定した時用
                this.UpdateAsObservable().Where(__ => isResultWait).First().SelectMany(Observable.Timer(System.TimeSpan.FromSeconds(1)))
                    .Do(__ =>
                    {
                        // プレイヤー退室処理
                        if (PhotonNetwork.connected) { PhotonNetwork.Disconnect(); }
                    }).Subscribe(__ => 
                    {
                        exit();
                    });
            });
            judge.StreamRank.Subscribe(x => 
            {
                // ランキング情報を格納
                BattleLog.Ranking = x;
            });

            // 勝敗確定前に切断された場合の処理
            this.OnDisconnectedFromPhotonAsObservable().Where(_ => isJudge == false).Subscribe(_ =>
            {
                MessagePopup.PopupParam param = MessagePopup.GetParamOne(TextData.Get("Error2"));
                param.Callback0 = () => { Core.Singleton<Manager.SceneManager>.Instance.Change(nameof(Top), true); };
                Manager.UIManager.Instance.Show(nameof(MessagePopup), new UnityGame.Core.UI.PopupParam().SetParam(param));

                // バナーの表示
                Ad.AdBanner.PreLoad();
            });


            // ルームに自分しかいない場合は退室処理
            if (PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount == 1) 
            {
                // When this player is the only one in the room, it disconnects right away.
                PhotonNetwork.Disconnect();
            }
        }
        #endregion
    }
}
