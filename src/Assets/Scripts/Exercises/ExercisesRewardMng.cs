/*
 * Runs a ranking and reward dialog with five tabs. Each tab button goes through SelectTab, which
 * logs the choice and calls Init to clear slots, hide panels and reset tab sprites before marking
 * the chosen tab. The top-ranking tab fetches the ranker list, splits it into pages of
 * TOP_100_PAGE_SIZE and shows one page at a time with wrapping arrows; the user-rank tab fetches
 * the ranks around the player and switches to relative ranks when any rank exceeds
 * MAX_UNCLAMPED_USER_RANK. The three reward tabs create one reward slot per entry of the matching
 * reward array. A server status other than Success cancels the exercise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExercisesRewardMng : MonoBehaviour
{
    /// <summary>
    /// Rows per top-ranking page and the size of the second dimension of m_top100.
    /// </summary>
    private const int TOP_100_PAGE_SIZE = 20;
    private const string CURRENT_USER_RANK_LABEL_MESSAGE = "現在：{0}位";
    /// <summary>
    /// Highest rank shown as an absolute number; if any fetched rank exceeds it, the user-rank tab
    /// switches every row to relative ranks.
    /// </summary>
    private const int MAX_UNCLAMPED_USER_RANK = 9999;


    public ExercisesData m_exercisesData;
    public ExercisesMain m_exercisesMain;

    public GameObject m_rewardSlotPalent;
    public GameObject m_totalRewardSlot;
    public GameObject m_rankerSlotParent;
    public GameObject m_rankerSlot;
    public GameObject m_dlgBg;
    public GameObject m_ItemDetailObj;

    public GameObject m_rewardListObj;
    public GameObject m_rankListObj;
    public GameObject m_rankIndexObj;
    public Text m_rankIndexText;
    // 表示しているTOP100の順位
    public int m_rankIndex;

    /// <summary>
    /// Each tab sprite array holds the unselected sprite at index 0 and the selected one at index
    /// 1.
    /// </summary>
    public Sprite[] m_topTabSprite;
    public Sprite[] m_userRankTabSprite;
    public Sprite[] m_rankRewardTabSprite;
    public Sprite[] m_weeklyBPRewardTabSprite;
    public Sprite[] m_bpRewardTabSprite;

    public Image m_topTabImg;
    public Image m_userRankTabImg;
    public Image m_rankRewardTabImg;
    public Image m_weeklyBPRewardTabImg;
    public Image m_bpRewardTabImg;

    public ScrollRect m_userListRect;
    public ScrollRect m_itemListRect;

    [SerializeField]
    private Text m_userCurrentRankLabel;

    [SerializeField]
    private GameObject m_userNoScoreLabel;

    // Top100を20人区切りで分割したもの
    ExercisesData.ExercisesRankerData[,] m_top100;
    // Top100配列の1次元目の要素数
    int m_top100PageAmount;
    // Top100の現在のページ
    int m_top100CurrentPage;

    /// <summary>
    /// 選択したタブの画像を表示する
    /// </summary>
    private void SelectTab(Tabs tab)
    {
        var event_name = "PVPRankingDialogTabSelected";
        var properties = new Dictionary<string, object>()
        {
            {"Tab",tab.ToString() },
        };

        EventLog.Log(event_name, properties);

        // Init runs after logging, so every tab switch discards the previous tab's slots and
        // panels before the new tab fills them.
        Init();
        m_topTabImg.sprite = m_topTabSprite[tab == Tabs.TopRanking ? 1 : 0];
        m_userRankTabImg.sprite = m_userRankTabSprite[tab == Tabs.UserRank ? 1 : 0];
        m_rankRewardTabImg.sprite = m_rankRewardTabSprite[tab == Tabs.RankReward ? 1 : 0];
        m_weeklyBPRewardTabImg.sprite = m_weeklyBPRewardTabSprite[tab == Tabs.WeeklyBattlePointReward ? 1 : 0];
        m_bpRewardTabImg.sprite = m_bpRewardTabSprite[tab == Tabs.BattlePointReward ? 1 : 0];
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // Clears every slot and panel shared by the tabs; callers then turn on only the parts
        // their tab uses.
        m_rewardSlotPalent.DestroyChildObject();
        m_rankerSlotParent.DestroyChildObject();
        ResetLists();

        m_dlgBg.SetActive(false);
        m_rewardListObj.SetActive(false);
        m_rankListObj.SetActive(false);
        m_rankIndexObj.SetActive(false);
        m_rankIndex = 0;
        m_rankIndexText.text = string.Empty;

        m_topTabImg.sprite = m_topTabSprite[0];
        m_userRankTabImg.sprite = m_userRankTabSprite[0];
        m_rankRewardTabImg.sprite = m_rankRewardTabSprite[0];
        m_weeklyBPRewardTabImg.sprite = m_weeklyBPRewardTabSprite[0];
        m_bpRewardTabImg.sprite = m_bpRewardTabSprite[0];

        m_userCurrentRankLabel.gameObject.SetActive(false);
        m_userNoScoreLabel.SetActive(false);
    }

    /// <summary>
    /// ランカー情報を表示する
    /// </summary>
    public void OpenRankerDlg()
    {
        // Same tab state as SelectTab(Tabs.TopRanking) but without the tab event log.
        Init();

        m_topTabImg.sprite = m_topTabSprite[1];
        m_userRankTabImg.sprite = m_userRankTabSprite[0];
        m_rankRewardTabImg.sprite = m_rankRewardTabSprite[0];
        m_weeklyBPRewardTabImg.sprite = m_weeklyBPRewardTabSprite[0];
        m_bpRewardTabImg.sprite = m_bpRewardTabSprite[0];

        StartCoroutine(GetRankerData());
    }

    /// <summary>
    /// ランキングの矢印を左を押したとき
    /// </summary>
    public void ClickRankLeftArrow()
    {
        // Pages wrap: going left from page 1 moves to the last page, and going right from the last
        // page returns to 1.
        m_top100CurrentPage--;
        if (m_top100CurrentPage < 1)
        {
            m_top100CurrentPage = m_top100PageAmount;
        }
        ShowTop100(m_top100CurrentPage);
    }

    /// <summary>
    /// ランキングの矢印を右を押したとき
    /// </summary>
    public void ClickRankRightArrow()
    {
        m_top100CurrentPage++;
        if (m_top100CurrentPage > m_top100PageAmount)
        {
            m_top100CurrentPage = 1;
        }
        ShowTop100(m_top100CurrentPage);
    }

    /// <summary>
    /// ScrollRectの表示位置を最上段に戻す。
    /// </summary>
    private void ResetLists()
    {
        m_userListRect.verticalNormalizedPosition = 1f;
        m_itemListRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// TOPランカーボタンが押されたとき
    /// </summary>
    public void ClickTopRankerBtn()
    {
        SelectTab(Tabs.TopRanking);
        StartCoroutine(GetRankerData());
    }

    /// <summary>
    /// ランカー表示
    /// </summary>
    public IEnumerator GetRankerData()
    {
        // The page-range label object is shown only for this tab.
        m_dlgBg.SetActive(true);
        m_rankListObj.SetActive(true);
        m_rankIndexObj.SetActive(true);

        LoadWaitDlgManager.LoadStart(true, 0.5f);
        var async = ServerData.GetExercisesRanker();
        yield return async;
        LoadWaitDlgManager.LoadEnd();

        if (async.Current is ExercisesData.ExercisesRankerData[])
        {
            ExercisesData.ExercisesRankerData[] data = (ExercisesData.ExercisesRankerData[])async.Current;
            // Example: 45 rankers give ceil(45 / 20) = 3 pages, the last holding 5 entries and 15
            // null positions. An empty list gives 0 pages, which ShowTop100 treats as nothing to
            // show.
            m_top100PageAmount = Mathf.CeilToInt((float)data.Length / TOP_100_PAGE_SIZE);
            m_top100CurrentPage = 1;
            m_top100 = new ExercisesData.ExercisesRankerData[m_top100PageAmount, TOP_100_PAGE_SIZE];

            for (int i = 0; i < data.Length; i++)
            {
                // 表示する順位の計算
                if (i > 0 && data[i].bp == data[i - 1].bp)
                {
                    // Equal bp takes the previous entry's order, which may itself be copied, so a
                    // whole run of ties shares the first one's order. Example: bp 900, 900, 800
                    // with orders 1, 2, 3 become 1, 1, 3. Only neighbours are compared, so this
                    // depends on the list arriving sorted by bp.
                    data[i].order = data[i - 1].order;
                }
                // Entry i goes to page i / 20 at position i % 20; the 45th entry (index 44) lands
                // on page index 2, position 4.
                m_top100[Mathf.FloorToInt((float)i/TOP_100_PAGE_SIZE), i % TOP_100_PAGE_SIZE] = data[i];
            }
            ShowTop100(1);
        }

        // Checked separately so a non-Success status cancels the exercise; a Success status or any
        // other result leaves the dialog as it is.
        if (async.Current is ExercisesData.ServerStatuses && (ExercisesData.ServerStatuses)async.Current != ExercisesData.ServerStatuses.Success)
        {
            // 試合中止
            ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.Normal);
        }
    }

    /// <summary>
    /// TOP100の表示
    /// </summary>
    private void ShowTop100(int page)
    {
        m_rankerSlotParent.DestroyChildObject();
        if (m_top100 == null || m_top100.Length == 0)
        {
            return;
        }
        // A page past the last falls back to page 1 and resets m_top100CurrentPage to match.
        var index = page - 1;
        if (index >= m_top100.GetLength(0))
        {
            index = 0;
            m_top100CurrentPage = page = 1;
        }

        var rankerCount = 0;
        for (var i = 0; i < m_top100.GetLength(1); i++)
        {
            // The first null position ends the page, which happens only on a partly filled last
            // page.
            if (m_top100[index, i] == null)
            {
                break;
            }
            var slot = Instantiate(m_rankerSlot, m_rankerSlotParent.transform, false).GetComponent<ExercisesRankerSlot>();
            slot.Init(m_exercisesData);
            // Highlights the row whose id equals the player's.
            slot.SetData(m_top100[index, i], m_top100[index, i].id == GlobalData.playerId);
            rankerCount++;
        }

        ResetLists();
        // The range comes from the slots actually created: page 3 of 45 rankers gives 41-45.
        var start = index * TOP_100_PAGE_SIZE + 1;
        var end = start + rankerCount - 1;
        m_rankIndexText.text = string.Format("{0}-{1}", start, end);
    }

    /// <summary>
    /// ランキング取得
    /// </summary>
    IEnumerator GetUserRanking()
    {
        m_dlgBg.SetActive(true);
        m_rankListObj.SetActive(true);

        LoadWaitDlgManager.LoadStart(true, 0.5f);
        var async = ServerData.GetExercisesUserRanking();
        yield return async;
        LoadWaitDlgManager.LoadEnd();
        if (async.Current is ExercisesData.ExercisesRankerData[])
        {
            ExercisesData.ExercisesRankerData[] data = (ExercisesData.ExercisesRankerData[])async.Current;
            // The first pass finds whether any rank is over the limit and which entry is the
            // player; if the player's id is absent, userIndex stays 0 and the first entry is
            // treated as the player.
            var clampUserRank = false;
            var userIndex = 0;
            for (var i = 0; i < data.Length; i++)
            {
                if (data[i].order > MAX_UNCLAMPED_USER_RANK) {
                    clampUserRank = true;
                }
                if (data[i].id == GlobalData.playerId)
                {
                    userIndex = i;
                }
            }

            ExercisesRankerSlot userSlot = null;
            for (var i = 0; i < data.Length; i++)
            {
                var slot = Instantiate(m_rankerSlot, m_rankerSlotParent.transform, false).GetComponent<ExercisesRankerSlot>();
                slot.Init(m_exercisesData);

                // In relative mode every other rank becomes its difference from the player's.
                // Example: player 12000, others 11998 and 12003 become -2 and +3. The player's own
                // order is left untouched here so it stays a valid base for every row.
                var isUser = i == userIndex;
                // 最上位9999位を超えてしまう場合は、自分の順位を0位としてその他の順位はそこからの相対順位にする。
                if (clampUserRank && !isUser) {
                    data[i].order = data[i].order - data[userIndex].order;
                }

                // The player's slot is created in list position but filled later, after the label
                // has read the absolute rank.
                if (!isUser)
                {
                    slot.SetData(data[i], false, clampUserRank);
                }
                else
                {
                    userSlot = slot;
                }
            }
            m_userCurrentRankLabel.gameObject.SetActive(true);
            // Reads the absolute rank before it is zeroed below, so the label keeps the real
            // number even in relative mode.
            m_userCurrentRankLabel.text = string.Format(CURRENT_USER_RANK_LABEL_MESSAGE, data[userIndex].order);

            if (clampUserRank)
            {
                // In relative mode the player's own row shows 0.
                data[userIndex].order = 0;
            }

            if (userSlot != null)
            {
                userSlot.SetData(data[userIndex], true, clampUserRank);
            }
            yield return null; //ScrollPosition data load delay
            RodCoreExtensions.SetVerticalScrollPos(m_userListRect, data.Length, userIndex);
        }
        else
        {
            // A Success status or any other non-array result ends in the no-score branch.
            if (async.Current is ExercisesData.ServerStatuses && (ExercisesData.ServerStatuses)async.Current != ExercisesData.ServerStatuses.Success)
            {
                // 試合中止
                ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.Normal);
            }
            else
            {
                // データがない
                m_userNoScoreLabel.SetActive(true);
                ResetLists();
            }
        }
    }

    /// <summary>
    /// 自分の順位ボタンが押されたとき
    /// </summary>
    public void ClickUserRankBtn()
    {
        SelectTab(Tabs.UserRank);
        StartCoroutine(GetUserRanking());
    }

    /// <summary>
    /// 順位報酬が押されたとき
    /// </summary>
    public void ClickRankRewardBtn()
    {
        SelectTab(Tabs.RankReward);

        m_dlgBg.SetActive(true);
        m_rewardListObj.SetActive(true);
        // One slot per entry; Init, run by SelectTab, has already removed the previous tab's
        // slots.
        for (var i = 0; i < m_exercisesData.m_exercisesDataGroup.ranker_reward_data.Length; i++)
        {
            CreateRewardSlot().SetRankRewardData(m_exercisesData.m_exercisesDataGroup.ranker_reward_data[i]);
        }
    }

    /// <summary>
    /// 週替わるとBP報酬が押されたとき
    /// </summary>
    public void ClickWeeklyBPRewardBtn()
    {
        SelectTab(Tabs.WeeklyBattlePointReward);

        m_dlgBg.SetActive(true);
        m_rewardListObj.SetActive(true);
        for (var i = 0; i < m_exercisesData.m_exercisesDataGroup.weekly_bp_reward_data.Length; i++)
        {
            CreateRewardSlot().SetWeeklyBPRewardData(m_exercisesData.m_exercisesDataGroup.weekly_bp_reward_data[i]);
        }
    }

    /// <summary>
    /// BP報酬が押されたとき
    /// </summary>
    public void ClickBPRewardBtn()
    {
        SelectTab(Tabs.BattlePointReward);

        m_dlgBg.SetActive(true);
        m_rewardListObj.SetActive(true);
        for (var i = 0; i < m_exercisesData.m_exercisesDataGroup.total_bp_reward_data.Length; i++)
        {
            CreateRewardSlot().SetTotalBPData(
                m_exercisesData.m_exercisesDataGroup.total_bp_reward_data[i],
                m_exercisesData.m_exercisesDataGroup);
        }
    }

    /// <summary>
    /// 報酬スロットのインスタンス化
    /// </summary>
    private ExecisesRewardSlot CreateRewardSlot()
    {
        // Init returns the slot itself, which lets callers chain the data setter.
        return Instantiate(m_totalRewardSlot, m_rewardSlotPalent.transform, false).GetComponent<ExecisesRewardSlot>().Init(m_exercisesData, m_ItemDetailObj);
    }

    /// <summary>
    /// SelectTab logs these names through ToString.
    /// </summary>
    private enum Tabs
    {
        TopRanking,                     // 上位100人
        UserRank,                       // 自分の周辺ランキング
        RankReward,                     // 報酬：順位報酬
        WeeklyBattlePointReward,        // 報酬：バトルポイント（週）
        BattlePointReward,              // 報酬：バトルポイント（累計）
    }
}
