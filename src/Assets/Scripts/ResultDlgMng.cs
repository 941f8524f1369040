/*
 * Shows the post-battle result dialog. A scene object registers itself as the static instance in
 * Start, and StartSimpleResult waits for that instance, records a won battle and starts
 * StartResult. StartResult clears the quest scene, fetches battle data, rolls item and gold drops
 * and opens the dialog. GetResultDlg creates the dialog from a prefab on first use and reuses it
 * after that. DestoryResultDlg destroys the dialog, then frees memory over the next frames before
 * loading the requested scene.
 */
using UnityEngine;
using System.Collections;

public class ResultDlgMng : MonoBehaviour {

	public GameObject m_objectPrefab = null;
	public Material m_bgMat = null;
	public Sprite m_bgSprite = null;
	private GameObject m_object = null;

	private static ResultDlgMng s_instance = null;

	/// <summary>
	/// Returns null while no instance has run Start, and also when the prefab has no ResultDlg
	/// component; StartResult retries it once per frame.
	/// </summary>
	public static ResultDlg GetResultDlg() {
		if( s_instance == null ) {
			return null;
		}

		if( s_instance.m_object == null ) {
			s_instance.m_object = Instantiate( s_instance.m_objectPrefab ) as GameObject;
			s_instance.m_object.SetParent( s_instance.gameObject, false );
		}

		if( s_instance.m_bgMat != null ) {
		}

		ResultDlg result = s_instance.m_object.GetComponent<ResultDlg>();
		if( result != null ) {
			return result;
		}

		return null;
	}

	public static void DestoryResultDlg( SceneManager.GAME_SCENE scene ) {
		if( s_instance == null ) {
			return;
		}

		Destroy( s_instance.m_object );
		s_instance.m_object = null;

		if( s_instance.m_bgMat != null ) {
		}
		
		// The scene change runs as a coroutine on the instance, so the destroyed dialog is gone
		// before garbage collection and asset unloading run.
		s_instance.StartCoroutine( s_instance.DestAfter( scene ) );
	}

	public static IEnumerator StartSimpleResult() {

		while( s_instance == null ) {
			yield return null;
		}

		if( EventLog.CurrentBattle != null )
		{
			EventLog.CurrentBattle.Victory = true;
			// All three achievements are marked as met before the log entry is sent.
			EventLog.CurrentBattle.Achievements = new bool[]{ true, true, true };
			EventLog.LogBattleResult();
		}

		s_instance.StartCoroutine( s_instance.StartResult() );
	}

	public IEnumerator StartResult() {

		SceneManager.SetSceneDel( SceneManager.GAME_SCENE.QUEST, SceneManager.TRANS_EFFECT.NONE );
		MenuMain.m_isSceneResult = true;
		MenuMain.NoDisplay();
		while( SceneManager.IsScene( SceneManager.GAME_SCENE.QUEST ) == true ) {
			yield return null;
		}
		MenuMain.m_isSceneResult = true;
		MenuMain.NoDisplay();

		// The special flag is passed to the server as 1 or 0, and the reply is read from
		// async.Current further down.
		IEnumerator async = ServerData.GetBattleData( GlobalData.m_PreBattleData.map_id, ( ( GlobalData.m_PreBattleData.is_special == true ) ? 1 : 0 ) );
		yield return async;

		ResultDlg resultDlg = null;
		// GetResultDlg can return null until the instance and the prefab are ready, so it is
		// polled once per frame.
		while( resultDlg == null ) {
			resultDlg = GetResultDlg();
			yield return null;
		}

		AudioMain.PlayBGM( AudioMain.BGM.BATTLE, true );
		AudioMain.PlaySE_Battle( 0, AudioMain.SE_BATTLE.VICTORY );
		bool[] combatTarget = new bool[]{ true, true, true };

		GlobalData.ItemData[] itemData = null;
		int count = 0;
		int num = 0;
		uint drop_gold = 0;
		// If the reply is not BattleMapData, itemData stays null and no gold drops.
		if( async.Current is GlobalData.BattleMapData ) {
			GlobalData.BattleMapData m_MapData = ( GlobalData.BattleMapData )async.Current;

			if( m_MapData.drop_item_no != null ) {
				num = m_MapData.drop_item_no.Length;
			}

			// drop_item_no is two-dimensional, so Length counts every cell. Slots that no
			// successful roll fills keep item_id 0 and num 0.
			itemData = new GlobalData.ItemData[ num ];
			for( int i = 0; i < itemData.Length; i++ ) {
				itemData[ i ] = new GlobalData.ItemData();
				itemData[ i ].item_id = 0;
				itemData[ i ].num = 0;
			}

			if( num != 0 ) {
				// drop_wave_num gives how many drop entries each wave (row) actually uses.
				for( int i = 0; i < m_MapData.drop_wave_num.Length; i++ ) {
					int limitNum = m_MapData.drop_wave_num[ i ];
					for( int l = 0; l < limitNum; l++ ) {
						int itemNo = m_MapData.drop_item_no[ i, l ];
						// 入手確率
						int getPer = 0;
						switch( GlobalData.m_PreBattleData.item_rare[ itemNo ] ) {
		case 1: getPer = 65; break;
		case 2: getPer = 25; break;
		case 3: getPer = 9; break;
		case 4: getPer = 1; break;

						}

						// Example: rarity 3 starts at 9, and a bonus of 5 raises it to 14, so the
						// item drops when RandVal(100) returns less than 14. Rarities outside 1 to
						// 4 start at 0 and rely on the bonus alone.
						getPer += GlobalData.m_PreBattleData.bonus_plus_drop_per;
						
						int rand_per = RandManager.RandVal( 100 );
						if( rand_per < getPer ) {
							ushort m_getNebels = 0;
							switch( GlobalData.m_PreBattleData.item_rare[ itemNo ] ) {
								case 1: m_getNebels = 1; break;
								case 2: m_getNebels = 1; break;
								case 3: m_getNebels = 2; break;
								case 4: m_getNebels = 3; break;

							}

							if( m_getNebels > 3 ) {
								m_getNebels = 3;
							}
							// Treasure rarity is recorded per wave, except that drops from the
							// last wave count toward the wave before it. Example: with three
							// waves, a drop in wave 2 updates index 1; with a single wave, the
							// index stays 0.
							ushort tresureWave = 0;
							if( i < ( m_MapData.drop_wave_num.Length - 1 ) ) {
								tresureWave = ( ushort )i;
							}
							else {
								tresureWave = ( ushort )Mathf.Max( i - 1, 0 );
							}
							// The stored rarity is only ever raised, so each wave keeps the
							// highest value rolled.
							if( m_getNebels > m_MapData.drop_tresure_rare[ tresureWave ] ) {
								m_MapData.drop_tresure_rare[ tresureWave ] = m_getNebels;
							}

							int itemid = m_MapData.drop_item_no[ i, l ];
							itemData[ count ].item_id = GlobalData.m_PreBattleData.item_id[ itemid ];
							itemData[ count ].num = GlobalData.m_PreBattleData.item_num[ itemid ];
							itemData[ count ].rare = ( byte )GlobalData.m_PreBattleData.item_rare[ itemid ];
							// count advances only on successful rolls, so dropped items are packed
							// at the start of itemData.
							count++;
						}
					}
				}
			}

			// Gold drops only when drop_gold is positive and a roll falls below drop_gold_per.
			// Example: with a rate of 30, the gold drops when RandVal(100) returns less than 30.
			if( GlobalData.m_PreBattleData.drop_gold > 0 ) {
				int drop_gold_per = GlobalData.m_PreBattleData.drop_gold_per;
				if( RandManager.RandVal( 100 ) < drop_gold_per ) {
					drop_gold = GlobalData.m_PreBattleData.drop_gold;
				}
			}

		}

		resultDlg.Init();
		ulong mvpNo = 0;
		LoadWaitDlgManager.LoadEnd();
		// The dialog coroutine runs to completion before IsMainCamera(true) is called.
		yield return resultDlg.OpenResultDlg( GlobalData.m_PreBattleData.map_id, 1, 2, combatTarget, itemData, mvpNo, true, GlobalData.GetUnitLv( GlobalData.m_PreBattleData.boss_exp ), 0.0f, drop_gold );
		SceneManager.IsMainCamera( true );
	}

	void Start () {
		s_instance = this;
	}
	
	void Update () {
	}

	/// <summary>
	/// Each yield gives one frame: the first lets the destroyed dialog go, then garbage collection
	/// runs, then unused assets are unloaded, and only then does the loading transition start.
	/// </summary>
	private IEnumerator DestAfter( SceneManager.GAME_SCENE scene ) {
		yield return null;
		System.GC.Collect();
		yield return null;

		Resources.UnloadUnusedAssets();
		yield return null;

		SceneManager.SetScene( scene, SceneManager.TRANS_EFFECT.LOADING );
	}
}
