/*
 * Keeps a child Text showing the coin count from SaveManager's coin stream for as long as this
 * component lives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;

using System;

using UniRx;


namespace UnityGame.App.Presenter
{
	public class Coin : MonoBehaviour
	{
		void Start()
		{
			var txt = GetComponentInChildren<Text>();

			SaveManager.Instance.StreamCoin.Subscribe( x => txt.text = $"{x}" ).AddTo( this );
		}
	}
}
