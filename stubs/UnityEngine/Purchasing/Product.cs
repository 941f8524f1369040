// Stand-in for UnityEngine.Purchasing.Product: a store product as a purchase event hands it on, with the
// receipt and transaction id of the purchase (null when none was made).
namespace UnityEngine.Purchasing
{
	public class Product
	{
		public Product(string id, string receipt, string transactionID)
		{
			definition = new ProductDefinition(id);
			this.receipt = receipt;
			this.transactionID = transactionID;
		}

		public ProductDefinition definition { get; private set; }
		public string receipt { get; private set; }
		public string transactionID { get; private set; }
	}
}
