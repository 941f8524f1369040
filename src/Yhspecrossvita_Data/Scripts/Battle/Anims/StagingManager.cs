/*
 * Plays battle presentation effects as coroutines on a single scene-wide component. Init creates
 * the StagingData, whose prefab array must be loaded before any effect runs. Each wait coroutine
 * instantiates one prefab from it, parents it under this object and enables its Animator. It then
 * yields each frame until layer 0's state passes 0.9 normalized time, and destroys the instance.
 * The two spine skill methods instead reuse serialized objects and share the m_Trg flag with a
 * Complete handler that clears it, so one Complete ends every spine wait in progress.
 */
using Battle.Script.Units;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

namespace Battle.Script.Anims
{

    public class StagingManager : MonoBehaviour
    {
        [SerializeField]
        private Camera _camera3d;
        [SerializeField]
        private GameObject _SkillObject;
        [SerializeField]
        private GameObject _AttackObject;
        /// <summary>
        /// Set true when a spine skill starts and cleared by the matching Complete handler; both
        /// spine coroutines poll it.
        /// </summary>
        private bool m_Trg;
        private StagingData m_StagingData;
        /// <summary>
        /// Set by Awake to the first instance; any later instance removes its own component.
        /// </summary>
        static StagingManager s_Instance = null;
        public static StagingManager Instance()
        {
            return s_Instance;
        }

        public IEnumerator OnAkagiSkill()
        {
            // Resetting to the setup pose before playing track 0 once (loop false) makes each
            // replay start from the skeleton's base pose.
            Spine.Unity.SkeletonAnimation anim = _SkillObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            anim.Skeleton.SetToSetupPose();
            anim.state.SetAnimation(0, "animation", false);
            // The handler unsubscribes itself when called, so repeated calls do not stack
            // handlers.
            anim.AnimationState.Complete += SkillAnimatonEnd;
            _SkillObject.SetActive(true);

            m_Trg = true;

            while (m_Trg == true)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs from Spine's Complete event: hides the object, releases the wait in OnAkagiSkill
        /// and detaches itself.
        /// </summary>
        void SkillAnimatonEnd(TrackEntry trackIndex)
        {
            _SkillObject.SetActive(false);
            m_Trg = false;
            Spine.Unity.SkeletonAnimation anim = _SkillObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            anim.AnimationState.Complete -= SkillAnimatonEnd;
        }

        public IEnumerator OnAkagiSpecialSkill()
        {
            Spine.Unity.SkeletonAnimation anim = _AttackObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            anim.Skeleton.SetToSetupPose();
            anim.state.SetAnimation(0, "animation", false);
            anim.AnimationState.Complete += SpecialSkillAnimatonEnd;
            _AttackObject.SetActive(true);
            m_Trg = true;

            while (m_Trg == true)
            {
                yield return null;
            }

            // Here the coroutine, not the handler, unsubscribes and hides the object once the flag
            // drops.
            anim.AnimationState.Complete -= SpecialSkillAnimatonEnd;
            _AttackObject.SetActive(false);
        }

        /// <summary>
        /// Only drops the flag; cleanup happens back in OnAkagiSpecialSkill.
        /// </summary>
        void SpecialSkillAnimatonEnd(TrackEntry trackIndex)
        {
            m_Trg = false;
        }

        public StagingData Data
        {
            get
            {
                return this.m_StagingData;
            }
        }
        public void Init()
        {
            this.m_StagingData = new StagingData();
        }

        /// <summary>
        /// Returns the instance without waiting or destroying it, so the caller owns its lifetime.
        /// </summary>
        public GameObject GetInstanceAnimObj(STAGING_TYPE type)
        {
            GameObject obj = Instantiate(this.Data.BattleAnimObject[(int)type]) as GameObject;
            GameObjectEx.SetLayerRecursively(obj, "UI");
            GameObjectEx.SetParent(obj, this.gameObject, false);
            this.EffectReShader(obj);
            return obj;
        }

        /// <summary>
        /// normalizedTime counts whole plays as 1.0, so a 2-second clip passes 0.9 at 1.8 s. With
        /// isDestroy false the instance is left under this manager.
        /// </summary>
        public IEnumerator AnimEndWait(STAGING_TYPE type, bool isDestroy = true)
        {
            GameObject obj = Instantiate(this.Data.BattleAnimObject[(int)type]) as GameObject;
            GameObjectEx.SetLayerRecursively(obj, "UI");
            GameObjectEx.SetParent(obj, gameObject, false);
            this.EffectReShader(obj);
            Animator anim = obj.GetComponent<Animator>();
            anim.enabled = true;
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
            {
                yield return null;
            }

            if (isDestroy)
            {
                Destroy(obj);
            }
        }

        public IEnumerator AnimEndWait(STAGING_TYPE type, Vector3 pos, bool isDestroy = true)
        {
            yield break;
        }

        /// <summary>
        /// Allied units get the SKILL_CUTIN prefab and all other sides ENEMY_SKILL_CUTIN. The
        /// "text" image receives the skill name sprite, and "chara" the unit sprite chosen by card
        /// id, rarity and equipped costume.
        /// </summary>
        public IEnumerator ActiveSkillWait(ushort skillId, UnitCore unit)
        {
            Sprite skillName = null;
            Sprite SkillUnit = null;

            uint cardId = unit.UnitParameter.Value.fix.card_id;
            byte rare = unit.UnitParameter.Value.fix.rare;
            uint costumeId = unit.UnitParameter.Value.fix.equip_pcostume_id;
            Sprite unitSprite = GlobalData.GetBattleSkillUnitSprite(cardId, rare, costumeId);

            skillName = GlobalData.GetBattleSkillNameSprite(skillId);
            uint cardId2 = unit.UnitParameter.Value.fix.card_id;
            byte rare2 = unit.UnitParameter.Value.fix.rare;
            uint costumeId2 = unit.UnitParameter.Value.fix.equip_pcostume_id;
            SkillUnit = GlobalData.GetBattleSkillUnitSprite(cardId2, rare2, costumeId2);
            skillName = GlobalData.GetBattleSkillNameSprite(skillId);

            // オブジェクト名は暫定的なものです
            // 攻撃サイド と 被攻撃側でカットインエフェクトは変わるのが通常の動き
            GameObject obj = null;

            if (unit.Side == SIDE.ALLY)
            {
                obj = Instantiate(this.Data.BattleAnimObject[(int)STAGING_TYPE.SKILL_CUTIN]) as GameObject;
            }
            else
            {
                obj = Instantiate(this.Data.BattleAnimObject[(int)STAGING_TYPE.ENEMY_SKILL_CUTIN]) as GameObject;
            }
            
            Image nameTr = GameObjectEx.FindChildComponent<Image>(obj, "text");
            nameTr.sprite = skillName;

            Image unitTr = GameObjectEx.FindChildComponent<Image>(obj, "chara");
            unitTr.sprite = SkillUnit;

            GameObjectEx.SetParent(obj, gameObject, false);
            Animator anim = obj.GetComponent<Animator>();
            anim.enabled = true;

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
            {
                yield return null;
            }

            Destroy(obj);
        }
        /// <summary>
        /// The CUTIN prefab shows the name sprite twice, in "text" and "text2", and each
        /// RectTransform is resized to that sprite's texture size, e.g. a 256×64 texture gives
        /// sizeDelta (256, 64).
        /// </summary>
        public IEnumerator SkillSpacialWait(ushort skillId, UnitCore unit)
        {

            Sprite skillName = GlobalData.GetBattleSkillNameSprite(skillId);

            uint cardId = unit.UnitParameter.Value.fix.card_id;
            byte rare = unit.UnitParameter.Value.fix.rare;
            uint costumeId = unit.UnitParameter.Value.fix.equip_pcostume_id;
            Sprite unitSprite = GlobalData.GetBattleSkillUnitSprite(cardId, rare, costumeId);

            skillName = GlobalData.GetBattleSkillNameSprite(skillId);
            uint cardId2 = unit.UnitParameter.Value.fix.card_id;
            byte rare2 = unit.UnitParameter.Value.fix.rare;
            uint costumeId2 = unit.UnitParameter.Value.fix.equip_pcostume_id;
            Sprite SkillUnit = GlobalData.GetBattleSkillUnitSprite(cardId2, rare2, costumeId2);


            GameObject obj = Instantiate(this.Data.BattleAnimObject[(int)STAGING_TYPE.CUTIN]) as GameObject;

            Transform nameTr1 = obj.transform.Find("text");
            var image1 = nameTr1.GetComponent<Image>();
            image1.sprite = skillName;
            var sizeDelta1 = image1.sprite.texture;
            nameTr1.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta1.width, sizeDelta1.height);


            Transform nameTr2 = obj.transform.Find("text2");
            var image2 = nameTr2.GetComponent<Image>();
            image2.sprite = skillName;
            var sizeDelta2 = image2.sprite.texture;
            nameTr2.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta2.width, sizeDelta2.height);

            Transform unitTr = obj.transform.Find("chara");
            unitTr.GetComponent<Image>().sprite = SkillUnit;


            GameObjectEx.SetParent(obj, gameObject, false);
            Animator anim = obj.GetComponent<Animator>();
            anim.enabled = true;
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
            {
                yield return null;
            }

            Destroy(obj);
        }

        /// <summary>
        /// Weapon units get no cut-in. no == 1 selects slot 11 ("DmgCutIn") and any other value
        /// slot 12 ("DmgCutIn2"); the "Chara" image gets the unit sprite.
        /// </summary>
        public IEnumerator DmgCutInWait(int no, UnitCore unit)
        {
            if (unit.IsWeapon)
            {
                yield break;
            }

            uint cardId = unit.UnitParameter.Value.fix.card_id;
            byte rare = unit.UnitParameter.Value.fix.rare;
            uint costumeId = unit.UnitParameter.Value.fix.equip_pcostume_id;
            Sprite unitSprite = GlobalData.GetBattleSkillUnitSprite(cardId, rare, costumeId);

            uint cardId2 = unit.UnitParameter.Value.fix.card_id;
            byte rare2 = unit.UnitParameter.Value.fix.rare;
            uint costumeId2 = unit.UnitParameter.Value.fix.equip_pcostume_id;
            Sprite SkillUnit = GlobalData.GetBattleSkillUnitSprite(cardId2, rare2, costumeId2);

            GameObject obj = null;
            if (no == 1)
            {
                obj = Instantiate(this.Data.BattleAnimObject[11]) as GameObject;
            }
            else
            {
                obj = Instantiate(this.Data.BattleAnimObject[12]) as GameObject;
            }
            Image chara = GameObjectEx.FindChildComponent<Image>(obj, "Chara");
            chara.sprite = SkillUnit;
            GameObjectEx.SetParent(obj, gameObject, false);
            Animator anim = obj.GetComponent<Animator>();
            anim.enabled = true;

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
            {
                yield return null;
            }

            Destroy(obj);
        }
        
        public IEnumerator BattleStartWait()
        {
            GameObject obj = Instantiate(this.Data.BattleAnimObject[(int)STAGING_TYPE.BATTLE_START]) as GameObject;
            GameObjectEx.SetParent(obj, this.gameObject, false);
            Animator anim = obj.GetComponent<Animator>();
            anim.enabled = true;

            Image wave01 = GameObjectEx.GetChildComponent<Image>(obj, "wave_num01");
            Image wave02 = GameObjectEx.GetChildComponent<Image>(obj, "wave_num02");

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
            {
                yield return null;
            }
            // The WAVE_ON sound plays only after the start animation passes 0.9, just before the
            // object is destroyed.
            AudioMain.PlaySE_Battle(1, AudioMain.SE_BATTLE.WAVE_ON);

            Destroy(obj);
        }

        /// <summary>
        /// Each child particle renderer gets its shader re-resolved by name through Shader.Find;
        /// the root object itself is excluded. Because sharedMaterial is changed, every renderer
        /// sharing that material is affected.
        /// </summary>
        private void EffectReShader(GameObject particle)
        {
            ParticleSystem[] particleSystems = GameObjectEx.GetComponentsInChildrenWithoutSelf<ParticleSystem>(particle, false);
            for (int i = 0; i < particleSystems.Length; i++)
            {
                Shader shader = particleSystems[i].GetComponent<Renderer>().sharedMaterial.shader;
                particleSystems[i].GetComponent<Renderer>().sharedMaterial.shader = Shader.Find(shader.name);
            }
        }

        /// <summary>
        /// Maps a world point seen by the 3D camera to the same viewport spot under BattleMain's
        /// main camera, flattened to z = 0; a point at viewport (0.5, 0.5) lands at that camera's
        /// centre.
        /// </summary>
        private Vector3 Get3Dto2DPos(Vector3 pos)
        {
            Vector3 p = _camera3d.WorldToViewportPoint(pos);
            Vector3 ui_p = BATTLEMAIN.BattleMain.MainCamera().ViewportToWorldPoint(p);
            ui_p.z = 0f;

            return new Vector3(ui_p.x, ui_p.y, 0.0f);
        }

        void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
            else
            {
                // A second instance destroys only this component, not its GameObject.
                Destroy(this);
            }
        }

    }
}
