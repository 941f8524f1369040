/*
 * Drives the equipment analysis screen: a row of EquipAnalyzeSlot components, each in OPEN,
 * ANALYZE or ANALYZED state, plus dialogs for starting, speeding up and collecting an analysis.
 * Every server reply that carries slot data refreshes all slots by index from the returned array.
 * Slots call back into OpenItemDlg, OpenFastDlg or SendAnalyzeComplete depending on their state.
 * m_selectSlot is set when a flow begins and read later by StartAnalyze and FastAnalyze, and the
 * fast dialog's buttons only set the two public flags that FastAnalyze polls.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class EquipAnalyzeMng : MonoBehaviour
{
    public delegate void FastTicketHandler();
    /// <summary>
    /// Raised after a fast analysis ticket is used up so other UI can refresh its ticket count;
    /// checked for null before invoking.
    /// </summary>
    public static FastTicketHandler OnFastTicketUpdate;		// 高速鑑定券の枚数が変わった際

	#region パブリック変数

	/// <summary>
	/// 装備メインクラス
	/// </summary>
	public EquipMain m_equipMain;

	/// <summary>
	/// 装備クラス.
	/// </summary>
	public EquipData m_equipData;

	/// <summary>
	/// 鑑定スロットデータ
	/// </summary>
	public EquipAnalyzeSlot[] m_analyzeSlot;

	/// <summary>
	/// 選択中の鑑定スロット
	/// </summary>
	private int									m_selectSlot;

	/// <summary>
	/// 高速鑑定ダイアログ
	/// </summary>
	public GameObject m_fastAnalyzeDlg;

	/// <summary>
	/// 鑑定券の枚数
	/// </summary>
	public UnityEngine.UI.Text m_preFastTicketCountText;
    /// <summary>
    /// Shows the ticket count after one is spent, never below 0.
    /// </summary>
    public UnityEngine.UI.Text m_postFastTicketCountText;

    /// <summary>
	/// 高速鑑定ボタン
	/// </summary>
	public UnityEngine.UI.Button m_fastAnalyzeBtn;

    /// <summary>
	/// 鑑定完了ダイアログ
	/// </summary>
	public GameObject m_analyzeCompleteDlg;

	// 完了ダイアログの具
	public EquipListIcon m_completeEquipIcon;
    public Text m_equipNameText;
	public Text m_completeInfoText;
	public GameObject m_completeMainStatusObj;
	public GameObject m_completeSubStatusObj1;
	public GameObject m_completeSubStatusObj2;
	public GameObject m_completeSubStatusObj3;

    /// <summary>
    /// Supplies status sprites; the switch in SendAnalyzeComplete takes index 0 for HP, 1 for ATK,
    /// 2 for DEF and 3 for SPEED.
    /// </summary>
    public EquipMultiUIMng m_equipMultiUIMng;

	// 鑑定状態を表すステート
	public enum STATE
	{
		/// <summary>
		/// The numeric values of these states also index EquipAnalyzeSlot.m_actSprite, so their
		/// order matters.
		/// </summary>
		OPEN,
		ANALYZE,
		ANALYZED,
	}

	// 鑑定データ
	public struct EquipAnalyzeData
	{
		public STATE					state;
		/// <summary>
		/// Seconds left until the analysis completes; the slot adds it to Time.realtimeSinceStartup
		/// to get its local completion time.
		/// </summary>
		public uint						analyze_count;
		public byte						rare;
		public GlobalData.EQUIP_TYPE	type;
	}

	// サーバー返信データ
	public struct EquipAnalyzeGroupData
	{
		/// <summary>
		/// Read by slot index, so it needs at least as many entries as m_analyzeSlot.
		/// </summary>
		public	EquipAnalyzeData[]		equip_analyze_data;
	}

	// 鑑定完了後の返信データ
	public struct CompleteAnalyzeServerReplyData
	{
		public GlobalData.EquipItemData					equip_item_data;
		public EquipAnalyzeData[]	                    equip_analyze_data;
    }

    #endregion

    private	void Start ()
	{
	}

	private	void	Update ()
	{

	}

	/// <summary>
	/// Resets and hides every slot, clears the selected slot to -1 and closes both dialogs.
	/// </summary>
	public	void	Init ()
	{
		if (m_analyzeSlot != null) {
			for (int i = 0; i < m_analyzeSlot.Length; i++) {
				m_analyzeSlot [i].Init (this, i);
				m_analyzeSlot [i].transform.gameObject.SetActive (false);
			}
		}
		m_selectSlot = -1;
		m_fastAnalyzeDlg.SetActive(false);
        m_analyzeCompleteDlg.SetActive(false);
    }

	//==================================
	//  処理関数
	//==================================
	/// <summary>
	/// 鑑定画面を開く.
	/// </summary>
	public	void	OpenAnalyzeUI()
	{
		StartCoroutine(GetAnalyzeData());
	}

	/// <summary>
	/// 鑑定データを取得.
	/// </summary>
	public	IEnumerator GetAnalyzeData()
	{
		LoadWaitDlgManager.LoadStart();			//ローディング開始

		// Slots are reset and hidden before the request, so they stay hidden when the reply
		// carries no slot data.
		if (m_analyzeSlot != null) {
			for (int i = 0; i < m_analyzeSlot.Length; i++) 
			{
				m_analyzeSlot [i].Init (this, i);
				m_analyzeSlot [i].transform.gameObject.SetActive (false);
			}
		}

		var serverTask = ServerData.GetAnalyzeData();
		yield return serverTask;

		// When an error is reported the coroutine ends here and the slots stay hidden.
		if (ErrorDialogManager.IsReturn())
		    yield break;

        if ( serverTask.Current is EquipAnalyzeGroupData )
		{
			EquipAnalyzeGroupData analyzeGroupData = (EquipAnalyzeGroupData)serverTask.Current;
			if (analyzeGroupData.equip_analyze_data != null) {
				for (int i = 0; i < m_analyzeSlot.Length; i++) {
					m_analyzeSlot [i].transform.gameObject.SetActive (true);
					m_analyzeSlot [i].SetData (analyzeGroupData.equip_analyze_data [i]);
				}
			}
		}

		LoadWaitDlgManager.LoadEnd();			//ローディング終了
	}

	/// <summary>
	/// 鑑定完了実行
	/// </summary>
	public	IEnumerator SendAnalyzeComplete( int	slotNo )
	{
	    // エレメント所持数が上限を超えていたら処理を止める
		if (GlobalData.GetEquipCount() >= GlobalData.GetEquipMax())
		{
		    yield return MessageDlg.ViewMessage("装備コアの所持数が上限に達していますので整理してから受け取ってください。");
			yield break;
		}

		m_selectSlot = slotNo;

		LoadWaitDlgManager.LoadStart();			//ローディング開始

		var serverTask = ServerData.SendCompleteAnalyze( slotNo );
		yield return serverTask;

		if (ErrorDialogManager.IsReturn())
            yield break;

        LoadWaitDlgManager.LoadEnd();			//ローディング終了

		if ( serverTask.Current is CompleteAnalyzeServerReplyData )
		{
			var data = (CompleteAnalyzeServerReplyData)serverTask.Current;

			// GA
			string eventName = "CompletedItemCreation";
			
			Dictionary<string, object> json = new Dictionary<string,object>();
			json.Add("Name", data.equip_item_data.name);
			json.Add("Rare", data.equip_item_data.rare);
			json.Add("Type", data.equip_item_data.type);
			json.Add("Shape", data.equip_item_data.shape);

			EventLog.Log(eventName, json);
			
			if (data.equip_analyze_data != null) {
				for (int i = 0; i < m_analyzeSlot.Length; i++) {
					m_analyzeSlot [i].transform.gameObject.SetActive (true);
					m_analyzeSlot [i].SetData (data.equip_analyze_data [i]);
				}
			}

			if(data.equip_item_data != null)
			{
				GlobalData.UpdateEquipData( data.equip_item_data );
			}

			// 鑑定完了ダイアログの設定
			Sprite statusSprite = null;
			// Maps the equipment type to the main status sprite and status kind; any other type
			// leaves a null sprite and NONE.
			GlobalData.EQUIP_STATUS type = GlobalData.EQUIP_STATUS.NONE;
			switch ( data.equip_item_data.type )
			{
			case GlobalData.EQUIP_TYPE.ATK:
				statusSprite	= m_equipMultiUIMng.m_statusSprite[1];
				type			= GlobalData.EQUIP_STATUS.ATK;
				break;
			case GlobalData.EQUIP_TYPE.GUARD:
				statusSprite	= m_equipMultiUIMng.m_statusSprite[2];
				type			= GlobalData.EQUIP_STATUS.DEF;
				break;
			case GlobalData.EQUIP_TYPE.BOOST:
				statusSprite	= m_equipMultiUIMng.m_statusSprite[3];
				type			= GlobalData.EQUIP_STATUS.SPEED;
				break;
			case GlobalData.EQUIP_TYPE.LIFE:
				statusSprite	= m_equipMultiUIMng.m_statusSprite[0];
				type			= GlobalData.EQUIP_STATUS.HP;
				break;
			}

			m_analyzeCompleteDlg.SetActive(true);
			m_completeEquipIcon.Init();
			m_completeEquipIcon.SetData( data.equip_item_data, false, true, false, false );
            m_equipNameText.text = data.equip_item_data.name;
            m_completeInfoText.text = data.equip_item_data.name + "の鑑定が完了しました。";
			m_completeMainStatusObj.GetComponent<Image>().sprite = statusSprite;
			// Writes the main status string, built from status and limit_break_lv, into the text
			// two levels under the main status object.
			m_completeMainStatusObj.GetChild( 0 ).GetChild( 0 ).GetComponent<Text>().text = GlobalData.GetEquipLvStatusStr( data.equip_item_data.status, data.equip_item_data.limit_break_lv, true, type );

			// Each sub-status row is shown only when its bonus value is nonzero.
			m_completeSubStatusObj1.SetActive( data.equip_item_data.bonus0!=0 );
			m_completeSubStatusObj2.SetActive( data.equip_item_data.bonus1!=0 );
			m_completeSubStatusObj3.SetActive( data.equip_item_data.bonus2!=0 );

			GlobalData.EquipBonusData bonus = GlobalData.GetEquipBonusData( data.equip_item_data.bonus_id );
			if ( bonus != null )
			{
				// Bonus status values are 1-based sprite indices: status 1 uses m_statusSprite[0].
				m_completeSubStatusObj1.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonus.status0-1];
				m_completeSubStatusObj2.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonus.status1-1];
				m_completeSubStatusObj3.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonus.status2-1];

				if (m_completeSubStatusObj1.activeSelf) {
					m_completeSubStatusObj1.GetChild( 0 ).GetChild( 0 ).GetComponent<Text>().text = GlobalData.GetEquipLvStatusStr( bonus.status0_param, data.equip_item_data.bonus0, false, bonus.status0 );
				}
				if (m_completeSubStatusObj2.activeSelf) {
					m_completeSubStatusObj2.GetChild( 0 ).GetChild( 0 ).GetComponent<Text>().text = GlobalData.GetEquipLvStatusStr( bonus.status1_param, data.equip_item_data.bonus1, false, bonus.status1 );
				}
				if (m_completeSubStatusObj3.activeSelf) {
					m_completeSubStatusObj3.GetChild( 0 ).GetChild( 0 ).GetComponent<Text>().text = GlobalData.GetEquipLvStatusStr( bonus.status2_param, data.equip_item_data.bonus2, false, bonus.status2 );
				}
			}

			// The coroutine waits until the completion dialog is closed, so anything yielding on
			// it waits for the player.
			while( m_analyzeCompleteDlg.activeInHierarchy )
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// 高速鑑定ボタンを押した時にダイアログを開く
	/// 引数には鑑定スロットのNoを渡す
	/// </summary>
	public void	OpenFastDlg( int slotNo, float completionTime )
	{
		// completionTime is the slot's completion moment on the Time.realtimeSinceStartup clock.
		m_selectSlot = slotNo;

		StartCoroutine(FastAnalyze(completionTime));
	}
	
	/// <summary>
	/// 鑑定ボタンを押した時の鑑定エレメント権の使用を促す
	/// 引数には鑑定スロットのNoを渡す
	/// </summary>
	public void OpenItemDlg( int slotNo )
	{
		// 選択スロットインデックスを保存
        if ( GlobalData.IsElementPossession() == true)
        {
            m_selectSlot = slotNo;

            StartCoroutine(WaitElementSelect());
        }
        else
		{
            StartCoroutine(MessageDlg.ViewMessage("鑑定できるエレメントがありません"));
        }
	}

	/// <summary>
	/// 鑑定券を使いいま鑑定する
	/// </summary>
	/// <returns>The analyze.</returns>
	public IEnumerator FastAnalyze( float completionTime )
	{
		m_fastAnalyzeDlg.SetActive(true);
        // Before and after ticket counts: 3 tickets show "3" and "2", while 0 shows "0" and "0"
        // and the use button is disabled.
        m_preFastTicketCountText.text = GlobalData.GetItemCount((uint)GlobalData.Item_ID.EQUIP_FAST_ANALYZE_TICKET).ToString();
        var postCount = (int)GlobalData.GetItemCount((uint)GlobalData.Item_ID.EQUIP_FAST_ANALYZE_TICKET) - 1;
        if (postCount < 0)
            postCount = 0;
        m_postFastTicketCountText.text = postCount.ToString();
        m_fastAnalyzeBtn.interactable = (GlobalData.GetItemCount((uint)GlobalData.Item_ID.EQUIP_FAST_ANALYZE_TICKET) == 0) ?  false : true;

		// Both flags are cleared before waiting; ClickFastAnalyze and CanselFastAnalyze set them
		// from the dialog buttons.
		m_isCanselFastAnalyze = false;
		m_isUseFastAnalyze = false;
		while( ! m_isCanselFastAnalyze && ! m_isUseFastAnalyze )
		{
			// If the analysis finishes on its own while the dialog is open, the dialog closes and
			// no request is sent.
			if ( completionTime <= Time.realtimeSinceStartup )
			{
				m_fastAnalyzeDlg.SetActive(false);
				yield break;
			}
			yield return null;
		}
		m_fastAnalyzeDlg.SetActive(false);

		if ( m_isUseFastAnalyze )
		{
			LoadWaitDlgManager.LoadStart();			//ローディング開始

			var serverTask = ServerData.SendFastAnalyze( m_selectSlot );
			yield return serverTask;

			if (ErrorDialogManager.IsReturn())
				yield break;

			if ( serverTask.Current is EquipAnalyzeGroupData )
			{
				EquipAnalyzeGroupData analyzeGroupData = (EquipAnalyzeGroupData)serverTask.Current;
				if (analyzeGroupData.equip_analyze_data != null) {
					// A ticket is removed from the local count only after a reply carrying slot
					// data.
					GlobalData.UseItem( 7, 1 );		// 鑑定券( ID7 )を１枚つかう
                    if (OnFastTicketUpdate != null)		// UI更新
                        OnFastTicketUpdate();

					for (int i = 0; i < m_analyzeSlot.Length; i++) {
						m_analyzeSlot [i].transform.gameObject.SetActive (true);
						m_analyzeSlot [i].SetData (analyzeGroupData.equip_analyze_data [i]);
					}

					// GA
					string eventName = "ItemCreationTicketUsed";
					
					Dictionary<string, object> json = new Dictionary<string,object>();
					// TimeLeft is the seconds remaining when logged; type and rarity come from the
					// selected slot after SetData refreshed it.
					json.Add("TimeLeft", completionTime - Time.realtimeSinceStartup);
					json.Add("ItemType", m_analyzeSlot[m_selectSlot].m_analyzeData.type);
					json.Add("ItemRare", m_analyzeSlot[m_selectSlot].m_analyzeData.rare);
					
					EventLog.Log(eventName, json);
				}
			}

			LoadWaitDlgManager.LoadEnd();			//ローディング終了
		}
	}

	/// <summary>
	/// エレメント選択待ち
	/// </summary>
	/// <returns>The element select.</returns>
	public	IEnumerator	WaitElementSelect()
	{
			//所持しているエレメントを表示
			EquipListDlgManager.OpenElementDlg ();

			//エレメントの選択が入るまで待つ
			while ( EquipListDlgManager.SelectItemId==0 && EquipListDlgManager.IsDlgOpen ) 
			{
				// Waits until an element is chosen or the element list closes.
				yield return null;
			}

			ushort select_id = EquipListDlgManager.SelectItemId;
			// A SelectItemId of 0 means the list closed without a choice, so it goes straight to
			// closing the list.
			if ( select_id > 0 )
			{
				//ダイアログを表示
				GlobalData.ItemData item = GlobalData.GetItemData ((ushort)select_id);
				ConfirmationDlg.OpenConfirmationDlg (item.name + "を鑑定します。\nよろしいですか？");

				//選択完了か、選択キャンセルが選ばれるまで待つ
				while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
				{
					yield return null;
				}

				if (ConfirmationDlg.IsComplete)
				{
					// エレメントで鑑定開始
					yield return StartAnalyze ( select_id );

					//ダイアログを閉じる
					ConfirmationDlg.CloseConfirmationDlg ();
				}
				else if (ConfirmationDlg.IsCancel)
				{

					//ダイアログを閉じる
					ConfirmationDlg.CloseConfirmationDlg ();

					// もう一度選択肢を出す
					StartCoroutine( WaitElementSelect() );
					// On cancel a fresh WaitElementSelect starts and this one ends, so the element
					// list opens again for another pick.
					yield break;
				}
            }

			//ダイアログを閉じる
			EquipListDlgManager.CloseDlg ();
	}

	/// <summary>
	/// 鑑定開始
	/// </summary>
	public	IEnumerator StartAnalyze( ushort	itemId )
	{
		LoadWaitDlgManager.LoadStart();			//ローディング開始

		// The slot comes from m_selectSlot, which OpenItemDlg set before this flow began.
		var serverTask = ServerData.SendStartAnalyze( m_selectSlot, itemId );
		yield return serverTask;

		if (ErrorDialogManager.IsReturn())
			yield break;

		if ( serverTask.Current is EquipAnalyzeGroupData )
		{
			EquipAnalyzeGroupData analyzeGroupData = (EquipAnalyzeGroupData)serverTask.Current;
			if (analyzeGroupData.equip_analyze_data != null) {
				for (int i = 0; i < m_analyzeSlot.Length; i++) {
					m_analyzeSlot [i].transform.gameObject.SetActive (true);
					m_analyzeSlot [i].SetData (analyzeGroupData.equip_analyze_data [i]);
				}
			}
			// The element is removed from the local count only when the reply is slot group data.
			GlobalData.UseItem( itemId, 1 );			// 鑑定に使うアイテムを１つ消費
		}

		LoadWaitDlgManager.LoadEnd();			//ローディング終了
	}

	public void ClickFastAnalyze()
	{
		// Read by FastAnalyze's wait loop, which then sends the fast analysis request.
		m_isUseFastAnalyze = true;
	}

	public void CanselFastAnalyze()
	{
		m_isCanselFastAnalyze = true;
	}

	// フラグ関係
	public bool m_isUseFastAnalyze;
	public bool m_isCanselFastAnalyze;
}
