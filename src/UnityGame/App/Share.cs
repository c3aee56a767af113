/*
 * A UI component for sharing, built on ShareBase. When a Button is on the same object, a click
 * shares the TextData entry named by _TextId through the inherited Twitter call. The public
 * handlers share fixed texts alone, with a prepared image or with a screenshot. They can also save
 * a picture or hand text to Plugins for sharing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;
using System;

namespace UnityGame.App
{
    public class Share : Core.ShareBase
    {
        const string TextCommon = " #シェアダミー\n【DL】http://～";
        const string Text1      = "テキストのみ #シェアダミー\n【DL】http://～";
        const string Text2      = "画像 #シェアダミー\n【DL】http://～";
        const string Text3      = "SS #シェアダミー\n【DL】http://～";

        [SerializeField]
        string _TextId = string.Empty;

        [SerializeField]
        Sprite _SpriteShare;

        [SerializeField]
        UnityEngine.UI.Image _ImageSS;

        protected override void Start()
        {
            // Base setup runs first. Without a Button the click binding is skipped, but the public
            // handlers still work.
            base.Start();

            var button = GetComponent<Button>();
            if (button == null) { return; }

            button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                var text = TextData.Get(_TextId);
                Twitter(text, false, () => { });
            });
        }

        /// <summary>
        /// テキストだけシェア.
        /// </summary>
        public void OnTwitterTextOnly()
        {            
            Twitter(Text1, false, () =>
            {
                Debug.Log("Completed OnTextOnly");
            });
        }

        /// <summary>
        /// 指定した画像とTextをシェア.
        /// </summary>
        public void OnTwitterTextAndImage()
        {
            // The share image is built from _SpriteShare first, and the post is sent only in that
            // completion callback. As in every image share here, true is passed as the second
            // argument.
            CreateShareImage(_SpriteShare, () =>
            {
                Twitter(Text2, true, () =>
                {
                    Debug.Log("Completed OnTextAndImage");
                });
            });
        }

        /// <summary>
        /// 画面のSSとTextをシェア.
        /// </summary>
        public void OnTwitterTextAndSS()
        {
            CreateScreenShot(ss =>
            {
                Twitter(Text3, true, () =>
                {
                    Debug.Log("Completed OnTextAndSS");
                });

                // The captured screenshot is also shown in _ImageSS once the share has been
                // started.
                _ImageSS.sprite = ss;
            });
        }

        /// <summary>
        /// 端末に画像を保存する.
        /// </summary>
        public void OnSavePicture()
        {
            SavePicture(() =>
            {
                Debug.Log("Completed OnSavePicture");
            });
        }
        
        /// <summary>
        /// テキストをシェアする.
        /// </summary>
        public void OnShareText()
        {
            Plugins.ShareText(Text1);
        }

        /// <summary>
        /// テキストと画像をシェアする.
        /// </summary>
        public void OnShareTextAndImage()
        {
            // _SharePath is inherited from ShareBase.
            Plugins.ShareTextAndImage(Text3, _SharePath);
        }
    }
}
