/*
 * Drives one slot in the Purachina exchange list. Init stores the IAPButtonManager, the owned
 * count and the item, and SetData then takes the cost from that item's price. A click compares the
 * cost with the current count and opens either the shortage dialog or the filled-in confirm
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurachinaSlot : MonoBehaviour {
	private ShopData.ShopItemData m_itemData;
	private ShopMain m_shopMain;
	private IAPButtonManager m_IAPButtonManager;

	public Image m_ItemIcon;
	public Image m_Info;
	public Image m_ItemName;
	public Image m_CostPurachina10;
	public Image m_CostPurachina01;
	public int m_CostPurachina;
	private int m_PurachinaPossession;
	private ShopData.ShopItemData m_Purachina;

	void Start () {
	}

	void Update () {
	}

	public void Init(IAPButtonManager main, int PurachinaPossession, ShopData.ShopItemData Purachina) {
		m_IAPButtonManager = main;
		m_PurachinaPossession = PurachinaPossession;
		m_Purachina = Purachina;
	}

	/// <summary>
	/// Init must run first, because the cost is read from the item stored there rather than from
	/// these arguments.
	/// </summary>
	public void SetData( int ProductID, ShopData.ShopSlotImg itemSprite ) {

		m_CostPurachina = ( int )m_Purachina.price;

		GetComponent<Image>().sprite = itemSprite.icon;
	}

	public void ClickPurachinaSlotBtn() {
		// The count is re-read from ShopData's shared field, so a balance refreshed after Init is
		// the one compared.
		m_PurachinaPossession = ShopData.PurachinaPossession;

		if(m_PurachinaPossession < m_CostPurachina){
			m_IAPButtonManager.m_PurachinaLackDlg.SetActive(true);
		}else{

			m_IAPButtonManager.m_PurachinaData = m_Purachina;

			m_IAPButtonManager.m_PurachinaConfirmDlg.SetActive(true);

			GameObjectEx.FindGameObject(m_IAPButtonManager.m_PurachinaConfirmDlg, "Detail").GetComponent<Text>().text =
				"プラチナコインを<color=#D93795FF>" + m_CostPurachina.ToString () + "個</color>消費して\nアイテムと交換します。";

			GameObjectEx.FindGameObject(m_IAPButtonManager.m_PurachinaConfirmDlg, "preCount").GetComponent<Text>().text = m_PurachinaPossession.ToString();
			// Example: holding 12 with a cost of 5 shows preCount 12 and postCount 7.
			GameObjectEx.FindGameObject(m_IAPButtonManager.m_PurachinaConfirmDlg, "postCount").GetComponent<Text>().text = (m_PurachinaPossession - m_CostPurachina).ToString();

		}
	}
}
