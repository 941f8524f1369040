/*
 * Lets the player choose a skill target by tapping a unit. SetTargetDisplay works out the valid
 * targets, shows their icons and turns on only their colliders. While IsTargetTapUpdate is true,
 * Update casts a ray on each mouse press against the unit layer and publishes the tapped unit's
 * form_id through SelectHexId, along with its side. Initialize must run before SetTargetDisplay
 * because it creates m_PutList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Battle.Script.Units;
using Battle.Script.Skills;
using UniRx;
using UnityEngine.EventSystems;

namespace Battle.Script.GameManager
{
	public class TargetObjCollider : MonoBehaviour 
	{
		public bool IsTargetTapUpdate { get; set; }
		[SerializeField]
		private Camera m_iCamera						 = null;
		[SerializeField]
		private TargetIconManager _TargetMg				 = null;
		/// <summary>
		/// -1 means nothing is selected, and SelectClear sets it back to that value; subscribers
		/// are notified when the value changes.
		/// </summary>
		private ReactiveProperty<int> m_SelectHexId		 = new ReactiveProperty<int>(-1);
		public IReadOnlyReactiveProperty<int> SelectHexId { get{ return m_SelectHexId; } }
        private List<int> m_PutList;
        public static TargetObjCollider s_instance = null;

        public void Start()
        {
            if (s_instance == null)
            {
                // Only the first instance registers here; any later ones stay active but cannot be
                // reached through s_instance.
                s_instance = this;
            }
        }
        public void SelectClear()
        {
			m_SelectHexId.Value = -1;
        }
        public SIDE SelectSide { get; set; }
		private RaycastHit m_Hit;
		public void Initialize()
		{
			m_PutList		= new List<int>();
			SelectSide		= SIDE.NONE;
			IsTargetTapUpdate = false;
			_TargetMg.Init();
			ObjDisplayClear();
			_TargetMg.Clear();
			Dictionary<int, BoxCollider> pDic = UnitDataManager.Instance().UnitCollider;
			// Every collider starts disabled, so no unit can be hit until SetTargetDisplay turns
			// on the valid ones.
			foreach (BoxCollider collider in pDic.Values)
			{
				collider.enabled = false;
			}
		}
	
		public void SetTargetDisplay(UnitCore my, SIDE skillSide, TARGET_ACTIVATION act, bool isResuscitatoin)
		{
			var targetSide 				= UnitDataManager.TargetSide(my.Side, skillSide);
			var selectHexIdList 		= UnitDataManager.Instance().GetSelectList(my, skillSide, act, isResuscitatoin);
			m_PutList.Clear();
			_TargetMg.Clear();
			for(int i=0; i<selectHexIdList.Count; ++i){
				m_PutList.Add(selectHexIdList[i].UnitParameter.Value.form_id);
			}
			_TargetMg.SetDisplay(targetSide, m_PutList.ToArray());

			var collider 				= UnitDataManager.Instance().UnitCollider;
			// Turning everything off first means only units in the current list can be hit by the
			// ray.
			foreach(var ele in collider)
			{
				ele.Value.enabled = false;
			}
			for(int i = 0; i < selectHexIdList.Count; i++)
			{
				// Colliders are looked up by MyNumber, while the icons are keyed by form_id.
				collider[selectHexIdList[i].MyNumber].enabled = true;
			}
		}

        public void ObjDisplayClear()
        {
            _TargetMg.Clear();
        }

		private void TargetTapProcess()
		{
			if(true == Input.GetMouseButtonDown(0))
			{
				var rayFrist	 = m_iCamera.ScreenPointToRay(Input.mousePosition());
				if(true == Physics.Raycast( rayFrist.origin, rayFrist.direction, out m_Hit,
					                       float.PositiveInfinity, (int)LAYER.UNIT)){
					var iHitCore 	= m_Hit.transform.gameObject.GetComponent<UnitCore>();
                    // During a tutorial step, a tap only counts if the tutorial accepts this unit;
                    // otherwise the selection is left as it was.
                    if (GlobalData.GetUserData().tutorial_step != 0)
                    {
                        if (TuatrialManager.StaticGoNextTutorialStep(iHitCore.UnitParameter.Value.form_id) == false)
                        {
                            return;
                        }
                    }

					if(iHitCore.Side == SIDE.ALLY)
					{
						SelectSide	= SIDE.ALLY;
					}else{
						SelectSide	= SIDE.ENEM;
					}
					m_SelectHexId.Value = iHitCore.UnitParameter.Value.form_id;
					var collider 				= UnitDataManager.Instance().UnitCollider;
					// Keys 0 to Count-1 are disabled after a pick, so further taps miss until
					// targets are shown again.
					for(int i = 0; i < collider.Count; i++)
					{
						collider[i].enabled = false;
					}
				}
			}
		}
	
		private void Update() 
		{
			if(false == IsTargetTapUpdate){return;}
			TargetTapProcess();
		}
	}

}
