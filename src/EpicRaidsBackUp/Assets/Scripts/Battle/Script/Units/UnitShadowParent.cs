/*
 * Holds one shared parent object for unit shadows so they can be shown or hidden together. The
 * first instance to start becomes that parent, and both static methods need it.
 */
using UnityEngine;

namespace Battle.Script.Units
{
	public class UnitShadowParent : MonoBehaviour
	{
		static UnitShadowParent s_Instance = null;
		
		//*子を加える
		public static void AddChild(GameObject child)
		{
			child.SetParent(s_Instance.gameObject, false);
		}
		
		//*アクティブのセットを行う
		public static void SetActive(bool Is)
		{
			s_Instance.gameObject.SetActive(Is);
		}

		void Start()
		{
			if(s_Instance == null) {
				s_Instance = this;
			} else {
				Destroy(this);
			}
		}

		void OnDestroy()
		{
			if (s_Instance == this) s_Instance = null;
		}
	}
}
