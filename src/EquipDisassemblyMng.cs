/*
 * Runs the equip-core disassembly screen. OpenUI resets the UI, starts fetching the per-rarity
 * gauge values from the server, and selects the R gauge. A rarity button or a list selection fills
 * the list or the selection from GlobalData's equip list. ClickDisassemblyBtn totals a display
 * rate and asks for confirmation. EquipDisassembly then sends the selection and animates the
 * chosen gauge toward the server's new value, showing each present as the gauge passes 100.
 * m_selectRarity, m_pItemId and m_equipDisassemblyData are shared by all of these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class EquipDisassemblyMng : MonoBehaviour
{
	/// <summary>
	/// Gauge values per rarity as sent by the server. The sliders and the wrap in EquipDisassembly
	/// treat them as 0–100.
	/// </summary>
	public struct EquipDisassemblyData
	{
		public ushort count_r;
		public ushort count_sr;
		public ushort count_ssr;
	}

	/// <summary>
	/// The last value yielded by ServerData.SendEquipDisassembly when the call succeeds.
	/// </summary>
	public struct DisassemblyServerReply
	{
		public EquipDisassemblyData equip_disassembly_data;
		public bool is_special;
		public GlobalData.PresentData[] present_data;
	}

	private EquipDisassemblyData m_equipDisassemblyData;

	/// <summary>
	/// Passed to EquipListMng.SetEquipList as the selection limit.
	/// </summary>
	public const int DISASSEMBLY_COUNT_MAX = 10;

	public Button m_disassemblyBtn;
	public Slider m_rSlider;
	public Slider m_srSlider;
	public Slider m_ssrSlider;

	/// <summary>
	/// 0 after Init. It is 3, 4 or 5 after the R, SR or SSR button, and is sent to the server as
	/// the disassembled rarity.
	/// </summary>
	private byte m_selectRarity;

	/// <summary>
	/// Ids of the cores chosen for disassembly. After SelectEquip it holds the list manager's own
	/// selection list.
	/// </summary>
	public List<ulong> m_pItemId;

	public GameObject m_listObj;

	public GameObject m_disassemblyResultDlg;
	public EquipListIcon m_disassemblyResultIcon;
	public Text m_desassemblyResultNameText;
	public Text m_desassemblyResultCountText;
	public EquipMain m_equipMain;

	public Animator m_gearAnimeR;
	public Animator m_gearAnimeSR;
	public Animator m_gearAnimeSSR;

	public Animator m_specialAnimR;
	public Animator m_specialAnimSR;
	public Animator m_specialAnimSSR;

	public DisplayNumbers2D m_percentageLabelR;
	public DisplayNumbers2D m_percentageLabelSR;
	public DisplayNumbers2D m_percentageLabelSSR;

	public EquipDisassemblyConfirmation m_confirmationWindow;
	public GameObject m_noItemsWarningObject;

	/// <summary>
	/// Static, so all instances share them. They stay 0 until SetDisassemblyRates runs, and in that
	/// case the confirmation shows 0%.
	/// </summary>
	private static int s_disassemlyRateN = 0;
	private static int s_disassemlyRateHN = 0;
	private static int s_disassemlyRateR = 0;
	private static int s_disassemlyRateSR = 0;
	private static int s_disassemlyRateSSR = 0;

	private const string GEAR_ANIME_STR_ON = "Select";
	private const string GEAR_ANIME_STR_OFF = "NonSelect";

	private const string DEFAULT_EQUIP_MESSAGE = "分解したい装備コアのレア度と同じゲージを選んでください。";
	private const string SELECTED_EQUIP_MESSAGE = "分解する装備コアを最大１０個まで選んでください。";
	private const string DISASSEMBLY_CONFIRMATION_MESSAGE = "分解を実行します。\nよろしいですか？";
	private const string DISASSEMBLY_CONFIRMATION_AMOUNT_MESSAGE = "上昇値：{0}％";

	/// <summary>
	/// Sets the disassembly rates.
	/// </summary>
	/// <param name="n">The rate of disassembling a normal rarity equip.</param>
	/// <param name="hn">The rate of disassembling a high normal rarity equip.</param>
	/// <param name="r">The rate of disassembling a rare rarity equip.</param>
	/// <param name="sr">The rate of disassembling a super rare rarity equip.</param>
	/// <param name="ssr">The rate of disassembling a super super rare rarity equip.</param>
	public static void SetDisassemblyRates(int n, int hn, int r, int sr, int ssr)
	{
		s_disassemlyRateN = n;
		s_disassemlyRateHN = hn;
		s_disassemlyRateR = r;
		s_disassemlyRateSR = sr;
		s_disassemlyRateSSR = ssr;
	}

	/// <summary>
	/// Initializes display number labels.
	/// </summary>
	private void Awake()
	{
		m_percentageLabelR.EnterNumbers(0, true);
		m_percentageLabelSR.EnterNumbers(0, true);
		m_percentageLabelSSR.EnterNumbers(0, true);
	}

	private void OnEnable()
	{
		// Paired with the removals in OnDisable, so a disabled screen's handlers do not run on
		// these events.
		EquipMain.OnReturnButtonClicked += DisableSpecialAnimations;
		MenuMain.OnMenuButtonClicked += DisableSpecialAnimations;
		m_listObj.GetComponent<EquipListMng>().OnEquipItemSelected += SelectEquip;
	}

	/// <summary>
	/// Removed the callbacks.
	/// </summary>
	private void OnDisable()
	{
		EquipMain.OnReturnButtonClicked -= DisableSpecialAnimations;
		MenuMain.OnMenuButtonClicked -= DisableSpecialAnimations;
		m_listObj.GetComponent<EquipListMng>().OnEquipItemSelected -= SelectEquip;
	}

	void Start() {}

	public IEnumerator GetEquipDisassembly()
	{
		LoadWaitDlgManager.LoadStart();

		// The server coroutine's final yielded value is read from Current once it finishes.
		IEnumerator coroutine = ServerData.GetEquipDisassembly();
		yield return coroutine;

		// On an error dialog return, the method leaves before SetList and LoadEnd.
		if ( ErrorDialogManager.IsReturn()) {
			yield break;
		}

		// Gauges and labels change only when the reply has the expected type.
		if (coroutine.Current is EquipDisassemblyData) {
			m_equipDisassemblyData = (EquipDisassemblyData)coroutine.Current;

			m_rSlider.value = (float)m_equipDisassemblyData.count_r;
			m_percentageLabelR.EnterNumbers(m_equipDisassemblyData.count_r, true);

			m_srSlider.value = (float)m_equipDisassemblyData.count_sr;
			m_percentageLabelSR.EnterNumbers(m_equipDisassemblyData.count_sr, true);

			m_ssrSlider.value = (float)m_equipDisassemblyData.count_ssr;
			m_percentageLabelSSR.EnterNumbers(m_equipDisassemblyData.count_ssr, true);
		}

		// OpenUI calls ClickRBtn before the reply arrives, so the list is rebuilt here with
		// whatever rarity is selected by then.
		SetList();

		LoadWaitDlgManager.LoadEnd();
	}

	public void Init()
	{
		m_disassemblyResultDlg.SetActive(false);
		m_disassemblyBtn.interactable = false;
		m_pItemId = new List<ulong>();
		m_rSlider.maxValue = 100f;
		m_rSlider.minValue = 0f;
		m_srSlider.maxValue = 100f;
		m_srSlider.minValue = 0f;
		m_ssrSlider.maxValue = 100f;
		m_ssrSlider.minValue = 0f;
		m_rSlider.value = 0f;
		m_srSlider.value = 0f;
		m_ssrSlider.value = 0f;
		m_selectRarity = 0;

		m_listObj.GetComponent<EquipListMng>().Init();
	}

	/// <summary>
	/// Order matters: Init clears the selection and UI, the fetch starts, and then ClickRBtn
	/// selects R. ClickRBtn also replaces the default message with the selection message.
	/// </summary>
	public void OpenUI()
	{
		Init();

		StartCoroutine(GetEquipDisassembly());

		m_equipMain.SetMessage(DEFAULT_EQUIP_MESSAGE);

		ResetGearAnime();

		m_gearAnimeR.SetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSR.SetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSSR.SetTrigger(GEAR_ANIME_STR_OFF);

		ClickRBtn();
	}

	/// <summary>
	/// Starts an empty selection and lists R cores, which also includes N and HN. SelectEquip then
	/// reads the list's fresh selection so the button becomes disabled.
	/// </summary>
	public void ClickRBtn()
	{
		DisableSpecialAnimations();

		m_pItemId = new List<ulong>();
		m_selectRarity = 3;

		SetList();

		m_equipMain.SetMessage(SELECTED_EQUIP_MESSAGE);

		ResetGearAnime();

		m_gearAnimeR.SetTrigger(GEAR_ANIME_STR_ON);
		m_gearAnimeSR.SetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSSR.SetTrigger(GEAR_ANIME_STR_OFF);

		SelectEquip();
	}

	public void ClickSRBtn()
	{
		DisableSpecialAnimations();

		m_pItemId = new List<ulong>();
		m_selectRarity = 4;

		SetList();

		m_equipMain.SetMessage(SELECTED_EQUIP_MESSAGE);

		ResetGearAnime();

		m_gearAnimeR.SetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSR.SetTrigger(GEAR_ANIME_STR_ON);
		m_gearAnimeSSR.SetTrigger(GEAR_ANIME_STR_OFF);

		SelectEquip();
	}

	public void ClickSSRBtn()
	{
		DisableSpecialAnimations();

		m_pItemId = new List<ulong>();
		m_selectRarity = 5;

		SetList();

		m_equipMain.SetMessage(SELECTED_EQUIP_MESSAGE);

		ResetGearAnime();

		m_gearAnimeR.SetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSR.SetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSSR.SetTrigger(GEAR_ANIME_STR_ON);
		SelectEquip();
	}

	/// <summary>
	/// Resets the gear anime.
	/// </summary>
	private void ResetGearAnime()
	{
		m_gearAnimeR.ResetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSR.ResetTrigger(GEAR_ANIME_STR_OFF);
		m_gearAnimeSSR.ResetTrigger(GEAR_ANIME_STR_OFF);

		m_gearAnimeR.ResetTrigger(GEAR_ANIME_STR_ON);
		m_gearAnimeSR.ResetTrigger(GEAR_ANIME_STR_ON);
		m_gearAnimeSSR.ResetTrigger(GEAR_ANIME_STR_ON);
	}

	/// <summary>
	/// Ensures all special animations are disabled.
	/// </summary>
	private void DisableSpecialAnimations()
	{
		m_specialAnimR.SetBool("Play", false);
		m_specialAnimSR.SetBool("Play", false);
		m_specialAnimSSR.SetBool("Play", false);
	}

	/// <summary>
	/// Lists cores of the selected rarity that are unlocked and not equipped. With rarity 3
	/// selected, unlocked and unequipped cores of rarity 1 or 2 are also listed. For example, a
	/// rarity 2 core is listed under R, while a rarity 4 core is not.
	/// </summary>
	private void SetList()
	{
		List<GlobalData.EquipItemData> allCores = GlobalData.GetEquipListData();
		var disassemblyList = new List<GlobalData.EquipItemData>();
		for (int i = 0; i < allCores.Count; i++) {
			if (allCores[i].rare == m_selectRarity && allCores[i].lock_flg == 0 && !GlobalData.IsEquipItem(allCores[i].pitem_id))
			{
				disassemblyList.Add(allCores[i]);
			}

			// The N gauge and HN gauge are collapsed into one.
			else if (m_selectRarity == 3) {
				if ((allCores[i].rare == 1 || allCores[i].rare == 2) && allCores[i].lock_flg == 0 && !GlobalData.IsEquipItem(allCores[i].pitem_id))
			{
				disassemblyList.Add(allCores[i]);
			}
			}
		}

		// The list manager is re-initialised before each fill.
		m_listObj.GetComponent<EquipListMng>().Init();

		// With no matching cores, the warning is shown and the list stays empty.
		if (disassemblyList != null && disassemblyList.Count > 0) {
			if (m_noItemsWarningObject.activeSelf) {
				m_noItemsWarningObject.SetActive( false);
			}
			m_listObj.GetComponent<EquipListMng>().SetEquipList(disassemblyList, EquipDisassemblyMng.DISASSEMBLY_COUNT_MAX, 0ul);
		}
		else {
			if ( !m_noItemsWarningObject.activeSelf) {
				m_noItemsWarningObject.SetActive( true);
			}
		}
	}

	public void SelectEquip()
	{
		DisableSpecialAnimations();

		m_pItemId = m_listObj.GetComponent<EquipListMng>().m_selectItemIdList;

		UpdateDisassemblyBtn();
	}

	private void UpdateDisassemblyBtn()
	{
		// The button is enabled only while at least one core is selected.
		m_disassemblyBtn.interactable = (m_pItemId.Count > 0);
	}

	public void ClickDisassemblyBtn()
	{
		DisableSpecialAnimations();

		// Each core adds its rarity's rate times (limit_break_lv + 1), and a rarity outside 1–5
		// adds nothing. For example, with an R rate of 5, two R cores at limit break 0 and 2 give
		// 5×1 + 5×3 = 20, shown as 上昇値：20％.
		if (m_pItemId != null && m_pItemId.Count > 0) {
			// Determine the rate to display in the confirmation dialog.
			int disassemblyWeight = 0;
			for (int i = 0; i < m_pItemId.Count; i++) {
				GlobalData.EquipItemData coreData = GlobalData.GetEquipData(m_pItemId[i]);
				switch (coreData.rare) {
					case 1: {
						disassemblyWeight += s_disassemlyRateN * (coreData.limit_break_lv + 1);
						break;
					}
					case 2: {
						disassemblyWeight += s_disassemlyRateHN * (coreData.limit_break_lv + 1);
						break;
					}
					case 3: {
						disassemblyWeight += s_disassemlyRateR * (coreData.limit_break_lv + 1);
						break;
					}
					case 4: {
						disassemblyWeight += s_disassemlyRateSR * (coreData.limit_break_lv + 1);
						break;
					}
					case 5: {
						disassemblyWeight += s_disassemlyRateSSR * (coreData.limit_break_lv + 1);
						break;
					}
				}
			}

			// Only the confirm callback is given, so cancelling just closes the window.
			m_confirmationWindow.Show(
			DISASSEMBLY_CONFIRMATION_MESSAGE,
			string.Format(DISASSEMBLY_CONFIRMATION_AMOUNT_MESSAGE, disassemblyWeight),
			() => StartCoroutine(EquipDisassembly()));
		}
	}

	public IEnumerator EquipDisassembly()
	{
		LoadWaitDlgManager.LoadStart();

		IEnumerator coroutine = ServerData.SendEquipDisassembly(m_pItemId.ToArray(), m_selectRarity);
		yield return coroutine;

		if ( ErrorDialogManager.IsReturn()) {
			yield break;
		}

		if(coroutine.Current is DisassemblyServerReply) {
			DisassemblyServerReply reply = (DisassemblyServerReply)coroutine.Current;

			// Logging
			{
				string eventName = "EquipDisassembly";
				Dictionary<string, object> parames = new Dictionary<string, object>();
				parames.Add("ItemIds", RodCoreExtensions.ToCSV(m_pItemId, ", "));
				parames.Add("CountR", reply.equip_disassembly_data.count_r);
				parames.Add("CountSR", reply.equip_disassembly_data.count_sr);
				parames.Add("CountSSR", reply.equip_disassembly_data.count_ssr);
				parames.Add("IsSpecial", reply.is_special);
				parames.Add("PresentAmount", reply.present_data == null ? 0 : reply.present_data.Length);
				EventLog.Log(eventName, parames);
			}

			// The slider, its old value and its new value are chosen by the selected rarity. With
			// rarity 0 the slider stays null and the animation is skipped.
			Slider rSlider = null;
			var preValue = (ushort) 0;
			var postValue = (ushort) 0;

			if (m_selectRarity == 3) {
				rSlider = m_rSlider;
				preValue = m_equipDisassemblyData.count_r;
				postValue = reply.equip_disassembly_data.count_r;

				if (reply.is_special) {
					m_specialAnimR.SetBool("Play", true);
				}
			}
			else if (m_selectRarity == 4) {
				rSlider = m_srSlider;
				preValue = m_equipDisassemblyData.count_sr;
				postValue = reply.equip_disassembly_data.count_sr;

				if (reply.is_special) {
					m_specialAnimSR.SetBool("Play", true);
				}
			}
			else if (m_selectRarity == 5) {
				rSlider = m_ssrSlider;
				preValue = m_equipDisassemblyData.count_ssr;
				postValue = reply.equip_disassembly_data.count_ssr;

				if (reply.is_special) {
					m_specialAnimSSR.SetBool("Play", true);
				}
			}

			// The old gauge value has already been read into preValue, so the stored data can now
			// be replaced.
			m_equipDisassemblyData = reply.equip_disassembly_data;

			// The sent cores are removed from local data before SetList, so they drop out of the
			// rebuilt list.
			for (int i = 0; i < m_pItemId.Count; i++) {
				GlobalData.DelEquipData(m_pItemId[i]);
			}

			SetList();

			m_pItemId.Clear();

			UpdateDisassemblyBtn();

			// The wait dialog is closed before the gauge animation, so the animation plays with it
			// gone.
			LoadWaitDlgManager.LoadEnd();

			var presentList = new List<GlobalData.PresentData>();
			if (reply.present_data != null && reply.present_data.Length > 0) {
				for (int i = 0; i < reply.present_data.Length; i++) {
					// Entries that are null or have present_id 0 are dropped.
					if (reply.present_data[i] != null && reply.present_data[i].present_id != 0) {
						presentList.Add(reply.present_data[i]);
					}
				}
			}

			if (rSlider != null) {
				// The gauge steps by 1 per pass and wraps from 101 to 0. Each time it reaches 100
				// with presents pending, one present is shown and awaited. The loop stops when the
				// gauge equals postValue and no presents remain. For example, going from 90 to 20
				// with one present runs 91…100, shows the present, then runs 0…20. If preValue
				// equals postValue, the gauge runs a full lap.
				while (true) {
					// Play the animation at least once.
					preValue += 1;

					if (preValue > 100)	{
						preValue = 0;
					}

					rSlider.value = preValue;

					switch (m_selectRarity) {
						case 3: {
							m_percentageLabelR.EnterNumbers(preValue, true);
							break;
						}
						case 4: {
							m_percentageLabelSR.EnterNumbers(preValue, true);
							break;
						}
						case 5: {
							m_percentageLabelSSR.EnterNumbers(preValue, true);
							break;
						}
					}

					if (preValue == 100 && presentList.Count > 0) {
						yield return ShowPresent(presentList[0]);
						presentList.RemoveAt(0);
					}

					if (preValue == postValue && presentList.Count == 0)
					{
						break;
					}

					// Waits about one frame's duration between steps.
					yield return new WaitForSeconds(Time.deltaTime);
				}
			}
		}
		else {
			LoadWaitDlgManager.LoadEnd();
		}
	}

	/// <summary>
	/// Displays the item received after triggering a rate up.
	/// Waits until the dialog is no longer active before returning.
	/// </summary>
	private IEnumerator ShowPresent(GlobalData.PresentData present)
	{
		// Guarded against null. In the case that there is no item causing issues
		// with the coroutine, just return to allow a normal return to the main menu.
		if (present == null) {
			yield break;
		}

		m_disassemblyResultDlg.SetActive(true);
		// The present id is cast to ushort for the icon.
		m_disassemblyResultIcon.SetItemData((ushort)present.id, 0, false);
		m_desassemblyResultNameText.text = present.name;
		m_desassemblyResultCountText.text = present.num.ToString();

		while (m_disassemblyResultDlg.activeInHierarchy == false) {
			yield return null;
		}

		while (m_disassemblyResultDlg.activeInHierarchy) {
			yield return null;
		}
	}
}
