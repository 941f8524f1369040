/*
 * Draws one player slot in the exercises ready view, either for the local player (SetPlayerData)
 * or for an opponent (SetData). Both paths clear the unit icons under each position holder, clone
 * a UnitIcon per unit into its position and show a formation score. The battle button checks that
 * the player's formation 6 has at least one member and that stamina remains. Only then does it
 * hand the stored opponent data to ExercisesMainMng.ClickBattleBtn.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プレイヤー情報スロット
/// </summary>
public class ExercisesPlayerSlot :  MonoBehaviour
{
	/// <summary>
	/// 練習のメイン管理
	/// </summary>
	public ExercisesMainMng m_exercisesMainMng;
	
	/// <summary>
	/// ユニットのアイコン親
	/// </summary>
	public GameObject m_unitIconParent;

	/// <summary>
	/// ユニットのアイコンのプレハブ
	/// </summary>
	public GameObject m_unitIconPrefab;

	/// <summary>
	/// プレイヤーの名前
	/// </summary>
	public Text m_playerName;
	
	/// <summary>
	/// プレイヤーのレベル
	/// </summary>
	public Text m_playerLv;

	/// <summary>
	/// プレイヤーの編成値
	/// </summary>
	public Text m_bp;

	/// <summary>
	/// 対戦ボタン
	/// </summary>
	public Button m_battleBtn;

	/// <summary>
	/// プレイヤー情報
	/// </summary>
	public ExercisesData.ExercisesPlayerData m_exercisesPlayerData;

	/// <summary>
	/// 編成の値
	/// </summary>
	public Text m_formScoreText;

	/// <summary>
	/// 編成ボタン
	/// </summary>
	public Button m_formBtn;

	/// <summary>
	/// スロットの背景
	/// </summary>
	public Image m_slotBg;

	/// <summary>
	/// プレイヤーの背景
	/// </summary>
	public Sprite m_playerBg;

	/// <summary>
	/// 敵の背景
	/// </summary>
	public Sprite m_enemyBg;

	/// <summary>
	/// 段位のアイコン
	/// </summary>
	public Image m_DegreeIcon;

	void Start () {
	}

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	void Update () {
	}
	
	public void Init()
	{

	}

	/// <summary>
	/// プレイヤー情報をセットする
	/// </summary>
	/// <param name="bp"></param>
	public void SetPlayerData( ulong bp )
	{
		// Shows the local player's name, level, degree icon and the given BP. Formation 6
		// positions 0 to 4 are read, and each unit goes into the child holder with the same index.
		// The score is summed one unit at a time. The formation button appears only when no member
		// was found.
		m_slotBg.sprite = m_playerBg;
		m_DegreeIcon.sprite = GlobalData.GetDegreeImg( (int)GlobalData.GetUserData().degree );

		m_playerName.text = GlobalData.GetUserData().name;
		m_playerLv.text = GlobalData.GetUserLv(GlobalData.GetUserData().exp).ToString();
		m_bp.text = bp.ToString();
		for( int i = 0; i < m_unitIconParent.transform.childCount; i++ )
		{
			// Each position holder is passed to DestroyChildObject before new icons are added
			// under it.
			GameObjectEx.DestroyChildObject( m_unitIconParent.GetChild(i) );
		}
		int formationBpTotal = 0;
		int bpTotalCalculateCnt = 0;
		for( int i = 0; i < 5; i++ )
		{
			GlobalData.UnitData unitData = GlobalData.GetFormationMember( 6, i );
			// A null entry or card_id 0 counts as an empty position: it gets no icon and no score.
			if( unitData != null && unitData.card_id != 0 )
			{
				GameObject obj = Instantiate( m_unitIconPrefab );
				obj.GetComponent<UnitIcon>().Init();
				obj.GetComponent<UnitIcon>().SetData( unitData, UnitIcon.INFO_TYPE.NORMAL, false, false, false );
				obj.SetParent( m_unitIconParent.GetChild(i), false );
				formationBpTotal += FormationScore.GetFormationScore(new ulong[]{unitData.pcard_id});
				bpTotalCalculateCnt++;
			}
		}
		m_formBtn.gameObject.SetActive(bpTotalCalculateCnt == 0);

		m_formScoreText.text = formationBpTotal.ToString();
	}

	/// <summary>
	/// 受け取った相手情報をセットする
	/// </summary>
	/// <param name="data"></param>
	public void SetData( ExercisesData.ExercisesPlayerData data )
	{
		// Stores the opponent for ClickBattleBtn and hides the formation button. Icon i goes to
		// the holder at form_index[i], so form_index needs an entry per formation member and each
		// value must be below the holder count. The score covers the whole formation at once.
		m_slotBg.sprite = m_enemyBg;
		m_DegreeIcon.sprite = GlobalData.GetAllDegreeImg( (int)data.degree_id );
		m_formBtn.gameObject.SetActive(false);
		
		m_exercisesPlayerData = data;
		m_playerName.text = m_exercisesPlayerData.name;
		m_playerLv.text = GlobalData.GetUserLv(m_exercisesPlayerData.exp).ToString();

		m_bp.text = m_exercisesPlayerData.bp.ToString();

		for( int i = 0; i < m_unitIconParent.transform.childCount; i++ )
		{
			GameObjectEx.DestroyChildObject( m_unitIconParent.GetChild(i) );
		}
		if( m_exercisesPlayerData.formation != null )
		{
			for( int i = 0; i < m_exercisesPlayerData.formation.Length; i++ )
			{
				GameObject obj = Instantiate( m_unitIconPrefab );
				obj.GetComponent<UnitIcon>().Init();
				obj.GetComponent<UnitIcon>().SetData( m_exercisesPlayerData.formation[i], UnitIcon.INFO_TYPE.NORMAL, false, false, false );
				obj.SetParent( m_unitIconParent.GetChild((int)m_exercisesPlayerData.form_index[i]), false );
			}
		}
		
		m_formScoreText.text = FormationScore.GetFormationScore(m_exercisesPlayerData.formation).ToString();
	}

	/// <summary>
	/// 相手プレイヤー情報を見る
	/// </summary>
	public void ClickPlayerSlot()
	{
		m_exercisesMainMng.ClickUserSlot();
	}

	/// <summary>
	/// 対戦を始める
	/// </summary>
	public void ClickBattleBtn()
	{
		//編成数を取得
		int bpTotalCalculateCnt = 0;
		for( int i = 0; i < 5; i++ )
		{
			GlobalData.UnitData unitData = GlobalData.GetFormationMember( 6, i );
			if( unitData != null && unitData.card_id != 0 )
			{
				++bpTotalCalculateCnt;
			}
		}
		//編成数が一人以上いなければダイアログを表示
		if (bpTotalCalculateCnt > 0) {
			//スタミナがなければスタミナダイアログを開く
			if( m_exercisesMainMng.m_exercisesData.m_exercisesDataGroup.stamina > 0) {
				m_exercisesMainMng.ClickBattleBtn( m_exercisesPlayerData );
			} else {
				m_exercisesMainMng.m_exercisesMain.OpenStaminaDlg();
			}
		} else {
			StartCoroutine( MessageDlg.ViewMessage( "編成を行ってください。" ) );
		}
	}
}
