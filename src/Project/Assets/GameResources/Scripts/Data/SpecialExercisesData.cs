/*
 * Loads the special-exercise screen's server data as a coroutine. It makes sure a GlobalData
 * instance exists and has loaded, fetches the exercise record, and stores it in
 * m_specialExercisesDataGroup for other scripts to read. Either error check stops the load through
 * LoadStop, so the final state change is reached only when both checks pass.
 */
using Battle;
using Battle.Script.Maps;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialExercisesData : SceneDataBase
{
	// サーバからデータ取得.
	public SpecialExercisesDataGroup m_specialExercisesDataGroup;
    /// <summary>
    /// Filled in one step from the server result. If that result is of another type, the struct
    /// keeps its default values, so both formation indices stay 0.
    /// </summary>
    public struct SpecialExercisesDataGroup
    {
        // マップ情報
        public ulong map_id;
        public string map_name;
        public ushort country_id;
        public BATTLEFIELD battle_type;

        // 敵情報.
        public ushort form_index0;
        public ushort form_index1;
        public Battle.Script.Units.WEAPON_KIND enemy0;
        public Battle.Script.Units.WEAPON_KIND enemy1;
        public Battle.Script.Units.WEAPON_KIND enemy2;

        // チャレンジ回数.
        public ulong challenge_count;

        // 報酬データ.
        public GlobalData.ItemData[] item_data;
    }

	// Use this for initialization
	void Start ()
	{

	}

	public override IEnumerator LoadDataUpdate()
	{
		SetState(STATE.NONE);

		if (!GlobalData.IsInstance())
		{
			// パラメータ.
			GameObject obj = new GameObject();
			// The new GlobalData may not register at once, so the loop below yields one frame at a
			// time until IsInstance is true, and only then loads its data.
			obj.AddComponent<GlobalData>();
			obj.SetParent(this.transform.gameObject, false);

			// 作り終わるまで待機.
			for (; !GlobalData.IsInstance();)
			{
				yield return null;
			}

			// ロード開始.
			yield return GlobalData.LoadGlobalData();
		}
		
		// 通信エラー確認.
		if (ErrorDialogManager.IsReturn() == true)
		{
			LoadStop();
			yield break;
		}
		
		// 訓練データ取得.
		var async = ServerData.GetSpecialExercisesData();
		yield return async;

		// 通信エラー確認.
		if (ErrorDialogManager.IsReturn() == true)
		{
			LoadStop();
			yield break;
		}

		// データ代入.
		if (async.Current is SpecialExercisesDataGroup)
		{
			m_specialExercisesDataGroup = (SpecialExercisesDataGroup)async.Current;
		}
		
		// ロード終了.
		SetState(SceneDataBase.STATE.LOADING);
	}
}
