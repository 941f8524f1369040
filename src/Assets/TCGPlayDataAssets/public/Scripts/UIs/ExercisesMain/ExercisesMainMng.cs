/*
 * Runs the exercises (practice match) main screen, which has a top view and a ready view. The top
 * view shows the player's BP, rank, win rate, match count, stamina pips, top rankers, class emblem
 * and the time left until the weekly reset. The ready view lists opponents fetched from the
 * server. Init hides both views and turns the pips off. SetData fills the top view from
 * m_exercisesData. OpenUI shows the top view, starts a stamina sync and may jump straight to the
 * ready view. The other flows are starting a battle, which costs one stamina point; refreshing the
 * opponent list, either free or paid with coins; and a coroutine that counts down to the next
 * stamina point. State is shared through m_exercisesData.m_exercisesDataGroup and GlobalData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 練習主界面管理
/// </summary>
public class ExercisesMainMng : SceneDataBase {
	
	/// <summary>
	/// 練習データ
	/// </summary>
	public ExercisesData m_exercisesData;

	/// <summary>
	/// 練習主界面
	/// </summary>
	public ExercisesMain m_exercisesMain;

	/// <summary>
	/// 右角のオブジェクト
	/// </summary>
	public GameObject m_commonObj;

	/// <summary>
	/// 練習ポイントのオブジェクトの親
	/// </summary>
	public GameObject m_staminaParent;

	/// <summary>
	/// Label for the stamina cooldown countdown. UpdateStaminaLabel writes it and
	/// ResetStaminaCountdownText empties it.
	/// </summary>
	public Text m_staminaText;

	/// <summary>
	/// 練習ポイントのスプライト（on）
	/// </summary>
	public Sprite m_staminaOnSprite;

	/// <summary>
	/// Sprite for an empty stamina pip. Init uses it for every pip, and the redraw methods use it
	/// for pips at or above the current stamina.
	/// </summary>
	public Sprite m_staminaOffSprite;

	/// <summary>
	/// 次回リセットまでのテキスト
	/// </summary>
	public Text m_limitText;
	
	/// <summary>
	/// トップ画面のオブジェクト
	/// </summary>
	public GameObject m_topObj;

	/// <summary>
	/// トップ画面の上位スロット
	/// </summary>
	public ExercisesRankerSlot[] m_topRankerSlot;

	/// <summary>
	/// トップ画面の階級エンブレム
	/// </summary>
	public Image m_emblem;

	/// <summary>
	/// 階級エンブレムの画像
	/// </summary>
	public Sprite[] m_EmblemSprite;

	/// <summary>
	/// トップ画面のBPテキスト
	/// </summary>
	public Text m_bpText;

	/// <summary>
	/// トップ画面の階級テキスト
	/// </summary>
	public Text m_classText;

	/// <summary>
	/// トップ画面の順位テキスト
	/// </summary>
	public Text m_rankText;

	/// <summary>
	/// トップ画面のWP率テキスト
	/// </summary>
	public Text m_wpText;

	/// <summary>
	/// トップ画面のCV数テキスト
	/// </summary>
	public Text m_cvText;

	/// <summary>
	/// 対人戦準備画面のオブジェクト
	/// </summary>
	public GameObject m_readyObj;

	/// <summary>
	/// 対人戦準備画面のプレイヤー
	/// </summary>
	public ExercisesPlayerSlot m_userSlot;

	/// <summary>
	/// 対人戦準備画面の相手プレイヤーの親
	/// </summary>
	public GameObject m_enemyParent;

	/// <summary>
	/// Template cloned once per opponent in GetEnemyData. It must carry an ExercisesEnemySlot
	/// component, because that component is fetched right after cloning.
	/// </summary>
	public GameObject m_enemySlot;

	/// <summary>
	/// Battle confirmation dialog. SendStartExercises waits every frame while it stays active.
	/// </summary>
	public GameObject m_exercisesBattleStartDlg;

	/// <summary>
	/// Stamina before the battle. The post label next to it shows the same value minus one.
	/// </summary>
	public Text m_preStaminaText;

	public Text m_postStaminaText;

	/// <summary>
	/// Only ClickBattleStartBtn sets this true. SendStartExercises reads it after the dialog closes
	/// to tell a confirmation apart from a dismissal.
	/// </summary>
	public bool m_isBattle;

	/// <summary>
	/// 対人戦準備画面の相手更新ダイアログ
	/// </summary>
	public GameObject m_EnemyUpdateDlg;

	/// <summary>
	/// ボタン
	/// </summary>
	public Button m_moneyConfirmBtn;
	
	/// <summary>
	/// 更新前の総所持金
	/// </summary>
	public Text m_preTotalMoneyText;
	
	/// <summary>
	/// 更新後の総所持金
	/// </summary>
	public Text m_postTotalMoneyText;
	
	/// <summary>
	/// 更新前の銅貨
	/// </summary>
	public Text m_preMoneyText;
	
	/// <summary>
	/// 更新後の銅貨
	/// </summary>
	public Text m_postMoneyText;
	
	/// <summary>
	/// 更新前の銀貨
	/// </summary>
	public Text m_preMoneyBonusText;
	
	/// <summary>
	/// 更新後の銀貨
	/// </summary>
	public Text m_postMoneyBonusText;
	
	/// <summary>
	/// 萌えコイン消費数
	/// </summary>
	const int USE_MONEY = 1;

	/// <summary>
	/// Upper bound for the refill loop in UpdateStaminaLabel. The counter stops once stamina
	/// reaches it.
	/// </summary>
	public const int MAX_STAMINA = 5;

	private const int STAMINA_TIME_SEC = 7200;

#region Stamina
	/// <summary>
	/// スタミナクールダウン残り時間のラベルのフォーマット
	/// </summary>
	private const string STAMINA_COOLDOWN_LABEL = "あと{0}:{1}";

	/// <summary>
	/// Handle of the running UpdateStaminaLabel coroutine, or null when none runs. UpdateStamina
	/// starts a counter only when this is null, and the counter clears it when it ends, so at most
	/// one counter runs at a time.
	/// </summary>
	private IEnumerator m_staminaCounterUpdate;
#endregion

	/// <summary>
	/// 企画更新時に使用した有料の萌えコイン数
	/// </summary>
	uint m_paidMoney;
	
	/// <summary>
	/// 企画更新時に使用した無料の萌えコイン数
	/// </summary>
	uint m_freeMoney;

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	void Update () {
		// Hides the paid-refresh dialog once the free-refresh time arrives. GlobalData's release
		// time is compared with realtimeSinceStartup, so it must be kept on that clock.
		if( m_EnemyUpdateDlg.activeSelf && Time.realtimeSinceStartup >= GlobalData.ExercisesEnemyUpdateReleaseTime )
		{
			m_EnemyUpdateDlg.SetActive( false );
		}
	}

	public void Init()
	{
		// Turns off every pip under m_staminaParent, whatever the stamina value, until SetData or
		// UpdateStaminaUI redraws them.
		for (int i = 0; i < m_staminaParent.transform.childCount; i++) {
			m_staminaParent.GetChild(i).GetComponent<Image>().sprite = m_staminaOffSprite;
		}
		m_userSlot.Init();
		m_exercisesBattleStartDlg.SetActive(false);
		m_isBattle = false;
		m_topObj.SetActive(false);
		m_readyObj.SetActive(false);
	}

	public void SetData()
	{
		m_bpText.text = m_exercisesData.m_exercisesDataGroup.bp.ToString();
		m_rankText.text = m_exercisesData.m_exercisesDataGroup.order.ToString()+"位";
		//順位が範囲外なら「ランク外」と表示する
		if( m_exercisesData.m_exercisesDataGroup.order < 0 || m_exercisesData.m_exercisesDataGroup.order >9999 ){
			m_rankText.text =  "ランク外";
		}
		
		//勝敗がない(試合を行っていない)場合0%と表示させる
		if (m_exercisesData.m_exercisesDataGroup.win_count + m_exercisesData.m_exercisesDataGroup.lose_count > 0) {
			// Integer percentage, truncated. For example, 7 wins and 3 losses give 7 / 10 * 100 =
			// 70, shown as "70%". 2 wins and 1 loss give 66.67, shown as "66%".
			int per = (int)(((float)m_exercisesData.m_exercisesDataGroup.win_count / (float)(m_exercisesData.m_exercisesDataGroup.win_count + m_exercisesData.m_exercisesDataGroup.lose_count)) * 100);
			m_wpText.text = per.ToString()+"%";
		} else {
			m_wpText.text = "0%";
		}
		m_cvText.text = m_exercisesData.m_exercisesDataGroup.cv_count.ToString()+"回";
		for (int i = 0; i < m_staminaParent.transform.childCount; i++) {
			// Pip i lights when stamina exceeds i. For example, stamina 3 lights pips 0, 1 and 2
			// and leaves the rest off.
			if (m_exercisesData.m_exercisesDataGroup.stamina > i) {
				m_staminaParent.GetChild (i).GetComponent<Image> ().sprite = m_staminaOnSprite;
			} else {
				m_staminaParent.GetChild (i).GetComponent<Image> ().sprite = m_staminaOffSprite;
			}
		}

		// Every ranker slot is reset and hidden first. The loop below re-shows only as many slots
		// as there are rankers, and the break stops it at the slot count.
		for( int i = 0; i < m_topRankerSlot.Length; i++ )
		{
			m_topRankerSlot[i].Init( m_exercisesData );
			m_topRankerSlot[i].transform.gameObject.SetActive( false );
		}
		if( m_exercisesData.m_exercisesDataGroup.ranker_data != null && m_exercisesData.m_exercisesDataGroup.ranker_data.Length > 0 )
		{
			for( int i = 0; i < m_exercisesData.m_exercisesDataGroup.ranker_data.Length; i++ )
			{
				if( i >= m_topRankerSlot.Length ) break;
				m_topRankerSlot[i].transform.gameObject.SetActive( true );
				m_topRankerSlot[i].SetData( m_exercisesData.m_exercisesDataGroup.ranker_data[i], false, false );
			}
		}
		
		//階級エンブレムは16階級あるのでそれ以上であればenumの値を16にする
		uint emblemID = m_exercisesData.GetExercisesRankID(m_exercisesData.m_exercisesDataGroup.bp);
		if (emblemID > 16){
			emblemID = 16;
		}
		
		
		// Rank IDs start at 1, so ID 1 uses sprite 0. With the cap at 16, m_EmblemSprite needs at
		// least 16 entries.
		m_emblem.sprite = m_EmblemSprite [emblemID-1];
		m_classText.text = m_exercisesData.GetRankName ( m_exercisesData.m_exercisesDataGroup.bp );
		
		//残りの日時を表示
		System.DateTime nowDay = System.DateTime.Now;

		// The weekly period ends at 23:59:59 on Sunday. On Sunday the label shows hours:minutes
		// left; for example, at 20:30:00 it shows "(残り03:29)". On other days it shows whole days
		// until Sunday, from 6 on Monday down to 1 on Saturday.
		if (nowDay.DayOfWeek == System.DayOfWeek.Sunday) {
			System.DateTime limitDay = new System.DateTime (nowDay.Year, nowDay.Month, nowDay.Day, 23, 59, 59);
			System.TimeSpan remainTime = limitDay - nowDay;
			m_limitText.text = "(残り" + remainTime.Hours.ToString ("D2") + ":" + remainTime.Minutes.ToString ("D2") + ")";
		} else {
			switch(nowDay.DayOfWeek){
			case System.DayOfWeek.Monday:
				m_limitText.text = "(残り6日)";
				break;
			case System.DayOfWeek.Tuesday:
				m_limitText.text = "(残り5日)";
				break;
			case System.DayOfWeek.Wednesday:
				m_limitText.text = "(残り4日)";
				break;
			case System.DayOfWeek.Thursday:
				m_limitText.text = "(残り3日)";
				break;
			case System.DayOfWeek.Friday:
				m_limitText.text = "(残り2日)";
				break;
			case System.DayOfWeek.Saturday:
				m_limitText.text = "(残り1日)";
				break;
			}
		}

		// Empties the countdown label. A running UpdateStaminaLabel writes it again on its next
		// frame.
		ResetStaminaCountdownText();
	}

	/// <summary>
	/// UIを開く
	/// </summary>
	/// <param name="ignoreRedirect">準備画面へ遷移しない場合はtrue</param>
	public void OpenUI( bool ignoreRedirect = false )
	{
		m_commonObj.SetActive( true );
		m_topObj.SetActive( true );
		m_readyObj.SetActive( false );

		StartCoroutine( UpdateStamina() );

		if (!ignoreRedirect && 
		    SceneManager.PreviousScene != SceneManager.GAME_SCENE.HOME)
		{
			ClickReadyBtn();
		}
	}

	/// <summary>
	/// 準備ボタンを押す
	/// </summary>
	public void ClickReadyBtn()
	{
		// Switches to the ready view, fills the player's own slot with the current BP and requests
		// opponents without forcing a new list.
		m_commonObj.SetActive( true );
		m_topObj.SetActive( false );
		m_readyObj.SetActive( true );

		m_userSlot.SetPlayerData( m_exercisesData.m_exercisesDataGroup.bp );
		StartCoroutine( GetEnemyData(false) );
	}

	/// <summary>
	/// プロフィール画面を開く
	/// </summary>
	public void ClickUserSlot()
	{
		m_exercisesMain.ClickUserSlot();
	}

	/// <summary>
	/// 対戦相手をアップデートするボタンを押す
	/// </summary>
	public void ClickEnemUpdate()
	{
		// When the free-refresh time has passed, this sets the can-update flag, logs a free update
		// and forces a new opponent list. Otherwise it opens the coin-paid refresh dialog instead.
		if ( Time.realtimeSinceStartup >= GlobalData.ExercisesEnemyUpdateReleaseTime)
		{
			GlobalData.m_ExercisesEnemyCanUpdateFlag = true;
			EventLog.Log("PVPUpdateEnemyList", new Dictionary<string, object> { 
				{"Updated", true},
				{"FreeUpdate", true},
				{"PaidMoeCoins", 0},
				{"FreeMoeCoins", 0}
			});
			StartCoroutine( GetEnemyData(true) );
		}
		else
		{
			OpenEnemyUpdateData();
		}
	}

	/// <summary>
	/// 対戦を開始する
	/// </summary>
	public void ClickBattleBtn( ExercisesData.ExercisesPlayerData data )
	{
		StartCoroutine( SendStartExercises(data) );
	}

	/// <summary>
	/// 練習の開始を送信
	/// </summary>
	/// <param name="data"></param>
	public IEnumerator SendStartExercises( ExercisesData.ExercisesPlayerData data )
	{
		// Shows the confirmation with the stamina before and after the battle, then polls each
		// frame until the dialog closes. If m_isBattle is still false, the player dismissed it and
		// nothing is sent. Otherwise the start request goes out behind a loading dialog. On
		// success, the opponent, the server stamina and the pre-battle settings are stored and the
		// BATTLE scene loads. A StaminaResult whose ServerResult is false ends without further
		// action. A non-success status cancels the exercises.
		m_exercisesBattleStartDlg.SetActive( true );
		// Cleared before showing the dialog so a confirmation from an earlier attempt is not
		// reused.
		m_isBattle = false;
		m_preStaminaText.text = m_exercisesData.m_exercisesDataGroup.stamina.ToString();
		m_postStaminaText.text = (m_exercisesData.m_exercisesDataGroup.stamina-1).ToString();
		while( m_exercisesBattleStartDlg.activeInHierarchy ) yield return null;
		if( !m_isBattle ) yield break;
		
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		IEnumerator async = ServerData.SendExercisesStart();
		yield return async;
		LoadWaitDlgManager.LoadEnd();

		if( async.Current is ServerData.StaminaResult )
		{
			ServerData.StaminaResult staminaResult = (ServerData.StaminaResult)async.Current;
			if ( staminaResult.ServerResult )
			{
				SetPVPEventLog( data );

				GlobalData.SetExercisesEnemyData( data );
				m_exercisesData.m_exercisesDataGroup.stamina = staminaResult.Stamina;
				m_exercisesData.m_exercisesDataGroup.StaminaCooldownTime = staminaResult.CooldownTime;
				GlobalData.m_PreBattleData.is_exercises = true;
				GlobalData.m_PreBattleData.is_special = false;
				GlobalData.m_PreBattleData.exercises_battle_type = m_exercisesData.m_exercisesDataGroup.battle_type;
				// Formation index 6 is the same one ExercisesPlayerSlot reads through
				// GetFormationMember(6, i).
				GlobalData.m_PreBattleData.special_formation_index0 = 6;
				GlobalData.m_PreBattleData.special_formation_index1 = 6;
				GlobalData.m_PreBattleData.rank_data = m_exercisesData.m_exercisesDataGroup.rank_data;
				SceneManager.SetScene( SceneManager.GAME_SCENE.BATTLE, SceneManager.TRANS_EFFECT.LOADING );
			}
		}
		else if( async.Current is ExercisesData.ServerStatuses )
		{
			ExercisesData.ServerStatuses exercisesResult = (ExercisesData.ServerStatuses)async.Current;
			if( exercisesResult != ExercisesData.ServerStatuses.Success )
			{
				ExercisesData.CancelExercises( ExercisesData.ExercisesCancelTypes.Normal );
			}
		}
	}

	/// <summary>
	/// 相手をタップした際の敵BPログ格納を行う
	/// </summary>
	/// <param name="data"></param>
	void SetPVPEventLog(ExercisesData.ExercisesPlayerData data)
	{
		//編成内のキャラ名を全て取得する
		var userFormationData = GlobalData.GetUserFormationExercisesData ();
		List< string > userSlotCharacterName = new List<string> ();
		List<string> enemySlotCharacterName = new List<string> ();
		for (int i = 0; i < userFormationData.pcard_id.Length; i++) {
			if (string.IsNullOrEmpty (GlobalData.GetUnitData (userFormationData.pcard_id [i]).name)) {
				continue;
			}
			userSlotCharacterName.Add (GlobalData.GetUnitData (userFormationData.pcard_id [i]).name);
		}
		for (int i = 0; i < data.formation.Length; i++) {
			if (string.IsNullOrEmpty (data.formation [i].name)) {
				continue;
			}
			enemySlotCharacterName.Add (data.formation [i].name);
		}

		EventLog.CurrentBattle = new EventLog.BattleInfo
		{
			Type = "PVP",
			UserScore = FormationScore.GetFormationScore(userFormationData.pcard_id),
			EnemyScore = FormationScore.GetFormationScore(data.formation),
			UserTeamNames = userSlotCharacterName.ToArray(),
			EnemyTeamNames = enemySlotCharacterName.ToArray(),
		};
	} 

	/// <summary>
	/// 対戦相手リストを取得する
	/// </summary>
	/// <returns>The enemy data.</returns>
	public IEnumerator GetEnemyData( bool ForceChange )
	{
		bool canUpdateRestore = GlobalData.m_ExercisesEnemyCanUpdateFlag;
		// The can-update flag is cleared before the request is sent, and the loading dialog stays
		// up until the list is built or the request fails.
		GlobalData.m_ExercisesEnemyCanUpdateFlag = false;		LoadWaitDlgManager.LoadStart(true, 0.5f);
		IEnumerator async = ServerData.GetExercisesEnemy( ForceChange );
		yield return async;
		
		// These stay 0 when the result is not ExercisesEnemyData. In that case no update message
		// is shown and the release time is not changed.
		int enemy_updated = 0;
		float enemyUpdateRemainingTime = 0f;
		if( async.Current is ExercisesData.ExercisesEnemyData )
		{
			ExercisesData.ExercisesEnemyData data = (ExercisesData.ExercisesEnemyData)async.Current;
			if( data.server_status != ExercisesData.ServerStatuses.Success )
			{
				// The loading dialog is closed before cancelling, because the yield break skips
				// the LoadEnd further down.
				LoadWaitDlgManager.LoadEnd();
				ExercisesData.CancelExercises( ExercisesData.ExercisesCancelTypes.Normal );
				yield break;
			}
			
			enemy_updated = data.enemy_updated;
			enemyUpdateRemainingTime = data.enemy_change_remaining_time;

			if( data.enemy_data != null )
			{
				GlobalData.enemy_data = data.enemy_data;
				
				if( GlobalData.enemy_data != null && GlobalData.enemy_data.Length > 0 )
				{
					for( int i = 0; i < GlobalData.enemy_data.Length; i++ )
					{
						// Each opponent's unit icons are requested first. LoadUnitIconDataSprite
						// is then awaited so the icons are ready before the slots are built. Null
						// opponents and empty formations are skipped.
						if(GlobalData.enemy_data[i] != null && GlobalData.enemy_data[i].formation != null && GlobalData.enemy_data[i].formation.Length > 0)
						{
							for(int k=0;k<GlobalData.enemy_data[i].formation.Length;k++)
							{
								GlobalData.GetUnitIconSprite(GlobalData.enemy_data[i].formation[k].card_id,
								                             GlobalData.enemy_data[i].formation[k].rare,
								                             GlobalData.enemy_data[i].formation[k].equip_pcostume_id,
								                             0 );
							}
						}
					}
					yield return GlobalData.LoadUnitIconDataSprite();
				}

				// Old opponent slots are destroyed before one new slot per opponent is cloned
				// under m_enemyParent. Each slot receives this manager and its opponent's data.
				for( int i = 0; i < m_enemyParent.transform.childCount; i++ )
				{
					Destroy( m_enemyParent.GetChild(i) );
				}
				for( int i = 0; i < GlobalData.enemy_data.Length; i++ )
				{
					GameObject obj = Instantiate( m_enemySlot );
					obj.GetComponent<ExercisesEnemySlot>().Init( this );
					obj.GetComponent<ExercisesEnemySlot>().SetData( GlobalData.enemy_data[i] );
					obj.SetParent( m_enemyParent, false );
				}
			}
			// Unit growth data sent with the list is registered in GlobalData one entry at a time.
			if( data.grow_table != null )
			{
				for( int i = 0; i < data.grow_table.Length; i++ )
				{
					GlobalData.AddUnitGrowTable( data.grow_table[i] );
				}
			}
		}
		LoadWaitDlgManager.LoadEnd();
		
		// Only a reported update, value 1, shows the message. After the player has seen it, the
		// next free-refresh time is set from the remaining seconds the server sent.
		if( enemy_updated == 1 ) {
			yield return MessageDlg.ViewMessage( "対戦相手一覧を更新しました。" );
			GlobalData.SetExercisesEnemyUpdateReleaseTime(enemyUpdateRemainingTime);
		}
	}

	public void OpenBuyStamina()
	{
		// The stamina purchase dialog opens only when stamina is exactly 0.
		if (m_exercisesData.m_exercisesDataGroup.stamina == 0) {
			m_exercisesMain.OpenStaminaDlg();
		}
	}

	public void UpdatePlayerData()
	{
		m_userSlot.SetPlayerData(m_exercisesData.m_exercisesDataGroup.bp);
	}

	public bool IsTopOpen()
	{
		// Uses activeInHierarchy, so this is false when a parent object is hidden, even if
		// m_topObj itself is active.
		return m_topObj.activeInHierarchy;
	} 

	public void ClickBattleStartBtn()
	{
		// The flag must be set before the dialog is hidden. Hiding it ends the wait loop in
		// SendStartExercises, which then reads m_isBattle.
		m_isBattle = true;
		m_exercisesBattleStartDlg.SetActive(false);
	}

	/// <summary>
	/// 企画更新ダイアログを開く
	/// </summary>
	public void OpenEnemyUpdateData()
	{
		// A refresh costs USE_MONEY coins, and bonus (free) coins are spent before money (paid)
		// coins. For example, money 10 and bonus 0 give free 0, paid 1, money after 9, bonus after
		// 0. Bonus 3 gives free 1, bonus after 2, and money unchanged at 10. If the balance is
		// short, the purchase prompt opens instead.
		GlobalData.UserData userData = GlobalData.GetUserData();

		//お金が足りていれば企画更新ダイアログを表示
		if (userData.money + userData.money_bonus >= USE_MONEY) {
			m_EnemyUpdateDlg.SetActive(false);
			m_preTotalMoneyText.text = 0.ToString();
			m_postTotalMoneyText.text = 0.ToString();
			m_preMoneyText.text = 0.ToString();
			m_postMoneyText.text = 0.ToString();
			m_preMoneyBonusText.text = 0.ToString();
			m_postMoneyBonusText.text = 0.ToString();
		
				
			userData = GlobalData.GetUserData();
			m_EnemyUpdateDlg.SetActive(true);
			m_preTotalMoneyText.text = (userData.money_bonus + userData.money).ToString();
			m_postTotalMoneyText.text = (userData.money_bonus + userData.money - USE_MONEY).ToString();
			m_preMoneyText.text = userData.money.ToString();
			m_preMoneyBonusText.text = userData.money_bonus.ToString();

			uint use_money = USE_MONEY;
			//銀貨が足りていれば
			if (userData.money_bonus >= use_money) {
				
				// Only the free count is set on this path. m_paidMoney keeps its current value,
				// which CloseDlg and ClickMoneyUseBtn both reset to 0.
				m_freeMoney = use_money;
				
				//銀貨を使い
				m_postMoneyBonusText.text = (userData.money_bonus - use_money).ToString ();

				//銅貨を使わない
				use_money = 0;
			} else {

				m_freeMoney = userData.money_bonus;
				//銀貨を使いきり
				m_postMoneyBonusText.text = "0";

				//消費数から銀貨分は差し引く
				use_money -= userData.money_bonus;

				m_paidMoney = use_money;
			}

			//銅貨を使い
			m_postMoneyText.text = (userData.money - use_money).ToString ();

			//ダイヤを使う場合は色を変える
			if (use_money > 0) {
				m_postMoneyText.color = Color.yellow;
			} else {
				m_postMoneyText.color = Color.black;
			}
			if (userData.money_bonus > 0) {
				m_postMoneyBonusText.color = Color.yellow;
			} else {
				m_postMoneyBonusText.color = Color.black;
			}
		} else {
			//ないなら別途購入用ダイヤログを表示
			StartCoroutine (MoneyDlgWait ());
		}
	}

	/// <summary>
	/// 企画更新ダイアログを閉じる
	/// </summary>
	public void CloseDlg()
	{
		// Cancelling the paid refresh clears both counters and logs that the list was not updated.
		m_freeMoney = 0;
		m_paidMoney = 0;
		EventLog.Log("PVPUpdateEnemyList", new Dictionary<string, object> { 
			{"Updated", false},
			{"FreeUpdate", false},
			{"PaidMoeCoins", 0},
			{"FreeMoeCoins", 0},
		});
		m_EnemyUpdateDlg.SetActive( false );
	}

	/// <summary>
	/// 萌えコインを使用する
	/// </summary>
	public void ClickMoneyUseBtn()
	{
		// The counts are logged before they are cleared. The confirm button is disabled so
		// repeated taps cannot send twice; MoneyUseWait re-enables it.
		EventLog.Log("PVPUpdateEnemyList", new Dictionary<string, object> { 
			{"Updated", true},
			{"FreeUpdate", false},
			{"PaidMoeCoins", m_paidMoney},
			{"FreeMoeCoins", m_freeMoney},
		});
		m_freeMoney = 0;
		m_paidMoney = 0;
		m_moneyConfirmBtn.interactable = false;
		StartCoroutine( MoneyUseWait() );
	}

	/// <summary>
	/// マネー使用サーバー処理
	/// </summary>
	/// <returns>The use wait.</returns>
	private IEnumerator MoneyUseWait()
	{
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		IEnumerator async = ServerData.SendExercisesEnemyUpdateMoney();
		yield return async;
		LoadWaitDlgManager.LoadEnd();
		
		// Cancels only when the result is a ServerStatuses other than Success. A null result or a
		// different type continues as success. The cancel path leaves the confirm button disabled.
		if( !( async.Current == null || !(async.Current is ExercisesData.ServerStatuses) || ((ExercisesData.ServerStatuses)async.Current) == ExercisesData.ServerStatuses.Success ) ) {
			ExercisesData.CancelExercises( ExercisesData.ExercisesCancelTypes.Normal );
			yield break;
		}
		
		m_EnemyUpdateDlg.SetActive( false );
		m_moneyConfirmBtn.interactable = true;
		// The flag is set before GetEnemyData(true) requests a forced new list.
		GlobalData.m_ExercisesEnemyCanUpdateFlag = true;
		StartCoroutine( GetEnemyData(true) );
	}

	/// <summary>
	/// マネー不足ダイアログ
	/// </summary>
	/// <returns>The dlg wait.</returns>
	private IEnumerator MoneyDlgWait()
	{
		ConfirmationDlg.OpenConfirmationDlg( "萌えコインが不足しています。\n購入しますか？" );
		// Polls the confirmation each frame. If the free-refresh time arrives while it is open,
		// the dialog closes without a log entry. Confirming opens the purchase flow, and
		// cancelling logs that the list was not updated.
		while( !ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel ) {
			if ( Time.realtimeSinceStartup >= GlobalData.ExercisesEnemyUpdateReleaseTime)
			{
			ConfirmationDlg.CloseConfirmationDlg();
			yield break;
			}
	
			yield return null;
		}
		
		if ( ConfirmationDlg.IsComplete ) {
			ConfirmationDlg.CloseConfirmationDlg();
			ClickMoneyPurchaseBtn();
		}
		else if ( ConfirmationDlg.IsCancel ) {
			EventLog.Log("PVPUpdateEnemyList", new Dictionary<string, object> { 
				{"Updated", false},
				{"FreeUpdate", false},
				{"PaidMoeCoins", 0},
				{"FreeMoeCoins", 0},
			});
			ConfirmationDlg.CloseConfirmationDlg();
		}
	}

	/// <summary>
	/// 萌えコイン購入ボタンを押した
	/// </summary>
	private void ClickMoneyPurchaseBtn ()
	{
		// Logs where the coin shop was opened from, then opens the purchase dialog.
		EventLog.Log("OpenMoeCoinShop", new Dictionary<string, object> { 
			{"From", "PVPUpdateEnemy"},
		});
		IAPButtonManager.OpenPurchaseDlg();
	}

#region Stamina Counter updating
	/// <summary>
	/// スタミナクールダウン残り時間のカウンタの更新
	/// </summary>
	private IEnumerator UpdateStaminaLabel() {
		// For each missing stamina point, this shows minutes:seconds until the cooldown ends. When
		// it ends, stamina is raised locally, the pips are redrawn, and UpdateStamina replaces
		// stamina and cooldown with server values. When stamina reaches MAX_STAMINA, the label is
		// emptied and the handle is cleared.
		UpdateStaminaUI();
		
		while (m_exercisesData.m_exercisesDataGroup.stamina < MAX_STAMINA) {
			while(m_exercisesData.m_exercisesDataGroup.StaminaCooldownTime > Time.realtimeSinceStartup) {
				float staminaCooldownSeconds = m_exercisesData.m_exercisesDataGroup.StaminaCooldownTime - Time.realtimeSinceStartup;
				
				System.TimeSpan staminaCooldown = System.TimeSpan.FromSeconds(staminaCooldownSeconds);
				
				// Minutes come from TotalMinutes, so they do not wrap at an hour. For example,
				// 125.4 seconds give 2.09 minutes, floored to "02", and 5 seconds, so the label
				// reads "あと02:05".
				m_staminaText.text = string.Format(STAMINA_COOLDOWN_LABEL, Mathf.FloorToInt((float)staminaCooldown.TotalMinutes).ToString("D2"), staminaCooldown.Seconds.ToString("D2"));

				// If stamina reached the maximum elsewhere during the countdown, this leaves the
				// wait early. The increment and the server sync below still run.
				if(m_exercisesData.m_exercisesDataGroup.stamina >= MAX_STAMINA) {
					break;
				}
				
				yield return null;
			}

			m_exercisesData.m_exercisesDataGroup.stamina++;
			UpdateStaminaUI();
	
			// Runs the sync inline. Because the handle is not null here, UpdateStamina does not
			// start a second counter.
			yield return UpdateStamina();
		}
		
		UpdateStaminaUI();

		ResetStaminaCountdownText();
		m_staminaCounterUpdate = null;
	}
#endregion

#region Exercises stamina
	/// <summary>
	/// 練習スタミナの更新情報を受け取る
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateStamina() {
		// Fetches stamina from the server. On success it stores stamina and cooldown and starts
		// the counter if none is running. A StaminaResult whose ServerResult is false changes
		// nothing, and a non-success status cancels the exercises.
		IEnumerator async = ServerData.UpdateStamina();
		yield return async;
		
		if( async.Current is ServerData.StaminaResult ) {
			ServerData.StaminaResult staminaResult = (ServerData.StaminaResult)async.Current;
			if (staminaResult.ServerResult) {
				m_exercisesData.m_exercisesDataGroup.stamina = staminaResult.Stamina;
				m_exercisesData.m_exercisesDataGroup.StaminaCooldownTime = staminaResult.CooldownTime;

				//もしカウンターが走ってなければカウンターを開始
				if(m_staminaCounterUpdate == null) {
					m_staminaCounterUpdate = UpdateStaminaLabel();
					StartCoroutine(m_staminaCounterUpdate);
				}
			}
		}
		else if( async.Current is ExercisesData.ServerStatuses ) {
			ExercisesData.ServerStatuses exercisesResult = (ExercisesData.ServerStatuses)async.Current;
			if (exercisesResult != ExercisesData.ServerStatuses.Success) {
				ExercisesData.CancelExercises( ExercisesData.ExercisesCancelTypes.Normal );
			}
		}
	}
#endregion

	/// <summary>
	/// スタミナUIの更新
	/// </summary>
	public void UpdateStaminaUI() {
		for (int i=0; i<m_staminaParent.transform.childCount; i++) {
			// Same pip rule as SetData: pip i is lit when stamina exceeds i.
			if (m_exercisesData.m_exercisesDataGroup.stamina > i) {
				m_staminaParent.GetChild (i).GetComponent<Image> ().sprite = m_staminaOnSprite;
			}
			else {
				m_staminaParent.GetChild (i).GetComponent<Image> ().sprite = m_staminaOffSprite;
			}
		}
	}
	
	/// <summary>
	/// カウンタ表示をリセット
	/// </summary>
	public void ResetStaminaCountdownText() {
		m_staminaText.text = string.Empty;
	}
	
	/// <summary>
	/// ローカル保存スタミナ数リセット
	/// </summary>
	public void LocalStaminaReset() {
		// Fills stamina locally to 5, the same value as MAX_STAMINA, without a server call. A
		// running counter then leaves its wait on the next frame.
		m_exercisesData.m_exercisesDataGroup.stamina  = 5;
		UpdateStaminaUI();
	}
}
