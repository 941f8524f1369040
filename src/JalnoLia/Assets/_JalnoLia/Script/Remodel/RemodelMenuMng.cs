/*
 * The remodel menu panel, which shows the home unit's stand image when the menu opens and forwards
 * menu button presses to RemodelMain.
 */
using UnityEngine;

public class RemodelMenuMng : MonoBehaviour {
	public enum MENU_TYPE : int {
		UNIT_TRAINING = 0,	//訓練
		UNIT_EVOLUTION,		//進化
		UNIT_EQUIP,			//装備拡張
		UNIT_LIMIT_BREAK,	//限界突破
		UNIT_SKILL,			//スキル
		UNIT_SKILL_SP,		//特化スキル
		UNIT_LIST,			//機体一覧
	}

	public RemodelMain m_remodelMain;
	public StandCharacter m_standCharMng;

	private void Start() {
	}

	private void Update() {
	}

	public void Init() {
	}

	//リモデルのオープニング
	public void OpenMenuUI() {
		//現在ユニットの表示
		GlobalData.UnitData unit_data = GlobalData.GetUserHomeUnit();
		// If there is no home unit, the stand image is not loaded.
		if( unit_data != null ) {
			StartCoroutine( m_standCharMng.StartLoadData( unit_data.stand_img, 0, GlobalData.GetCostumeStandImageName( unit_data.equip_pcostume_id ) ) );
		}
	}

	//☆押下

	//メニューのボタン
	public void ClickMenuBtn( MENU_TYPE type ) {
		// RemodelMain.OpenMenu acts on five of these types; for UNIT_EQUIP and UNIT_LIST it only
		// shows the gold bar.
		m_remodelMain.OpenMenu( type );
	}
}
