/*
 * Loads the shared unit-icon sprites before the equip scene proceeds. LoadDataUpdate first makes
 * sure a GlobalData instance exists, creating one under this object and loading its data if
 * needed. It then starts four sprite-loading coroutines at once and polls a completion flag for
 * each. When all four flags are set, it moves the state from NONE to LOADING.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using StockData = GlobalData.EquipItemData;
using UniRx;

public class EquipData : SceneDataBase {
	/// <summary>
	/// Holds one completion flag per sprite-loading coroutine; each subscription sets its own flag
	/// when its coroutine emits on finishing.
	/// </summary>
	struct DataAssets {
		public bool icon_chara_created;
		public bool icon_bg_created;
		public bool icon_frame_created;
		public bool spine_icon_chara_created;
	};
	void Start() {}

	public override IEnumerator LoadDataUpdate() {
		DataAssets s_Loads;

		SetState( STATE.NONE);

		// GlobalDataを探して、なければつくる
		if( !GlobalData.IsInstance()) {
			// new gameobject
			GameObject gobj = new GameObject();
			gobj.AddComponent<GlobalData>();
			GameObjectEx.SetParent(gobj, this.gameObject,false);
			// AddComponent alone may not register the instance at once, so the coroutine polls
			// each frame before loading global data into it.
			while( !GlobalData.IsInstance()) {
				yield return null;
			}
			yield return GlobalData.LoadGlobalData();

		}

		float check_time = Time.realtimeSinceStartup;

		s_Loads.icon_bg_created = false;
		// AddTo ties each subscription to this GameObject, so destroying the object disposes it.
		Observable.FromCoroutine(GlobalData.LoadUnitIconBgSprite)
			.Subscribe(_ => s_Loads.icon_bg_created = true)
				.AddTo(gameObject);

		s_Loads.icon_frame_created = false;
		Observable.FromCoroutine(GlobalData.LoadUnitIconFlameSprite)
			.Subscribe(_ => s_Loads.icon_frame_created = true)
				.AddTo(gameObject);

		s_Loads.icon_chara_created = false;
		Observable.FromCoroutine(GlobalData.LoadUnitIconDataSprite)
			.Subscribe(_ => s_Loads.icon_chara_created = true)
				.AddTo(gameObject);

		s_Loads.spine_icon_chara_created = false;
		Observable.FromCoroutine(GlobalData.LoadSpineUnitIconDataSprite)
			.Subscribe(_ => s_Loads.spine_icon_chara_created = true)
				.AddTo(gameObject);

		// Returns only after all four flags are true; otherwise it yields a frame and checks
		// again.
		while (true) {
			if (!s_Loads.icon_bg_created)
			{
				yield return null;
				continue;
			}
			if (!s_Loads.icon_frame_created)
			{
				yield return null;
				continue;
			}
			if (!s_Loads.icon_chara_created)
			{
				yield return null;
				continue;
			}
			if (!s_Loads.spine_icon_chara_created)
			{
				yield return null;
				continue;
			}

			break;
		}

		SetState( STATE.LOADING);
	}
}
