/*
 * Plays the battle's Spine cut-in animations and waits for them to finish, as coroutines. A single
 * scene instance registers itself in Awake; Init must run before PrefabSettitng, because the
 * prefabs come from the SpineAnimData it creates. PrefabSettitng instantiates four reusable
 * objects (start cut-in, skill, special skill, damage cut-in), and each wait method fills one with
 * textures, reinitializes its skeleton and plays track 0. Every wait sets the shared m_Trg flag,
 * subscribes AnimatonEnd to the Complete event and yields frames until that handler clears the
 * flag. So only one wait should run at a time: any Complete event ends whichever loop is current.
 */
namespace Battle.Script.Anims
{
using System;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Skills;
using Battle.Script.UIs.Menus;
using Battle.Script.Units;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/**
	*	@brief スパインアニメーションクラス
	*	@note　Monobehavior継承になってしまっている
	*/
public class SpineAnimManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake and cleared in OnDestroy; Instance() returns null before Awake and
	/// after destruction.
	/// </summary>
	private static SpineAnimManager s_Instance;

	[SerializeField] GameObject _SpineParent;
	[SerializeField] Material[] _CombatMaterials;
	/// <summary>
	/// One texture reused for every duplicate slot in ComBatWait, so its name ends up as the last
	/// duplicate slot's number.
	/// </summary>
	[SerializeField] Texture2D _DammyTexture;

	SpineAnimData m_SpineAnimData;

	/// <summary>
	/// True while a wait loop runs; cleared only by AnimatonEnd.
	/// </summary>
	bool m_Trg = false;

	/// <summary>
	/// Seconds elapsed during the current damage cut-in, used to time its slow-motion phase; reset
	/// to 0 when that cut-in ends.
	/// </summary>
	[NonSerialized]
	public static float dts;

	/// <summary>
	/// Cached by PrefabSettitng and reused on every call, unlike the objects from
	/// AnimEndWait(SPINE_TYPE), which are destroyed after playing.
	/// </summary>
	GameObject m_CombatChara;
	GameObject m_AttackCutData;
	GameObject m_SkillCutData;
	GameObject m_DatuiCutData;

	/// <summary>
	/// Its model supplies the IsCutIn and IsDmgCutIn switches that let the cut-in waits return at
	/// once.
	/// </summary>
	[SerializeField] MenuPresenter _MenuPresenter;

	public static SpineAnimManager Instance()
	{
		return s_Instance;
	}

	/**
		*	@brief アニメーションデータ
		*	@return
		*/
	public SpineAnimData Data {
		get
		{
			return this.m_SpineAnimData;
		}
	}

	/// <summary>
	/// Must be called before PrefabSettitng or GetInstanceAnimObj; OnDestroy only tears down the
	/// cached objects when this data exists.
	/// </summary>
	public void Init()
	{
		this.m_SpineAnimData = new SpineAnimData();
	}

	/**
		*	@brief コンバットシーンやスキルなどのキャッシュしておくープレハブセッティング
		*	@return
		*/
	public void PrefabSettitng()
	{
		m_CombatChara = this.GetInstanceAnimObj(SPINE_TYPE.COMBAT_CHARA);
		m_AttackCutData = this.GetInstanceAnimObj(SPINE_TYPE.SPECIAL_SKILL);
		m_SkillCutData = this.GetInstanceAnimObj(SPINE_TYPE.SKILL);
		m_DatuiCutData = this.GetInstanceAnimObj(SPINE_TYPE.DMG_CUT);
		// Kept hidden until a wait method activates them. GetInstanceAnimObj has already parented
		// each one to this object, and the SetParent calls that follow move them under
		// _SpineParent.
		m_CombatChara.SetActive(false);
		m_AttackCutData.SetActive(false);
		m_SkillCutData.SetActive(false);
		m_DatuiCutData.SetActive(false);

		// #99345 暫定的にリストを内部Prefabとして持っておく API未対応の為
		m_CombatChara.SetParent(_SpineParent, false);
		m_AttackCutData.SetParent(_SpineParent, false);
		m_SkillCutData.SetParent(_SpineParent, false);
		m_DatuiCutData.SetParent(_SpineParent, false);
	}

	/**
		*	@brief SpineObjのインスタンス
		*	@param type アニメーションタイプ
		*	@return
		*/
	public GameObject GetInstanceAnimObj(SPINE_TYPE type)
	{
		// The enum's integer value indexes the prefab array, so the SPINE_TYPE order must match
		// the order of BattleAnimSpineObject.
		GameObject obj = (GameObject)GameObject.Instantiate(this.Data.BattleAnimSpineObject[(int)type]);

		this.SetLayerParentSetting(obj);

		// SpineGraphicかどうかで情報取得方法が変わるらしい
		if (obj.HasComponent<SkeletonGraphic>())
		{
			SkeletonGraphic graphic = obj.GetComponent<SkeletonGraphic>();
			// Reassigns a shader fetched by the material's own shader name.
			graphic.material.shader = Shader.Find(graphic.material.shader.name);
		}
		else
		{
			var meshRenderer = obj.gameObject.GetComponent<MeshRenderer>();
			// Objects without a SkeletonGraphic are assumed to have a MeshRenderer. Setting
			// sharedMaterial changes the material asset that other renderers may share.
			meshRenderer.sharedMaterial.shader = Shader.Find("Spine/Skeleton Tint Black");
		}

		return obj;
	}

	/**
		*	@brief アニメーションだけ再生したい場合
		*	@param type アニメーションタイプ
		*	@param sortingLayer アニメーションソートレイヤー
		*	@param animationName アニメーション名称
		*	@return
		*/
	public IEnumerator AnimEndWait(SPINE_TYPE type, int sortingLayer = 0, string animationName = null)
	{
		// A fresh instance is made on every call, and SkeletonAnimEndWait destroys it when the
		// animation completes.
		GameObject obj = this.GetInstanceAnimObj(type);
		yield return this.AnimEndWait(obj, sortingLayer, animationName);
	}

	/**
		*	@brief アニメーションだけ再生したい場合
		*	@param obj アニメーションオブジェクト
		*	@param sortingLayer アニメーションソートレイヤー
		*	@param animationName アニメーション名称
		*	@return
		*/
	public IEnumerator AnimEndWait(GameObject obj, int sortingLayer = 0, string animationName = null)
	{
		// The GameObject overload also destroys the object it is given, so a cached cut-in object
		// must not be passed in.
		bool isGraphic = obj.HasComponent<SkeletonGraphic>();

		if (isGraphic)
		{
			SkeletonGraphic graphic = obj.GetComponent<SkeletonGraphic>();

			yield return SkeletonAnimEndWait(obj, graphic.AnimationState, animationName);
		}
		else
		{
			// Zero means the renderer's sorting order is left as it is; the SkeletonGraphic branch
			// ignores this parameter.
			if (sortingLayer != 0)
			{

				var meshRenderer = obj.gameObject.GetComponent<MeshRenderer>();

				meshRenderer.sortingOrder = sortingLayer;
			}

			SkeletonAnimation animaton = obj.GetComponent<SkeletonAnimation>();

			// Only the SkeletonAnimation path gets the tutorial hook.
			TuatrialCheck(obj, animaton);

			yield return SkeletonAnimEndWait(obj, animaton.AnimationState, animationName);
		}
	}

	/**
		*	@brief バトルプレピアースのアニメーション（こいつだけは特別）
		*	@return 
		*/
	public IEnumerator ComBatWait()
	{
		List<UnitCore> unitList = UnitDataManager.Instance().SoltieAllyList;

		GameObject obj = this.m_CombatChara;
		obj.SetActive(false);
		var mesh = obj.gameObject.GetComponent<MeshRenderer>();
		mesh.sortingOrder = 2;
		var atlasData = obj.GetComponent<SpineRegionData>();

		atlasData.SetCombatTextures(_CombatMaterials);

		// テクスチャ
		Texture2D[] charas = new Texture2D[unitList.Count];

		// ひとまず重複したキャラをメモしておく
		List<uint> unit_id = new List<uint>();

		// ダミーの設定
		for (int i = 0; i < unitList.Count; i++)
		{
			// Duplicates are detected by card_id. For ids [5, 7, 5], slots 0 and 1 get real
			// textures named "001" and "002". Slot 2 matches j = 0, so its attachment region
			// points at "001" and it receives the dummy texture renamed "003".
			if (unit_id.Contains(unitList[i].UnitParameter.Value.fix.card_id))
			{
				// #99923 遅いけどやるしかない
				for (int j = 0; j < i; j++)
				{
					if (unitList[i].UnitParameter.Value.fix.card_id == unitList[j].UnitParameter.Value.fix.card_id)
					{
						// Assumes GetAttachment() has at least as many entries as there are sortie
						// units.
						atlasData.GetAttachment()[i].region = (j + 1).ToString("D3");
						charas[i] = _DammyTexture;
						charas[i].name = (i + 1).ToString("D3");
						break;
					}
				}
			}
			else
			{
				Sprite spr = GlobalData.GetBattleSkillUnitSprite(unitList[i].UnitParameter.Value.fix.card_id, unitList[i].UnitParameter.Value.fix.rare, unitList[i].UnitParameter.Value.fix.equip_pcostume_id);
				charas[i] = spr.texture;
				charas[i].name = (i + 1).ToString("D3");

				unit_id.Add(unitList[i].UnitParameter.Value.fix.card_id);
			}

		}

		// Waits one frame after the sprites are fetched and before the atlas is built.
		yield return null;

		atlasData.SetCombatAtlasData(string.Empty, charas);
		SkeletonAnimation anim = obj.GetComponent<SkeletonAnimation>();

		// #99345 回さないと動かない API側で解決してほしい
		anim.Initialize(true);
		anim.AnimationState.ClearTrack(0);

		// The clip is chosen by party size: three units play "start_cutin3". It does not loop, so
		// Complete fires once.
		anim.AnimationState.SetAnimation(0, "start_cutin" + unitList.Count.ToString(), false);
		anim.AnimationState.Complete += new AnimationState.TrackEntryDelegate(AnimatonEnd);
		obj.SetActive(true);
		// 指定したシーンからの反応
		m_Trg = true;
		while (m_Trg)
		{
			yield return null;
		}

		obj.SetActive(false);
		charas = null;
		anim.AnimationState.Complete -= new AnimationState.TrackEntryDelegate(AnimatonEnd);
		yield return null;
	}

	/**
		*	@brief スキルのカットイン
		*	@param unitId ユニットID
		*	@param rare レアリティ
		*	@param pcostume_id 衣装ID
		*	@param skill スキルデータ
		*	@return 
		*/
	public IEnumerator SkillAnimEndWait(uint unitId, byte rare, ulong pcostume_id, ActiveSkillData skill)
	{
		// カットインが設定OFFならば処理なし
		if (!this._MenuPresenter.Model.IsCutIn.Value)
		{
			yield break;
		}

		// 使う型が違う場合もあるが、そのタイミングになったら考える
		GameObject obj = this.m_SkillCutData;

		var anim = obj.GetComponent<SkeletonAnimation>();
		var mesh = obj.gameObject.GetComponent<MeshRenderer>();
		mesh.sortingOrder = 2;

		string skin_anim_name = string.Empty;

		// Only the first datacore entry decides the clip, in this priority: attack "skill_a",
		// recovery buff "skill_d", BUFF system "skill_c", anything else "skill_b".
		if (skill.datacoreAry[0].active_type == ACTIVE_TYPE.ATTACK)
		{
			skin_anim_name = "skill_a";
		}
		else if (skill.datacoreAry[0].buff_status == BUFF_STATUS.RECOVERY)
		{
			skin_anim_name = "skill_d";
		}
		else if (skill.datacoreAry[0].status_sys == STATUS_SYS.BUFF)
		{
			skin_anim_name = "skill_c";
		}
		else
		{
			skin_anim_name = "skill_b";
		}

		// Set before Initialize(true) so the rebuilt skeleton starts with this skin. The same
		// string is then played as the animation name.
		anim.initialSkinName = skin_anim_name;

		var atlasData = obj.GetComponent<SpineRegionData>();

		Texture2D[] charas = new Texture2D[2];

		Sprite chara = GlobalData.GetBattleSkillUnitSprite(unitId, rare, pcostume_id);
		Sprite name = GlobalData.GetBattleSkillNameSprite(skill.skill_id);

		charas[0] = chara.texture;
		charas[0].name = "000";

		charas[1] = name.texture;
		charas[1].name = "name";

		yield return null;

		atlasData.SetAtlasData(string.Empty, charas);

		// #99345 回さないと動かない API側で解決してほしい
		anim.Initialize(true);
		anim.AnimationState.ClearTrack(0);

		// SetActiveTrue前に舞台裏でアニメーション準備しておく（GetSpriteにかかる時間が惜しいので）
		anim.state.SetAnimation(0, skin_anim_name, false);

		// 指定したシーンからの反応
		anim.AnimationState.Complete += new AnimationState.TrackEntryDelegate(AnimatonEnd);
		obj.SetActive(true);

		m_Trg = true;
		while (m_Trg)
		{
			yield return null;
		}

		obj.SetActive(false);
		anim.AnimationState.Complete -= new AnimationState.TrackEntryDelegate(AnimatonEnd);
	}

	/**
		*	@brief 必殺技のカットイン
		*	@param unitId ユニットID
		*	@param rare レアリティ
		*	@param pcostume_id 衣装ID
		*	@param skill スキルデータ
		*	@param side 敵味方
		*	@return
		*/
	public IEnumerator SpecialSkillAnimEndWait(uint unitId, byte rare, ulong pcostume_id, ActiveSkillData skill, SIDE side)
	{
		// カットインが設定OFFならば処理なし
		if (!this._MenuPresenter.Model.IsCutIn.Value)
		{
			yield break;
		}

		GameObject obj = this.m_AttackCutData;

		var anim = obj.GetComponent<SkeletonAnimation>();
		var atlasData = obj.GetComponent<SpineRegionData>();

		Texture2D[] charas = new Texture2D[2];

		Sprite chara = GlobalData.GetBattleSpecialSkillUnitSprite(unitId, rare, pcostume_id);
		Sprite name = GlobalData.GetBattleSpecialSkillNameSprite(skill.skill_id);

		charas[0] = chara.texture;
		charas[0].name = "000";

		charas[1] = name.texture;
		charas[1].name = "name";

		yield return null;

		atlasData.SetAtlasData(string.Empty, charas);

		var mesh = obj.gameObject.GetComponent<MeshRenderer>();
		mesh.sortingOrder = 2;

		string anim_name = string.Empty;

		// Allies play "blue"; every other side plays "red".
		if (side == SIDE.ALLY)
		{
			anim_name = "blue";
		}
		else
		{
			anim_name = "red";
		}

		// #99345 回さないと動かない API側で解決してほしい
		anim.Initialize(true);
		anim.AnimationState.ClearTrack(0);

		anim.state.SetAnimation(0, anim_name, false);

		// 指定したシーンからの反応
		anim.AnimationState.Complete += new AnimationState.TrackEntryDelegate(AnimatonEnd);
		obj.SetActive(true);

		m_Trg = true;
		while (m_Trg)
		{
			yield return null;
		}

		obj.SetActive(false);
		anim.AnimationState.Complete -= new AnimationState.TrackEntryDelegate(AnimatonEnd);
	}

	/**
		*	@brief 被弾カットイン
		*	@param unitId ユニットID
		*	@param rare レアリティ
		*	@param pcostume_id 衣装ID
		*	@return 
		*/
	public IEnumerator DamageCutWait(uint unitId, byte rare, ulong pcostume_id)
	{
		// 被弾カットインが設定OFFならば処理なし
		if (!this._MenuPresenter.Model.IsDmgCutIn.Value)
		{
			yield break;
		}

		// Units with ids above 10000 never get this cut-in.
		if (unitId > 10000)
		{
			yield break;
		}

		GameObject obj = this.m_DatuiCutData;

		var anim = obj.GetComponent<SkeletonAnimation>();
		var mesh = obj.gameObject.GetComponent<MeshRenderer>();
		mesh.sortingOrder = 2;
		var atlasData = obj.GetComponent<SpineRegionData>();

		Texture2D[] charas = new Texture2D[2];

		Sprite chara0 = GlobalData.GetBattleDmgCutSelect(unitId, rare, 0, pcostume_id);
		Sprite chara1 = GlobalData.GetBattleDmgCutSelect(unitId, rare, 1, pcostume_id);

		// If either frame's sprite is missing, the cut-in is skipped and the object stays hidden.
		if (chara0 == null || chara1 == null)
		{
			// #101379 キーでは使われていても素材無い場合がある
			obj.SetActive(false);
			// AnimatonEnd has not been added yet on this path, so the removal changes nothing.
			anim.AnimationState.Complete -= new AnimationState.TrackEntryDelegate(AnimatonEnd);
			yield break;
		}

		charas[0] = chara0.texture;
		charas[0].name = "datui_dummy_d0";

		charas[1] = chara1.texture;
		charas[1].name = "datui_dummy_d1";

		atlasData.SetAtlasData(string.Empty, charas);

		// #99345 回さないと動かない API側で解決してほしい
		anim.Initialize(true);
		anim.AnimationState.ClearTrack(0);

		anim.state.SetAnimation(0, "animation", false);

		// 指定したシーンからの反応
		anim.AnimationState.Complete += new AnimationState.TrackEntryDelegate(AnimatonEnd);
		obj.SetActive(true);

		m_Trg = true;
		while (m_Trg)
		{
			// At 60 fps the first 3 real seconds run at 0.3 speed, which advances about 0.9 s of
			// animation. After that it plays at normal speed until Complete. Because dts is not
			// reset at the start, any value left in it shortens the slow phase.
			dts += Time.deltaTime;

			// カットインが終わるまでの間、スロー再生
			if (dts < 3f)
			{
				anim.timeScale = 0.3f;
			}
			else
			{
				anim.timeScale = 1f;
			}

			yield return null;
		}

		// Clearing dts here gives the next damage cut-in a full slow-motion phase.
		dts = 0.0f;

		obj.SetActive(false);
		anim.AnimationState.Complete -= new AnimationState.TrackEntryDelegate(AnimatonEnd);
	}

	/**
		*	@brief アニメーション終了時の反応
		*	@param trackIndex
		*	@return
		*/
	void AnimatonEnd(TrackEntry trackIndex)
	{
		// Ignores the track entry, so a Complete event on any track ends the current wait.
		this.m_Trg = false;
	}

	/**
		*	@brief アニメーションだけ再生したい場合
		*	@param obj アニメーションオブジェクト
		*	@param anim アニメーションステート
		*	@param animationName 再生するアニメーションネーム
		*	@return
		*/
	IEnumerator SkeletonAnimEndWait(GameObject obj, AnimationState anim, string animationName = null)
	{
		// A null name falls back to "animation", played once on track 0.
		if (animationName != null)
		{
			anim.SetAnimation(0, animationName, false);
		}
		else
		{
			anim.SetAnimation(0, "animation", false);
		}

		// 指定したシーンからの反応
		anim.Complete += new AnimationState.TrackEntryDelegate(AnimatonEnd);
		obj.SetActive(true);

		m_Trg = true;
		while (m_Trg)
		{
			yield return null;
		}

		obj.SetActive(false);
		anim.Complete -= new AnimationState.TrackEntryDelegate(AnimatonEnd);

		// Destroy takes effect at the end of the frame; the following yield lets that happen
		// before the coroutine finishes.
		GameObject.Destroy(obj);
		yield return null;
		obj = null;
	}

	/**
		*	@brief スパインオブジェクトのレイヤー
		*	@param obj オブジェクト
		*	@return
		*/
	void SetLayerParentSetting(GameObject obj)
	{
		// Every spawned object is moved into the "UI" layer and first parented here with local
		// transform values kept.
		obj.SetLayerRecursively("UI");
		obj.SetParent(this.gameObject, false);
	}

	/**
		*	@brief チュートリアル処理
		*	@param obj オブジェクト
		*	@param anim アニメーションジェネレーター
		*	@return
		*/
	void TuatrialCheck(GameObject obj, SkeletonAnimation anim)
	{
		// 呼ばれるの自体はバトルの時のみ
		if (obj.name.Contains("Startcutin_title"))
		{
			// Contains also matches the "(Clone)" suffix that Instantiate adds to names.
			obj.tag = "SimpleTuatrial";
			TuatrialManager.CreateSpine(anim, obj.name);
		}
	}

	/**
		*	@brief インスタンスの設定
		*	@return 
		*/
	void Awake()
	{
		// Later duplicates remove only this component, not their GameObject.
		if (s_Instance == null)
		{
			s_Instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	/**
		*	@brief 終了処理インスタンスの破棄
		*	@return 
		*/
	void OnDestroy()
	{
		// The cached objects are destroyed only if Init ran; otherwise they are left to the scene
		// hierarchy.
		if (m_SpineAnimData != null)
		{
			if (m_AttackCutData != null)
			{
				UnityEngine.GameObject.Destroy(m_AttackCutData); ;
				m_AttackCutData = null;
			}

			if (m_CombatChara != null)
			{
				UnityEngine.GameObject.Destroy(m_CombatChara);
				m_CombatChara = null;
			}

			if (m_DatuiCutData != null)
			{
				UnityEngine.GameObject.Destroy(m_DatuiCutData);
				m_DatuiCutData = null;
			}

			if (m_SkillCutData != null)
			{
				UnityEngine.GameObject.Destroy(m_SkillCutData);
				m_SkillCutData = null;
			}

			m_SpineAnimData.Destory();
			m_SpineAnimData = null;
		}

		// Only the registered instance clears the static field, so a destroyed duplicate leaves it
		// intact.
		if (s_Instance == this) s_Instance = null;
	}
}
}
