/*
 * Builds and drives the present box dialog. OpenPresentDlg reloads presents from the server into
 * GlobalData, then rebuilds two lists under separate parents: unreceived presents become
 * HomePresentSlot items, and up to 100 received entries become HomePresentLogSlot items grouped
 * under a date line per day. The tab methods switch which list is visible through m_listState, and
 * the filter methods show or hide the existing new-list children and recount them for the amount
 * label. Receiving goes through HomeMain.PresentReceive, either for one present (with a unit
 * capacity check) or for every visible unreceived slot once the dialog under m_receiveDlgMng
 * reports a choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HomePresentDlgMng : MonoBehaviour
{
	public HomeMain m_homeMain;
	public HomeData m_homeData;

	public GameObject m_newPresentListObj;
	public GameObject m_receivedPresentListObj;

	public GameObject m_newPresentSlotParent;
	public GameObject m_receivedPresentSlotParent;

	public GameObject m_presentSlot;

	public GameObject m_presentLogSlotPrefab;
	public GameObject m_presentLogLinePrefeb;

	public GameObject m_PresentAllReceiveSlotParent;
	public GameObject m_PresentAllReceiveSlot;

	public Button m_allReceiveBtn;
	public GameObject m_noReceiveObj;
	public GameObject m_presentDlgChildGroup;

	public Text m_amountText;

	public GameObject m_receiveDlgMng;

	/// <summary>
	/// Which tab is shown. SetList reads it, and ClickAllReceiveBtn only acts while it is NEW.
	/// </summary>
	public LIST_STATE m_listState;

	/// <summary>
	/// Format for m_amountText: the shown count over GlobalData.GetPresentMax().
	/// </summary>
	private const string AMOUNT_TEXT = "{0}／{1}件";

	public enum LIST_STATE
	{
		NEW,					// 新規ギフト
		RECEIVED,				// 受け取り履歴
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Resets the dialog to an empty NEW state: scroll positions back to zero, every slot child
	/// queued for destruction, the child group and receive dialog hidden, and the amount label
	/// cleared.
	/// </summary>
	public void Init()
	{
		m_noReceiveObj.SetActive( false );

		m_newPresentSlotParent.transform.localPosition = Vector3.zero;
		m_receivedPresentSlotParent.transform.localPosition = Vector3.zero;

		// Destroy is deferred to the end of the frame, so childCount does not shrink inside the
		// loop and every index stays valid.
		for (int i = 0; i < m_newPresentSlotParent.transform.childCount; ++i)
		{
			Destroy(GameObjectEx.GetChild( m_newPresentSlotParent, i));
		}
		for (int i = 0; i < m_receivedPresentSlotParent.transform.childCount; ++i)
		{
			Destroy(GameObjectEx.GetChild( m_receivedPresentSlotParent, i));
		}
		m_listState = LIST_STATE.NEW;

		m_presentDlgChildGroup.SetActive( false );

		m_receiveDlgMng.SetActive( false );

		m_amountText.text = string.Empty;
	}

	public delegate void PresentListHandler();
	/// <summary>
	/// Static hook invoked at the end of OpenPresent, after both lists and the tutorial check are
	/// done. Null means no listener.
	/// </summary>
	public static PresentListHandler OnPresentListOpen;

	/// <summary>
	/// プレゼントボックス内の各アイテムを生成
	/// </summary>
	public void OpenPresentDlg()
	{
		// Runs as a coroutine because the server reload must finish before any slot is built.
		StartCoroutine( OpenPresent() );
	}

	// プレゼントボックス内の購入処理に使うデータの取得用コルーチン
	IEnumerator OpenPresent()
	{
		// Waits for the server reload, because GlobalData.GetPresentData below reads what that
		// reload stored.
		yield return UpDatePresentData();

		m_listState = LIST_STATE.NEW;
		m_receiveDlgMng.SetActive( false );

		for (int i = 0; i < m_newPresentSlotParent.transform.childCount; ++i)
		{
			Destroy(GameObjectEx.GetChild( m_newPresentSlotParent, i));
		}
		
		for (int i = 0; i < m_receivedPresentSlotParent.transform.childCount; ++i)
		{
			Destroy(GameObjectEx.GetChild( m_receivedPresentSlotParent, i));
		}
		
		List< GlobalData.PresentData > present	= GlobalData.GetPresentData();

		int			newCount		= 0;
		// ソート
		present.Sort(( GlobalData.PresentData a, GlobalData.PresentData b ) =>
		{
			// Sorts descending by upd, newest first. The history grouping below relies on this
			// order so that entries with equal dates sit next to each other.
			return b.upd.CompareTo( a.upd );
		});
		
		
		GlobalData.PresentData	pre = null;
		int logCnt = 0;
		// Each present goes to at most one list by its received state. Ranking rewards are
		// skipped, and received states other than NO and IMPOSSIBLE build nothing.
		for( int i = 0; i < present.Count; ++i )
		{
			// ランキング報酬は見せない
			if( present[ i ].type == GlobalData.PRESENT_TYPE.RANK_REWARD_TOP ||
			   present[ i ].type == GlobalData.PRESENT_TYPE.RANK_REWARD_PERSONAL_MONEY ||
			   present[ i ].type == GlobalData.PRESENT_TYPE.RANK_REWARD_PERSONAL_ITEM )
			{
		    	continue;
			}

			if( present[ i ].received == (int)RAW_DATA.ENVELOPE_RECEIVE_STATE.NO )
			{
				newCount++;
				
				GameObject g = Instantiate( m_presentSlot );
				g.GetComponent<HomePresentSlot>().Init(this);
				g.GetComponent<HomePresentSlot>().SetData( present[ i ] );
				g.SetParent(m_newPresentSlotParent, false);
			}
			
			// The history stops after 100 entries, so older received presents are left out.
			if(present[ i ].received == (int)RAW_DATA.ENVELOPE_RECEIVE_STATE.IMPOSSIBLE && logCnt < 100)
			{
				logCnt ++;
				// pre holds the entry that opened the current date group. The first entry, and
				// each entry whose calendar date differs from pre, gets a line bar plus a slot
				// with its date shown. For example, dates 5th, 5th, 4th give line plus dated slot,
				// then a plain slot, then line plus dated slot.
				if( pre == null )
				{
					pre = present[ i ];
					//受け取り履歴の日程文字列表示ON
					GameObject lineBar = Instantiate( m_presentLogLinePrefeb );
					GameObject g = Instantiate( m_presentLogSlotPrefab );
					g.GetComponent<HomePresentLogSlot>().SetData( present[ i ] , true);
					lineBar.SetParent(m_receivedPresentSlotParent, false);
					g.SetParent(m_receivedPresentSlotParent, false);
				}
				else
				{
					if( pre.upd.Date == present[ i ].upd.Date )
					{
						//日程文字列表示がOFF
						GameObject g = Instantiate( m_presentLogSlotPrefab );
						g.GetComponent<HomePresentLogSlot>().SetData( present[ i ] , false);
						g.SetParent(m_receivedPresentSlotParent, false);
					}
					else
					{
						pre = present[ i ];
						//受け取り履歴の日程文字列表示ON
						GameObject lineBar = Instantiate( m_presentLogLinePrefeb );
						GameObject g = Instantiate( m_presentLogSlotPrefab );
						g.GetComponent<HomePresentLogSlot>().SetData( present[ i ] , true);
						lineBar.SetParent(m_receivedPresentSlotParent, false);
						g.SetParent(m_receivedPresentSlotParent, false);
					}
				}
			}
			
		}

		// newCount leaves out the skipped ranking rewards, so the label, button and empty notice
		// match the new list just built.
		SetAmountLabel(newCount);
		m_allReceiveBtn.interactable = newCount > 0;
		m_noReceiveObj.SetActive( newCount == 0 );

		// Shows the NEW list, since m_listState was reset above.
		SetList();

		// A tutorial_step of 0 starts the first-tutorial step for opening this list.
		if( GlobalData.GetUserData().tutorial_step == 0 )
		{
			TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.PRESENT_LIST_OPEN );
		}

		// チュートリアルコールバック
		if( OnPresentListOpen != null )
		{
			OnPresentListOpen();
		}
	}

	// プレゼントボックス内の購入処理に使うデータの取得用コルーチン
	private IEnumerator UpDatePresentData()
	{
		// The wait screen is skipped while HomeMain.IgnoreServerLoadScreen is set. The same flag
		// guards LoadEnd below, so start and end stay paired.
		if( !HomeMain.IgnoreServerLoadScreen )
		{
			LoadWaitDlgManager.LoadStart( true, 0.5f );
		}

		IEnumerator			async;
		async = ServerData.GetPresentData();

		yield return async;

		// The cached presents are cleared before the result is checked. A result that is not a
		// PresentData array therefore leaves GlobalData with no presents.
		GlobalData.ClearPresentData();

		if(async.Current != null && async.Current is GlobalData.PresentData[])
		{
			GlobalData.PresentData[] presents = (GlobalData.PresentData[])async.Current;
			if(presents != null)
			{
				for(int i = 0; i < presents.Length;++i)
				{
					GlobalData.UpdatePresentData(presents[i]);
				}
			}
		}

		if( !HomeMain.IgnoreServerLoadScreen )
		{
			LoadWaitDlgManager.LoadEnd();
		}
	}

	/// <summary>
	/// Destroys and detaches every slot in both lists. DetachChildren removes them from the parents
	/// at once, so childCount reads zero before the deferred Destroy runs.
	/// </summary>
	public void ClosePresentDlg()
	{
		for (int i = 0; i < m_newPresentSlotParent.transform.childCount; ++i)
		{
			Destroy(GameObjectEx.GetChild( m_newPresentSlotParent, i));
		}
		m_newPresentSlotParent.transform.DetachChildren();

		for (int i = 0; i < m_receivedPresentSlotParent.transform.childCount; ++i)
		{
			Destroy(GameObjectEx.GetChild( m_receivedPresentSlotParent, i));
		}
		m_receivedPresentSlotParent.transform.DetachChildren();
	}

	// 新規プレゼントリスト表示
	public void SetNewList()
	{
		m_listState = LIST_STATE.NEW;
		SetList();
	}

	// 受け取り済みプレゼントリスト表示
	public void SetReceivedList()
	{
		EventLog.Log( "PresentListHistory" );

		m_listState = LIST_STATE.RECEIVED;
		SetList();

		// 値が古い場合があるので常に非表示にしておく
		m_noReceiveObj.SetActive( false );
	}

	public void SetList()
	{
		// Mathf.Equals resolves to object.Equals here and compares the boxed enum values, so
		// exactly one list object ends up active.
		m_newPresentListObj.SetActive( Mathf.Equals(m_listState, LIST_STATE.NEW) );
		m_receivedPresentListObj.SetActive( Mathf.Equals(m_listState, LIST_STATE.RECEIVED) );
		// Both scroll contents return to the top whenever the tab changes.
		m_newPresentSlotParent.transform.localPosition = Vector3.zero;
		m_receivedPresentSlotParent.transform.localPosition = Vector3.zero;
	}


	/// <summary>
	/// Only unreceived presents are sent. Units first go through UnitLimitCheck; everything else is
	/// received at once as a one-element id list.
	/// </summary>
	public void ClickReceiveBtn( GlobalData.PresentData data )
	{
		if( data.received == (int)RAW_DATA.ENVELOPE_RECEIVE_STATE.NO )
		{
			if( data.type == GlobalData.PRESENT_TYPE.UNIT )
			{
				StartCoroutine( UnitLimitCheck( data ) );
			}
			else
			{
				List<ulong> presentId		= new List<ulong>();
				presentId.Add( data.present_id );
				StartCoroutine( m_homeMain.PresentReceive( presentId ) );
			}
		}
	}

	public IEnumerator UnitLimitCheck( GlobalData.PresentData data )
	{
		// Blocks when one more unit would pass the cap. For example, a max of 100 with 100 owned
		// gives 100 < 101. The coroutine then waits until the message is confirmed or cancelled,
		// closes it, and receives nothing.
		if( GlobalData.GetUserUnitMax() < GlobalData.GetUserUnitCount()+1 )
		{
			ConfirmationDlg.OpenConfirmationCheckDlg( "所持枠がいっぱいのため\n受け取ることができません。" );
			while( ConfirmationDlg.IsComplete == false && ConfirmationDlg.IsCancel == false )
			{
				yield return null;
			}
			ConfirmationDlg.CloseConfirmationCheckDlg();
			yield break;
		}
		
		List<ulong> presentId		= new List<ulong>();
		presentId.Add( data.present_id );
		StartCoroutine( m_homeMain.PresentReceive( presentId ) );
	}

	public void ClickAllReceiveBtn()
	{
		if( m_listState == LIST_STATE.NEW )
		{
			StartCoroutine( AllReceiveDlgWait() );
		}
	}

	/// <summary>
	/// Fills the bulk-receive dialog with one PresentAllReceiveSlot per quantity chunk of each
	/// visible unreceived slot and shows it. It then waits until HomeReceiveDlgMng sets m_isReceive
	/// or its object is deactivated.
	/// </summary>
	public IEnumerator AllReceiveDlgWait()
	{
		for (int i = 0; i < m_PresentAllReceiveSlotParent.transform.childCount; ++i)
		{
			Destroy(GameObjectEx.GetChild( m_PresentAllReceiveSlotParent, i));
		}

		List<ulong> presentId		= new List<ulong>();

		m_receiveDlgMng.GetComponent<HomeReceiveDlgMng>().Init();
		for (int i = 0; i < m_newPresentSlotParent.transform.childCount; ++i)
		{
			// activeInHierarchy limits the batch to the slots that the current filter leaves
			// visible.
			if(GameObjectEx.GetChild( m_newPresentSlotParent, i).activeInHierarchy )
			{
				HomePresentSlot slot = GameObjectEx.GetChild( m_newPresentSlotParent, i).GetComponent<HomePresentSlot>();
				if(slot != null)
				{
					if( slot.m_presentData.received != (int)RAW_DATA.ENVELOPE_RECEIVE_STATE.NO )
					{
						continue;
					}

					// Each present id is added once, however many display chunks its quantity is
					// split into.
					presentId.Add( slot.m_presentData.present_id );
					ulong num = slot.m_presentData.num;
					// Splits large quantities into chunks of at most 9999999. For example, num
					// 25000000 gives two chunks of 9999999 and a final chunk of 5000002. A
					// quantity of zero adds the id but no chunk.
					while( num > 9999999ul )
					{
						ulong num_mini = 9999999ul;

						// 残りの数を計算
						num -= num_mini;

						GameObject g = Instantiate( m_PresentAllReceiveSlot );
						g.GetComponent<PresentAllReceiveSlot>().Init(this);
						g.GetComponent<PresentAllReceiveSlot>().SetData( slot.m_presentData, num_mini );

						g.SetParent(m_PresentAllReceiveSlotParent, false);
					}

					if( num > 0 )
					{
						GameObject g = Instantiate( m_PresentAllReceiveSlot );
						g.GetComponent<PresentAllReceiveSlot>().Init(this);
						g.GetComponent<PresentAllReceiveSlot>().SetData( slot.m_presentData, num );

						g.SetParent(m_PresentAllReceiveSlotParent, false);
					}
				}
			}
		}

		m_presentDlgChildGroup.SetActive( true );
		while( (m_receiveDlgMng.GetComponent<HomeReceiveDlgMng>().m_isReceive == false) && (m_receiveDlgMng.activeInHierarchy == true) )
		{
			yield return null;
		}
		
		// Reset so the next bulk receive waits again.
		m_receiveDlgMng.GetComponent<HomeReceiveDlgMng>().m_isReceive = false;
		
		// An inactive dialog means it was closed without receiving: the load-screen flag is
		// cleared, any wait screen is ended, and nothing is sent.
		if( m_receiveDlgMng.activeInHierarchy == false )
		{
			HomeMain.IgnoreServerLoadScreen = false;
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}
		
		m_receiveDlgMng.SetActive( false );

		// 受け取った数
		EventLog.Log( "PresentListReceiveAll", new Dictionary<string, object>()
		              { { "Amount", presentId.Count } } );

		// An empty id list, for example when a filter hides every slot, sends no request.
		if( presentId.Count > 0 )
		{
			StartCoroutine( m_homeMain.PresentReceive( presentId ) );
		}
	}
	/// <summary>
	/// 全項目表示
	/// </summary>
	public void ClickFilterAll()
	{
		EventLog.Log( "PresentListFilterAll" );

		// SetNewList comes first so the count below is taken on the NEW list.
		SetNewList();
		
		int			currentValue	= 0;
		
		// 受け取っていないものにフィルターをかける
		for( int i = 0; i < m_newPresentSlotParent.transform.childCount; ++i )
		{
			// Counts every child, so the total equals the new-list child count once all are shown.
			currentValue++;
			
			// 表示
			GameObjectEx.GetChild( m_newPresentSlotParent, i ).SetActive( true );
		}
		
		SetAmountLabel( currentValue );
		
		// 有効かどうか
		m_allReceiveBtn.interactable	= 0 < currentValue;
		
		// なしテキスト
		m_noReceiveObj.SetActive( 0 == currentValue );
	}

	/// <summary>
	/// プレゼントなの中から料金、ゴールド、アイアンだけを表示する
	/// </summary>
	public void ClickFilterMoneyGoldIron()
	{
		EventLog.Log( "PresentListFilterCurrency" );

		SetNewList();
		
		// このフィルターにかかるデータがあるかどうか
		bool		hasData				= false;

		int			currentValue		= 0;
		
		
		// 受け取っていないもの
		for( int i = 0; i < m_newPresentSlotParent.transform.childCount; ++i )
		{
			// Every child is hidden first and shown again only when its slot holds GOLD, MONEY or
			// IRON. Children without a HomePresentSlot stay hidden and are not counted.
			HomePresentSlot		presentSlot		= GameObjectEx.GetChild( m_newPresentSlotParent, i ).GetComponent<HomePresentSlot>();
			
			// まずは非表示
			GameObjectEx.GetChild( m_newPresentSlotParent, i ).SetActive( false );
			
			if( presentSlot != null )
			{
				// データにあわせて表示
				GameObjectEx.GetChild( m_newPresentSlotParent, i ).SetActive( presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.GOLD ||
				                                                             presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.MONEY ||
				                                                             presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.IRON );
				if( GameObjectEx.GetChild( m_newPresentSlotParent, i ).activeSelf )
				{
					currentValue++;
				}
				
				// 条件にあてはまれば、trueへ
				if( presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.GOLD || presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.MONEY ||
				   presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.IRON )
				{
					hasData	= true;
				}
				
			}
		}
		
		SetAmountLabel( currentValue );
		
		// hasData is true exactly when currentValue is above zero, since both follow the same type
		// test.
		m_allReceiveBtn.interactable	= hasData;
		m_noReceiveObj.SetActive( !hasData );
	}

	public void ClickFilterUnit()
	{
		EventLog.Log( "PresentListFilterUnits" );

		SetNewList();
		
		// このフィルターにかかるデータがあるかどうか
		bool		hasData				= false;
		
		int			currentValue		= 0;
		
		// 受け取っていないもの
		for( int i = 0; i < m_newPresentSlotParent.transform.childCount; ++i )
		{
			// Same hide-then-show pass as the currency filter, keeping only UNIT presents.
			HomePresentSlot		presentSlot		= GameObjectEx.GetChild( m_newPresentSlotParent, i ).GetComponent<HomePresentSlot>();
			
			// まずは非表示
			GameObjectEx.GetChild( m_newPresentSlotParent, i ).SetActive( false );
			
			if( presentSlot != null )
			{
				// データにあわせて表示
				GameObjectEx.GetChild( m_newPresentSlotParent, i ).SetActive( presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.UNIT );
				
				if( GameObjectEx.GetChild( m_newPresentSlotParent, i ).activeSelf )
				{
					currentValue++;
				}
				
				// 条件にあてはまれば、trueへ
				if( presentSlot.m_presentData.type == GlobalData.PRESENT_TYPE.UNIT )
				{
					hasData	= true;
				}
			}
		}
		
		SetAmountLabel( currentValue );
		
		m_allReceiveBtn.interactable	= hasData;
		m_noReceiveObj.SetActive( !hasData );
	}

	/// <summary>
	/// 表示数を設定する
	/// </summary>
	/// <param name="currentValue">表示数</param>
	private void SetAmountLabel( int currentValue )
	{
		// For example, 3 shown with a max of 100 gives "3／100件".
		m_amountText.text				= string.Format( AMOUNT_TEXT, currentValue.ToString(), GlobalData.GetPresentMax().ToString() );		
	}

}
