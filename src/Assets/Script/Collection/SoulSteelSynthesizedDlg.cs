/*
 * Result dialog shown after a soul steel synthesis, with one Open overload for a new unit and one
 * for an item; each shows its own section and hides the other. The unit overload repeats the icon,
 * frame, effect and background rules of SoulSteelSynthesis and borrows that panel's rarity icon
 * array.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoulSteelSynthesizedDlg : MonoBehaviour
{
    [Header("Unit")]
    public GameObject m_unitObject;
    public RawImage m_unitImg;
    public Image m_frameImg;
    public GameObject m_frameHyperEvo;
    public GameObject m_effectSSR;
    public Image m_bg;
    public Text m_unitNameText;
    public Image m_unitRarityImg;

    [Header("Item")]
    public GameObject m_itemObject;
    public Image m_itemIconImg;
    public Text m_itemNameText;

    public void Open(GlobalData.UnitData unitData, SoulSteelSynthesis soulSteelSynthesis)
    {
        gameObject.SetActive(true);
        m_unitObject.SetActive(true);
        m_itemObject.SetActive(false);

        var sprite = GlobalData.GetUnitIconSprite(unitData.card_id, unitData.rare);
        if (sprite != null)
        {
            m_unitImg.texture = sprite.texture;
            m_unitImg.enabled = true;
        }

        m_frameImg.sprite = GlobalData.GetUnitIconFrameSprite(unitData.rare);

        if (m_frameHyperEvo != null)
        {
            m_frameHyperEvo.SetActive(unitData.rare == 6);
        }

        if (m_effectSSR != null)
        {
            m_effectSSR.SetActive(unitData.rare == 5);
        }

        var bgRare = unitData.rare;
        if (bgRare > 5)
        {
            bgRare = 5;
        }

        m_bg.sprite = GlobalData.GetUnitIconBgSprite(bgRare);
        m_bg.enabled = true;

        // Uses the synthesis panel's rarity icons with the same rare - 1 indexing, so that panel
        // must have them assigned.
        m_unitRarityImg.sprite = soulSteelSynthesis.m_rarityIcons[unitData.rare - 1];

        m_unitNameText.text = unitData.name;
    }

    public void Open(GlobalData.ItemData itemData)
    {
        gameObject.SetActive(true);
        m_unitObject.SetActive(false);
        m_itemObject.SetActive(true);

        // Looks up the icon by the item's own item_id, whereas the synthesis panel uses its parts
        // item's value.
        m_itemIconImg.sprite = GlobalData.GetItemIconSprite(itemData.item_id, true);
        m_itemNameText.text = itemData.name;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
