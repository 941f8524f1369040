// Stand-in for UnityEngine.Purchasing.PurchaseFailureReason: why the store did not complete a purchase.
// The store stand-in takes no payment, so it answers PaymentDeclined.
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}
}
