/*
 * Manages a unit's movement effects. Init picks a base effect, plus a second terrain effect for
 * certain weapon kinds on land or ocean, parents both to the unit and hides them. IsActive toggles
 * both effects and, when turning them on, plays a movement sound chosen by weapon kind and
 * terrain. VecRot aims both effects at a point.
 */
using UnityEngine;

using Battle.Script.Effects;

namespace Battle.Script.Units
{
	public class UnitMoveEffect : MonoBehaviour
	{
		GameObject m_MoveEffect			= null;
		GameObject m_MoveSecondEffect 	= null;
		TERRAIN m_Terrain;
		WEAPON_KIND m_Kind;
		
		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(TERRAIN terrain, WEAPON_KIND kind)
		{
			// Without effect data nothing is created, so IsActive and VecRot expect Init to have
			// passed this check.
			if(EffectManager.Instance().Data == null) return;
			m_Terrain = terrain;
			m_Kind = kind;
			switch(terrain){
				case TERRAIN.LAND:
				{
					if(kind == WEAPON_KIND.SENSYA || kind == WEAPON_KIND.TAIKUSENSYA)
					{
						m_MoveSecondEffect 	= EffectManager.Instance().GetMoveEffect(MOVETYPE.SAND_MOVE);
					}
				}
				break;
				case TERRAIN.OCEAN:
				{
					if(kind == WEAPON_KIND.SENSUIKAN || kind == WEAPON_KIND.KUBO || kind == WEAPON_KIND.HOKYUKAN || kind == WEAPON_KIND.KUTHIKUKAN)
					{
						m_MoveSecondEffect 	= EffectManager.Instance().GetMoveEffect(MOVETYPE.SEA_MOVE);
					}
				}
				break;
			}

			m_MoveEffect 	= EffectManager.Instance().GetMoveEffect(MOVETYPE.CHARA_MOVE);
			
			m_MoveEffect.SetParent(this.gameObject, false);
			// The effect is parented in local space and then raised 0.1 above the unit's origin.
			m_MoveEffect.transform.localPosition += new Vector3(0.0f, 0.1f, 0.0f);
			
			if(m_MoveSecondEffect != null){
				// The second effect keeps its world transform when it is reparented.
				m_MoveSecondEffect.SetParent(this.gameObject, true);
			}

			IsActive(false);
		}
		
		/// <summary>
		/// アクティブ状態設定
		/// </summary>
		public void IsActive(bool Is)
		{
			m_MoveEffect.SetActive(Is);
			if(m_MoveSecondEffect != null){
				m_MoveSecondEffect.SetActive(Is);
			}
			if(Is){
				// Aircraft play the sky sound on any terrain. Other kinds choose a sound by
				// terrain, and on any terrain other than land or ocean no sound plays.
				if(m_Kind == WEAPON_KIND.BAKUGEKIKI || m_Kind == WEAPON_KIND.SENTOKI)
				{
					AudioMain.PlaySE_Battle(1, AudioMain.SE_BATTLE.SKY_MOVE);
				}else if(m_Kind == WEAPON_KIND.SENSYA || m_Kind == WEAPON_KIND.TAIKUSENSYA){
					if(m_Terrain == TERRAIN.LAND){
						AudioMain.PlaySE_Battle(1, AudioMain.SE_BATTLE.LAND_MOVE);
					}else if(m_Terrain == TERRAIN.OCEAN){
						AudioMain.PlaySE_Battle(1, AudioMain.SE_BATTLE.OCENA_MOVE);
					}
				}else{
					if(m_Terrain == TERRAIN.LAND){
						AudioMain.PlaySE_Battle(1, AudioMain.SE_BATTLE.MOVE_TAIYA);
					}else if(m_Terrain == TERRAIN.OCEAN){
						AudioMain.PlaySE_Battle(1, AudioMain.SE_BATTLE.OCENA_MOVE);
					}
				}
			}
		}

		/// <summary>
		/// 移動エフェクトを向きたい方向に
		/// </summary>
		public void VecRot(Vector3 targetPos)
		{
			m_MoveEffect.transform.LookAt(targetPos);
			if(m_MoveSecondEffect != null)
			{
				m_MoveSecondEffect.transform.LookAt(targetPos);
			}
		}
	}
}
