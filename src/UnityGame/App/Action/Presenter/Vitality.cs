/*
 * Spawns a PlayerInfo UI under this object for the PhotonView's owner. It shows the owner's
 * nickname in a colour chosen by ID order, and hides other players' gauges until a Lose event. It
 * feeds IVitality rate changes into the gauge. The UI is destroyed when the vitality source
 * reports destroy or when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Network;

namespace UnityGame.App.Action.Presenter
{
    /// <summary>
    /// 活力表示処理
    /// </summary>
    public class Vitality : MonoBehaviour
    {
        #region Define Field
        /// <summary>体力バー.</summary>
        [SerializeField]
        private GameObject _PlayerInfo = null;
        #endregion

        #region MonoBehaviour Event
        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            var info_go = GameObject.Instantiate(_PlayerInfo, this.transform);
            var info = info_go?.GetComponentInChildren<PlayerInfo>();
            var id = this.GetComponent<PhotonView>().ownerId;
           
            // 名前表示
            // ホスト判定用にプレイヤーID順で取得
            if(PhotonNetwork.inRoom)
            {
                var text = info_go.GetComponentInChildren<Text>();
                // Sorting by player ID gives every client the same colour index. For example, with
                // IDs 3 and 7, player 7 gets `PlayerColor[1]`.
                var list = PhotonNetwork.playerList.OrderBy(x => x.ID).ToList();
                text.text = PhotonNetwork.playerList.First(x => x.ID == id).NickName;
                text.color = Define.PlayerColor[list.IndexOf(list.FirstOrDefault(x => x.ID == id))];
                // Name visibility follows the saved config at spawn time only.
                text.gameObject.SetActive(Manager.SaveManager.Instance.Config.IsShowName);
            }

            // 他者は死亡するまでは体力表示をオフにする
            if (PhotonNetwork.inRoom && id != PhotonNetwork.player.ID)
            {
                info.SetGauge(false);
                var judge = GameObject.FindGameObjectWithTag("Judge").GetComponent<Judge>();
                judge.StreamEvent.Where(x => x == Judge.Event.Lose).Subscribe(_ =>
                {
                    info.SetGauge(true);
                }).AddTo(this);
            }

            // Both destroy paths below call this, so the null check makes it run only once.
            var destroy = new UnityEngine.Events.UnityAction(() =>
            {
                if (info_go != null)
                {
                    Destroy(info_go);
                    info_go = null;
                }
            });

            // 値変化イベント（体力本体に依存）
            var vitality = this.GetComponent<IVitality>();
            // Without an IVitality component, the gauge is never updated or destroyed from that
            // source.
            vitality?.OnChangeRate().Subscribe(x => { info.SetValue(x); });

            // Destroy時イベント（体力本体に依存）
            vitality?.OnDestroy().Subscribe(_ => { destroy(); });

            this.OnDestroyAsObservable().Subscribe(_ => 
            {
                destroy.Invoke();
            });
        }
        #endregion
    }
}
