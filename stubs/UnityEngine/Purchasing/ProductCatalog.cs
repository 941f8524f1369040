// Stand-in for UnityEngine.Purchasing.ProductCatalog: the products the app sells. The default catalog is the
// plain file IAPProductCatalog.txt under Application.streamingAssetsPath, one product id a line (blank lines and
// lines starting with # are skipped); without the file the catalog is empty.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Purchasing
{
	public class ProductCatalog
	{
		public const string FileName = "IAPProductCatalog.txt";

		readonly List<ProductCatalogItem> m_Products = new List<ProductCatalogItem>();

		public ICollection<ProductCatalogItem> allProducts { get { return m_Products; } }

		public static ProductCatalog LoadDefaultCatalog()
		{
			ProductCatalog catalog = new ProductCatalog();
			string path = Path.Combine(Application.streamingAssetsPath, FileName);
			if (!File.Exists(path)) return catalog;
			foreach (string line in File.ReadAllLines(path))
			{
				string id = line.Trim();
				if (id.Length == 0 || id.StartsWith("#")) continue;
				catalog.m_Products.Add(new ProductCatalogItem { id = id });
			}
			return catalog;
		}
	}
}
