using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ショップタブCS
/// </summary>
public class ShopTabBtn : MonoBehaviour
{
	public ShopMain m_shopMain; // ショップメイン.
	public ShopData.SHOP_COST_TYPE_NORMAL m_normal; // 特別タブ.
                                              
    // Use this for initialization
    void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// クリック処理.
	/// </summary>
	public void OnClisk()
	{
		// The tab shown is decided by m_normal, the cost type serialized on this button.
		m_shopMain.SetShopTab(m_normal);
	}
}
