using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Battle.Script.GameManager;
using Battle.Script;
using Battle.Script.Units;
using UniRx;
using Battle.Script.Skills;

namespace Battle.Script.Units
{
    /// <summary>
    /// Unit Modelの描画専門クラス
    /// </summary>
    public class Unit3DModel : MonoBehaviour 
    {
        GameObject m_HipsObj;
        GameObject m_AttackObj;
        GameObject m_FingerBase;
        GameObject m_SDModel;
        GameObject[] m_SDModelChildren;
        bool m_IsHeiki = false;
        Material m_FacialMaterial = null;

        //this is the order of facial offsets.
        /*
         * Normal        , Smile     , Angry         , Shy
         * closed normal , closed smile, closed angry , closed shy
         */
        Vector2[] m_FacialOffsets = 
        {
            new Vector2(0.00f,  0.00f), new Vector2(0.25f,  0.00f), new Vector2(0.50f,  0.00f), new Vector2(0.75f,  0.00f),
            new Vector2(0.00f, -0.25f), new Vector2(0.25f, -0.25f), new Vector2(0.50f, -0.25f), new Vector2(0.75f, -0.25f)
        };

        public GameObject HipsObj { get { return m_HipsObj; } }
        public GameObject AttackObj { get { return m_AttackObj; } }
        public GameObject FingerBase { get { return m_FingerBase; } }
        public GameObject SDModel { get { return m_SDModel; } }

        public float GetDifY()
        {
            return m_HipsObj.transform.position.y- m_SDModel.transform.position.y;
        }

        /// <summary>
        /// ユニットの見た目を作る
        /// </summary>
        /// <param name="core"></param>
        /// <param name="unitModel"></param>
        /// <param name="unit_flag"></param>
        public void Initialize(UnitCore core, GameObject unitModel,byte unit_flag)
        {
            m_SDModel = unitModel;
            m_SDModelChildren = GameObjectEx.GetChildren(m_SDModel);
            //OBJの構成決め
            ModelInit(unit_flag, unitModel);

            //ビュー内容の購読
            ViewBind(core, unitModel);

            //ラベル付け
            m_SDModel.tag = "AnimeTuatrial";
        }


        /// <summary>
        /// モデルの初期化
        /// </summary>
        /// <param name="unit_flag"></param>
        /// <param name="model"></param>
        private void ModelInit(byte unit_flag, GameObject model)
        {
            //レイヤーをUnitに
            GameObjectEx.SetLayerRecursively(model, Utility.Layermask_to_Layer(LAYER.UNIT));

            m_HipsObj = GameObjectEx.FindDeep(model, "Hips", false);
            if (m_HipsObj == null)
            {
                m_IsHeiki = true;
                m_HipsObj = model;
                m_AttackObj = GameObjectEx.FindDeep(model, "Arms01", false);
                if (m_AttackObj == null)
                {
                    m_AttackObj = GameObjectEx.FindDeep(model, "Arms00_1", false);
                }
                if (m_AttackObj == null)
                {
                    m_AttackObj = model;
                }
            }
            else
            {
                //少女型
                m_AttackObj = GameObjectEx.FindDeep(model, "Arms01_1", false);
                m_FingerBase = GameObjectEx.FindDeep(model, "R_FingerBase", false);
                if (m_FingerBase == null)
                {
                    m_FingerBase = GameObjectEx.FindDeep(model, "R_Weapon00", false);
                }

                if (m_AttackObj == null)
                {
                    m_AttackObj = GameObjectEx.FindDeep(model, "Arms00_1", false);
                }
                if (m_AttackObj == null)
                {
                    m_AttackObj = model;
                }
            }
            //サイズを変える
            SetModelScale(unit_flag, model);
            //レイヤーをここのみに
            GameObjectEx.SetLayerRecursively(model, "Unit3D");
            // update the shaders so Unity 5.6 can resolve the custom shaders
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>();
            Material facialMaterial = null;
            if (renderers.Length > 0)
            {
                renderers[0].sharedMaterial.shader = Shader.Find(renderers[0].sharedMaterial.shader.name);

                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i].name.Contains("Head") || renderers[i].name.Contains("head") || renderers[i].name.Contains("face"))
                    {
                        facialMaterial = renderers[i].material;
                    }
                }
            }

            SetFacialMaterial(facialMaterial);
        }
        /// <summary>
        /// モデルのサイズを変える。
        /// </summary>
        /// <param name="unit_flag"></param>
        /// <param name="model"></param>
        private void SetModelScale(byte unit_flag, GameObject model)
        {
			switch ((UNIT_FLAG)unit_flag) {
			case UNIT_FLAG.OTOME:
			case UNIT_FLAG.HEIKI:
				GameObjectEx.SetScale (model, 180);
				break;
			case UNIT_FLAG.HEIKI_BOSS:
			case UNIT_FLAG.OTOME_BOSS:
				GameObjectEx.SetScale (model, 300);
				break;
			}
        }
        
        /// <summary>
        /// ビューと3Dモデルを紐づけする
        /// </summary>
        /// <param name="core"></param>
        /// <param name="model"></param>
        private void ViewBind(UnitCore core, GameObject model)
        {
            core.Pos.Subscribe(pos =>
            {
                model.transform.position = pos;
            });

            core.Rot.Subscribe(rot =>
            {
                model.transform.rotation = Quaternion.Euler(rot);
            });

            core.Display.Subscribe(Is =>
            {
                for (int i = 0; i < m_SDModelChildren.Length; i++)
                {
                    m_SDModelChildren[i].SetActive(Is);
                }
            });
        }

        /// <summary>
        /// 日より型のモデルの遅延用コルーチン
        /// </summary>
        /// <returns></returns>
        public IEnumerator AttackLongTimingWait()
        {
            if (m_IsHeiki)
            {
                yield return new WaitForSeconds(0.8f);
            }
            else
            {
                yield return RodCoreExtensions.WaitForEvent(40f, () => true, null,
                    () => "waiting for " + AttackObj.name, () => AttackObj.transform.localScale.x > 1.5f, null);
            }
        }

        public Vector3 GetRotation()
        {
            return new Vector3(m_SDModel.transform.localEulerAngles.x, m_SDModel.transform.localEulerAngles.y, m_SDModel.transform.localEulerAngles.z);
        }

        public void SetFacialMaterial(Material mat)
        {
            m_FacialMaterial = mat;
        }

        public void SetFacial(FACIAL_MODE mode)
        {
            if (m_HipsObj == null)
            {
                //heiki units do not have facial expressions.
                return;
            }

            if (m_FacialMaterial == null)
            {
#if UNITY_EDITOR || UNITY_DEVELOPMENT_BUILD || DEVELOPMENT_BUILD
                BattleLog.Warning("No material found for facial expression, aborting facial animation.");
#endif
                return;
            }

            m_FacialMaterial.SetTextureOffset("_MainTex", m_FacialOffsets[(int)mode]);
        }

        private void OnDestroy()
        {
            if(m_FacialMaterial != null)
            {
                m_FacialMaterial = null;
            }
            Destroy(m_SDModel);
            m_SDModel = null;
        }
    }
}
