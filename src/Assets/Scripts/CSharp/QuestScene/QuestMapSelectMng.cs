/*
 * Drives the quest scene's stage and map selection screens. SetData must run before OpenMapList:
 * it filters the server's map list by unlock rules into m_questMapSlotDataList, keyed by stage id,
 * and builds slots for country-type-1 maps under the event parent. OpenStageList shows one
 * country's open stages. OpenMapList lays the chosen stage's maps for the current difficulty into
 * pooled left and right columns, and the day-of-week and event views fill their own slot parents.
 * Choices return through SelectStage, ClickMapSlot and SelectMap, which hand off to QuestMain. The
 * difficulty is static, so every instance shares it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ServerData;

public class QuestMapSelectMng : MonoBehaviour
{
	public QuestMain m_questMain;

	public GameObject m_stageSelectObl;
	public GameObject m_stageSlotParent;
	public GameObject m_stageSlotPrefab;
    public GameObject m_stageScroll;
    public Text m_storyTitle;

    public GameObject m_mapSelectObj;
    public GameObject m_mapSlotPerent;
	public GameObject m_mapSlotParentL;
	public GameObject m_mapSlotParentR;
	public GameObject m_mapSlotPrefab;
	public Text m_mapStoryTitle;

	public GameObject m_mapDataDlg;
	public Button m_mapDifficultyBtn;
    public Sprite m_normalDifficultyBtnImg;
    public Sprite m_hardDifficultyBtnImg;
    public StandCharacter m_standCharMng;

	public GameObject m_mapAnotherSelectObj;
	public GameObject m_mapAnotherSlotParent;
	public GameObject m_mapAnotherEventSelectObj;
	public GameObject m_mapAnotherEventSlotParent;
	public GameObject m_oilCutImage;
	public GameObject m_DropImage;
	public Button[] m_dayOfTheWeekBtn;
	public Image m_weekQuestImage;
	public GameObject m_dayOfTheWeekTextObj;
	public Button _EventBtn;
	public Image m_publicityImage;

	/// <summary>
	/// Top paddings for the two map columns; OpenMapList gives 60 to one column and 120 to the
	/// other, depending on whether the shown map count is odd or even, so the columns sit
	/// staggered.
	/// </summary>
	private const int MAP_SLOT_POS__PAD_1 = 60;//マップスロットの位置パディング
	private const int MAP_SLOT_POS__PAD_2 = 120;

	/// <summary>
	/// Stage last opened by OpenMapList, so ChangeDifficulty can redraw the same stage; Init resets
	/// it to 0.
	/// </summary>
	private uint	m_selectStageId;
	
 	/// <summary>
 	/// Slot pools for odd map_no (left) and even map_no (right); they are reused across OpenMapList
 	/// calls, grow when short, and surplus entries are hidden rather than destroyed.
 	/// </summary>
 	private List<QuestMapSlot> m_slotsL;
	private List<QuestMapSlot> m_slotsR;

	static private ServerData.MAP_DIFFICULTY m_mapDifficulty = ServerData.MAP_DIFFICULTY.NORMAL;

	/// <summary>
	/// Built by SetData and read by OpenMapList: stage id to its unlocked maps, in map_data order.
	/// </summary>
	private Dictionary<uint, List<ServerData.QuestMapData>>	m_questMapSlotDataList;


    private void Update()
    {
        // Keeps the scroll content height matched to the columns every frame while the map view is
        // visible, since layout groups can resize the columns after slots change.
        if (m_mapSelectObj.activeSelf)
        {
            ChangeMapScrollErea();
        }
    }

    public void Init(){
		m_selectStageId = 0;
		// ステージスロットのすべて削除
		for( int i = 0; i < m_stageSlotParent.transform.childCount; i++ ){
			// Destroy is deferred to the end of the frame, so childCount does not shrink while
			// this loop runs.
			Destroy( m_stageSlotParent.GetChild( i ) );
		}
		m_slotsL = new List<QuestMapSlot>();
		// Slots already present under the column parents are taken into the pools instead of being
		// destroyed.
		for( int i = 0; i < m_mapSlotParentL.transform.childCount; i++ ){
			m_slotsL.Add( m_mapSlotParentL.GetChild( i ).GetComponent<QuestMapSlot>() );
		}
		m_slotsR = new List<QuestMapSlot>();
		for( int i = 0; i < m_mapSlotParentR.transform.childCount; i++ ){
			m_slotsR.Add( m_mapSlotParentR.GetChild( i ).GetComponent<QuestMapSlot>() );
		}
		for (int i = 0; i < m_mapAnotherSlotParent.transform.childCount; i++)
		{
			Destroy(m_mapAnotherSlotParent.GetChild(i));
		}
		for (int i = 0; i < m_mapAnotherEventSlotParent.transform.childCount; i++)
		{
			Destroy(m_mapAnotherEventSlotParent.GetChild(i));
		}
		m_mapDataDlg.SetActive( false );
	}

	/// <summary>
	/// データをセットする
	/// </summary>
	public void SetData(){

		// Rebuilt on every call, so unlock results from an earlier call are dropped.
		m_questMapSlotDataList = new Dictionary<uint, List<ServerData.QuestMapData>>();

		{
			// マップkeyごとのクリア回数
			Dictionary<ServerData.MapKey, uint> map_key_for_clear_count = new Dictionary<ServerData.MapKey, uint>();
			// Clear count per MapKey, used for the "previous map cleared" checks below; Add throws
			// on a repeated key, so map_data may hold each MapKey only once.
			for (int i = 0; m_questMain.m_questData.m_questAllData.map_data != null && i < m_questMain.m_questData.m_questAllData.map_data.Length; i++)
			{
				map_key_for_clear_count.Add( m_questMain.m_questData.m_questAllData.map_data[i].ToMapKey(), m_questMain.m_questData.m_questAllData.map_data[i].clear_count );
			}

			if( m_questMain.m_questData.m_questAllData.map_data != null )
			{
				// アタリエ（ステージ1・マップ1・ノーマル）は強制的に解放する。
				for (int i = 0; i < m_questMain.m_questData.m_questAllData.map_data.Length; i++)
				{
					bool is_open = false;

					// While tutorial_step is nonzero, only the map with id 100000 can open; clears
					// on other maps do not matter.
					if (GlobalData.GetUserData().tutorial_step != 0)
					{
						// チュートリアル中のマップはぜんぶ解放
						if (m_questMain.m_questData.m_questAllData.map_data[i].map_id == 100000)
						{
							is_open = true;
						}
					}
					else if (m_questMain.m_questData.m_questAllData.map_data[i].isDailyMap)
					{
						// 毎日お手軽のマップ
						if (m_questMain.m_questData.m_questAllData.map_data[i].map_no == 1)
						{
							// 毎日お手軽の１ページ目は必ず開放しているので、NO２以上からチェック
							is_open = true;
						}
						else
						{
							// マップの開放条件
							// N-1 にチェックして、そのクリアカウントが1以上のときは解放
							// クリアカウントが0はNOCLEARマップとして未解放として扱う。
							ServerData.MapKey preMapKey = m_questMain.m_questData.m_questAllData.map_data[i].ToMapKey();
							// A daily map N opens when map N-1 under the same key has clear_count
							// above 0; if that key is absent it stays closed. Example: daily map 3
							// opens only after map 2 is cleared at least once.
							preMapKey.mapNr--;
							if (map_key_for_clear_count.ContainsKey(preMapKey))
							{
								if (map_key_for_clear_count[preMapKey] > 0)
								{
									is_open = true;
								}
							}
						}

					}
					else if( m_questMain.m_questData.m_questAllData.map_data[i].stage_id == 1 &&
					         m_questMain.m_questData.m_questAllData.map_data[i].map_no == 1 &&
					         m_questMain.m_questData.m_questAllData.map_data[i].difficulty == MAP_DIFFICULTY.NORMAL)
					{
						// アタリエ
						is_open = true;
					}

					else
					{
						// それ以外のマップ
						ServerData.MapKey mapKey = m_questMain.m_questData.m_questAllData.map_data[i].ToMapKey();
						// For map N above 1, the check is simply map N-1 of the same stage and
						// difficulty. For map 1 the key moves to map 1 of the previous stage
						// (NORMAL) or to NORMAL of the same stage (other difficulties), the loop
						// walks mapNr past that track's last map, and the decrement below lands on
						// that last map. Example: stage 3 map 1 NORMAL with stage 2 holding maps 1
						// to 4: the loop stops at 5, the decrement gives 4, and the map opens if
						// stage 2 map 4 has been cleared.
						if( mapKey.mapNr == 1 )
						{
							if( mapKey.difficulty == MAP_DIFFICULTY.NORMAL )
							{
								// マップ1でステージが１つ前
								mapKey.stageId--;
							}
							else
							{
								// 一つ前の難易度ノーマルへ設定
								mapKey.difficulty = MAP_DIFFICULTY.NORMAL;
							}
							while( map_key_for_clear_count.ContainsKey( mapKey ) )
							{
								mapKey.mapNr++;
							}
						}
						// If the key found for map 1 has no map 1, mapNr stays 1 and this gives
						// map 0, which opens only if such a key exists.
						mapKey.mapNr--;

						// 条件を満たしていた場合に解放
						if( map_key_for_clear_count.ContainsKey( mapKey ) &&
						    map_key_for_clear_count[ mapKey ] > 0 )
						{
							is_open = true;
						}
					}

					// 解放されてない場合は処理を飛ばす
					if( ! is_open ){
						continue;
					}

					// チュートリアル中は他ステージ分はデータを抜く
					if( GlobalData.GetUserData().tutorial_step != 0 &&
					    m_questMain.m_questData.m_questAllData.map_data[i].map_id != 100000 ){
						continue;
					}
					// ステージのリストがなければ作成する
					if( ! m_questMapSlotDataList.ContainsKey( m_questMain.m_questData.m_questAllData.map_data[i].stage_id ) ){
						m_questMapSlotDataList.Add( m_questMain.m_questData.m_questAllData.map_data[i].stage_id, new List<ServerData.QuestMapData>() );
					}

					// Unlocked maps are grouped by stage; OpenMapList later filters each group by
					// difficulty.
					m_questMapSlotDataList[ m_questMain.m_questData.m_questAllData.map_data[i].stage_id ].Add( m_questMain.m_questData.m_questAllData.map_data[i] );
				}

				// イベントマップのデータをもらう
				for (int i = 0; i < m_mapAnotherEventSlotParent.transform.childCount; i++)
				{
					// Each existing child of the event parent is refreshed with the map_data entry
					// at the same index.
					m_mapAnotherEventSlotParent.GetChild(i).GetComponent<QuestMapSlot>().SetData(this, m_questMain.m_questData.m_questAllData.map_data[i], m_questMain.m_questData.m_collectionData, m_questMain.m_questData.m_questAllData, -1);
				}
				// 特別マップのデータをもらう
				for (int i = 0; i < m_questMain.m_questData.m_questAllData.map_data.Length; i++)
				{
                    bool is_open = false;

                    // Special maps: map_no above 0 and belonging to a country whose country_type
                    // is 1.
                    if (m_questMain.m_questData.m_questAllData.map_data[i].map_no > 0)
                    {
                        for (int ind = 0; ind < m_questMain.m_questData.m_questAllData.country_data.Length; ind++)
                        {
                            if (m_questMain.m_questData.m_questAllData.country_data[ind].country_type == 1)
                            {
                                if (m_questMain.m_questData.m_questAllData.map_data[i].country_id == m_questMain.m_questData.m_questAllData.country_data[ind].country_id)
                                {
                                    is_open = true;
                                    break;
                                }
                            }
                        }
                    }

                    // 解放されてない場合は処理を飛ばす
                    if (!is_open)
                    {
                        continue;
                    }
                    GameObject slotObj = GameObject.Instantiate<GameObject>(m_mapSlotPrefab, m_mapAnotherEventSlotParent.transform, false);
                    slotObj.GetComponent<QuestMapSlot>().SetData(this, m_questMain.m_questData.m_questAllData.map_data[i], m_questMain.m_questData.m_collectionData, m_questMain.m_questData.m_questAllData, -1);
                    // Each new slot is moved to the front, so later map_data entries sit above
                    // earlier ones; OpenEventMapList's unlock chain depends on this order.
                    slotObj.transform.SetAsFirstSibling();
				}

				// Counts every child of the event parent, both slots made here and any that were
				// already present.
				int count = m_mapAnotherEventSlotParent.transform.childCount;
				if (count>0)
				{
					// ボタンを操作可にする。
					_EventBtn.interactable = true;
					_EventBtn.image.color = Color.white;
				}
				else
				{
					// ボタンを操作不可にする。
					_EventBtn.interactable = false;
					_EventBtn.image.color = Color.gray;
				}
			}
		}
	}

	/// <summary>
	/// ステージの一覧を表示する
	/// </summary>
	public void OpenStageList( ushort countryId, bool isBattleAfter ){
		// 一旦すべて削除
		for( int i = 0; i < m_stageSlotParent.transform.childCount; i++ ){
			// Rebuilds the stage list from scratch for one country; destruction is deferred, so
			// the loop sees every old child.
			Destroy( m_stageSlotParent.GetChild( i ) );
		}
		m_stageSelectObl.SetActive( true );
		m_mapSelectObj.SetActive( false );
		m_mapDataDlg.SetActive( false );
        // The scroll is shown again only after slots are built, which requires stage_data to be
        // non-null.
        m_stageScroll.SetActive(false);
		m_mapAnotherSelectObj.SetActive(false);
		m_mapAnotherEventSelectObj.SetActive(false);
		ServerData.QuestMapData[]     mapData     = m_questMain.m_questData.m_questAllData.map_data;
        ServerData.QuestStageData[]   stageData   = m_questMain.m_questData.m_questAllData.stage_data;
        ServerData.QuestCountryData[] countryData = m_questMain.m_questData.m_questAllData.country_data;
		List<uint> openStageIds = new List<uint>();
		if( m_questMain.m_questData.m_questAllData.stage_data_open != null &&
            m_questMain.m_questData.m_questAllData.stage_data_open.Length > 0 )
		{
			for( int i = 0; i < m_questMain.m_questData.m_questAllData.stage_data_open.Length; i++ )
			{
				openStageIds.Add( m_questMain.m_questData.m_questAllData.stage_data_open[ i ] );
			}
		}
		if(stageData!=null){
			var index = 0;
			for( int i = 0; i < stageData.Length; i++ ){

				// A stage is listed only if the server marks it open and it belongs to countryId.
				if( openStageIds.Contains( stageData[ i ].stage_id ) &&
				    stageData[ i ].country_id == countryId ){
					// Counted over all map_data entries for the stage, whether unlocked or not and
					// at any difficulty. Example: two maps, one with clear_count above 0, with
					// ex_clear flags (1,0,1) and (0,0,0), give open 2, clear 1, special 2, total
					// 6.
					byte openMapCount = 0;
					byte clearMapCount = 0;
					byte specialEventCount = 0;
					byte totalSpecialEventCount = 0;
					for( int j = 0; j < mapData.Length; j++ ){
						if( mapData[ j ].stage_id == stageData[ i ].stage_id ){
							openMapCount++;
							if( mapData[ j ].clear_count > 0 ){
								clearMapCount++;
							}
							if (mapData[j].ex_clear0 == 1)
							{
								specialEventCount++;
							}
							if (mapData[j].ex_clear1 == 1)
							{
								specialEventCount++;
							}
							if (mapData[j].ex_clear2 == 1)
							{
								specialEventCount++;
							}
							totalSpecialEventCount += 3;
						}
					}
					var obj = GameObject.Instantiate(m_stageSlotPrefab);
					obj.GetComponent<QuestStageSlot>().Init();
					// index is the position among listed stages in stage_data order; each slot is
					// then moved to the front, so the on-screen order is the reverse of index.
					obj.GetComponent<QuestStageSlot>().SetData( this, stageData[ i ], (byte)index, openMapCount, clearMapCount, specialEventCount, totalSpecialEventCount );
					obj.SetParent(m_stageSlotParent,false);
					obj.transform.SetAsFirstSibling();
					index++;
				}
			}
			m_stageScroll.SetActive( true );
		}

        GlobalData.UnitData userUnit = GlobalData.GetUserHomeUnit();
        // The home unit's stand image is loaded only when a unit exists and the list is not opened
        // after a battle; otherwise the stand character is hidden.
        if( userUnit != null && isBattleAfter == false )
        {
            m_standCharMng.gameObject.SetActive(true);
            StartCoroutine(m_standCharMng.StartLoadData(userUnit.stand_img, 0, GlobalData.GetCostumeStandImageName(userUnit.equip_pcostume_id)));
        }
        else
        {
            m_standCharMng.gameObject.SetActive(false);
        }

        if (stageData!=null && countryData != null)
        {
            for (int i = 0; i < countryData.Length; i++)
            {
                if (countryId == countryData[i].country_id)
                {
                    // The first country with a matching id sets the title; if none matches, the
                    // old text stays.
                    m_storyTitle.text = "ルート:" + countryData[i].country_name;
                    break;
                }
            }
        }

    }

	/// <summary>
	/// マップの一覧を表示する
	/// </summary>
	public void OpenMapList( uint stageId ){
		m_stageSelectObl.SetActive( false );
		m_mapSelectObj.SetActive( true );
		m_mapDataDlg.SetActive( false );
		m_mapAnotherSelectObj.SetActive( false );
		m_mapAnotherEventSelectObj.SetActive(false);
		// Stored so ChangeDifficulty can redraw this stage.
		m_selectStageId = stageId;
		int filteredIndexL = 0;
		int filteredIndexR = 0;

        SetDifficultyBtnImg();

        // Number of maps shown at the current difficulty; its parity picks the column paddings
        // below.
        int showMapSlotCnt = 0;
        if (m_questMapSlotDataList.ContainsKey(stageId))
        {
            for (int i = 0; i < m_questMapSlotDataList[stageId].Count; i++)
            {
                // 難易度モードが異なる場合はスキップ
                if (m_questMapSlotDataList[stageId][i].difficulty != m_mapDifficulty)
                {
                    continue;
                }

                // Odd map numbers go left and even go right; maps 1 to 5 give left 1, 3, 5 and
                // right 2, 4.
                if (m_questMapSlotDataList[stageId][i].map_no % 2 == 1)
                {
                    // 左側
                    if (filteredIndexL == m_slotsL.Count)
                    {
                        GameObject slot = GameObject.Instantiate<GameObject>(m_mapSlotPrefab, m_mapSlotParentL.transform, false);
                        m_slotsL.Add(slot.GetComponent<QuestMapSlot>());
                        slot.transform.SetAsFirstSibling();
                    }
                    if (!m_slotsL[filteredIndexL].gameObject.activeSelf)
                    {
                        m_slotsL[filteredIndexL].gameObject.SetActive(true);
                    }
                    m_slotsL[filteredIndexL++].SetData(this, m_questMapSlotDataList[stageId][i], m_questMain.m_questData.m_collectionData, m_questMain.m_questData.m_questAllData, -1);
                }
                else
                {
                    // 右側
                    if (filteredIndexR == m_slotsR.Count)
                    {
                        GameObject slot = GameObject.Instantiate<GameObject>(m_mapSlotPrefab, m_mapSlotParentR.transform, false);
                        m_slotsR.Add(slot.GetComponent<QuestMapSlot>());
                        slot.transform.SetAsFirstSibling();
                    }
                    if (!m_slotsR[filteredIndexR].gameObject.activeSelf)
                    {
                        m_slotsR[filteredIndexR].gameObject.SetActive(true);
                    }
                    m_slotsR[filteredIndexR++].SetData(this, m_questMapSlotDataList[stageId][i], m_questMain.m_questData.m_collectionData, m_questMain.m_questData.m_questAllData, -1);
                }
                showMapSlotCnt++;
            }

            // Odd count: left 60, right 120; even count: left 120, right 60. Example: 5 maps put 3
            // in the left column, which gets the smaller top padding.
            if (showMapSlotCnt % 2 == 1)
            {
                m_mapSlotParentL.GetComponent<VerticalLayoutGroup>().padding.top = MAP_SLOT_POS__PAD_1;
				m_mapSlotParentR.GetComponent<VerticalLayoutGroup>().padding.top = MAP_SLOT_POS__PAD_2;
            }
            else
            {
                m_mapSlotParentL.GetComponent<VerticalLayoutGroup>().padding.top = MAP_SLOT_POS__PAD_2;
                m_mapSlotParentR.GetComponent<VerticalLayoutGroup>().padding.top = MAP_SLOT_POS__PAD_1;
            }
        }
        // 途中の総数が先に足りなくなった場合、残りの非表示化を完了する。
        if ( filteredIndexL < m_slotsL.Count )
        {
            for (int i = filteredIndexL; i < m_slotsL.Count; i++)
            {
                m_slotsL[i].gameObject.SetActive(false);
            }
        }
        if ( filteredIndexR < m_slotsR.Count)
        {
            for (int i = filteredIndexR; i < m_slotsR.Count; i++)
            {
                m_slotsR[i].gameObject.SetActive(false);
            }
        }

		{
			// ステージ情報から対象ステージ名を取得
			ServerData.QuestStageData[] stageData = m_questMain.m_questData.m_questAllData.stage_data;
			for( int i = 0; i < stageData.Length; i++ ){
				if( stageData[ i ].stage_id == stageId ){
					// The first stage with a matching id gives the chapter title.
					m_mapStoryTitle.text = "Chapter:" + stageData[ i ].stage_name;
					break;
				}
			}
		}
        // Resizes the content now rather than waiting for Update, then zeroes the anchored y to
        // show the list from the top.
        ChangeMapScrollErea();

        Vector2 pos = m_mapSlotPerent.GetComponent<RectTransform>().anchoredPosition;
        pos.y = 0;
        m_mapSlotPerent.GetComponent<RectTransform>().anchoredPosition = pos;
    }

	public void OpenDayOfTheWeekMapList()
	{
		// The day-of-week and event views always reset difficulty to NORMAL.
		m_mapDifficulty = MAP_DIFFICULTY.NORMAL;
		m_stageSelectObl.SetActive(false);
		m_mapSelectObj.SetActive(false);
		m_mapDataDlg.SetActive(false);
		m_mapAnotherSelectObj.SetActive(true);
		// Shows the day chooser (child 0) rather than the map list (child 1).
		ChangeDayOfTheWeekParent(false);
		m_mapAnotherEventSelectObj.SetActive(false);
		for (int i = 0; i < m_mapAnotherSlotParent.transform.childCount; i++)
		{
			m_mapAnotherSlotParent.GetChild(i).SetActive(true);
		}
		m_oilCutImage.SetActive(false);
		m_DropImage.SetActive(false);
		for (int i = 0; i < m_dayOfTheWeekBtn.Length; i++)
		{
			// Only the button whose index equals the server's day_of_the_week is clickable; the
			// button at index m_weekQuestSprite.Length - 1 is then enabled regardless.
			m_dayOfTheWeekBtn[i].interactable = (m_questMain.m_questData.m_questAllData.day_of_the_week == i);
		}
		m_dayOfTheWeekBtn[GlobalData.m_weekQuestSprite.Length - 1].interactable = true;
		m_dayOfTheWeekTextObj.SetActive(true);
	}

	public void OpenEventMapList()
	{
		m_mapDifficulty = MAP_DIFFICULTY.NORMAL;
		m_stageSelectObl.SetActive(false);
		m_mapSelectObj.SetActive(false);
		m_mapDataDlg.SetActive(false);
		m_mapAnotherSelectObj.SetActive(false);
		m_mapAnotherEventSelectObj.SetActive(true);
		for (int i = 0; i < m_mapAnotherEventSlotParent.transform.childCount; i++)
		{
			// The last child is always shown; any other child is shown only when the next
			// sibling's map has a nonzero clear_count. Since SetData put later maps first, with
			// generated maps A, B, C in map_data order the children are C, B, A: A always shows, B
			// once A is cleared, C once B is cleared.
			if (i == m_mapAnotherEventSlotParent.transform.childCount - 1)
			{
				m_mapAnotherEventSlotParent.GetChild(i).SetActive(true);
			}
			else
			{
				m_mapAnotherEventSlotParent.GetChild(i).SetActive(m_mapAnotherEventSlotParent.GetChild(i + 1).GetComponent<QuestMapSlot>().MapData.clear_count != 0);
			}
		}
		m_publicityImage.sprite = NewsCache.EventMenuImage;
	}

	public void CloseMapList(){
		m_stageSelectObl.SetActive( true );
		m_mapSelectObj.SetActive( false );
	}

	public void SelectStage( ServerData.QuestStageData data ){
		m_questMain.SelectStage( data );
	}

	public void ClickMapSlot( ServerData.QuestMapData data, int overRideStageNo ){
		m_mapDataDlg.SetActive( true );
		// Init runs before SetData so the dialog starts from a reset state for each slot clicked.
		m_mapDataDlg.GetComponent<QuestMapDataDlg>().Init();
		m_mapDataDlg.GetComponent<QuestMapDataDlg>().SetData( data, m_questMain.m_questData.m_questAllData, overRideStageNo );
	}

	public void CloseMapDlg(){
		m_mapDataDlg.SetActive( false );
	}

	public void SelectMap( ServerData.QuestMapData data ){
		m_questMain.SelectMap( data );
		// Hands the map to QuestMain first, then closes the detail dialog.
		m_mapDataDlg.SetActive( false );
	}

	public void ChangeDifficulty()
	{
		// Flips between NORMAL and HARD and redraws the stored stage; other values are left
		// unchanged but still redraw.
		switch( m_mapDifficulty )
		{
			case MAP_DIFFICULTY.NORMAL:
				m_mapDifficulty = MAP_DIFFICULTY.HARD;
				break;

			case MAP_DIFFICULTY.HARD:
				m_mapDifficulty = MAP_DIFFICULTY.NORMAL;
				break;
		}
		OpenMapList( m_selectStageId );
	}

	public void SetDifficulty(MAP_DIFFICULTY difficulty)
	{
		// Does not redraw; the value takes effect on the next OpenMapList.
		m_mapDifficulty = difficulty;
	}

    private void SetDifficultyBtnImg()
    {
        // Makes the difficulty button's sprite match the current difficulty; values other than
        // NORMAL and HARD leave it unchanged.
        switch (m_mapDifficulty)
        {
            case MAP_DIFFICULTY.NORMAL:
                m_mapDifficultyBtn.GetComponent<Image>().sprite = m_normalDifficultyBtnImg;
                break;

            case MAP_DIFFICULTY.HARD:
                m_mapDifficultyBtn.GetComponent<Image>().sprite = m_hardDifficultyBtnImg;
                break;
        }
    }

	public void ClickDayOfTheWeekBtn( int no )
	{
		// Switches to the map list and shows the sprite for day no, which must be a valid index
		// into GlobalData.m_weekQuestSprite.
		ChangeDayOfTheWeekParent( true );
		m_weekQuestImage.sprite = GlobalData.m_weekQuestSprite[no];
		for (int i = 0; i < m_mapAnotherSlotParent.transform.childCount; i++)
		{
			// Destruction is deferred, so these children still exist for the rest of this call.
			Destroy(m_mapAnotherSlotParent.GetChild(i));
		}
		ServerData.QuestMapData[] tempMapData = m_questMain.m_questData.m_questAllData.map_data;
		ServerData.QuestCountryData[] tempCountryData = m_questMain.m_questData.m_questAllData.country_data;
		CollectionData.CollectionDataGroup tempCollectionData = m_questMain.m_questData.m_collectionData;
		if (tempMapData!=null)
		{
			for (int i = 0; i < m_mapAnotherSlotParent.transform.childCount; i++)
			{
				m_mapAnotherSlotParent.GetChild(i).GetComponent<QuestMapSlot>().SetData(this, tempMapData[i], tempCollectionData, m_questMain.m_questData.m_questAllData, -1);
			}
			for (int i = 0; i < tempMapData.Length; i++)
			{
				bool is_open = false;
				// A map is listed for day no when map_no is above 0 and its country has
				// country_type 2 or 3 with week_day equal to no.
				if (tempMapData[i].map_no > 0)
				{
					for (int j = 0; j < tempCountryData.Length; j++)
					{
						if (tempCountryData[j].country_type == 2 ||
							tempCountryData[j].country_type == 3)
						{
							if (tempMapData[i].country_id == tempCountryData[j].country_id &&
								no == tempCountryData[j].week_day)
							{
								is_open = true;
								break;
							}
						}
					}
				}
				// 解放されてない場合は処理を飛ばす
				if (!is_open)
				{
					continue;
				}
				GameObject slotObj = GameObject.Instantiate<GameObject>(m_mapSlotPrefab, m_mapAnotherSlotParent.transform, false);
				// These slots get no + 1 as the last SetData argument, where other slots in this
				// class get -1.
				slotObj.GetComponent<QuestMapSlot>().SetData(this, tempMapData[i], tempCollectionData, m_questMain.m_questData.m_questAllData,no + 1);
				slotObj.transform.SetAsFirstSibling();
			}
		}
		m_questMain.ChangeActiveTab(false);
		m_dayOfTheWeekTextObj.SetActive(false);
		// Records the chosen day in the shared pre-battle data for later use.
		GlobalData.m_PreBattleData.day_of_the_week_no = no;
	}

	public void ChangeDayOfTheWeekParent( bool isMap )
	{
		// Child 0 is the day chooser and child 1 the map list; exactly one is active.
		m_mapAnotherSelectObj.GetChild( 0 ).SetActive( !isMap );
		m_mapAnotherSelectObj.GetChild( 1 ).SetActive( isMap );
	}

    private void ChangeMapScrollErea()
    {

        // Sets the content height to the taller column and keeps its width; left 800 and right 920
        // give 920, and equal heights take the right one.
        float sizeY = m_mapSlotParentL.GetComponent<RectTransform>().sizeDelta.y;
        if ( sizeY <= m_mapSlotParentR.GetComponent<RectTransform>().sizeDelta.y )
        {
            sizeY = m_mapSlotParentR.GetComponent<RectTransform>().sizeDelta.y;
        }
		Vector2 newPos;
        newPos.x = m_mapSlotPerent.GetComponent<RectTransform>().sizeDelta.x;
        newPos.y = sizeY;
        m_mapSlotPerent.GetComponent<RectTransform>().sizeDelta = newPos;
    }
}
