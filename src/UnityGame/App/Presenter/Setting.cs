/*
 * Settings screen that adds nothing to UIBase; its Start method is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.Core;
using UnityGame.App.Scene;

namespace UnityGame.App.Presenter
{
    public class Setting : Core.UI.UIBase
    {
		private void Start()
		{
		}
	}
}
