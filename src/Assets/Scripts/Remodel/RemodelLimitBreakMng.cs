/*
 * Drives the limit-break screen of the remodel menu. Init blanks every display, then SetData (or
 * DataUpdate after a break) reads the selected unit from RemodelUnitMng. It looks up the gold cost
 * and the silver or gold item count for the unit's current limit_break_lv, and stores m_cost,
 * m_goldOk, m_haveItem and the item data. ClickLimitBreakBtn picks a dialog from those flags,
 * LimitBreak passes the stored values to RemodelMain.LimitBreak, and StartAnime and ChangeAnime
 * play an intro Spine animation that hands over to a looping one. Start must have run before
 * SetData, DataUpdate or LimitBreak, since it fills the item table.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class RemodelLimitBreakMng : MonoBehaviour
{
    public RemodelMain m_main = null;
    public RemodelUnitMng m_unitMng = null;

    public Button m_limitBreakBtn = null;
    public Image m_limitItemIcon = null;
    public Sprite m_limitIconNon = null;
    public Sprite m_limitIconSilver = null;
    public Sprite m_limitIconGold = null;
    public DisplayNumbers2D m_currentMaxLvDisplay = null;
    public DisplayNumbers2D m_nextMaxLvDisplay = null;
    public DisplayNumbers2D m_CurLvDisplay1 = null;
    public DisplayNumbers2D m_CurLvDisplay2 = null;
    public DisplayNumbers2D m_MaxLvDisplay1 = null;
    public DisplayNumbers2D m_MaxLvDisplay2 = null;
    public Sprite m_limitBreakOnSprite = null;
    public Sprite m_limitBreakOffSprite = null;
    public Image[] m_limitBreakCurImage = null;
    public Image[] m_limitBreakNextImage = null;
    public DisplayNumbers2D m_necessalyGold = null;
    public GameObject m_confirmationDlg = null;
    public GameObject m_blueBackParent = null;
    public Text m_beforeGoldDlgText = null;
    public Text m_afterGoldDlgText = null;

    public GameObject m_resultDlg = null;
    public UnitIcon m_resultUnitIcon = null;
    public DisplayNumbers2D m_resultPrevLv = null;
    public DisplayNumbers2D m_resultPrevMaxLv = null;
    public DisplayNumbers2D m_resultNextLv = null;
    public DisplayNumbers2D m_resultNextMaxLv = null;
    public GameObject m_animationObj = null;
    public SkeletonGraphic m_spineAnim1 = null;

    //spine制御用
    private Spine.AnimationState m_spineState1 = null;

    /// <summary>
    /// Played once by StartAnime; when it completes, ChangeAnime switches track 0 to
    /// SPAIN_ANIME_NAME2 on loop.
    /// </summary>
    private const string SPAIN_ANIME_NAME1 = "in2";
    private const string SPAIN_ANIME_NAME2 = "roop2";

    /// <summary>
    /// Gold cost of the next break, set by SetData and DataUpdate from m_useMoneyArray.
    /// ClickLimitBreakBtn reads it to size the shortfall, and LimitBreak reads it for the charge;
    /// it is 0 once the unit is at level 4.
    /// </summary>
    private uint m_cost = 0;

    //ゴールド量が足りているかどうか
    private bool m_goldOk = false;
    //アイテムの個数関係が足りているかどうか
    private bool m_haveItem = false;
    //リミットアビリティに使用するアイテムID
    private ushort m_r1_item_id = 0;
    /// <summary>
    /// r1 supplies the SILVER counts and r2 the GOLD counts of LIMIT_BREAK; each id is 0 when the
    /// item lookup returned null.
    /// </summary>
    private ushort m_r2_item_id = 0;
    //リミットアビリティに使用するアイテムのデータ
    private GlobalData.ItemData m_r1 = null;
    private GlobalData.ItemData m_r2 = null;
    //ゴールドの表示色
    private Color m_goldOKCol = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
    /// <summary>
    /// Magenta (red and blue full, green zero) marks a required gold amount the player cannot pay.
    /// </summary>
    private Color m_goldNGCol = new Color( 1.0f, 0.0f, 1.0f, 1.0f );

    /// <summary>
    /// Item counts for one break step: SILVER is how many r1 items it needs, GOLD how many r2
    /// items.
    /// </summary>
    struct LIMIT_BREAK
    {
        public uint SILVER;
        public uint GOLD;
    }
    //リミットブレイクに必要なゴールド&アイテムの量
    private LIMIT_BREAK[] m_useLimitItem;
    /// <summary>
    /// Indexed by the unit's current limit_break_lv, so the step from 0 to 1 costs 50000 and the
    /// step from 3 to 4 costs 200000; levels of 4 or more fall outside the array and cost 0.
    /// </summary>
    private uint[] m_useMoneyArray = new uint[4] { 50000, 100000, 150000, 200000 };
    /// <summary>
    /// Read only in LimitBreak, indexed by the level after the break, so entries 1 to 4 are the
    /// values logged and entry 0 is not read.
    /// </summary>
    private readonly byte[] LEVEL_CAPS = new byte[5] { 40, 45, 50, 55, 60 };

    void Start()
    {
        // Steps from levels 0, 1 and 2 need 1, 2 and 3 silver items, and the step from 3 needs 4
        // gold items; SetData, DataUpdate and LimitBreak all index this array, so Start must run
        // first.
        m_useLimitItem = new RemodelLimitBreakMng.LIMIT_BREAK[4];
        m_useLimitItem[0].SILVER = 1;
        m_useLimitItem[0].GOLD = 0;
        m_useLimitItem[1].SILVER = 2;
        m_useLimitItem[1].GOLD = 0;
        m_useLimitItem[2].SILVER = 3;
        m_useLimitItem[2].GOLD = 0;
        m_useLimitItem[3].SILVER = 0;
        m_useLimitItem[3].GOLD = 4;
    }

    /// <summary>
    /// Resets every display to 0 with blank icons and disables the button, and clears the cached
    /// item ids and data, which stay empty until SetData runs.
    /// </summary>
    public void Init()
    {
        m_goldOk = false;
        m_haveItem = false;

        m_limitItemIcon.sprite = m_limitIconNon;
        // Child 1 of the item icon shows the count needed and child 2 the count held, as SetData
        // fills them.
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 1 ).GetComponent<DisplayNumbers2D>().EnterNumbers( 0 );
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 1 ).GetComponent<DisplayNumbers2D>().ChangeColor( Color.white );
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 2 ).GetComponent<DisplayNumbers2D>().EnterNumbers( 0 );

        m_limitBreakBtn.interactable = false;

        m_currentMaxLvDisplay.EnterNumbers( 0 );
        m_nextMaxLvDisplay.EnterNumbers( 0 );

        m_MaxLvDisplay1.EnterNumbers( 0 );
        m_MaxLvDisplay2.EnterNumbers( 0 );

        m_CurLvDisplay1.EnterNumbers( 0 );
        m_CurLvDisplay2.EnterNumbers( 0 );

        // Both image arrays must hold at least four entries, one per break level.
        for ( int i = 0; i < 4; ++i )
        {
            m_limitBreakCurImage[i].sprite = m_limitBreakOffSprite;
            m_limitBreakNextImage[i].sprite = m_limitBreakOffSprite;
        }

        m_necessalyGold.EnterNumbers( 0 );
        m_necessalyGold.ChangeColor( m_goldOKCol );

        //　所持ゴールド
        m_main.DisplayCurrentGold( true );

        m_beforeGoldDlgText.text = 0.ToString();
        m_afterGoldDlgText.text = 0.ToString();

        m_animationObj.SetActive( false );

        //spine
        if ( m_spineState1 == null )
        {
            // Once cached, later Init calls skip this block, so ChangeAnime is subscribed to
            // Complete only once; if AnimationState is still null, the next Init tries again.
            m_spineState1 = m_spineAnim1.AnimationState;
            if ( m_spineState1 != null )
            {
                m_spineState1.Complete += ChangeAnime;
            }
        }

        m_r1_item_id = 0;
        m_r2_item_id = 0;
        m_r1 = null;
        m_r2 = null;
    }

    /// <summary>
    /// Worked case: limit_break_lv 2 gives cost 150000, 3 silver and 0 gold. Holding 5 r1 items
    /// sets m_haveItem, shows 3 on the icon, and gives 5 held and 2 left in the item row.
    /// </summary>
    public void SetData()
    {
        GlobalData.UnitData unitData = m_unitMng.m_selectUnit;

        m_currentMaxLvDisplay.EnterNumbers( (ulong)GlobalData.GetUnitLvMax(unitData.limit_break_lv) );
        // The next cap is looked up for limit_break_lv + 1 even when the unit is already at 4;
        // DataUpdate clamps that case instead.
        m_nextMaxLvDisplay.EnterNumbers( (ulong)GlobalData.GetUnitLvMax(unitData.limit_break_lv + 1ul) );

        m_MaxLvDisplay1.EnterNumbers( (ulong)GlobalData.GetUnitLvMax(unitData.limit_break_lv) );
        m_MaxLvDisplay2.EnterNumbers( (ulong)GlobalData.GetUnitLvMax(unitData.limit_break_lv + 1ul) );

        ushort unitLv = GlobalData.GetUnitLv(unitData.exp);
        m_CurLvDisplay1.EnterNumbers( unitLv );
        m_CurLvDisplay2.EnterNumbers( unitLv );
       
        for ( int i = 0; i < 4; ++i )
        {
            // The current row lights limit_break_lv slots and the next row one more; at level 2
            // that is slots 0–1 and 0–2.
            m_limitBreakCurImage[i].sprite =  ( i < (int)unitData.limit_break_lv ) ? m_limitBreakOnSprite : m_limitBreakOffSprite;
            m_limitBreakNextImage[i].sprite = ( i < (int)unitData.limit_break_lv + 1 ) ? m_limitBreakOnSprite : m_limitBreakOffSprite;
        }

        // Past the end of the table the cost is 0, so a unit at level 4 counts as able to pay.
        m_cost = ( m_useMoneyArray.Length > (int)unitData.limit_break_lv ) ? m_useMoneyArray[ unitData.limit_break_lv ] : 0;

        uint gold = GlobalData.GetUserData().gold;
        m_goldOk = ( gold >= m_cost );

        m_necessalyGold.EnterNumbers( m_cost );
        m_necessalyGold.ChangeColor( ( m_goldOk ) ? m_goldOKCol : m_goldNGCol );

        GlobalData.ItemData r1 = GlobalData.GetLimitBreakItemR1();
        GlobalData.ItemData r2 = GlobalData.GetLimitBreakItemR2();
        m_r1_item_id = (r1 == null) ? (ushort)0 : r1.item_id;
        m_r2_item_id = (r2 == null) ? (ushort)0 : r2.item_id;
        m_r1 = r1;
        m_r2 = r2;

        uint r1_num = (uint)((r1 == null) ? 0 : r1.num);
        uint r2_num = (uint)((r2 == null) ? 0 : r2.num);

        // At level 4 both counts fall back to 0, which makes m_haveItem true; the button check
        // below keeps it unusable in that case.
        uint useSilver = ( m_useLimitItem.Length > (int)m_unitMng.m_selectUnit.limit_break_lv ) ? m_useLimitItem[m_unitMng.m_selectUnit.limit_break_lv].SILVER : 0;
        uint useGold = ( m_useLimitItem.Length > (int)m_unitMng.m_selectUnit.limit_break_lv ) ? m_useLimitItem[m_unitMng.m_selectUnit.limit_break_lv].GOLD : 0;

        m_haveItem = ( r1_num >= useSilver && r2_num >= useGold );

        //ボタンの状態変更
        m_limitBreakBtn.interactable = ( 4 > (int)m_unitMng.m_selectUnit.limit_break_lv );

        // A step in the table needs either silver or gold items, not both, so the icon shows
        // whichever count is non-zero; with both at 0 it takes the gold branch.
        uint itemNum = (useSilver > 0) ? useSilver : useGold;
        m_limitItemIcon.sprite = ( useSilver > 0 ) ? GlobalData.GetItemIconSprite( 35 ) : GlobalData.GetItemIconSprite( 36 );
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 1 ).GetComponent<DisplayNumbers2D>().EnterNumbers( itemNum );
        // Red when either item count falls short, the same test as m_haveItem.
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 1 ).GetComponent<DisplayNumbers2D>().ChangeColor( ( r1_num >= useSilver && r2_num >= useGold ) ? Color.white : Color.red );
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 2 ).GetComponent<DisplayNumbers2D>().EnterNumbers( (useSilver > 0) ? r1_num : r2_num );

        m_beforeGoldDlgText.text = GlobalData.GetUserGoldString( gold );
        m_afterGoldDlgText.text = GlobalData.GetUserGoldString( gold - m_cost );

        // Only child 0 of m_blueBackParent is shown; it gets the needed item's icon, the count
        // held (child 1) and the count left after the break (child 2).
        for ( int i = 0; i < m_blueBackParent.transform.childCount; i++ )
        {
            GameObjectEx.GetChild( m_blueBackParent, i ).SetActive( i == 0 );

            if ( GameObjectEx.GetChild( m_blueBackParent, i ).activeSelf )
            {
                ushort iconItemId = 0;
                uint iconCount = 0;
                uint iconMaterialCount = 0;
                if ( useSilver > 0 )
                {
                    iconItemId = ( r1 == null ) ? (ushort)0 : r1.item_id;
                    iconCount = r1_num;
                    iconMaterialCount = useSilver;
                }
                else
                {
                    iconItemId = ( r2 == null ) ? (ushort)0 : r2.item_id;
                    iconCount = r2_num;
                    iconMaterialCount = useGold;
                }

                GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 0 ).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite( iconItemId );
                // Falls back to m_limitIconNon when no sprite is found for the id.
                if ( GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 0 ).GetComponent<Image>().sprite == null )
                {
                    GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 0 ).GetComponent<Image>().sprite = m_limitIconNon;
                }

                GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 1 ).GetComponent<Text>().text = iconCount.ToString();
                GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 2 ).GetComponent<Text>().text = ( iconCount - iconMaterialCount ).ToString();
            }
        }
    }

    /// <summary>
    /// Previews the cap reached by feeding material units: each material adds its own
    /// limit_break_lv + 1 to the selected unit's level, capped at 4. A unit at 1 with materials at
    /// 0 and 1 gives 1 + 1 + 2 = 4. Only m_nextMaxLvDisplay changes; cost and flags stay as SetData
    /// left them.
    /// </summary>
    public void SelectMaterial()
    {
        List<GlobalData.UnitData> materialList = m_unitMng.m_remodelMain.GetMaterialUnitList();
        ulong nextLv = m_unitMng.m_selectUnit.limit_break_lv;
        for ( int i = 0; i < materialList.Count; ++i )
        {
            nextLv += materialList[i].limit_break_lv + 1;
        }

        if ( nextLv > 4 )
        {
            nextLv = 4;
        }
        m_nextMaxLvDisplay.EnterNumbers( (ulong)GlobalData.GetUnitLvMax( nextLv ) );
    }

    /// <summary>
    /// Uses the flags from the last SetData or DataUpdate. Missing items take priority over missing
    /// gold, so a player short of both sees the item-shortage dialog.
    /// </summary>
    public void ClickLimitBreakBtn()
    {
        //強化可能
        if ( m_goldOk == true && m_haveItem == true )
        {
            m_confirmationDlg.SetActive( true );
        }
        //足りない素材がある
        else if ( m_haveItem == false )
        {
            m_main.DisplayShortnessItemDlg( true );
        }
        //ゴールド不足
        else
        {
            uint gold = GlobalData.GetUserData().gold;
            // Passes the shortfall; with m_cost 150000 and 120000 held, that is 30000. This branch
            // means m_goldOk was false at the last refresh.
            m_main.DisplayGoldBuyDlg( m_cost - gold, this.gameObject );
        }
    }

    //リミットブレイクを実行
    public void LimitBreak()
    {
        // リザルトダイアログ表示
        ResulDlgUpdate();

        // ResulDlgUpdate has already raised limit_break_lv by one on the shared unit data, so lv -
        // 1 is the level before the break, the same index SetData used for the counts shown.
        // Reading the counts before that call would need the plain level instead.
        uint itemNum = m_useLimitItem[m_unitMng.m_selectUnit.limit_break_lv - 1].SILVER;
        uint itemNumG = m_useLimitItem[m_unitMng.m_selectUnit.limit_break_lv - 1].GOLD;

		// BIソース追加（ユニット上限解放開始ログ）
		string strEvt = "UnitMaxLevelRaise";
		// NewMaxLevel comes from LEVEL_CAPS at the new level; a break from 0 logs 45.
		Dictionary<string, object> dicPrm = new Dictionary<string, object>() {
				{ "UnitName", m_unitMng.m_selectUnit.name },
				{ "UnitRare", m_unitMng.m_selectUnit.rare },
				{ "NewMaxLevel", LEVEL_CAPS[ m_unitMng.m_selectUnit.limit_break_lv ] },
				{ "Silver", itemNum },
				{ "GoldItem", itemNumG },
				{ "GoldCurrency", m_cost },
			};
		EventLog.Log( strEvt, dicPrm );

        // The cost, item ids and item data here are the ones stored by the last SetData or
        // DataUpdate.
        m_unitMng.m_remodelMain.LimitBreak( m_unitMng.m_selectUnit.pcard_id
                                            , itemNum, itemNumG
                                            , m_cost
                                            , m_r1_item_id, m_r2_item_id
                                            , m_r1, m_r2
                                            , m_resultDlg, this );

        // Charges m_cost against the locally held gold right after the request and redraws the
        // gold display.
        uint gold = GlobalData.GetUserData().gold;
        GlobalData.UpdateUserGold( gold - m_cost );
        m_main.DisplayCurrentGold( true );
    }

    //強化後のユニットデータで更新する
    public void DataUpdate()
    {
        // Replaces the selection with the global list entry that has the same pcard_id; if none
        // matches, the selection keeps the level ResulDlgUpdate raised. The rest recomputes what
        // SetData does.
        List<GlobalData.UnitData> list = GlobalData.GetUnitListData();
        for ( int i = 0; i < list.Count; ++i )
        {
            if ( m_unitMng.m_selectUnit.pcard_id == list[i].pcard_id )
            {
                m_unitMng.m_selectUnit = list[i];
                break;
            }
        }

        m_currentMaxLvDisplay.EnterNumbers( (ulong)GlobalData.GetUnitLvMax( m_unitMng.m_selectUnit.limit_break_lv ) );
        m_MaxLvDisplay1.EnterNumbers( (ulong)GlobalData.GetUnitLvMax( m_unitMng.m_selectUnit.limit_break_lv ) );

        // Unlike SetData, clamps the next-cap display at level 4, so a fully broken unit shows the
        // same cap twice.
        if ( (int)m_unitMng.m_selectUnit.limit_break_lv >= 4 )
        {
            m_nextMaxLvDisplay.EnterNumbers( (ulong)GlobalData.GetUnitLvMax( m_unitMng.m_selectUnit.limit_break_lv ) );
            m_MaxLvDisplay2.EnterNumbers( (ulong)GlobalData.GetUnitLvMax( m_unitMng.m_selectUnit.limit_break_lv ) );
        }
        else
        {
            m_nextMaxLvDisplay.EnterNumbers( (ulong)GlobalData.GetUnitLvMax( m_unitMng.m_selectUnit.limit_break_lv + 1ul ) );
            m_MaxLvDisplay2.EnterNumbers( (ulong)GlobalData.GetUnitLvMax( m_unitMng.m_selectUnit.limit_break_lv + 1ul ) );
        }

        // Overwritten below by the level check, which gives the same result as in SetData.
        m_limitBreakBtn.interactable = false;

        ushort unitLv = GlobalData.GetUnitLv(m_unitMng.m_selectUnit.exp);
        m_CurLvDisplay1.EnterNumbers( unitLv );
        m_CurLvDisplay2.EnterNumbers( unitLv );

        for ( int i = 0; i < 4; ++i )
        {
            m_limitBreakCurImage[i].sprite = ( i < (int)m_unitMng.m_selectUnit.limit_break_lv ) ? m_limitBreakOnSprite : m_limitBreakOffSprite;
            m_limitBreakNextImage[i].sprite = ( i < (int)m_unitMng.m_selectUnit.limit_break_lv + 1 ) ? m_limitBreakOnSprite : m_limitBreakOffSprite;
        }

        m_cost = ( m_useMoneyArray.Length > (int)m_unitMng.m_selectUnit.limit_break_lv ) ? m_useMoneyArray[ m_unitMng.m_selectUnit.limit_break_lv ] : 0;

        uint gold = GlobalData.GetUserData().gold;
        m_goldOk = ( gold >= m_cost );

        // Required gold shows 0 at level 4; m_cost is already 0 there since the cost table has
        // four entries.
        m_necessalyGold.EnterNumbers( ( (int)m_unitMng.m_selectUnit.limit_break_lv >= 4 ) ? 0 : m_cost );
        m_necessalyGold.ChangeColor( ( m_goldOk ) ? m_goldOKCol : m_goldNGCol );

        GlobalData.ItemData r1 = GlobalData.GetLimitBreakItemR1();
        GlobalData.ItemData r2 = GlobalData.GetLimitBreakItemR2();
        m_r1_item_id = ( r1 == null ) ? (ushort)0 : r1.item_id;
        m_r2_item_id = ( r2 == null ) ? (ushort)0 : r2.item_id;
        m_r1 = r1;
        m_r2 = r2;

        uint r1_num = (uint)((r1 == null) ? 0 : r1.num);
        uint r2_num = (uint)((r2 == null) ? 0 : r2.num);

        uint useSilver = ( m_useLimitItem.Length > (int)m_unitMng.m_selectUnit.limit_break_lv ) ? m_useLimitItem[m_unitMng.m_selectUnit.limit_break_lv].SILVER : 0;
        uint useGold = ( m_useLimitItem.Length > (int)m_unitMng.m_selectUnit.limit_break_lv ) ? m_useLimitItem[m_unitMng.m_selectUnit.limit_break_lv].GOLD : 0;

        m_haveItem = ( r1_num >= useSilver && r2_num >= useGold );

        //ボタンの状態変更
        m_limitBreakBtn.interactable = ( 4 > (int)m_unitMng.m_selectUnit.limit_break_lv );

        uint itemNum = (useSilver > 0) ? useSilver : useGold;
        m_limitItemIcon.sprite = ( useSilver > 0 ) ? GlobalData.GetItemIconSprite( 35 ) : GlobalData.GetItemIconSprite( 36 );
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 1 ).GetComponent<DisplayNumbers2D>().EnterNumbers( itemNum );
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 1 ).GetComponent<DisplayNumbers2D>().ChangeColor( ( r1_num >= useSilver && r2_num >= useGold ) ? Color.white : Color.red );
        GameObjectEx.GetChild( m_limitItemIcon.gameObject, 2 ).GetComponent<DisplayNumbers2D>().EnterNumbers( (useSilver > 0) ? r1_num : r2_num );

        // Plain numbers here, where SetData formats them through GetUserGoldString.
        m_beforeGoldDlgText.text = gold.ToString();
        m_afterGoldDlgText.text = ( gold - m_cost ).ToString();

        for ( int i = 0; i < m_blueBackParent.transform.childCount; i++ )
        {
            GameObjectEx.GetChild( m_blueBackParent, i ).SetActive( i == 0 );

            if ( GameObjectEx.GetChild( m_blueBackParent, i ).activeSelf )
            {
                ushort iconItemId = 0;
                uint iconCount = 0;
                uint iconMaterialCount = 0;
                if ( useSilver > 0 )
                {
                    iconItemId = ( r1 == null ) ? (ushort)0 : r1.item_id;
                    iconCount = r1_num;
                    iconMaterialCount = useSilver;
                }
                else
                {
                    iconItemId = ( r2 == null ) ? (ushort)0 : r2.item_id;
                    iconCount = r2_num;
                    iconMaterialCount = useGold;
                }

                GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 0 ).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite( iconItemId );
                if ( GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 0 ).GetComponent<Image>().sprite == null )
                {
                    GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 0 ).GetComponent<Image>().sprite = m_limitIconNon;
                }

                GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 1 ).GetComponent<Text>().text = iconCount.ToString();
                GameObjectEx.GetChild( GameObjectEx.GetChild( m_blueBackParent, i ), 2 ).GetComponent<Text>().text = ( iconCount - iconMaterialCount ).ToString();
            }
        }
    }

    /// <summary>
    /// Shows the animation object and plays SPAIN_ANIME_NAME1 once on track 0; ChangeAnime takes
    /// over when it completes.
    /// </summary>
    public void StartAnime()
    {
        m_animationObj.SetActive( true );

        if ( m_spineState1 != null )
        {
            m_spineState1.SetAnimation( 0, SPAIN_ANIME_NAME1, false );
        }
    }

    /// <summary>
    /// Subscribed to Complete in Init; ignores the entry it is given and sets SPAIN_ANIME_NAME2
    /// looping on track 0.
    /// </summary>
    private void ChangeAnime( TrackEntry trackIndex )
    {
        if ( m_spineState1 != null )
        {
            m_spineState1.SetAnimation( 0, SPAIN_ANIME_NAME2, true );
        }
    }

    /// <summary>
    /// Hides the object only; the Spine state keeps whatever animation is set.
    /// </summary>
    public void EndAnime()
    {
        m_animationObj.SetActive( false );
    }

    public void ClearUnit()
    {
        // Reopens the limit-break menu through RemodelMain.
        m_main.OpenMenu( RemodelMenuMng.MENU_TYPE.UNIT_LIMIT_BREAK );
    }

    //リザルトダイアログのデータを更新する
    private void ResulDlgUpdate()
    {
        // ユーザーに表示しているターゲットのリミットブレイク回数を更新
        GlobalData.UnitData unitData = m_unitMng.m_selectUnit;
        // UnitData is a reference type, so this raises the level on m_unitMng.m_selectUnit itself;
        // LimitBreak depends on this when it indexes with lv - 1.
        unitData.limit_break_lv++;

        // リザルトダイアログ表示
        // ユニットアイコン表示
        m_resultUnitIcon.SetData( unitData, UnitIcon.INFO_TYPE.NORMAL, false, false );

        // 次の上限Lvはリミットブレイク後のLv
        ushort unitLv = GlobalData.GetUnitLv( unitData.exp );
        // A break raises only the cap, so the previous and next level show the same value.
        m_resultPrevLv.EnterNumbers( unitLv );
        m_resultNextLv.EnterNumbers( unitLv );

        // Caps before and after use lv - 1 and lv after the increment; for a break from 1, those
        // are caps for 1 and 2.
        ulong prevMax = (ulong)GlobalData.GetUnitLvMax( unitData.limit_break_lv - 1ul );
        m_resultPrevMaxLv.EnterNumbers( prevMax );

        ulong nextMax = (ulong)GlobalData.GetUnitLvMax( unitData.limit_break_lv );
        m_resultNextMaxLv.EnterNumbers( nextMax );
    }
}
