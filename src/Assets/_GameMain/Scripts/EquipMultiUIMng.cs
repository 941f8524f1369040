/*
 * Drives the shared panel behind the core install, drilling, sale and disassembly sub-screens.
 * OpenUI first calls Init, which hides every area and resets each sub-manager. It then turns on
 * only the areas, manager and title sprite for the requested mode. The mode is kept in m_state,
 * which ClickReturnBtn uses to decide whether the sub-screen may close and which other components
 * read through State.
 */
using UnityEngine;

using UnityEngine.UI;

public class EquipMultiUIMng : MonoBehaviour
{
    /// <summary>
    /// 装備画面状態
    /// </summary>
	public enum STATE
	{
		NONE = 0,
		CHANGE,
		SALE,
		DRILLING,
		DISASSEMBLY,
	}
	
	/// <summary>
	/// NONE after Init; assigned only by OpenUI.
	/// </summary>
	private STATE m_state;
	
	public STATE State { get{ return m_state; } }
	
    /// <summary>
    /// 成長ボタンコア一覧エリア
    /// </summary>
	public GameObject m_rightObj;
    /// <summary>
    /// 売却ボタン一覧エリア
    /// </summary>
    public GameObject m_rightObj2;
    /// <summary>
    /// 編成ボタン装着コア一覧エリア
    /// </summary>
    public GameObject m_leftObj;
    /// <summary>
    /// 解析ボタン選択装備状態表示エリア
    /// </summary>
    public GameObject m_disassemblyObj;
    /// <summary>
    /// 売却ボタン選択装備状態表示エリア
    /// </summary>
    public GameObject m_saleObj;
    /// <summary>
    /// 成長ボタン所持ゴールド表示エリア
    /// </summary>
    public GameObject m_goldBg;
	
    /// <summary>
    /// フォント黄数値
    /// </summary>
	public Sprite[] m_numYellow;
    /// <summary>
    /// フォント灰数値
    /// </summary>
    public Sprite[] m_numSilver;
    /// <summary>
    /// 素材容量画像
    /// </summary>
    public Sprite[] m_statusSprite;
	
    /// <summary>
    /// 編成ボタン管理
    /// </summary>
	public EquipSetMng m_equipSetMng;
    /// <summary>
    /// 売却ボタン管理
    /// </summary>
	public EquipSaleMng m_equipSaleMng;
    /// <summary>
    /// 成長ボタン管理
    /// </summary>
	public EquipDrillingMng m_equipDrillingMng;
    /// <summary>
    /// 解析ボタン管理
    /// </summary>
	public EquipDisassemblyMng m_equipDisassemblyMng;
    /// <summary>
    /// 装備一覧
    /// </summary>
	public EquipLeftObjMng m_equipLeftObjMng;
    /// <summary>
    /// 所持ゴールド表示
    /// </summary>
	public EquipGoldMng m_equipGoldMng;
	
    /// <summary>
    /// タイトル画像
    /// </summary>
	public Image m_Title; //タイトル画像
	/// <summary>
	/// Indexed by mode: 0 for CHANGE, 1 for DRILLING, 2 for DISASSEMBLY and 3 for SALE, so at least
	/// four sprites are required.
	/// </summary>
	public Sprite[] m_TitleImgs; //タイトル画像	

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
	
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
    	// Children are hidden too, because OpenUI enables only the child for its mode: children 0
    	// to 2 of m_rightObj and 0 to 1 of m_rightObj2.
    	m_rightObj.SetActive(false);
    	m_rightObj.GetChild(0).SetActive(false);
    	m_rightObj.GetChild(1).SetActive(false);
    	m_rightObj.GetChild(2).SetActive(false);
    	
    	m_rightObj2.SetActive(false);
    	m_rightObj2.GetChild(0).SetActive(false);
    	m_rightObj2.GetChild(1).SetActive(false);
    	
    	m_leftObj.SetActive(false);
    	m_disassemblyObj.SetActive(false);
    	m_saleObj.SetActive(false);
    	m_goldBg.SetActive(false);
    	
		m_equipSetMng.Init();
		m_equipLeftObjMng.Init();
    	m_equipSaleMng.Init();
    	m_equipDrillingMng.Init();
    	m_equipDisassemblyMng.Init();
    	m_equipGoldMng.Init();
    	
    	m_state = STATE.NONE;
    }
    /// <summary>
    /// コア一覧オープン
    /// </summary>
    /// <param name="state">装備画面状態</param>
    public void OpenUI(STATE state)
    {
    	Init();
    	
    	// Set after Init, which resets it to NONE. For NONE every area stays hidden and the title
    	// sprite is left unchanged.
    	m_state = state;
    	
    	switch(state)
    	{
    	case STATE.CHANGE:
	    	m_rightObj.SetActive(true);
	    	m_rightObj.GetChild(0).SetActive(true);
	    	m_leftObj.SetActive(true);
	    	
	    	m_equipSetMng.OpenUI();
            m_Title.sprite = m_TitleImgs[0]; //タイトル文字画像
    		break;
    		
    	case STATE.SALE:
	    	m_saleObj.SetActive(true);
	    	m_rightObj2.SetActive(true);
	    	m_rightObj2.GetChild(0).SetActive(true);
	    	
	    	m_equipSaleMng.OpenUI();
            m_Title.sprite = m_TitleImgs[3]; //タイトル文字画像
            break;
    		
    	// Drilling uses the same right child and left area as CHANGE, and adds the gold display,
    	// which SetData fills.
    	case STATE.DRILLING:
	    	m_rightObj.SetActive(true);
	    	m_rightObj.GetChild(0).SetActive(true);
	    	m_leftObj.SetActive(true);
	    	
	    	m_equipDrillingMng.OpenUI();
	    	m_goldBg.SetActive(true);
	    	m_equipGoldMng.SetData();
            m_Title.sprite = m_TitleImgs[1]; //タイトル文字画像
    		break;
    		
    	// Sale and disassembly share m_rightObj2 but show different children: child 0 for sale and
    	// child 1 for disassembly.
    	case STATE.DISASSEMBLY:
	    	m_disassemblyObj.SetActive(true);
	    	m_rightObj2.SetActive(true);
	    	m_rightObj2.GetChild(1).SetActive(true);
	    	
	    	m_equipDisassemblyMng.OpenUI();
            m_Title.sprite = m_TitleImgs[2]; //タイトル文字画像
    		break;
    	}
    }
	
	/// <summary>
	/// Returns true when the caller may return to the menu. Sale and disassembly always allow it,
	/// CHANGE and DRILLING defer to their managers, and NONE gives false.
	/// </summary>
	public bool ClickReturnBtn()
	{
		switch(m_state)
		{
		case STATE.CHANGE:
			return m_equipSetMng.ClickReturnBtn();
			
		case STATE.SALE:
			return true;
			
		case STATE.DISASSEMBLY:
			return true;
			
		case STATE.DRILLING:
			return m_equipDrillingMng.ClickReturnBtn();
		}
		
		return false;
	}
}
