/*
 * Menu for local play with three buttons: back to the Top scene, open the LocalStage popup, or
 * open the LocalPasswordMember popup. isActive is true while this menu is open and not covered by
 * the member popup, and it gates only Back. A banner ad is shown when the menu starts.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using UnityGame.Ad;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;


namespace UnityGame.App.Presenter
{
	public class LocalMenu : UIBase
	{
		[SerializeField] Button _BtnBack	= null;
		[SerializeField] Button _BtnLeader	= null;
		[SerializeField] Button _BtnMember	= null;


		void Start()
		{
			var isActive = false;
			// Back does nothing while the menu is closed or the member popup is showing.
			_BtnBack.OnClickAsObservable().ThrottleFirst( TimeSpan.FromSeconds( 0.1f ) ).Where( _ => isActive ).DelayFrame( 1 ).Subscribe( _ =>
			{
				Singleton<SceneManager>.Instance.Change( nameof(App.Scene.Top), false, null );
				PlaySeDecide();
			} );

			_BtnLeader.OnClickAsObservable().ThrottleFirst( TimeSpan.FromSeconds( 0.1f ) ).Subscribe( _ =>
			{
				UIManager.Instance.Show( nameof(LocalStage), new PopupParam().SetOpen( Close ) );
				PlaySeDecide();
			} );

			_BtnMember.OnClickAsObservable().ThrottleFirst( TimeSpan.FromSeconds( 0.1f ) ).Subscribe( _ =>
			{
				isActive = false;
				// Back stays disabled until the member popup's close callback sets isActive again.
				UIManager.Instance.Show( nameof(LocalPasswordMember), new PopupParam().SetClose( () => isActive = true ) );
				PlaySeDecide();
			} );

			OnOpen().Subscribe( _ => isActive = true );
			OnClose().Subscribe( _ => isActive = false );
			
			AdBanner.Show();
		}
	}
}
