/*
 * Shows a unit's shield and debuff-immunity effect objects. Init gets them from the effect
 * manager, makes them follow the unit's position and subscribes to the skill effects' active
 * event, which switches each one on or off from the unit's current state. Hiding the unit turns
 * off any visible effect and remembers it, and displaying the unit again turns it back on.
 */
using System;
using UnityEngine;
using UniRx;
using Battle.Script.Effects;
using Battle.Script.Skills;
using Battle.Script.SkillEffects;

namespace Battle.Script.Units
{
	public class UnitStatusEffect : MonoBehaviour
	{
		UnitCore m_Core = null;
		GameObject m_MutekiObj;
		GameObject m_JyotaiMutekiObj;
		/// <summary>
		/// Set only when hiding the unit switched an effect off, so showing the unit restores
		/// exactly those effects.
		/// </summary>
		bool m_Muteki_once_hidden = false;
		bool m_Jyotai_once_hidden = false;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(UnitCore core)
		{
			m_Core = core;
			m_MutekiObj = EffectManager.Instance().GetEffect(EFFECT_TYPE.BARRIER);
			m_JyotaiMutekiObj = EffectManager.Instance().GetEffect(EFFECT_TYPE.BARRIERDEB);
			
			core.Pos.Subscribe( a => { m_MutekiObj.transform.position = a; });
			core.Pos.Subscribe( a => { m_JyotaiMutekiObj.transform.position = a; });
			
			// シールド情報は変化したらイベントを発生して通知してくれる
			SkillActivateManager.Instance().Effects.OnActiveEvent += OnActiveEvent;
			
			m_MutekiObj.SetParent(EffectManager.Instance().gameObject, false);
			m_JyotaiMutekiObj.SetParent(EffectManager.Instance().gameObject, false);
			
			IsMuteki(false);
			IsJyoutaiMuteki(false);
			
			core.Display.Subscribe( a => {
				if(a){
					if(m_Muteki_once_hidden){
						m_Muteki_once_hidden = false;
						IsMuteki(true);
					}
					if(m_Jyotai_once_hidden){
						m_Jyotai_once_hidden = false;
						IsJyoutaiMuteki(true);
					}
				}else{
					if(m_MutekiObj.activeSelf){
						m_Muteki_once_hidden = true;
						IsMuteki(false);
					}
					if(m_JyotaiMutekiObj.activeSelf){
						m_Jyotai_once_hidden = true;
						IsJyoutaiMuteki(false);
					}
				}
			});
		}
		
		private void OnDestroy()
		{
			SkillActivateManager.Instance().Effects.OnActiveEvent -= OnActiveEvent;
		}
		
		private void OnActiveEvent(ActiveEventArgs e)
		{
			// Events are ignored while this object is inactive.
			if(!gameObject.activeSelf) return;
			IsJyoutaiMuteki(e.Effects.IsDebuffImmune(m_Core));
			IsMuteki(e.Effects.IsShielded(m_Core));
		}

		public void IsMuteki(bool Is)
		{
			m_MutekiObj.SetActive(Is);
		}

		public void IsJyoutaiMuteki(bool Is)
		{
			m_JyotaiMutekiObj.SetActive(Is);
		}
	}
}
