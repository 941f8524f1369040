/*
 * A remodel menu button that, for four of its menu types, starts a first-time tutorial and then
 * passes its type to RemodelMenuMng.
 */
using UnityEngine;

public class RemodelMenuBtn : MonoBehaviour {
	public RemodelMenuMng.MENU_TYPE m_menuType;
	public RemodelMenuMng m_mng;

	private void Start() {
	}

	private void Update() {
	}

	public void OnClick() {
		// Training and the other types have no tutorial case, so they go straight to the manager.
		switch( m_menuType ) {
		case RemodelMenuMng.MENU_TYPE.UNIT_EVOLUTION:
			TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.UNIT_EVOLUTION );
			break;
		case RemodelMenuMng.MENU_TYPE.UNIT_LIMIT_BREAK:
			TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.UNIT_LIMIT_BREAK );
			break;
		case RemodelMenuMng.MENU_TYPE.UNIT_SKILL:
			TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.UNIT_SKILL );
			break;
		case RemodelMenuMng.MENU_TYPE.UNIT_SKILL_SP:
			TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.UNIT_SKILL_SP );
			break;
		}

		//メニュー選択に通達
		m_mng.ClickMenuBtn( m_menuType );
	}
}
