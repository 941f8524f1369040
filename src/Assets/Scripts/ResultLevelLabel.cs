/*
 * Fills the two level badges on a result screen, one for a unit's level before gaining exp and one
 * for after. SetData picks a shared background sprite from the unit's maximum reachable level. For
 * each badge it then shows either the max-level image, once exp has reached the unit's cap, or the
 * level number, with the tens digit shown only from level 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultLevelLabel : MonoBehaviour {

	[Header("Old Level")]
	[SerializeField] private Image m_oldBackgroundImg  = null;
	[SerializeField] private Image m_oldLevelOneImg    = null;
	[SerializeField] private Image m_oldLevelTenImg    = null;
	[SerializeField] private DisplayNumbers2D m_oldLevelNr       = null;
	[SerializeField] private Image m_oldMaxLevelImg    = null;

	[Header("New Level")]
	[SerializeField] private Image m_newBackgroundImg  = null;
	[SerializeField] private Image m_newLevelOneImg    = null;
	[SerializeField] private Image m_newLevelTenImg    = null;
	[SerializeField] private DisplayNumbers2D m_newLevelNr       = null;
	[SerializeField] private Image m_newMaxLevelImg    = null;

	[Header("Shared")]
	[SerializeField] private Sprite[] m_backgrounds;

	public void SetData( GlobalData.UnitData data, uint exp ) {
		// 背景色
		// 青 40 - 45
		// 桃 45 - 50
		// 金 50 - 55
		// 銀 55 - 60
		int maxLullLevel = GlobalData.GetUnitLv( GlobalData.GetUnitExpMax( data ) );
		// The thresholds are strict, so a cap of exactly 45 uses backgrounds[0]. Example: a cap of
		// 52 falls to the second branch and uses backgrounds[2]. Caps of 40 or below hide both
		// backgrounds, and m_backgrounds must hold at least four sprites.
		if( maxLullLevel > 55 ) {
			m_oldBackgroundImg.sprite = m_backgrounds[ 3 ];
			m_newBackgroundImg.sprite = m_backgrounds[ 3 ];
			m_oldBackgroundImg.enabled = true;
			m_newBackgroundImg.enabled = true;
		}
		else if( maxLullLevel > 50 ) {
			m_oldBackgroundImg.sprite = m_backgrounds[ 2 ];
			m_newBackgroundImg.sprite = m_backgrounds[ 2 ];
			m_oldBackgroundImg.enabled = true;
			m_newBackgroundImg.enabled = true;
		}
		else if( maxLullLevel > 45 ) {
			m_oldBackgroundImg.sprite = m_backgrounds[ 1 ];
			m_newBackgroundImg.sprite = m_backgrounds[ 1 ];
			m_oldBackgroundImg.enabled = true;
			m_newBackgroundImg.enabled = true;
		}
		else if( maxLullLevel > 40 ) {
			m_oldBackgroundImg.sprite = m_backgrounds[ 0 ];
			m_newBackgroundImg.sprite = m_backgrounds[ 0 ];
			m_oldBackgroundImg.enabled = true;
			m_newBackgroundImg.enabled = true;
		}
		else {
			m_oldBackgroundImg.enabled = false;
			m_newBackgroundImg.enabled = false;
		}


		// 実際にレベルアップが起こるかを判定して計算に使うレベルを変更する
		bool lvUp = GlobalData.GetUnitLv( data.exp ) != GlobalData.GetUnitLv( data.exp + exp );

		// 経験値からレベルに変換
		ulong oldLevel = GlobalData.GetUnitLv( data.exp );
		// Example: if the gained exp lifts a unit from level 9 to 10, oldLevel is 9 and newLevel
		// is 10, so the tens digit turns on only in the new badge.
		ulong newLevel = GlobalData.GetUnitLv( data.exp + exp );
		
		if( lvUp ) {
			// レベルアップする時は再計算
			oldLevel = GlobalData.GetUnitLv( data.exp );
		}

		// 旧レベル描画
		if( data.exp >= GlobalData.GetUnitExpMax( data ) ) {
			// At or past the cap, the digits are hidden and the max-level image replaces them, and
			// EnterNumbers is not called.
			m_oldLevelOneImg.enabled = false;
			m_oldLevelTenImg.enabled = false;
			m_oldMaxLevelImg.enabled = true;
		}
		else {
			m_oldLevelOneImg.enabled = true;
			m_oldLevelTenImg.enabled = true;
			m_oldMaxLevelImg.enabled = false;

			m_oldLevelTenImg.gameObject.SetActive( oldLevel >= 10 );
			m_oldLevelNr.EnterNumbers( oldLevel );
		}
		// 新レベル描画
		if( data.exp + exp >= GlobalData.GetUnitExpMax( data ) ) {
			// The new badge compares exp plus the gain against the same cap, so it can show max
			// level while the old badge still shows a number.
			m_newLevelOneImg.enabled = false;
			m_newLevelTenImg.enabled = false;
			m_newMaxLevelImg.enabled = true;
		}
		else {
			m_newLevelOneImg.enabled = true;
			m_newLevelTenImg.enabled = true;
			m_newMaxLevelImg.enabled = false;

			m_newLevelTenImg.gameObject.SetActive( newLevel >= 10 );
			m_newLevelNr.EnterNumbers( newLevel );
		}
	}
}
