/*
 * Creates a shadow for a unit from the effect data's prefab, scales it and places it under the
 * shared shadow parent. The shadow then stays under the unit at a fixed height of -8 and is
 * visible only while the unit is displayed.
 */
using System;
using UnityEngine;
using UniRx;
using Battle.Script.Effects;

namespace Battle.Script.Units
{
	public class UnitShadow : MonoBehaviour
	{
		float m_StandardHeight = 0.0f;
		GameObject m_ShadowObject = null;

		//*初期化
		public void Init(UnitCore core)
		{
			if(EffectManager.Instance().Data == null) return;
			m_StandardHeight = core.Pos.Value.y;
			m_ShadowObject = EffectManager.Instance().Data.UnitShadow;
			
			m_ShadowObject = (GameObject)GameObject.Instantiate(m_ShadowObject);
			m_ShadowObject.SetScale(180);
			
			core.Pos.Subscribe( _ => { m_ShadowObject.transform.position = new Vector3(core.Pos.Value.x, -8, core.Pos.Value.z); } );
			core.Display.Subscribe( a => { m_ShadowObject.SetActive(a); } );
			
			UnitShadowParent.AddChild(m_ShadowObject);
		}
	}
}
