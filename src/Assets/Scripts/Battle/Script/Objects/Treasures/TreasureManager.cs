/*
 * Hands out the treasure chest prefab for the current wave, chosen by the server map's drop
 * rarity. The first instance to run Awake becomes the static Instance. Init creates the
 * TreasureData, whose chests must be loaded before GetInstTreasure is called.
 */
using Battle.Script.Maps;
using UnityEngine;

namespace Battle.Script.Objects.Treasures
{
    public class TreasureManager : MonoBehaviour
    {
        [SerializeField]
        MapDataProvider _DataProvider;

        static TreasureManager s_Instance = null;
        private TreasureData m_Data;
        private TreasureModel m_Model;

        public static TreasureManager Instance() { return s_Instance; }

        public TreasureData Data
        {
            get { return m_Data; }
        }

        public void Init()
        {
            m_Data = new TreasureData();
            m_Model = new TreasureModel();
        }

        private void OnDestroy()
        {
            if (m_Data != null)
            {
                m_Data.Destory();
                m_Data = null;
            }
            // Clears the static reference only when this component is the registered instance.
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        /// <summary>インスタンスした宝箱を取得</summary>
        /// <returns></returns>
        public GameObject GetInstTreasure()
        {
            //マップから宝箱の大きさを取得する
            ushort phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;//現在のフェイズ
            // Drop rarity for this wave, taken from the server map data; 0 means no drop.
            ushort treasure = _DataProvider.GetServerMapData.drop_tresure_rare[phase_num];
            if (treasure == 0 ) {
                //0だったらNULLで返す
                return null;
            }

            // Rarity n maps to slot n - 1, so rarity 3 returns TreasureObjs[2]; the element is
            // returned as loaded, not as a new instance.
            return m_Data.TreasureObjs[treasure - 1];
        }

        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
            else
            {
                // A second manager removes only this component, not its GameObject.
                Destroy(this);
            }
        }

    }

}
