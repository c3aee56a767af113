/*
 * Turns incoming PUN RPC calls into a UniRx stream. `ReceiveRPCAsObservable` lazily creates one
 * Subject shared by every subscriber. Each `OnReceiveRPC` call pushes the name and arguments as a
 * Param2.
 */
using System;
using UniRx;
using UnityEngine;
using UnityGame.Utility;
using UnityGame.App.Network;

namespace UnityGame.App.Action
{
    /// <summary>
    /// RPC処理
    /// </summary>
    public class RPCReceiver : MonoBehaviour
    {
        #region Private Field
        /// <summary>受信ストリーム.</summary>
        private Subject<Param2<string, object[]>> _StreamPunRPC = null;
        #endregion

        /// <summary>
        /// 受信ストリームを取得
        /// </summary>
        public IObservable<Param2<string, object[]>> ReceiveRPCAsObservable()
        {
            return _StreamPunRPC ?? (_StreamPunRPC = new Subject<Param2<string, object[]>>());
        }

        /// <summary>
        /// PUNのRPC
        /// </summary>
        /// <param name="name">関数名</param>
        /// <param name="param">パラメータ</param>
        [PunRPC]public void OnReceiveRPC(string name, params object[] param)
        {
            // RPCs that arrive before the stream has been requested are dropped, not buffered.
            if( _StreamPunRPC == null ) { return; }
            _StreamPunRPC.OnNext(new Param2<string, object[]>(name, param));
        }
    }
}
