/*
 * Slimmer button used by IAPButtonManager1. Init links it to the manager, and SetData only swaps
 * the button sprite. PurchaseSuccess and PurchaseFailed forward the IAPButton's product id and
 * receipt to the manager, then clear the stored receipt.
 */
#define AUTO_PURCHASE
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPButtonPrefab1 : SceneDataBase
{
    public IAPButtonManager1 m_iapButtonManager1;

    public Image m_productIcon;
    public Image[] m_numberImg;

    public Text m_infoText;

    public Image m_bonusIcon;

    public GameObject m_PurachinaNum;

    public IAPButtonManager1.PRODUCT_TYPE ProductType;


    void Start()
    {
    }

    void Update()
    {
    }

    public void Init(IAPButtonManager1 manager, IAPButtonManager1.PRODUCT_TYPE type)
    {
        m_iapButtonManager1 = manager;
        ProductType = type;
    }

    public void SetData(Sprite item, uint price, int cnt)
    {
        GetComponent<Image>().sprite = item;
    }

    public void PurchaseSuccess()
    {
        // Unlike IAPButtonPrefab, this forwards even when m_receiptData is null.
        m_iapButtonManager1.PurchaseSuccess(transform.GetComponent<IAPButton>().productId, transform.GetComponent<IAPButton>().m_receiptData, transform.GetComponent<IAPButton>().m_transactionId);
        transform.GetComponent<IAPButton>().m_receiptData = null;
    }

    public void PurchaseFailed()
    {
        m_iapButtonManager1.PurchaseFailed(transform.GetComponent<IAPButton>().productId, transform.GetComponent<IAPButton>().m_receiptData);
        transform.GetComponent<IAPButton>().m_receiptData = null;
    }
}
