/*
 * Shows a confirmation panel for synthesizing from a parts item whose type is UNIT_PARTS_10 or
 * ITEM_PARTS_10, and runs the synthesis request. Open fills either the unit header or the item
 * header from the item data. Synthesize starts a coroutine that calls the server, writes the
 * returned counts back into GlobalData, closes this panel and opens SoulSteelSynthesizedDlg with
 * the product. m_itemData, set by Open, is the state the coroutine reads, so Open must run before
 * Synthesize. The manager passed to Open is refreshed at the end of a completed synthesis.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SoulSteelSynthesis : MonoBehaviour
{
    [Header("Unit")]
    public GameObject m_topUnit;
    public RawImage m_unitImg;
    public Image m_frameImg;
    public GameObject m_frameHyperEvo;
    public GameObject m_effectSSR;
    public Image m_bg;
    public Text m_unitNameText;
    public Text m_unitNumText;
    public Image m_rarityIcon;
    /// <summary>
    /// Indexed by rare - 1, so rare 1 uses element 0; SoulSteelSynthesizedDlg reads this same array
    /// for its rarity icon.
    /// </summary>
    public Sprite[] m_rarityIcons;

    [Header("Item")]
    public GameObject m_topItem;
    public Image m_itemIcon;
    public Text m_itemNameText;
    public Text m_itemNumText;

    [Header("Shared")]
    public Text m_itemDataText;
    public Button m_synthesizeBtn;
    public SoulSteelSynthesizedDlg m_soulSteelSynthesizedDlg;
    public ushort m_item_id;
    public ushort m_item_type;
    /// <summary>
    /// Copy of the item given to Open; the synthesis coroutine reads its item_id and value and
    /// writes the server's new count back into num.
    /// </summary>
    public GlobalData.ItemData m_itemData;
    private CollectionSoulSteelMng m_collectionSoulSteelMng;

    /// <summary>
    /// Any other item type throws UnityException before any field or UI is touched, so the panel
    /// keeps its previous contents and stays closed.
    /// </summary>
    public void Open(GlobalData.ItemData item, CollectionSoulSteelMng collectionSoulSteelMng)
    {
        m_collectionSoulSteelMng = collectionSoulSteelMng;

        // Expecting UNIT_PARTS_10 or ITEM_PARTS_10
        if (item.item_type != GlobalData.ITEM_TYPE.UNIT_PARTS_10 &&
            item.item_type != GlobalData.ITEM_TYPE.ITEM_PARTS_10)
        {
            throw new UnityException("Invalid item type, expected unit or item parts, but current type is " + item.item_type);
        }

        m_itemData = item;

        // UNIT_PARTS_10
        if (m_itemData.item_type == GlobalData.ITEM_TYPE.UNIT_PARTS_10)
        {
            m_topUnit.SetActive(true);
            m_topItem.SetActive(false);

            m_unitNameText.text = m_itemData.name;
            m_unitNumText.text = ZeroPrefixNum(m_itemData.num);

            // For unit parts, value holds the unit id and rare picks the icon variant; if no
            // sprite is found the raw image keeps whatever texture and enabled state it had.
            var sprite = GlobalData.GetUnitIconSprite(m_itemData.value, m_itemData.rare);
            if (sprite != null)
            {
                m_unitImg.texture = sprite.texture;
                m_unitImg.enabled = true;
            }

            m_frameImg.sprite = GlobalData.GetUnitIconFrameSprite(m_itemData.rare);

            if (m_frameHyperEvo != null)
            {
                // Rare 6 shows the hyper-evolution frame and rare 5 the SSR effect; both
                // references are optional and skipped when unset.
                m_frameHyperEvo.SetActive(m_itemData.rare == 6);
            }

            if (m_effectSSR != null)
            {
                m_effectSSR.SetActive(m_itemData.rare == 5);
            }

            // Background sprites are chosen with rare capped at 5, so rare 6 uses the rare 5
            // background while rare 3 stays 3.
            var bgRare = m_itemData.rare;
            if (bgRare > 5)
            {
                bgRare = 5;
            }

            m_bg.sprite = GlobalData.GetUnitIconBgSprite(bgRare);
            m_bg.enabled = true;

            // Expects rare from 1 up to the array length; for example rare 4 picks
            // m_rarityIcons[3].
            m_rarityIcon.sprite = m_rarityIcons[m_itemData.rare - 1];
        }

        // ITEM_PARTS_10
        if (m_itemData.item_type == GlobalData.ITEM_TYPE.ITEM_PARTS_10)
        {
            m_topUnit.SetActive(false);
            m_topItem.SetActive(true);

            m_itemNameText.text = m_itemData.name;
            m_itemNumText.text = ZeroPrefixNum(m_itemData.num);

            // For item parts, value is narrowed to ushort and used as the product item's id.
            m_itemIcon.sprite = GlobalData.GetItemIconSprite((ushort)m_itemData.value, true);
        }

        m_itemDataText.text = m_itemData.data;

        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Synthesize()
    {
        StartCoroutine(HandleSynthesizing());
    }

    private IEnumerator HandleSynthesizing()
    {
        // UNIT_PARTS_10
        if (m_itemData.item_type == GlobalData.ITEM_TYPE.UNIT_PARTS_10)
        {
            // Needs room for one more unit: with max 100 and count 100, 100 < 101 holds, so a
            // notice is shown and the coroutine ends without a server call or a manager refresh.
            if (GlobalData.GetUserUnitMax() < GlobalData.GetUserUnitCount() + 1)
            {
                ConfirmationDlg.OpenConfirmationCheckDlg("ユニット所持枠が足りません。");
                while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
                {
                    yield return null;
                }
                ConfirmationDlg.CloseConfirmationCheckDlg();
                yield break;
            }
            LoadWaitDlgManager.LoadStart();    //ローディング開始

            // Yielding the server enumerator lets Unity run it as a nested coroutine; once it
            // finishes, its Current holds the reply.
            var task = ServerData.HandleUnitSynthesis(m_itemData.item_id, (ushort)m_itemData.value, m_itemData.rare);
            yield return task;

            ulong newUnitId = 0;
            // A null or differently typed reply leaves newUnitId at 0, so the panel still closes
            // but no result dialog opens.
            if (task.Current != null && task.Current is ServerData.UnitSynthesisResult)
            {
                var result = (ServerData.UnitSynthesisResult)task.Current;

                // Update
                if (result.soulSteelItemId == m_itemData.item_id)
                {
                    m_itemData.num = result.soulSteelItemNum;
                    GlobalData.UpdateItemData(m_itemData);
                }

                // The new unit is stored only if its card_id matches the unit id in value; its
                // pcard_id then fetches the stored unit for the result dialog.
                if (result.synthesizedUnit.card_id == m_itemData.value)
                {
                    GlobalData.UpdateUnitData(result.synthesizedUnit);
                    newUnitId = result.synthesizedUnit.pcard_id;
                }
            }

            LoadWaitDlgManager.LoadEnd();    //ローディング終了

            Close();
            if (newUnitId != 0)
            {
                m_soulSteelSynthesizedDlg.Open(GlobalData.GetUnitData(newUnitId), this);
            }
        }

        // ITEM_PARTS_10
        if (m_itemData.item_type == GlobalData.ITEM_TYPE.ITEM_PARTS_10)
        {
            LoadWaitDlgManager.LoadStart();    //ローディング開始

            var task = ServerData.HandleItemSynthesis(m_itemData.item_id, (ushort)m_itemData.value);
            yield return task;

            if (task.Current != null && task.Current is ServerData.ItemSynthesisResult)
            {
                var result = (ServerData.ItemSynthesisResult)task.Current;
                // Update
                if (result.soulSteelItemId == m_itemData.item_id)
                {
                    m_itemData.num = result.soulSteelItemNum;
                    GlobalData.UpdateItemData(m_itemData);
                }

                // An item_id of 0 from GetItemData is taken as not yet owned, so default item data
                // serves as the record before the new count is set.
                if (result.synthesizedItemId == (ushort)m_itemData.value)
                {
                    var synthesedItemData = GlobalData.GetItemData(result.synthesizedItemId);
                    if (synthesedItemData.item_id == 0)
                    {
                        synthesedItemData = GlobalData.GetDefaultItemData(result.synthesizedItemId);
                    }

                    synthesedItemData.num = result.synthesizedItemNum;
                    GlobalData.UpdateItemData(synthesedItemData);
                }
            }

            LoadWaitDlgManager.LoadEnd();    //ローディング終了

            Close();
            // The result dialog opens even when the reply was not applied, showing whatever
            // GlobalData holds for the product id.
            m_soulSteelSynthesizedDlg.Open(GlobalData.GetItemData((ushort)m_itemData.value));
        }

        // Reached after either branch; the unit-capacity notice path returns earlier and skips it.
        m_collectionSoulSteelMng.Refresh();
    }

    /// <summary>
    /// Pads with leading zeros up to amountOfNumbers digits and leaves longer numbers as they are:
    /// 7 gives "007", 1234 stays "1234".
    /// </summary>
    private string ZeroPrefixNum(uint num, uint amountOfNumbers = 3)
    {
        var ret = num.ToString();
        while (ret.Length < amountOfNumbers)
        {
            ret = "0" + ret;
        }
        return ret;
    }
}
