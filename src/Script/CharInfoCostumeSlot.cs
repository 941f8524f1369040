/*
 * Shows one costume slot whose three indicator objects and button reflect its state, and forwards
 * clicks with the slot's stored costume ID to the owning CharInfoCostume.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharInfoCostumeSlot : MonoBehaviour 
{
	[SerializeField] Button m_button = null;
	[Space]
	[SerializeField] Image m_charImage = null;
	[SerializeField] Image m_costumeImage = null;
	[SerializeField] Image m_charNameImage = null;
	[Space]
	[SerializeField] GameObject m_notOwnedImage = null;
	[SerializeField] GameObject m_ownedImage = null;
	[SerializeField] GameObject m_wearingImage = null;

	private CharInfoCostume m_charInfoCostume	= null;	// 親への参照
	/// <summary>
	/// Stays ulong.MaxValue until Init runs; the parent's ClickSlot ignores that value.
	/// </summary>
	private ulong			m_slotNo			= ulong.MaxValue;	// スロット番号ではなくuniqueIDが入る

	/// <summary>
	/// キャラの衣装画像
	/// </summary>
	public Image CharImage
	{
		get
		{
			return m_charImage;
		}
	}

	/// <summary>
	/// 衣装特殊名画像
	/// </summary>
	public Image CostumeImage
	{
		get
		{
			return m_costumeImage;
		}
	}

	/// <summary>
	/// キャラ特殊名画像
	/// </summary>
	public Image CharNameImage
	{
		get
		{
			return m_charNameImage;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(ulong slotNo, CharInfoCostume charInfoCostume)
	{
		m_slotNo			= slotNo;
		m_charInfoCostume	= charInfoCostume;

		// A slot starts NotOwned until the parent sets its real state.
		SetCostumeSlotStatus(CharCostumeSlotStatus.NotOwned);
	}

	/// <summary>
	/// 状態を設定
	/// </summary>
	/// <param name="status">Status.</param>
	public void SetCostumeSlotStatus(CharCostumeSlotStatus status)
	{
		// 表示オブジェクト
		m_notOwnedImage.SetActive(status == CharCostumeSlotStatus.NotOwned);
		m_ownedImage.SetActive(status == CharCostumeSlotStatus.Owned);
		m_wearingImage.SetActive(status == CharCostumeSlotStatus.Wearing);

		// Exactly one indicator is active; only NotOwned slots cannot be clicked.
		m_button.interactable = !(status == CharCostumeSlotStatus.NotOwned);
	}

	/// <summary>
	/// スロットが押された
	/// </summary>
	public void ClickSlot()
	{
		m_charInfoCostume.ClickSlot(m_slotNo);
	}

	/// <summary>
	/// スロットの状態
	/// </summary>
	public enum CharCostumeSlotStatus
	{
		NotOwned	= 0,	/// 未所持(非アクティブ)
		Owned		= 1,	/// 所持(アクティブ)
		Wearing		= 2,	/// 装備(アクティブ)
	}
}
