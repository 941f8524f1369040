/*
 * Builds one slot per story country under a parent object and passes a slot's selection up to
 * QuestMain as a country id. Init destroys the slots already built and SetData never clears, so
 * calling Init before SetData keeps old slots from piling up. SetData ignores a null array and
 * every entry whose country_type differs from COUNTRY_TYPE_STORY.
 */
using UnityEngine;

/// <summary>
/// ストーリーの国(ルート)選択
/// </summary>
public class QuestCountrySelectMng : MonoBehaviour
{
	public QuestMain	m_questMain;
	public GameObject	m_countrySlotParent;
	public GameObject	m_countrySlotPrefab;

	// ストーリーの国の種類(1:イベント 2,3:曜日)
	private const byte COUNTRY_TYPE_STORY = 0;

	public void Init()
	{
		GameObjectEx.DestroyChildObject(m_countrySlotParent);
	}

	/// <summary>
	/// ストーリーの国のスロットを並べる
	/// </summary>
	public void SetData(QuestData.CountryData[] countryData)
	{
		if (countryData == null) {
			return;
		}
		for (int i = 0; i < countryData.Length; i++) {
			if (countryData[i].country_type != COUNTRY_TYPE_STORY) {
				continue;
			}
			GameObject slot = Instantiate(m_countrySlotPrefab);
			GameObjectEx.SetParent(slot, m_countrySlotParent, false);
			// Each new slot is initialized before it receives its data and this manager as the
			// owner it reports its selection to.
			slot.GetComponent<QuestCountrySlot>().Init();
			slot.GetComponent<QuestCountrySlot>().SetData(this, countryData[i]);
		}
	}

	/// <summary>
	/// 国が選ばれた
	/// </summary>
	public void SelectCountry(QuestCountrySlot slot)
	{
		m_questMain.SelectCountry(slot.m_countryData.country_id);
	}
}
