using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace UnityGame.App
{
	/// <summary>
	/// Buys in-app products through the store; calls back only on a completed purchase.
	/// </summary>
	public class Purchase : MonoBehaviour
	{
		string _ProductId;
		UnityAction _OnPurchased;

		public void Buy(string productId, UnityAction onPurchased)
		{
			if (!CodelessIAPStoreListener.initializationComplete)
			{
				Debug.Log("Purchase: the store is not ready");
				return;
			}
			_ProductId = productId;
			_OnPurchased = onPurchased;
			CodelessIAPStoreListener.Instance.InitiatePurchase(productId);
		}

		/// <summary>
		/// The store's purchase-complete event.
		/// </summary>
		public void OnPurchaseComplete(Product product)
		{
			if (product.definition.id != _ProductId) return;
			_OnPurchased?.Invoke();
			_OnPurchased = null;
		}
	}
}
