/*
 * Debug panel that writes one unit's name, HP, stats and two passive skill names into the Text
 * children of a chosen object, or fills every field with なし when no unit is given.
 */
using UnityEngine;
using UnityEngine.UI;
using Battle.Script.Units;

namespace Battle.Script.DebugGame
{


    /// <summary>
    /// デバッグ用 キャラデータ表示
    /// </summary>
    public class BattleDebug_CharaData : MonoBehaviour
    {
        public GameObject _CharaData;

        Text[] m_DataTexts;

        void Start()
        {
            // Texts are cached once in child order; if UpDate is called before Start, the array is
            // still null.
            m_DataTexts = _CharaData.GetComponentsInChildrenWithoutSelf<Text>();
        }

        public void UpDate(UnitCore core)
        {
            if(core == null)
            {
                for (int i = 0; i < m_DataTexts.Length; ++i)
                {
                    m_DataTexts[i].text = "なし";
                }
            }
            else
            {
                // Slots are filled by fixed index, so the panel needs at least ten Text children
                // ordered as below.
                m_DataTexts[0].text = core.UnitParameter.Value.fix.name;  //キャラ名
                // Shown as current over maximum: a unit with 35 HP out of 120 shows 35/120.
                m_DataTexts[1].text = core.Hp.Value + "/" + core.UnitParameter.Value.fluct.hp;   //HP
                m_DataTexts[2].text = core.UnitParameter.Value.fluct.attack.ToString();          //こうげき             
                m_DataTexts[3].text = core.UnitParameter.Value.fluct.defence.ToString();         //しゅび            
                m_DataTexts[4].text = core.UnitParameter.Value.fluct.avoid.ToString();           //かいひ             
                m_DataTexts[5].text = core.UnitParameter.Value.fluct.luck.ToString();            //ラッキー            
                m_DataTexts[6].text = core.UnitParameter.Value.fluct.critical.ToString();        //クリティカル                
                m_DataTexts[7].text = core.UnitParameter.Value.fluct.atk_speed.ToString();       //攻撃速度
                // Each skill name comes from a GlobalData lookup by its passive skill id.
                m_DataTexts[8].text = GlobalData.GetPassiveSkillData(core.UnitParameter.Value.fluct.passive_skill_id0).skill_name;      //パッシブ１       
                m_DataTexts[9].text = GlobalData.GetPassiveSkillData(core.UnitParameter.Value.fluct.passive_skill_id1).skill_name;      //パッシブ２
            }
        }



    }

}
