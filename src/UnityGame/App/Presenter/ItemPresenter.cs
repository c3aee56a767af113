/*
 * Base for scrollable lists of unlockable entries, deciding for each entry whether it is usable,
 * locked or purchasable. Subclasses supply the category and build rows through Create. They
 * refresh the shared Decide button and lock panel through UpdateDisplay. On confirmation they call
 * CheckRelease, which spends coins, starts a store purchase or checks battle counts, then records
 * the unlock in the save data. An entry counts as unlocked when it is free or when its category
 * and number are listed in ReleaseIds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;


namespace UnityGame.App.Presenter
{
	public abstract class ItemPresenter : MonoBehaviour
	{
		[SerializeField] Transform		_Parent		= null;
		[SerializeField] GameObject		_PrefabItem	= null;
		[SerializeField] protected Button		_Decide = null;
		[SerializeField] protected GameObject	_LockObject = null;
		[SerializeField] bool _IsAttention = false;

		/// <summary>
		/// Null until OnSelected is first called.
		/// </summary>
		protected Subject<int> _StreamSelect;		// アイテムが選択されたか
		/// <summary>
		/// The single row currently marked as checked, or null.
		/// </summary>
		ScrollItem	_CheckedItem = null;


		/// <summary>
		/// Together with the entry number, this category forms the key stored in ReleaseIds, so
		/// equal numbers in different categories unlock separately.
		/// </summary>
		protected abstract ReleaseId.CategoryId GetCategory();


		protected ScrollItem Create()
		{
			var obj = Instantiate( _PrefabItem, _Parent );
			// Puts the new row just before the last child that existed before it. With children A
			// and B, adding N gives childCount 3, and index 1 yields A, N, B.
			obj.transform.SetSiblingIndex( _Parent.childCount - 2 );

			var item = obj.GetComponent<ScrollItem>();


			// Without a Decide button, selecting a row checks it immediately; with one, no
			// selection handler is attached here.
			if( ! _Decide )
			{
				item.OnSelected().Subscribe( _ =>
				{
					Check( item );
				} );
			}


			return item;
		}


		/// <summary>
		/// Only one row is checked at a time, and passing null just clears the current one.
		/// </summary>
		protected void Check( ScrollItem item )
		{
			_CheckedItem?.Check( false );
			_CheckedItem = item;
			_CheckedItem?.Check( true );
		}



		/// <summary>
		/// no is the entry being shown, selectedNo is the entry in use, and null data means no
		/// unlock condition. When no equals selectedNo, Decide is disabled and shows the Skin2
		/// text. isHidden hides Decide only for entries that are already usable.
		/// </summary>
		protected void UpdateDisplay( ReleaseData data, int no, int selectedNo, bool isHidden = false )
		{
			var save = SaveManager.Instance.Game;

			var txtDecide = _Decide.GetComponentInChildren<Text>();

			// The lock panel needs children named Text and Coin; Attention may be absent.
			var txtLockTitle = _LockObject.transform.Find( "Text"  ).GetComponent<Text>();
			var txtLockCoin  = _LockObject.transform.Find( "Coin"  ).GetComponentInChildren<Text>(true);
			var imgAttention = _LockObject.transform.Find( "Attention" )?.gameObject;


			_Decide.gameObject.SetActive( true );


			if( data == null )
			{
				_Decide.interactable = no != selectedNo;
				_LockObject.SetActive( false );
				txtDecide.text       = no == selectedNo ? TextData.Get( "Skin2" ) : GetEnableText();


				if( isHidden )
				{
					_Decide.gameObject.SetActive( false );
				}


				return;
			}


			// Free entries and entries already recorded for this category behave like the no-data
			// case.
			if( data.Type == ReleaseData.ReleaseType.Free || save.ReleaseIds.Any( x => ( x.Category == GetCategory() && x.Id == no ) ) )
			{
				_Decide.interactable = no != selectedNo;
				_LockObject.SetActive( false );
				txtDecide.text        = no == selectedNo ? TextData.Get( "Skin2" ) : GetEnableText();

				if( isHidden )
				{
					_Decide.gameObject.SetActive( false );
				}
			}
			else
			{
				// A locked entry starts with Decide disabled and the title and coin widgets
				// hidden. Each unlock type then turns back on only what it needs.
				_Decide.interactable = false;
				_LockObject.SetActive( true );
				txtLockTitle.gameObject.SetActive( false );
				txtLockCoin.transform.parent.gameObject.SetActive( false );

				switch( data.Type )
				{
					case ReleaseData.ReleaseType.Coin:
					{
						txtLockCoin.transform.parent.gameObject.SetActive( true );
						txtLockCoin.text  = $"{data.Amount}";
						txtDecide.text    = TextData.Get( "Skin3" );
						_Decide.interactable = SaveManager.Instance.Coin >= data.Amount;
					}
					break;

					case ReleaseData.ReleaseType.LocalBattle:
					{
						var text = TextData.Get( "Unlock1" );
						text = text.Replace( "{n}", $"{data.Amount}" );
						text = text.Replace( "{m}", $"{save.LocalBattle.Count}" );

						txtLockTitle.gameObject.SetActive( true );
						txtLockTitle.text = text;
						txtDecide.text    = TextData.Get( "Skin3" );
						_Decide.interactable = save.LocalBattle.Count >= data.Amount;
					}
					break;

					case ReleaseData.ReleaseType.RankBattle:
					{
						var text = TextData.Get( "Unlock2" );
						text = text.Replace( "{n}", $"{data.Amount}" );
						// Ranked battles are all battles minus local ones, so 12 total and 5 local
						// counts 7 toward Amount.
						text = text.Replace( "{m}", $"{save.BattleLog.Count - save.LocalBattle.Count}" );

						txtLockTitle.gameObject.SetActive( true );
						txtLockTitle.text = text;
						txtDecide.text    = TextData.Get( "Skin3" );
						_Decide.interactable = ( save.BattleLog.Count - save.LocalBattle.Count ) >= data.Amount;
					}
					break;

					case ReleaseData.ReleaseType.RankingBattleFirst:
					{
						var text = TextData.Get( "Unlock3" );
						text = text.Replace( "{n}", $"{data.Amount}" );
						// First places likewise exclude local battles: 4 overall and 1 local
						// counts 3.
						text = text.Replace( "{m}", $"{save.BattleLog.RankCount[ 0 ] - save.LocalBattle.RankCount[ 0 ]}" );

						txtLockTitle.gameObject.SetActive( true );
						txtLockTitle.text = text;
						txtDecide.text    = TextData.Get( "Skin3" );
						_Decide.interactable = ( save.BattleLog.RankCount[ 0 ] - save.LocalBattle.RankCount[ 0 ] ) >= data.Amount;
					}
					break;

					case ReleaseData.ReleaseType.Purchase:
					{
						txtDecide.text    = TextData.Get( "Skin4" );

						// Until the store has initialized, the button stays disabled. Once ready,
						// the button is enabled even if the product lookup returns null; only the
						// price label depends on the product.
						if( UnityEngine.Purchasing.CodelessIAPStoreListener.initializationComplete )
						{
							var product = UnityEngine.Purchasing.CodelessIAPStoreListener.Instance.GetProduct( data.ProductId );
							if( product != null )
							{
								txtLockTitle.gameObject.SetActive( true );
								txtLockTitle.text = product.metadata.localizedPriceString;
							}
							
							_Decide.interactable = true;
						}
						else
						{
							_Decide.interactable = false;
						}
					}
					break;
				}
			}

			// The attention marker shows only when enabled in the inspector and the entry is
			// locked.
			if( null != imgAttention )
				imgAttention.SetActive( _IsAttention && _LockObject.activeSelf );
		}


		protected virtual string GetEnableText()
		{
			return TextData.Get( "Skin1" );
		}


		/// <summary>
		/// Runs when an entry is confirmed. Dataless or already recorded entries run decide at
		/// once. Otherwise a met condition records the unlock, saves and unlocks the row without
		/// calling decide. The sound in finally plays on every path, including an unmet condition.
		/// </summary>
		protected void CheckRelease( ReleaseData release, int no, ScrollItem item, UnityEngine.Events.UnityAction decide )
		{
			try
			{
				var save = SaveManager.Instance.Game;


				if( release == null || save.ReleaseIds.Any( x => ( x.Category == GetCategory() && x.Id == no ) ) )
				{
					decide?.Invoke();
					return;
				}


				switch( release.Type )
				{
					// Free entries are not added to ReleaseIds; they pass through to decide each
					// time.
					case ReleaseData.ReleaseType.Free:
						decide?.Invoke();
						break;

					case ReleaseData.ReleaseType.Coin:
						// With too few coins nothing changes apart from the sound. Otherwise the
						// unlock and the coin deduction are saved together.
						if( SaveManager.Instance.Coin >= release.Amount)
						{
							save.ReleaseIds.Add( new ReleaseId{ Id = no, Category = GetCategory() } );
							SaveManager.Instance.Coin -= release.Amount;
							SaveManager.Instance.Save();
							item.Unlock();
						}
						break;

					case ReleaseData.ReleaseType.Purchase:
						// The unlock is recorded only when Buy invokes this callback, which may
						// happen after CheckRelease has returned.
						Purchase( release.ProductId, () =>
						{
							save.ReleaseIds.Add( new ReleaseId{ Id = no, Category = GetCategory() } );
							SaveManager.Instance.Save();
							item.Unlock();
						});
						break;

					case ReleaseData.ReleaseType.LocalBattle:
						if( save.LocalBattle.Count >= release.Amount )
						{
							save.ReleaseIds.Add( new ReleaseId{ Id = no, Category = GetCategory() } );
							SaveManager.Instance.Save();
							item.Unlock();
						}
						break;

					case ReleaseData.ReleaseType.RankBattle:
						if( ( save.BattleLog.Count - save.LocalBattle.Count ) >= release.Amount )
						{
							save.ReleaseIds.Add( new ReleaseId{ Id = no, Category = GetCategory() } );
							SaveManager.Instance.Save();
							item.Unlock();
						}
						break;

					case ReleaseData.ReleaseType.RankingBattleFirst:
						if( ( save.BattleLog.RankCount[ 0 ] - save.LocalBattle.RankCount[ 0 ] ) >= release.Amount )
						{
							save.ReleaseIds.Add( new ReleaseId{ Id = no, Category = GetCategory() } );
							SaveManager.Instance.Save();
							item.Unlock();
						}
						break;
				}
			}
			finally
			{
				SoundManager.Instance?.PlaySe( SoundManager.Se.Decide );
			}
		}

		void Purchase( string productId, UnityEngine.Events.UnityAction cb )
		{
			// Requires a scene object tagged Purchase that carries a Purchase component.
			var comp = GameObject.FindWithTag( "Purchase" ).GetComponent<Purchase>();
			comp.Buy( productId, cb );
		}


		// アイテムが選択されたとき
		public System.IObservable<int> OnSelected() { return _StreamSelect ?? ( _StreamSelect = new Subject<int>() ); }


		/// <summary>
		/// 決定を押したとき（アイテム選択を伴わない）
		/// </summary>
		protected System.IObservable<Unit> OnClick()
		{
			// A click within 0.1 s of the last one is dropped, and so is any click while the list
			// parent is inactive in the hierarchy. The result is null when there is no Decide
			// button.
			return _Decide?.OnClickAsObservable().ThrottleFirst( System.TimeSpan.FromSeconds( 0.1f ) ).Where( _ => _Parent.gameObject.activeInHierarchy );
		}
	}
}
