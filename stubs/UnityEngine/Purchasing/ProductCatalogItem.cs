// Stand-in for UnityEngine.Purchasing.ProductCatalogItem: one product of the catalog.
namespace UnityEngine.Purchasing
{
	public class ProductCatalogItem
	{
		public string id;
	}
}
