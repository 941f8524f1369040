// Stand-in for UnityEngine.Purchasing.IAPButton, the project's customised codeless IAP button: it keeps the
// receipt and transaction id of a completed purchase in m_receiptData / m_transactionId, then raises
// onPurchaseComplete. No app store is here, so it is a store that answers unpaid: a purchase started by the
// button FAILS with PaymentDeclined (onPurchaseFailed). Only a test may complete one, through
// CompletePurchaseForTest, which no game path calls. The prefab wiring of the two events to the button's
// scripts (IAPButtonPrefab.PurchaseSuccess / PurchaseFailed) is the scene's (the host's) to add.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
	public class IAPButton : MonoBehaviour
	{
		[Serializable]
		public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

		[Serializable]
		public class OnPurchaseFailedEvent : UnityEventBase
		{
			readonly List<Action<Product, PurchaseFailureReason>> m_Calls = new List<Action<Product, PurchaseFailureReason>>();

			public void AddListener(Action<Product, PurchaseFailureReason> call) { m_Calls.Add(call); }
			public void RemoveAllListeners() { m_Calls.Clear(); }

			public void Invoke(Product product, PurchaseFailureReason reason)
			{
				foreach (Action<Product, PurchaseFailureReason> call in m_Calls.ToArray()) call(product, reason);
			}

			internal override UnityEventBase CloneEmpty() { return new OnPurchaseFailedEvent(); }
		}

		// what the store stand-in holds as bought (only purchases a test completed), by product id
		static readonly Dictionary<string, Product> s_Bought = new Dictionary<string, Product>();

		public string productId;
		public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
		public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

		public string m_receiptData;
		public string m_transactionId;

		void Start()
		{
			Button button = GetComponent<Button>();
			if (button != null) button.onClick.AddListener(PurchaseProduct);
		}

		// the store takes no payment here: the purchase fails
		public void PurchaseProduct()
		{
			Debug.Log("[IAP] purchase of " + productId + " failed: the store stand-in takes no payment");
			m_receiptData = null;
			m_transactionId = null;
			onPurchaseFailed.Invoke(new Product(productId, null, null), PurchaseFailureReason.PaymentDeclined);
		}

		// the store gives back what it holds as bought for this product; it holds nothing a player paid for
		public void RestoreProduct()
		{
			Product product;
			if (productId != null && s_Bought.TryGetValue(productId, out product)) Deliver(product);
		}

		// FOR TESTS ONLY: completes a purchase of the button's product as a store would after payment
		public static void CompletePurchaseForTest(IAPButton button, string receipt, string transactionId)
		{
			Product product = new Product(button.productId, receipt, transactionId);
			s_Bought[button.productId] = product;
			button.Deliver(product);
		}

		void Deliver(Product product)
		{
			m_receiptData = product.receipt;
			m_transactionId = product.transactionID;
			onPurchaseComplete.Invoke(product);
		}
	}
}
