/*
 * Password entry for local play. The field starts from the saved local password. Each finished
 * edit writes the text into the save data and enables Decide only when it is non-empty. Decide
 * saves, passes the password to Config.SetLocal and changes to the Lobby scene as leader. Back
 * returns to the LocalStage popup while this UI is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using UnityGame.App.Network;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;

using UnityGame.App.Manager;
using static UnityGame.App.Scene.Local;


namespace UnityGame.App.Presenter
{
	public class LocalPassword : UIBase
	{
		[SerializeField] Button			_BtnBack	= null;
		[SerializeField] InputField		_InputField	= null;


		void Start()
		{
			_BtnBack.OnClickAsObservable().ThrottleFirst( TimeSpan.FromSeconds( 0.1f ) )
			.Where( _ => _UI.activeSelf ).DelayFrame( 1 ).Subscribe( _ =>
			{
				UIManager.Instance.Show( nameof(LocalStage), new Core.UI.PopupParam().SetOpen( Close ) );
				PlaySeDecide();
			} );


			// セーブデータからインプットフィールドを初期化
			var save      = SaveManager.Instance;
			// Requires an object named ButtonDecide with a Button under _UI, since both the
			// handler below and the initial state use it.
			var btnDecide = _UI.FindObject( "ButtonDecide" )?.GetComponent<Button>();

			_InputField.OnEndEditAsObservable().Subscribe( x => 
			{
				save.Game.LocalBattle.Password = x;
				// Edits stay in memory; they reach storage only when Decide calls Save.
				btnDecide.interactable = x.Length > 0;
			} );

			_InputField.text               = save.Game.LocalBattle.Password;
			btnDecide.interactable = _InputField.text.Length > 0;


			OnDecideObservable().Subscribe( _ =>
			{
				save.Save();

				Config.SetLocal( save.Game.LocalBattle.Password );
				
				// オンラインに接続して、ロビーへ移動する
				Core.Singleton<SceneManager>.Instance.Change( "Lobby", true, new SceneParam { ConnectType = ConnectType.Leader } );
			} );
		}
	}
}
