// Stand-in for UnityEngine.Purchasing.ProductCatalog: the products the app sells. The default catalog is built into the
// player as Unity IAP keeps it, the resource IAPProductCatalog (here the plain file host/Resources/IAPProductCatalog.txt), one
// product id a line (blank lines and lines starting with # are skipped); without the resource the catalog is empty.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCatalog
	{
		public const string ResourceName = "IAPProductCatalog";

		readonly List<ProductCatalogItem> m_Products = new List<ProductCatalogItem>();

		public ICollection<ProductCatalogItem> allProducts { get { return m_Products; } }

		public static ProductCatalog LoadDefaultCatalog()
		{
			ProductCatalog catalog = new ProductCatalog();
			TextAsset asset = Resources.Load<TextAsset>(ResourceName);
			if (asset == null) return catalog;
			foreach (string line in asset.text.Split('\n'))
			{
				string id = line.Trim();
				if (id.Length == 0 || id.StartsWith("#")) continue;
				catalog.m_Products.Add(new ProductCatalogItem { id = id });
			}
			return catalog;
		}
	}
}
