/*
 * Creates the battle data in a fixed order. Some loads are awaited directly. Others run in the
 * background through UniRx and set a flag in the static s_Loads when they finish. Before
 * CreateData ends it waits for the spine animations, cut-in sprites, effects and the first map.
 * Phase code reads the same static flags, such as skillName_Created, effect_Created and
 * bullet_Created, to wait for loads that are still running.
 */
using UnityEngine;
using System.Collections;
using UniRx;

using Battle.Script.Bullets;
using Battle.Script.Anims;
using Battle.Script.Maps;
using Battle.Script.Units;
using Battle.Script.Effects;
using Battle.Script.Objects.Treasures;
using Battle.Script.Skills;
using Battle.Script.ScriptableObjects;
using Battle.Script.GameManager.Phase;

using Battle.Script.Cameras;

namespace Battle.Script.GameManager
{
	public class DataLoadManager : MonoBehaviour
	{

		/// <summary>
		/// Completion flags; each is set to true when its load finishes, and phases poll them.
		/// </summary>
		public struct ResourcesLoad
		{
			public bool effect_Created;
			public bool spine_anim_Created;
			public bool bullet_Created;
			public bool active_unitIcon_Created;
			public bool skillName_Created;
			public bool specialSkillName_Created;
			public bool skillChara_Created;
			public bool specialSkillChara_Created;
			public bool[] map_Created;
			public bool cutInSprites_Created;
			public bool[] delayedCutInSprites_Created;
		}

		public struct ResourcesLoadEffect{
			public bool dmg_Created;
			public bool specialatk_Created;
			public bool abnormal_Created;
			public bool effect_Created;
			public bool special_Created;
		}

		public static ResourcesLoad s_Loads;
		private ResourcesLoad s_Loads_effect;

		[SerializeField]
		private MapModelData _MapModelData;

		[SerializeField]
		private MapServerData _MapServerData;

		/// <summary>
		/// Map server data comes first, because PhaseManager takes its wave count from it. Unit
		/// data must exist before the cut-in and map steps that follow.
		/// </summary>
		public IEnumerator CreateData()
		{
			float check_time = Time.realtimeSinceStartup;
			//マップデータ作成に必要
			yield return _MapServerData.SetMapData(GlobalData.m_PreBattleData.is_exercises);
			//フェーズチェンジャー作成　自身をLocaterにとりマネージャー化
			PhaseManager.Instance().Init(_MapServerData.MapData.wave);
			//エフェクトmanager作成　自身をLocaterにとりマネージャー化
			EffectManager.Instance().Init();
			//演出用エフェクトPreObject作成
			yield return EffectManager.Instance().Data.CreateEffectBattlePreObjects();
			//スパインアニメーションmanager作成　自身をLocaterにとりマネージャー化
			SpineAnimManager.Instance().Init();
			//演出用アニメーション作成
			yield return SpineAnimManager.Instance().Data.CreatePreSpineAnimation();		

			//バトル用のスパインを作成
			s_Loads.spine_anim_Created = false;
			// Runs the coroutine in the background; AddTo ties the subscription to this
			// GameObject, so destroying it disposes the subscription.
			Observable.FromCoroutine(() => SpineAnimManager.Instance().Data.CreateSpineAnimation())
			.Subscribe(_ => 
				{
					s_Loads.spine_anim_Created = true;	
				}).AddTo(gameObject);

			//データ保存用
			//ユニット作成
			//前へ移動　データが無いとユニットのアニメーション用リストができない
			yield return UnitDataManager.Instance().CreateUnitData(_MapServerData.MapData);

			//バトルで使うエフェクトの作成
			s_Loads.effect_Created = false;
			Observable.FromCoroutine(() => EffectManager.Instance().Data.CreateEffectObjects())
			.Subscribe(_ => 
				{
					s_Loads.effect_Created = true;	
				}).AddTo(gameObject);

			//BGから作成させないとパーティ画面でアイコンを使った時に止まるかも
			yield return GlobalData.LoadOnlyUnitBtIconSprite();
			s_Loads.active_unitIcon_Created = true;

			s_Loads.cutInSprites_Created = false;
			Observable.FromCoroutine(LoadCutInSprites)
			.Subscribe(_ => 
				{
					s_Loads.cutInSprites_Created = true;	
				}).AddTo(gameObject);

			//アイテム用Object作成
			TreasureManager.Instance().Init();
			yield return TreasureManager.Instance().Data.CreateTreasureObj();

			//次のフェーズ用マップバージョンを作成
			_MapModelData.Init(_MapServerData.MapData.field);
			// One flag per map field; only index 0 is set here, when the background CreateMap
			// completes.
			s_Loads.map_Created = new bool[_MapServerData.MapData.field.Length];
			for(int i = 0; i < s_Loads.map_Created.Length; ++i){
				s_Loads.map_Created[i] = false;
			}
			//最初のマップは作成を待つ
			Observable.FromCoroutine(_MapModelData.CreateMap)
			.Subscribe(_ => 
				{
					s_Loads.map_Created[0] = true;	
				}).AddTo(gameObject);

			//射出array作成
			s_Loads.bullet_Created = false;

			// Bullets are awaited, so bullet_Created is already true before the code waits on the
			// other flags.
			yield return BulletManager.Instance().LoadObject();
			s_Loads.bullet_Created = true;

			yield return BattleCamera.Instance().CreateSpecialCamera();
			yield return BattleCamera.Instance().CreateSpecialWhiteOut();

			// PrefabSettitng needs the background spine load, so it waits here first.
			while(!s_Loads.spine_anim_Created){
				yield return null;
			}
			SpineAnimManager.Instance().PrefabSettitng();

			// SettingChara needs both the cut-in sprites and the effect objects to be finished.
			while(!s_Loads.cutInSprites_Created || !s_Loads.effect_Created){
				yield return null;
			}
			UnitDataManager.Instance().SettingChara();

			while(!s_Loads.map_Created[0]){
				yield return null;
			}
				
			// The flag stays true only when every delayed flag is true. For example, [true, false,
			// true] clears it, and ReleaseDelayedLoading is called. The array exists by now,
			// because LoadCutInSprites creates it before cutInSprites_Created is set.
			bool skipReleaseDelayed = true;
			for (int i = 0; i < s_Loads.delayedCutInSprites_Created.Length; i++)
			{
				if(!s_Loads.delayedCutInSprites_Created[i])
				{
					skipReleaseDelayed = false;
				}
			}

			if(!skipReleaseDelayed)
			{
				GlobalData.ReleaseDelayedLoading();
			}

			_MapModelData.releaseDelayedMapLoad = true;
		}

		/// <summary>
		/// Loads the sprites in order: damage cut-ins, skill names, special skill names, skill
		/// characters, then special skill characters, setting each flag after its load. It then
		/// starts WaitForDelayedSprites without awaiting it, so cutInSprites_Created can become
		/// true before the delayed sprites are done.
		/// </summary>
		private IEnumerator LoadCutInSprites()
		{
			GlobalData.FindEnemyIdsThatCanBeLoadedDelayed();

			// Three delayed flags, all starting false; WaitForDelayedSprites and CreateData both
			// read them.
			s_Loads.delayedCutInSprites_Created = new bool[3];
			for(int i = 0; i < s_Loads.delayedCutInSprites_Created.Length; ++i){
				s_Loads.delayedCutInSprites_Created[i] = false;
			}

			//スキルネームが読み込まれたらカットインの読み込みを開始する
			yield return GlobalData.LoadOnlyDmgCutSprite();
			yield return GlobalData.UpdateBattleSkillNameSprite();
			s_Loads.skillName_Created = true;
			yield return GlobalData.UpdateBattleSpecialSkillNameSprite();
			s_Loads.specialSkillName_Created = true;

			yield return GlobalData.UpdateBattleSkillCharaSprite();
			s_Loads.skillChara_Created = true;

			yield return GlobalData.UpdateBattleSpecialSkillCharaSprite();
			s_Loads.specialSkillChara_Created = true;

			StartCoroutine(WaitForDelayedSprites());
		}

		//遅延読み込みしなかったスプライトが読み込みがすべて完了したのを確認する
		//持っている必要がないデータなので解放する
		private IEnumerator WaitForDelayedSprites()
		{
			// Checks every frame until all delayed flags are true, then calls UnsetDelayedIdsList.
			// It always yields at least one frame, even when the flags are already true.
			bool doneLoading = true;
			do
			{
				doneLoading = true;
				for(int i = 0; i < s_Loads.delayedCutInSprites_Created.Length; ++i){
					if(!s_Loads.delayedCutInSprites_Created[i]){
						doneLoading = false;
					}
				}

				yield return null;
			}
			while (doneLoading == false);

			GlobalData.UnsetDelayedIdsList();
		}
	}
}
