/*
 * Runs the unit training screen. The player picks amounts of three experience items, previews the
 * resulting level and stats, pays gold and may see a level-up animation. SetData fills the panel
 * from the unit selected in m_unitMng. Each slot click goes through ClickExpItemBtn into
 * ExpItemUpdate, which totals the item experience, prices it at one gold per ten experience and
 * refreshes both stat panels. ClickTrainingBtn opens either a confirm dialog or a gold purchase
 * dialog. LvUp applies the training and, when the level rose, arms m_isWaitLVUP so that StartLvUp
 * plays the animation once, until ClickLvUpBtn closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine.Unity;
using DicCommon = System.Collections.Generic.Dictionary<string, object>;

public class RemodelTrainingMng : MonoBehaviour {
	[SerializeField] public RemodelMain		m_main;
	[SerializeField] public Button			m_retuenBtn;
	[SerializeField] public GameObject		m_coverObj;
	[SerializeField] public Sprite[]		m_lvMaxSprite;
	[SerializeField] public DisplayNumbers2D	m_lvDisplay;
	[SerializeField] public DisplayNumbers2D	m_maxLvDisplay;
	[SerializeField] public RemodelUnitMng	m_unitMng;
	[SerializeField] public GameObject		m_expItemParent;
	[SerializeField] public Button			m_trainingBtn;
	[SerializeField] public Image			m_expBar;
	[SerializeField] public Text			m_durableValueText;
	[SerializeField] public Text			m_durableValuePlusText;
	[SerializeField] public Text			m_deffenceValueText;
	[SerializeField] public Text			m_deffenceValuePlusText;
	[SerializeField] public Text			m_criticalValueText;
	[SerializeField] public Text			m_criticalValuePlusText;
	[SerializeField] public Text			m_attackValueText;
	[SerializeField] public Text			m_attackValuePlusText;
	[SerializeField] public Text			m_luckValueText;
	[SerializeField] public Text			m_luckValuePlusText;
	[SerializeField] public Text			m_speedValueText;
	[SerializeField] public Text			m_speedValuePlusText;
	/// <summary>
	/// These three arrays are indexed in parallel by slot: ClickExpItemBtn gives the chosen slot
	/// its m_expItemSelSprite entry and every other slot its m_expItemSprite entry, so both sprite
	/// arrays need at least as many entries as this one.
	/// </summary>
	[SerializeField] public Image[]			m_expItemImage;
	/// <summary>
	/// Init replaces this with a new three-entry array built from item icons, so inspector
	/// assignments are overwritten.
	/// </summary>
	[SerializeField] public Sprite[]		m_expItemSprite;
	[SerializeField] public Sprite[]		m_expItemSelSprite;
	[SerializeField] public DisplayNumbers2D	m_necessalyGold;
	[SerializeField] public Text			m_expText;
	[SerializeField] public GameObject		m_trainingMain;
	/// <summary>
	/// Only one of m_trainingMain and m_levelUp is shown at a time; LvUp, StartLvUp and
	/// ClickLvUpBtn swap them.
	/// </summary>
	[SerializeField] public GameObject		m_levelUp;
	/// <summary>
	/// The fields ending in Lv mirror the main panel on the level-up panel and are written
	/// alongside their counterparts.
	/// </summary>
	[SerializeField] public Text			m_nameLv;
	[SerializeField] public DisplayNumbers2D	m_lvDisplayLv;
	[SerializeField] public DisplayNumbers2D	m_maxLvDisplayLv;
	[SerializeField] public Image			m_expBarLv;
	[SerializeField] public Text			m_expTextLv;
	[SerializeField] public Text			m_durableValueTextLv;
	[SerializeField] public Text			m_durableValuePlusTextLv;
	[SerializeField] public Text			m_deffenceValueTextLv;
	[SerializeField] public Text			m_deffenceValuePlusTextLv;
	[SerializeField] public Text			m_criticalValueTextLv;
	[SerializeField] public Text			m_criticalValuePlusTextLv;
	[SerializeField] public Text			m_attackValueTextLv;
	[SerializeField] public Text			m_attackValuePlusTextLv;
	[SerializeField] public Text			m_luckValueTextLv;
	[SerializeField] public Text			m_luckValuePlusTextLv;
	[SerializeField] public Text			m_speedValueTextLv;
	[SerializeField] public Text			m_speedValuePlusTextLv;
	[SerializeField] public SkeletonGraphic m_spineAnim;
	[SerializeField] public GameObject		m_confirmDlg;
	/// <summary>
	/// Children match m_expItemParent's children by index; the first child of each child's first
	/// child holds the DisplayNumbers2D that ExpItemUpdate writes that slot's item count into.
	/// </summary>
	[SerializeField] public GameObject		m_expItemParentDlg;
	[SerializeField] public Text				m_beforeGoldDlgText;
	[SerializeField] public Text				m_afterGoldDlgText;

	/// <summary>
	/// 255 means no slot is selected; IsClickExpItemBtn compares against it.
	/// </summary>
	private byte	m_selExpItemNo;
	/// <summary>
	/// Total experience from the chosen items, rebuilt by ExpItemUpdate; ClickTrainingBtn reuses it
	/// to price the shortfall.
	/// </summary>
	private uint	m_itemExp = 0;
	/// <summary>
	/// Set by ExpItemUpdate when held gold covers the price; it decides which dialog
	/// ClickTrainingBtn opens.
	/// </summary>
	private bool	m_goldOk;
	private Color	m_goldOKCol = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Full red and blue with no green, used to tint the price when gold is short.
	/// </summary>
	private Color	m_goldNGCol = new Color(1.0f, 0.0f, 1.0f, 1.0f);
	
	const string SPAIN_ANIME_NAME = "animation";		// アニメーション名

	/// <summary>
	/// Set by LvUp only when the level rose, and consumed once by StartLvUp.
	/// </summary>
	private	bool	m_isWaitLVUP;	// レベルアップ演出入力待ち
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Resets every display to zero and reloads the slot icons; it does not read the selected
	/// unit's stats.
	/// </summary>
	public void Init() {
		m_trainingBtn.interactable = false;
		m_goldOk = false;
		for ( int i = 0; i < m_expItemParent.transform.childCount; ++i ) {
			m_expItemParent.transform.GetChild(i).GetComponent<RemodelExpItemObj>().Init();
		}
		m_lvDisplay.EnterNumbers(0, false);
		m_maxLvDisplay.EnterNumbers(0, false);
		m_expBar.fillAmount = 0.0f;
		m_durableValueText.text = 0.ToString();
		m_durableValuePlusText.text = 0.ToString();
		m_deffenceValueText.text = 0.ToString();
		m_deffenceValuePlusText.text = 0.ToString();
		m_criticalValueText.text = 0.ToString();
		m_criticalValuePlusText.text = 0.ToString();
		m_attackValueText.text = 0.ToString();
		m_attackValuePlusText.text = 0.ToString();
		m_luckValueText.text = 0.ToString();
		m_luckValuePlusText.text = 0.ToString();
		m_speedValueText.text = 0.ToString();
		m_speedValuePlusText.text = 0.ToString();
		// The cover is active during the ClickExpItemBtn(255) call below, so that call only resets
		// slot highlights and skips ExpItemUpdate; it does nothing at all when no unit is
		// selected.
		m_selExpItemNo = 255;
		m_coverObj.SetActive(true);
		ClickExpItemBtn(255);	// settingは選択解除
		m_necessalyGold.EnterNumbers(0, false);
		m_necessalyGold.ChangeColor(m_goldOKCol);
		m_beforeGoldDlgText.text = 0.ToString();
		m_afterGoldDlgText.text = 0.ToString();
		m_expText.text = "0/0";
		// Child 0 through 2 take icons 34, 33 and 32, the same order SetData, SetTraningItemData
		// and the dialog use.
		m_expItemParent.transform.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(34, true);
		m_expItemParent.transform.GetChild(1).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(33, true);
		m_expItemParent.transform.GetChild(2).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(32, true);
		m_expItemSprite = null;
		// A fresh array so ClickExpItemBtn's unselected sprites match the icons set just above.
		m_expItemSprite = new Sprite[3];
		m_expItemSprite[0] = GlobalData.GetItemIconSprite(34, true);
		m_expItemSprite[1] = GlobalData.GetItemIconSprite(33, true);
		m_expItemSprite[2] = GlobalData.GetItemIconSprite(32, true);
		// 確認ダイアログのアイテムアイコンも変える
		m_expItemParentDlg.transform.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(34, true);
		m_expItemParentDlg.transform.GetChild(1).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(33, true);
		m_expItemParentDlg.transform.GetChild(2).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(32, true);

		// LVアップ演出
		m_trainingMain.SetActive(true);
		m_levelUp.SetActive(false);

		// 強化アイテム数を更新
		SetTraningItemData();
		m_isWaitLVUP = false;
	}

	/*
	 * セット
	 */
	public void SetData() {
		// Lv
		ushort oldLv = GlobalData.GetUnitLv(m_unitMng.m_selectUnit.exp);
		m_lvDisplay.EnterNumbers(oldLv, false);
		m_lvDisplayLv.EnterNumbers(oldLv, false);
		
		// 最大Lv
		ulong maxLv = 40ul + m_unitMng.m_selectUnit.limit_break_lv * 5ul;
		m_maxLvDisplay.EnterNumbers(maxLv, false);
		m_maxLvDisplayLv.EnterNumbers(maxLv, false);

		// EXPゲージ更新。
		ulong starExp = GlobalData.GetUnitExpGaugeStart(m_unitMng.m_selectUnit.exp);
		ulong goalExp = GlobalData.GetUnitExpGaugeGoal(m_unitMng.m_selectUnit.exp);
		ulong updExp = goalExp - starExp;
		// Gauge progress within the current level. For example, with start 100, goal 300 and exp
		// 250, gage is 150 and updExp is 200, giving a fill of 0.75.
		ulong gage = m_unitMng.m_selectUnit.exp - starExp;
		float gageRadio = (float)gage / (float)updExp;
		m_expBar.fillAmount = gageRadio;
		m_expBarLv.fillAmount = gageRadio;

		// HP
		m_durableValueText.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, oldLv).ToString();
		m_durableValuePlusText.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, oldLv).ToString();

		// DEF
		m_deffenceValueText.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, oldLv).ToString();
		m_deffenceValuePlusText.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, oldLv).ToString();

		// CRI
		m_criticalValueText.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();
		m_criticalValuePlusText.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();

		// ATK
		m_attackValueText.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, oldLv).ToString();
		m_attackValuePlusText.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, oldLv).ToString();

		// LUK
		m_luckValueText.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, oldLv).ToString();
		m_luckValuePlusText.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, oldLv).ToString();

		// SPD
		m_speedValueText.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();
		m_speedValuePlusText.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();

		GlobalData.ItemData R = GlobalData.GetExpItemR1();
		GlobalData.ItemData SR = GlobalData.GetExpItemR2();
		GlobalData.ItemData SSR = GlobalData.GetExpItemR3();

		// Child 0 gets the R3 item and child 2 gets R1; LvUp logs child 0's count as BookL and
		// child 2's as BookS.
		m_expItemParent.transform.GetChild(0).GetComponent<RemodelExpItemObj>().SetData(SSR);
		m_expItemParent.transform.GetChild(1).GetComponent<RemodelExpItemObj>().SetData(SR);
		m_expItemParent.transform.GetChild(2).GetComponent<RemodelExpItemObj>().SetData(R);
		m_trainingBtn.interactable = false;
		m_coverObj.SetActive(false);

		// At the level cap the bar is emptied and the text reads 0/0 instead of progress toward a
		// level that cannot be reached.
		if (GlobalData.GetUnitLvMax(m_unitMng.m_selectUnit.limit_break_lv) <= oldLv) {
			gage = 0;
			updExp = 0;

			m_expBar.fillAmount = 0.0f;
			m_expBarLv.fillAmount = 0.0f;
		}
		// A string plus a char plus a string gives text such as 150/200.
		m_expText.text = gage.ToString() + '/' + updExp.ToString();
		m_expTextLv.text = gage.ToString() + '/' + updExp.ToString();
		m_expItemParent.transform.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(34, true);
		m_expItemParent.transform.GetChild(1).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(33, true);
		m_expItemParent.transform.GetChild(2).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(32, true);
		m_necessalyGold.EnterNumbers(0, false);
		m_necessalyGold.ChangeColor(m_goldOKCol);
		m_beforeGoldDlgText.text = 0.ToString();
		m_afterGoldDlgText.text = 0.ToString();
		// Shows the current-gold display; LvUp hides it while the level-up animation runs.
		m_main.DisplayCurrentGold(true);
	}

	/// <summary>
	/// Refreshes only the item slots, the training button, the cover and the gold previews, leaving
	/// level, stats and gauge as they are.
	/// </summary>
	public void SetTraningItemData() {
		GlobalData.ItemData R = GlobalData.GetExpItemR1();
		GlobalData.ItemData SR = GlobalData.GetExpItemR2();
		GlobalData.ItemData SSR = GlobalData.GetExpItemR3();

		m_expItemParent.transform.GetChild(0).GetComponent<RemodelExpItemObj>().SetData(SSR);
		m_expItemParent.transform.GetChild(1).GetComponent<RemodelExpItemObj>().SetData(SR);
		m_expItemParent.transform.GetChild(2).GetComponent<RemodelExpItemObj>().SetData(R);
		m_trainingBtn.interactable = false;
		m_coverObj.SetActive(false);

		m_expItemParent.transform.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(34, true);
		m_expItemParent.transform.GetChild(1).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(33, true);
		m_expItemParent.transform.GetChild(2).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(32, true);
		m_necessalyGold.EnterNumbers(0, false);
		m_necessalyGold.ChangeColor(m_goldOKCol);
		m_beforeGoldDlgText.text = 0.ToString();
		m_afterGoldDlgText.text = 0.ToString();
		m_main.DisplayCurrentGold(true);
	}

	// 必要ゴールド
	private uint GetGoldCost(uint exp) {
		// Integer division drops the remainder: 1,255 experience costs 125 gold.
		return exp / 10u;
	}

	/*
	 * 経験値アイテム
	 * 必要ゴールド
	 */
	public bool ExpItemUpdate() {

		//アクティブユニットがいない場合
		if (m_unitMng.m_selectUnit == null) {
			return false;
		}
		// Rebuilds the whole preview from the three slots. It returns true while the unit's
		// experience plus the items stays below the unit's maximum, meaning more items may be
		// added.
		ulong maxExp = GlobalData.GetUnitExpMax(m_unitMng.m_selectUnit);
		// Cleared before summing, so repeated calls do not accumulate earlier totals.
		m_itemExp = 0;
		m_itemExp += m_expItemParent.transform.GetChild(0).GetComponent<RemodelExpItemObj>().GetExp();
		m_itemExp += m_expItemParent.transform.GetChild(1).GetComponent<RemodelExpItemObj>().GetExp();
		m_itemExp += m_expItemParent.transform.GetChild(2).GetComponent<RemodelExpItemObj>().GetExp();

		uint necessalyGold = GetGoldCost(m_itemExp);
		for ( int i = 0; i < m_expItemParent.transform.childCount; ++i ) {
			// Add buttons stay enabled only while the projected total is below the maximum. With a
			// maximum of 10000, a unit at 9000 and 1000 from items, 10000 is not below 10000, so
			// they are disabled.
			m_expItemParent.transform.GetChild(i).GetComponent<RemodelExpItemObj>().SetAddInteractable((m_itemExp + m_unitMng.m_selectUnit.exp < maxExp));
			m_expItemParentDlg.transform.GetChild(i).GetChild(0).transform.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(m_expItemParent.transform.GetChild(i).GetComponent<RemodelExpItemObj>().GetItemNum(), false);
		}

		// UpdateExp clamps to the maximum before showing the projected level.
		UpdateExp(m_itemExp + m_unitMng.m_selectUnit.exp);

		uint goldHave = (uint)GlobalData.GetUserData().gold;
		m_goldOk = goldHave >= necessalyGold;
		m_necessalyGold.EnterNumbers(necessalyGold, false);
		m_necessalyGold.ChangeColor(m_goldOk ? m_goldOKCol : m_goldNGCol);
		m_beforeGoldDlgText.text = GlobalData.GetUserGoldString(goldHave);
		// The dialog shows gold before and after paying, using the same price as the display.
		m_afterGoldDlgText.text = GlobalData.GetUserGoldString(goldHave - necessalyGold);
		// This enables the button whenever any experience is chosen, even without enough gold;
		// ClickTrainingBtn then offers the gold purchase dialog.
		m_trainingBtn.interactable = m_itemExp != 0;

		m_nameLv.text = m_unitMng.m_selectUnit.name;

		ushort oldLv = GlobalData.GetUnitLv(m_unitMng.m_selectUnit.exp);
		// nextLv is the projected level; the plus texts show stats at nextLv and the plain texts
		// at the current level.
		ushort nextLv = GlobalData.GetUnitLv(m_itemExp + m_unitMng.m_selectUnit.exp);
		// HP
		m_durableValueText.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, oldLv).ToString();
		m_durableValuePlusText.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, nextLv).ToString();

		// DEF
		m_deffenceValueText.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, oldLv).ToString();
		m_deffenceValuePlusText.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, nextLv).ToString();

		// CRI
		m_criticalValueText.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();
		m_criticalValuePlusText.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();

		// ATK
		m_attackValueText.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, oldLv).ToString();
		m_attackValuePlusText.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, nextLv).ToString();

		// LUK
		m_luckValueText.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, oldLv).ToString();
		m_luckValuePlusText.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, nextLv).ToString();

		// SPD
		m_speedValueText.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();
		m_speedValuePlusText.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();

		// HP
		m_durableValueTextLv.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, oldLv).ToString();
		m_durableValuePlusTextLv.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, nextLv).ToString();

		// DEF
		m_deffenceValueTextLv.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, oldLv).ToString();
		m_deffenceValuePlusTextLv.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, nextLv).ToString();

		// CRI
		m_criticalValueTextLv.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();
		m_criticalValuePlusTextLv.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();

		// ATK
		m_attackValueTextLv.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, oldLv).ToString();
		m_attackValuePlusTextLv.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, nextLv).ToString();

		// LUK
		m_luckValueTextLv.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, oldLv).ToString();
		m_luckValuePlusTextLv.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, nextLv).ToString();

		// SPD
		m_speedValueTextLv.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();
		m_speedValuePlusTextLv.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();

		// EXPゲージ更新。
		ulong starExp = GlobalData.GetUnitExpGaugeStart(m_unitMng.m_selectUnit.exp + m_itemExp);
		ulong goalExp = GlobalData.GetUnitExpGaugeGoal(m_unitMng.m_selectUnit.exp + m_itemExp);
		ulong updExp = goalExp - starExp;
		ulong gage = m_unitMng.m_selectUnit.exp + m_itemExp - starExp;
		float gageRadio = (float)gage / (float)updExp;
		m_expBar.fillAmount = gageRadio;
		m_expBarLv.fillAmount = gageRadio;

		// The cap check uses the projected level, so a preview that reaches the cap shows 0/0.
		if (GlobalData.GetUnitLvMax(m_unitMng.m_selectUnit.limit_break_lv) <= nextLv) {
			gage = 0;
			updExp = 0;
			m_expBar.fillAmount = 0.0f;
			m_expBarLv.fillAmount = 0.0f;
		}
		m_expText.text = gage.ToString() + '/' + updExp.ToString();
		m_expTextLv.text = gage.ToString() + '/' + updExp.ToString();
		return (m_itemExp + m_unitMng.m_selectUnit.exp < maxExp);
	}

	public void ClickTrainingBtn() {
		// m_goldOk and m_itemExp come from the last ExpItemUpdate call.
		if (m_goldOk) {
			m_confirmDlg.SetActive(true);
		}
		else {
			uint necessalyGold = GetGoldCost(m_itemExp);
			// Passes the shortfall. For example, a price of 500 with 320 held asks for 180, along
			// with this object.
			m_main.DisplayGoldBuyDlg(necessalyGold - GlobalData.GetUserData().gold, gameObject);
		}
	}

	/// <summary>
	/// Applies the chosen items, deducts gold, logs the event, redraws the panel for the new level
	/// and starts the level-up sequence if the level rose.
	/// </summary>
	public void LvUp() {
		uint addExp = 0;
		ushort[] num = new ushort[3];
		ushort[] getBookNum = new ushort[3];

		for ( int i = 0; i < num.Length; ++i ) {
			// GetExp returns the slot's experience and fills two counts per slot; both arrays go
			// to Training, and getBookNum also goes to the log.
			addExp += m_expItemParent.transform.GetChild(i).GetComponent<RemodelExpItemObj>().GetExp(out num[i], out getBookNum[i]);
		}
		uint necessalyGold = GetGoldCost(addExp);
		// 確認したイベントログ(計測非目標)
		ulong befrLv = (ulong)m_unitMng.m_selectUnit.exp;

		//経験値を追加させて
		m_unitMng.m_remodelMain.Training(m_unitMng.m_selectUnit.pcard_id, num, getBookNum);

		// Gold is reduced here using the same one-per-ten price that ExpItemUpdate showed.
		GlobalData.UpdateUserGold(GlobalData.GetUserData().gold - necessalyGold);

		// 確認したイベントログ(計測非目標)
		{
			string eventType="LevelUpUnit";
			DicCommon logData=new DicCommon();
			logData.Add("UnitName",m_unitMng.m_selectUnit.name);
			logData.Add("UnitRare",m_unitMng.m_selectUnit.rare);
			logData.Add("UnitLevelOld",GlobalData.GetUnitLv(befrLv));
			logData.Add("UnitLevelNew",GlobalData.GetUnitLv(befrLv+addExp));
			// Slot 2 holds the R1 item, so its count is logged as BookS, and slot 0's count as
			// BookL.
			logData.Add("BookS",getBookNum[2]);
			logData.Add("BookM",getBookNum[1]);
			logData.Add("BookL",getBookNum[0]);
			logData.Add("Gold",necessalyGold);
			EventLog.Log(eventType,logData);
		}


		ulong befrExp = (ulong)m_unitMng.m_selectUnit.exp;

		//経験値バーの割合を現在の経験値の量で割り出す

		// EXPゲージ更新。
		ulong oldLv = m_unitMng.m_selectUnit.exp+(ulong)addExp;
		// The oldLv above holds the total experience after adding addExp, not a level. Both stat
		// columns use nextLv because the training is now applied.
		ushort nextLv = GlobalData.GetUnitLv(oldLv);
		ulong starExp = GlobalData.GetUnitExpGaugeStart(oldLv);
		ulong goalExp = GlobalData.GetUnitExpGaugeGoal(oldLv);
		ulong updExp = goalExp - starExp;
		ulong gage = m_unitMng.m_selectUnit.exp + (ulong)addExp - starExp;
		float gageRadio = (float)gage / (float)updExp;
		m_expBar.fillAmount = gageRadio;
		m_expBarLv.fillAmount = gageRadio;

		// HP
		m_durableValueText.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, nextLv).ToString();
		m_durableValuePlusText.text = GlobalData.GetUnitHp(m_unitMng.m_selectUnit, nextLv).ToString();

		// DEF
		m_deffenceValueText.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, nextLv).ToString();
		m_deffenceValuePlusText.text = GlobalData.GetUnitDef(m_unitMng.m_selectUnit, nextLv).ToString();

		// CRI
		m_criticalValueText.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();
		m_criticalValuePlusText.text = GlobalData.GetUnitCritical(m_unitMng.m_selectUnit).ToString();

		// ATK
		m_attackValueText.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, nextLv).ToString();
		m_attackValuePlusText.text = GlobalData.GetUnitAtk(m_unitMng.m_selectUnit, nextLv).ToString();

		// LUK
		m_luckValueText.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, nextLv).ToString();
		m_luckValuePlusText.text = GlobalData.GetUnitLuck(m_unitMng.m_selectUnit, nextLv).ToString();

		// SPD
		m_speedValueText.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();
		m_speedValuePlusText.text = GlobalData.GetUnitSpeed(m_unitMng.m_selectUnit).ToString();

		// At the cap the bar empties and the text reads 0/0, as in SetData.
		if (GlobalData.GetUnitLvMax(m_unitMng.m_selectUnit.limit_break_lv) <= nextLv) {
			gage = 0;
			updExp = 0;
			m_expBar.fillAmount = 0.0f;
			m_expBarLv.fillAmount = 0.0f;
		}
		m_expText.text = gage.ToString() + '/' + updExp.ToString();
		m_expTextLv.text = gage.ToString() + '/' + updExp.ToString();
		// 選択解除
		ClickExpItemBtn(255);
		// With the selection cleared, the price and dialog gold texts go back to zero.
		m_necessalyGold.EnterNumbers(0, false);
		m_necessalyGold.ChangeColor(m_goldOKCol);
		m_beforeGoldDlgText.text = 0.ToString();
		m_afterGoldDlgText.text = 0.ToString();
		m_main.DisplayCurrentGold(true);

		//レベルが上がっていた場合
		if (GlobalData.GetUnitLv(befrExp) < GlobalData.GetUnitLv(oldLv)) {

			// The level rose: the training panel and return button are hidden, and m_isWaitLVUP is
			// armed so StartLvUp shows the animation. ClickLvUpBtn restores the hidden items.
			m_unitMng.IsEndCharaChange = false;

			////レベルアップの演出
			m_trainingMain.SetActive(false);
			m_isWaitLVUP = true;
			m_main.DisplayCurrentGold(false);
			m_retuenBtn.gameObject.SetActive(false);
			m_main.StartAnime();
		} else {
			// Without a level rise the tutorial advances here; with one, it advances in
			// ClickLvUpBtn.
			if (GlobalData.GetUserData().tutorial_step != 0)
			{
			    StartCoroutine(TuatrialManager.StaticGoNextTutorialStepCoroutine());
			}
		}
	}

	/// <summary>
	/// Refreshes level, maximum level and item slots for the selected unit, without touching stats
	/// or the gauge.
	/// </summary>
	public void UnitUpdate() {
		// Lv
		m_lvDisplay.EnterNumbers(GlobalData.GetUnitLv(m_unitMng.m_selectUnit.exp), false);
		m_lvDisplayLv.EnterNumbers(GlobalData.GetUnitLv(m_unitMng.m_selectUnit.exp), false);

		// 最大Lv
		ulong maxLv = 40ul + m_unitMng.m_selectUnit.limit_break_lv * 5ul;
		m_maxLvDisplay.EnterNumbers(maxLv, false);
		m_maxLvDisplayLv.EnterNumbers(maxLv, false);

		GlobalData.ItemData R		= GlobalData.GetExpItemR1();
		GlobalData.ItemData SR	= GlobalData.GetExpItemR2();
		GlobalData.ItemData SSR	= GlobalData.GetExpItemR3();
		
		m_expItemParent.transform.GetChild(0).GetComponent<RemodelExpItemObj>().SetData(SSR);
		m_expItemParent.transform.GetChild(1).GetComponent<RemodelExpItemObj>().SetData(SR);
		m_expItemParent.transform.GetChild(2).GetComponent<RemodelExpItemObj>().SetData(R);
		m_trainingBtn.interactable = false;
	}

	/// <summary>
	/// no is a slot index, or 255 for no selection; 255 matches no slot, so every slot shows its
	/// unselected sprite.
	/// </summary>
	public void ClickExpItemBtn(int no) {
		if (m_unitMng.m_selectUnit == null) {
			return;
		}

		#region selImg
		for ( int i = 0; i < m_expItemImage.Length; ++i ) {
			if (i == no) {
				m_expItemImage[i].sprite = m_expItemSelSprite[i];
			}
			else {
				m_expItemImage[i].sprite = m_expItemSprite[i];
			}
		}
		m_selExpItemNo = (byte)no;
		#endregion
		// Totals are recalculated only when the cover is hidden and an actual slot was chosen.
		if (!m_coverObj.activeSelf && no < 255) {
			// 合計を計算
			ExpItemUpdate();

			// Runs after ExpItemUpdate so the chosen slot's minus button reflects the refreshed
			// totals.
			m_expItemParent.transform.GetChild(no).GetComponent<RemodelExpItemObj>().SetMinBtnEnable();
		}
	}

	public bool IsClickExpItemBtn(int no) {
		return (no == m_selExpItemNo);
	}

	/// <summary>
	/// Undoes what LvUp hid when the level rose and ends the animation started through m_main.
	/// </summary>
	public void ClickLvUpBtn() {
		m_trainingMain.SetActive(true);
		m_levelUp.SetActive(false);
		m_main.DisplayCurrentGold(true);
		m_retuenBtn.gameObject.SetActive(true);
		m_main.EndAnime();

		//レベルアップ演出でボタンが押された場合
		if (GlobalData.GetUserData().tutorial_step != 0) {
			TuatrialManager.StaticGoNextTutorialStep(-1);
		}
	}

	/// <summary>
	/// The animation plays only when LvUp armed the flag; clearing it makes any further call do
	/// nothing until the next level rise. It plays once on track 0 without looping, with a fanfare
	/// and a voice for card_id.
	/// </summary>
	public void StartLvUp(uint card_id) {
		if (m_isWaitLVUP) {
			m_levelUp.SetActive(true);
			var spineState = m_spineAnim.AnimationState;
			spineState.SetAnimation(0, SPAIN_ANIME_NAME, false);
			m_isWaitLVUP = false;

			// SE再生
			AudioMain.PlaySE_Generic(2, AudioMain.SE_GENERIC.FANFARE);
			AudioMain.PlayVoice(AudioManager.VOICE_TYPE.TRAINING, card_id);
		}
	}

	void UpdateExp(ulong exp) {
		// Example: with a maximum of 10000, an input of 10500 shows the level for 10000.
		if (exp > GlobalData.GetUnitExpMax(m_unitMng.m_selectUnit)) {
			exp = GlobalData.GetUnitExpMax(m_unitMng.m_selectUnit);
		}
		// Lv
		m_lvDisplay.EnterNumbers(GlobalData.GetUnitLv(exp), false);
		m_lvDisplayLv.EnterNumbers(GlobalData.GetUnitLv(exp), false);
	}

	/// レベルアップ演出を始める
	IEnumerator StartLevelUp() {
		// Waits frame by frame until loading has finished and IsEndCharaChange is true again, then
		// starts the animation and shows the panel.
		while(LoadWaitDlgManager.IsLoad() || m_main.m_remodelData.IsDataLoding || !m_unitMng.IsEndCharaChange) {
			yield return null;
		}
		var spineState = m_spineAnim.AnimationState;
		spineState.SetAnimation(0, SPAIN_ANIME_NAME, false);
		m_levelUp.SetActive(true);
	}
}
