/*
 * Fills one country button from a QuestData.CountryData and forwards clicks to the
 * QuestCountrySelectMng passed to SetData. Init blanks the slot and SetData fills it, so SetData
 * must run before a click can reach the manager.
 */
using UnityEngine;

public class QuestCountrySlot : MonoBehaviour
{
    public UnityEngine.UI.Image m_BtnImg;

    public QuestData.CountryData	m_countryData;

	private QuestCountrySelectMng m_mng;

    public void Init()
    {
        // Gives the slot a fresh empty CountryData so m_countryData is not left holding an earlier
        // country's data while the slot is hidden.
        m_countryData = new QuestData.CountryData();
        m_BtnImg.enabled = false;
        GetComponent<UnityEngine.UI.Button>().interactable = false;
    }

    public void SetData(QuestCountrySelectMng mng, QuestData.CountryData data)
    {
        m_mng = mng;
        m_countryData = data;
        m_BtnImg.sprite = data.slot_img;
        m_BtnImg.enabled = true;

        // ボタン画像設定
        UnityEngine.UI.Button sc = m_BtnImg.GetComponent<UnityEngine.UI.Button>();
        if (sc != null)
        {
            UnityEngine.UI.SpriteState sst = sc.spriteState;
            // Each state sprite falls back to slot_img when its own sprite is null, so a country
            // with only a base image still shows on hover, press and disable.
            sst.highlightedSprite = (data.slot_on_img != null) ? data.slot_on_img : data.slot_img;
            sst.pressedSprite = (data.slot_on_img != null) ? data.slot_on_img : data.slot_img;
            sst.disabledSprite = (data.slot_off_img != null) ? data.slot_off_img : data.slot_img;
            sc.spriteState = sst;
        }
        GetComponent<UnityEngine.UI.Button>().interactable = data.is_select;
        // 地獄はイベント制限があるので制限で使用不可判定とする
        if (m_countryData.country_id == 2 && sc != null)
        {
            // Country id 2 is disabled on the Button that sits on m_BtnImg even when is_select is
            // true.
            sc.interactable = false;
        }
    }

    public void OnClick()
    {
        m_mng.SelectCountry(this);
    }
}
