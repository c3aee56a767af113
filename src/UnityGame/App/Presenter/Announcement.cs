/*
 * Queries the NCMB "Information" class once, after NCMB is initialized, and reads only the first
 * record. If that record's version is above the app's version, it shows a popup whose button opens
 * the store page for this application's identifier. Otherwise, if the record's info flag is set,
 * it shows the record's info text in a popup. The static flag is set only on a successful,
 * non-empty result, so a failed query is tried again on the next Start.
 */
using UnityEngine;
using NCMB;
using UnityGame.Utility;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

namespace UnityGame.App.Presenter
{
    public class Announcement : MonoBehaviour
    {
        private const string ClassName = "Information";
        private const string FieldInfoTextName = "infoText";
        private const string FieldVersionName = "verAndroid";
        private const string FieldInfoName = "infoAndroid";

        /// <summary>
        /// Static, so it is shared by every instance for the life of the process.
        /// </summary>
        private static
            bool _IsFetch = false;

        private void Start()
        {
            if (!_IsFetch && NCMBSettings._isInitialized)
            {
                var query = new NCMBQuery<NCMBObject>(ClassName);

                query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
                {
                    if (e == null && objList.Count > 0)
                    {
                        _IsFetch = true;

                        // Only the first record is read; a server version above AppVersion means
                        // this build is out of date.
                        var ver = Convert.ToInt32(objList[0][FieldVersionName]);

                        if (ver > Define.AppVersion)
                        {
                            var param = MessagePopup.GetParamOne(TextData.Get("Versionup"));

                            param.Callback0 = () =>
                            {
                                Application.OpenURL($"https://play.google.com/store/apps/details?id={Application.identifier}");
                            };

                            UnityGame.App.Manager.UIManager.Instance.Show(nameof(MessagePopup), new UnityGame.Core.UI.PopupParam().SetParam(param));
                        }
                        else
                        {
                            // The info popup is considered only when the build is current, so an
                            // update prompt replaces it.
                            var isInfo = Convert.ToBoolean(objList[0][FieldInfoName]);

                            if (isInfo)
                            {
                                var param = MessagePopup.GetParamOne(objList[0][FieldInfoTextName].ToString());

                                UnityGame.App.Manager.UIManager.Instance.Show(nameof(MessagePopup), new UnityGame.Core.UI.PopupParam().SetParam(param));
                            }
                        }
                    }
                });
            }
        }
    }
}
