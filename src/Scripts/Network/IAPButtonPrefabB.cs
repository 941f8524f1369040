/*
 * IAPButtonPrefab variant whose two-argument SetData only replaces the button's own sprite,
 * leaving price and digit displays untouched.
 */
#define AUTO_PURCHASE
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPButtonPrefabB : IAPButtonPrefab
{
    public Image m_titleImg;
    public Image m_infoImg;

    public void SetData(Sprite item,  uint price)
    {
        GetComponent<Image>().sprite = item;
    }

}
