/*
 * Drives the retire dialog, where the player picks units to trade for core cubes. Init builds the
 * list of retirable units, sorts it, and hands it together with the shared selection list to a
 * scroll list. Taps go through SelectUnit and rarity toggles through OnValueChange; both refresh
 * the cube total, the count label and the run button. Retiring passes through a confirmation
 * dialog, and also a caution dialog if any selected unit's rare value is above 3. StartRetire then
 * sends the ids and rebuilds the list once the server replies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FormationRetireDlg : MonoBehaviour
{
    private const int COLS = 4;
    private const int ICON_WIDTH = 224;
    private const int ICON_HEIGHT = 222;
    private const int ICON_SPACING = -9;
    private const float ICON_SCALE = 0.9f;
    /// <summary>
    /// Upper limit on selected units, enforced both for taps and for rarity toggles.
    /// </summary>
    private const int ICON_SELECTION_MAX = 99;
    private const string RESULT_MESSAGE = "コアキューブ{0}を獲得しました。";

    [SerializeField] private FormationData m_data;
    [SerializeField] private ToggleGroup m_toggleGroup;
    [SerializeField] private Toggle m_toggleN;
    [SerializeField] private Toggle m_toggleHN;
    [SerializeField] private Toggle m_toggleR;
    [SerializeField] private Text m_getCoreNum;
    [SerializeField] private Button m_runBtn;
    [SerializeField] private GameObject m_unitIconPrefab;
    [SerializeField] private Transform m_contentTransform;
    [SerializeField] private DisplayNumbers2D m_unitAmountLabel;
    [SerializeField] private GameObject m_confirmationDlg;
    [SerializeField] private GameObject m_cautionDlg;
    [SerializeField] private GameObject m_resultDlg;
    [SerializeField] private Image m_resultItemIconImg;
    [SerializeField] private Text m_resultNumText;
    [SerializeField] private Text m_resultNumText2;

    private GameObject[] m_selObj;
    private ushort m_sel_unit_num;

    private List<GlobalData.UnitData> m_allUnits;
    private List<GlobalData.UnitData> m_unitsToDisplay;
    private List<GlobalData.UnitData> m_selectedUnits;
    private ScrollListContentController m_contentController;
    /// <summary>
    /// Set by ResetToggles so that the next OnValueChange call, raised when the toggles are
    /// switched off, returns without clearing the selection.
    /// </summary>
    private bool m_ignoreValueChange;

    // ユニットのレアリティ（★の数）に対するキューブ量の計算に使う
    // index = レアリティ の形で持つ 一応★2にも対応させておく
    private readonly int[] CUBE_VALUES_BY_RARITY = { 0, 5, 20, 100, 1000, 10000, 20000 };

    // リストに入っているメンバの値を返す
    public List<GlobalData.UnitData> SelectedUnits
    {
        // Created on first access, so callers never see null.
        get
        {
            if (m_selectedUnits == null)
            {
                m_selectedUnits = new List<GlobalData.UnitData>();
            }
            return m_selectedUnits;
        }
    }

    /// <summary>
    /// Rebuilds the dialog from the current unit data. It is also called after each retire, so
    /// retired units disappear and the selection starts empty.
    /// </summary>
    public void Init()
    {
        // 初期化
        m_sel_unit_num = 0;
        m_runBtn.interactable = false;

        // トグルボタン初期化
        ResetToggles();

        // キューブ量表記初期化
        m_getCoreNum.text = "0";

        // 全ユニットリストのデータを取得
        m_allUnits = GlobalData.GetUnitListData();

        // 表示用ユニットリストの用意
        m_unitsToDisplay = new List<GlobalData.UnitData>();

        // 表示用ユニットリストに追加するユニットを選別していく
        for (int i = 0; i < m_allUnits.Count; i++)
        {
            // A unit is shown only if it passes the lock, main, help and forward-formation checks
            // and is not part of any user formation.
            if (CheckUnitListEnableFilter(m_allUnits[i])
            && !GlobalData.IsUnitPartOfUserFormation(m_allUnits[i].pcard_id))
            {
                m_unitsToDisplay.Add(m_allUnits[i]);
            }
        }
        // レア（☆）が低い順にリストをソート
        GlobalData.UnitListSort(m_unitsToDisplay, UnitListSortFirterDlg.SORT_STATE.RETIRE, true);

        // 前回の退役選択済みのunitIdのリストを削除
        SelectedUnits.Clear();

        // スクロールリスト生成class呼び出し
        m_contentController = ScrollListHandler.SetupScrollList(
            m_unitsToDisplay, SelectedUnits,
            m_unitIconPrefab, m_contentTransform,
            COLS, ICON_WIDTH, ICON_HEIGHT, ICON_SPACING, ICON_SCALE,
            SelectUnit, UnitDetail
        );

        // 必要CUBE表記初期化
        CalculateCubeReward();

        //チュートリアルチェック
        TuatrialManager.StartTutorialFirst(TuatrialManager.TUTORIAL_FIRST_LIST.YUNIT_RETIRE);
    }

    // スクロールビュー内に表示されているアイコンをタップで退役リストに追加・削除
    public void SelectUnit(ulong unitId)
    {

        // Any manual tap cancels the rarity toggles first, so the selection is no longer tied to
        // one rarity.
        ResetToggles();

        GlobalData.UnitData unit = GlobalData.GetUnitData(unitId);
        // Tapping a selected unit removes it. An unselected unit is added only while fewer than 99
        // are selected; otherwise the tap changes nothing.
        if (SelectedUnits.Contains(unit))
        {
            SelectedUnits.Remove(unit);
        }
        else if (SelectedUnits.Count < ICON_SELECTION_MAX)
        {
            SelectedUnits.Add(unit);
        }

        CalculateCubeReward();

        m_contentController.UpdatedSelectionIcons();

    }

    // キャラクター確認ダイアログの呼び出し
    public void UnitDetail(GlobalData.UnitData unitData, UnitIcon unitIcon, Action callback)
    {
        CharInformationDlgManager.OpenCharInformationDlg(unitData, unitIcon, false, callback);
    }

    // 実行ボタンを押したときの処理、確認ダイアログを開く
    public void ClickRunBtn()
    {
        // 確認ダイアログ
        m_confirmationDlg.SetActive(true);
    }

    /// <summary>
    /// Stops at the first selected unit whose rare value exceeds 3 and shows the caution dialog
    /// instead of retiring. Otherwise it retires straight away.
    /// </summary>
    public void ClickConrifmationYesBtn()
    {
        for (int i = 0; i < SelectedUnits.Count; i++)
        {
            if (SelectedUnits[i].rare > 3)
            {
                // 注意喚起ダイアログ
                m_cautionDlg.SetActive(true);
                return;
            }
        }

        StartRetire();
    }

    public void StartRetire()
    {
        //コアキューブ変動チェック
        int cubereward = CalculateCubeReward();
        //退役完了ダイアログ
        m_resultItemIconImg.sprite = GlobalData.GetItemIconSprite((int)GlobalData.STRATEGY_ITEM_ID.CORE_OF_CUBE, true);
        // The result dialog is filled in before sending, but it is shown only from the callback
        // once the server call finishes.
        m_resultNumText.text = cubereward.ToString();
        m_resultNumText2.text = string.Format(RESULT_MESSAGE, cubereward);

        // サーバーに送るので一時的にunit_idの配列を作る
        ulong[] selected_unit_Ids = new ulong[SelectedUnits.Count];
        for (int i = 0; i < selected_unit_Ids.Length; i++)
        {
            selected_unit_Ids[i] = SelectedUnits[i].pcard_id;
        }

        // 退役開始
        StartCoroutine(m_data.SendRetire((ulong)cubereward, selected_unit_Ids, () =>
        {
            // Init runs after the result dialog opens, so the list is rebuilt from the updated
            // unit data.
            m_resultDlg.SetActive(true);

            Init(); // 再取得して初期化
        }));

    }

    // 全ユニットリストからユニットを選別する条件
    private bool CheckUnitListEnableFilter(GlobalData.UnitData unit)
    {

        // Returns false at the first matching exclusion. isUnitFilter is never changed, so a unit
        // that passes every check is kept.
        bool isUnitFilter = true;

        // 施錠されているユニットを除外する
        if (unit.lock_flg != 0)
        {
            return false;
        }

        // メインキャラのユニットを除外する
        if (GlobalData.GetUserData().home_char == unit.pcard_id)
        {
            return false;
        }

        // ヘルプキャラのユニットを除外する
        if (GlobalData.GetUserData().help_char == unit.pcard_id)
        {
            return false;
        }

        // 正式編成に入っているユニットを除外する
        GlobalData.UserFormationData formation = GlobalData.GetUserFormationForwardData();

        for (int i = 0; i < formation.pcard_id.Length; i++)
        {
            if (unit.pcard_id == formation.pcard_id[i])
            {
                return false;
            }
        }

        return isUnitFilter;
    }

    // ユニットのレアリティ（★の数）にキューブ量の計算を行いCUBEの表記を更新する
    private int CalculateCubeReward()
    {
        int reward = 0;
        // Sums the table entry for each selected unit's rare value, which must lie within the
        // table's seven entries (0 to 6). Example: units with rare 1, 1 and 3 give 5 + 5 + 100 =
        // 110.
        for (int rare = 0; rare < SelectedUnits.Count; rare++)
        {
            reward += CUBE_VALUES_BY_RARITY[SelectedUnits[rare].rare];
        }
        m_getCoreNum.text = reward.ToString();

        // 退役人数表記
        m_unitAmountLabel.EnterNumbers((ulong)SelectedUnits.Count, false);

        // Run is enabled only when at least one unit is selected.
        m_runBtn.interactable = (SelectedUnits != null && SelectedUnits.Count > 0);

        return reward;
    }

    // トグルボタン初期化
    public void ResetToggles()
    {
        // Raises the ignore flag only when a toggle is actually on, so the flag is not left set
        // when switching everything off would change nothing.
        if (m_toggleGroup.AnyTogglesOn())
        {
            m_ignoreValueChange = true;
            m_toggleGroup.SetAllTogglesOff();
        }
    }

    // レアリティ毎ボタン共通
    private void OnValueChange(int rarity)
    {
        // ResetToggles()の中の処理
        if (m_ignoreValueChange)
        {
            // Clearing the flag here means only one call is skipped.
            m_ignoreValueChange = false;
            return;
        }

        // A rarity toggle replaces the selection rather than adding to it. A rarity of 0 just
        // leaves it empty.
        SelectedUnits.Clear();    // 前回リストを削除

        if (rarity > 0 && m_unitsToDisplay != null && m_unitsToDisplay.Count > 0)
        {
            // 表示用ユニットリスト(m_unitsToDisplay)から該当レアリティ(rarity)のユニットをリストに追加していく
            for (int i = 0; i < m_unitsToDisplay.Count; i++)
            {
                // Takes units in display order, which is the retire sort from Init, and stops once
                // 99 are selected.
                if (m_unitsToDisplay[i].rare == rarity)
                {
                    SelectedUnits.Add(m_unitsToDisplay[i]);
                    if(SelectedUnits.Count >= FormationRetireDlg.ICON_SELECTION_MAX)
                    {
                        break;  // キャラ選択上限を超えないようにする
                    }
                }
            }

            // If no unit of that rarity is shown, the toggle is switched off and a message tells
            // the player no unit can be retired.
            if (SelectedUnits.Count == 0)
            {
                // 退役駒が０の場合はトグルをOFFにしてダイアログを表示させる
                ResetToggles();
                StartCoroutine(MessageDlg.ViewMessage("退役できるユニットはありません"));
            }
        }
        // 必要キューブ量表示を更新
        CalculateCubeReward();

        // スクロールリスト生成Classにトグルボタンの状態を反映させて表示を更新させる
        m_contentController.UpdatedSelectionIcons();
    }

    /// <summary>
    /// Each toggle handler selects its rarity when switched on. When switched off, it clears the
    /// selection only if no other toggle in the group is on, because switching between toggles
    /// turns the new one on as well.
    /// </summary>
    public void OnValueChangeN()
    {
        if (m_toggleN.isOn)
        {
            OnValueChange((int)GlobalData.RARE.N); // ノーマル情報の呼び出し
        }
        else if (!m_toggleGroup.AnyTogglesOn())
        {
            OnValueChange(0);       // 全レアリティ無選択    
        }
    }

    public void OnValueChangeHN()
    {
        if (m_toggleHN.isOn)
        {
            // This toggle selects units whose rare value equals GlobalData.RARE.R.
            OnValueChange((int)GlobalData.RARE.R);// ハイノーマル情報の呼び出し
        }
        else if (!m_toggleGroup.AnyTogglesOn())
        {
            OnValueChange(0);       // 全レアリティ無選択
        }
    }

    public void OnValueChangeR()
    {
        if (m_toggleR.isOn)
        {
            // This toggle selects units whose rare value equals GlobalData.RARE.SR.
            OnValueChange((int)GlobalData.RARE.SR);         // レア情報の呼び出し
        }
        else if (!m_toggleGroup.AnyTogglesOn())
        {
            OnValueChange(0);        // 全レアリティ無選択
        }
    }
}
