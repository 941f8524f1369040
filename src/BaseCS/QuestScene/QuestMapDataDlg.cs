/*
 * Fills a map detail panel from one QuestMapData and starts the sortie. SetData writes rewards,
 * names, terrain, stars, enemies, goals and drops, then hides m_parent and restarts two Spine
 * animations. When the second animation completes, ChangeParentActine shows m_parent.
 * ClickCheckBtn checks the day-of-week count and oil first, records EventLog.CurrentBattle, and
 * hands the map to QuestMapSelectMng.SelectMap, which uses QuestMain.GetMode for the mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class QuestMapDataDlg : MonoBehaviour
{
	[Tooltip("クエスト全体制御クラス")]
    public QuestMain m_questMain;
	[Tooltip("クエスト制御クラス")]
	public QuestData m_questData;
    public QuestMapSelectMng m_mapSelectMng;
    [Tooltip("表示データ")]
    private ServerData.QuestMapData m_mapData;

    //ステージに出てくる戦場の地形
    public Image[] m_fieldIcon;
    //ステージに出現する敵のアイコンの親オブジェクト
    public GameObject m_ememyTypeParent;
    //キラが獲得できるかどうかの星の親オブジェクト
    public GameObject m_onStarParent;
    public GameObject m_offStarParent;
    //MAPクリアで手に入るアイテム
    public Image m_exClearBonusItem;
    public GameObject m_exBonusIcon;
    public Image m_exClearBonusItem2;
    public GameObject m_exBonusIcon2;
    
    //ステージ名
    public Text m_stageName;
    public Text m_stageNameBack;
    //マップ名
    public Text m_mapName;
    public Text m_mapNameBack;
    //マップクリアで獲得できる経験値
    public Text m_expText;
    //マップクリアで獲得できるゴールド
    public Text m_goldText;
    //マップクリアで獲得できる勲章
    public Text m_ironText;
    //マップのクリア条件テキスト
    public Text[] m_goalText;

    //マップから手に入るアイテムの親オブジェクト（これだけ非常に見づらい時系列になっている）
    public GameObject m_dropItemParent;

    //今表示されているかどうか
    public GameObject m_parent;

    public Sprite m_landIconSprite;
    public Sprite m_oceanIconSprite;

    //曜日クエストオーバーダイアログ
    public GameObject m_DayOfTheWeekOverDlg;
    //曜日クエスト補充アイテム使用ダイアログ
    public GameObject m_DayOfTheWeekUseItemDlg;
    //AP補充アイテム使用ダイアログNO:2501
    public GameObject m_oilOverDlg;

    //マップ情報出現オブジェクトを開いたときに同時に開く
    public Spine.Unity.SkeletonAnimation m_spineAnim1;
    public Spine.Unity.SkeletonAnimation m_spineAnim2;
    public DisplayNumbers2D m_enemyScore;

    private Spine.AnimationState m_spineState1;
    private Spine.AnimationState m_spineState2;
    /// <summary>アニメーションの名前</summary>
    const string SPAIN_ANIME_NAME = "animation";

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init()
    {
        // Hides the day-of-week limit dialog and activates the oil dialog object.
        m_DayOfTheWeekOverDlg.SetActive(false);
        m_oilOverDlg.SetActive(true);
    }

    /// <summary>
    /// マップ情報をセットしていく
    /// </summary>
    /// <param name="data">マップのデータ</param>
    /// <param name="allData">ステージのデータ（アイテムのデータ）</param>
    public void SetData(ServerData.QuestMapData data, ServerData.QuestAllData allData, int overRideStageNo = -1)
    {
        // Runs once: the Spine states are cached and the Complete handler is attached a single
        // time, so later SetData calls do not add it again.
        if (m_spineState1 == null)
        {
            m_spineState1 = m_spineAnim1.state;
            m_spineState2 = m_spineAnim2.state;
            m_spineState2.Complete += new Spine.AnimationState.TrackEntryDelegate(ChangeParentActine);
        }

        m_mapData = data;

        // Icon choice: id 0 gives the money icon, a nonzero id with count 0 gives the costume
        // icon, else the item icon; for example id 5 with count 0 shows the costume icon with its
        // count badge hidden.
        if (data.complete_item_id == 0)
        {
            m_exClearBonusItem.sprite = GlobalData.GetMoneyIconSprite(true);
        }
        else if (data.complete_item_num == 0)
        {
            m_exClearBonusItem.sprite = GlobalData.GetCostumeItemIconSprite();
        }
        else
        {
            m_exClearBonusItem.sprite = GlobalData.GetItemIconSprite(data.complete_item_id, true);
        }
        // The count badge (first child) is shown only for a positive count.
        if(data.complete_item_num > 0)
        {
            m_exClearBonusItem.transform.GetChild(0).gameObject.SetActive(true);
            m_exClearBonusItem.transform.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(data.complete_item_num, false);
        }
        else
        {
            m_exClearBonusItem.transform.GetChild(0).gameObject.SetActive(false);
        }

        if (data.complete_item_id2 == 0)
        {
            m_exClearBonusItem2.sprite = GlobalData.GetMoneyIconSprite(true);
        }
        else if (data.complete_item_num2 == 0)
        {
            m_exClearBonusItem2.sprite = GlobalData.GetCostumeItemIconSprite();
        }
        else
        {
            m_exClearBonusItem2.sprite = GlobalData.GetItemIconSprite(data.complete_item_id2, true);
        }

        if(data.complete_item_num2 > 0 )
        {
            m_exClearBonusItem2.transform.GetChild(0).gameObject.SetActive(true);
            m_exClearBonusItem2.transform.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(data.complete_item_num2, false);
        }
        else
        {
            m_exClearBonusItem2.transform.GetChild(0).gameObject.SetActive(false);
        }


        m_stageName.text = data.map_name;
        m_stageNameBack.text = data.map_name;
        // Label is stage-map; for example stage_id 3 and map_no 2 gives "3-2", and an
        // overRideStageNo of 7 gives "7-2".
        if(overRideStageNo == -1)
        {
            m_mapName.text = data.stage_id.ToString() + "-" + data.map_no.ToString();
            m_mapNameBack.text = data.stage_id.ToString() + "-" + data.map_no.ToString();
        }
        else
        {
            m_mapName.text = overRideStageNo.ToString() + "-" + data.map_no.ToString();
            m_mapNameBack.text = overRideStageNo.ToString() + "-" + data.map_no.ToString();
        }

        // Slots 0 to 2 use wave_bg0 to wave_bg2 and any further slot uses NONE; only LAND and
        // OCEAN set a sprite, so other terrains keep the previous one.
        for (int i = 0; i < m_fieldIcon.Length; i++)
        {
            Battle.Script.Maps.BATTLEFIELD field = Battle.Script.Maps.BATTLEFIELD.NONE;
            if (i == 0)
            {
                field = data.wave_bg0;
            }
            else if (i == 1)
            {
                field = data.wave_bg1;
            }
            else if (i == 2)
            {
                field = data.wave_bg2;
            }

            if (Battle.Script.Maps.MapDataProvider.GetTerrain(field) == Battle.Script.Units.TERRAIN.LAND)
            {
                m_fieldIcon[i].sprite = m_landIconSprite;
            }
            else if (Battle.Script.Maps.MapDataProvider.GetTerrain(field) == Battle.Script.Units.TERRAIN.OCEAN)
            {
                m_fieldIcon[i].sprite = m_oceanIconSprite;
            }
        }

        m_expText.text = data.exp.ToString();
        m_goldText.text = data.gold.ToString();
        m_ironText.text = data.iron.ToString();

        // Stars 0 to 2 are lit per nonzero ex_clear flag; both bonus icons appear only when all
        // three flags are nonzero.
        m_onStarParent.GetChild(0).SetActive(data.ex_clear0 != 0);
        m_onStarParent.GetChild(1).SetActive(data.ex_clear1 != 0);
        m_onStarParent.GetChild(2).SetActive(data.ex_clear2 != 0);

        m_exBonusIcon.SetActive(data.ex_clear0 != 0 && data.ex_clear1 != 0 && data.ex_clear2 != 0);
        m_exBonusIcon2.SetActive(data.ex_clear0 != 0 && data.ex_clear1 != 0 && data.ex_clear2 != 0);

        // Exactly six enemy slots are filled, from enemy_id0 to enemy_id5.
        m_ememyTypeParent.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(data.enemy_id0);
        m_ememyTypeParent.GetChild(1).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(data.enemy_id1);
        m_ememyTypeParent.GetChild(2).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(data.enemy_id2);
        m_ememyTypeParent.GetChild(3).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(data.enemy_id3);
        m_ememyTypeParent.GetChild(4).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(data.enemy_id4);
        m_ememyTypeParent.GetChild(5).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(data.enemy_id5);

        m_enemyScore.EnterNumbers(data.mapScore, false);

        // Goal slots beyond index 2 use goal 0, which indexes the first GOAL_KIND_STRING entry.
        for(int i = 0;i < m_goalText.Length;i++)
        {
            int goal = 0;
            if(i == 0)
            {
                goal = (int)m_mapData.goal0;
            }
            else if(i == 1)
            {
                goal = (int)m_mapData.goal1;
            }
            else if (i == 2)
            {
                goal = (int)m_mapData.goal2;
            }

            m_goalText[i].text = GlobalData.GOAL_KIND_STRING[goal];
        }

        // Loops over the drop children and indexes item_id and item_num by the same index, so both
        // arrays need at least as many entries as there are children.
        for (int i = 0; i < m_dropItemParent.transform.childCount; i++)
        {
            m_dropItemParent.GetChild(i).SetActive(data.item_id[i] > 0);

            if (m_dropItemParent.GetChild(i).activeSelf)
            {
                m_dropItemParent.GetChild(i).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(data.item_id[i], true);
                m_dropItemParent.GetChild(i).GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(data.item_num[i], false);
            }
        }

        // Both animations restart on track 0 without looping; m_parent stays hidden until the
        // second one completes.
        m_spineState1.SetAnimation(0, SPAIN_ANIME_NAME, false);
        m_spineState2.SetAnimation(0, SPAIN_ANIME_NAME, false);
        m_parent.SetActive(false);
    }

    /// <summary>
    /// マップ詳細欄を閉じる
    /// </summary>
    public void ClickCloseBtn()
    {
        m_mapSelectMng.CloseMapDlg();
    }

    /// <summary>
    /// マップに出撃するボタンを押したときの処理
    /// </summary>
    public void ClickCheckBtn()
    {
        // In day-of-week mode, reaching the weekly maximum opens the refill prompt and always
        // returns, so the map is not started on this press even after a refill.
        if(m_questMain.GetMode() == QuestMain.MODE.DAY_OF_THE_WEEK)
        {
            if (GlobalData.GetUserData().DayOfTheWeekCount >= QuestData.GetWeekCountMax())
            {
                //点滅補充アイテムを使用するか
                ItemUseDlg.Show("曜日クエスト補充アイテムを使用しますか？", 37, (ItemUseDlg.Status status) =>
                {
                    // With no refill item the coin purchase dialog opens; after a successful use
                    // the count is topped up by QuestData's coroutine.
                    switch (status)
                    {
                        case ItemUseDlg.Status.NoItems:
                            BuyDlg.ShowCoin(GlobalData.GetDefaultItemData(37), null, null);
                            break;
                        case ItemUseDlg.Status.Success:
                            StartCoroutine(m_questData.SupplementDayOfTheWeekCount());
                            break;
                    }
                }, true, false);

                return;
            }
        }

        // Equal oil is enough: needing 10 with 10 on hand proceeds.
        if(m_mapData.necessity_oil <= GlobalData.GetUserData().oil)
        {
            // Battle info for logging is recorded before the map is handed on;
            // QuestMain.ClickReturnBtn clears it again.
            EventLog.CurrentBattle = new EventLog.BattleInfo
            {
                Country = m_mapData.country_id,
                DifficultyNormal = m_mapData.difficulty == ServerData.MAP_DIFFICULTY.NORMAL,//UIから入る
                Map = m_mapData.map_no,
                Chapter = (int) m_mapData.stage_id,
                Type = m_questMain.GetMode().ToString(),
                EnemyScore = (int)m_mapData.mapScore//敵の中で一番得点の高い敵のスコアの値をそのまま入れる
            };
            m_mapSelectMng.SelectMap(m_mapData);
        }
        else
        {
            // Short on oil, the oil dialog opens with true as the second argument.
            m_oilOverDlg.GetComponent<QuestOilOverDlg>().Init(m_questData.m_questAllData.oil_supply_can_itemData, true);
        }
        
    }

    /// <summary>
    /// 開いたマップ詳細で曜日クエスト補充アイテムを使用するときに押す
    /// </summary>
    public void ClickUseDayOfTheWeekItemBtn()
    {
        // Starts the refill directly, without the item prompt.
        StartCoroutine(m_questData.SupplementDayOfTheWeekCount());
    }

    /// <summary>
    /// マップ情報出現オブジェクトが最後まで見えた時点で、あっちのダイアログがアクティブになっていくようにする
    /// </summary>
    /// <param name="trackIndex"></param>
    private void ChangeParentActine(Spine.TrackEntry trackIndex)
    {
        // Runs on every completion of the second animation; the track entry argument is not used.
        m_parent.SetActive(true);
    }
}
