/*
 * Keeps two sets of five target icons, one for allies and one for enemies, placed above the map's
 * hex cells. Init clones the prefab ten times under this object and places the ally icons once.
 * PostionUpdate places the enemy icons again on every call and lifts slot 0 further for boss
 * sorties. Positions go from the 3D camera's viewport into the main camera's world space. Clear
 * hides all icons, and SetDisplay then shows the chosen slots. Init must run before any other
 * method, because it creates the arrays they use.
 */
using UnityEngine;

using Battle.Script.Maps;
using Battle.Script.Units;

namespace Battle.Script.GameManager
{
    /// <summary>
    /// ターゲットアイコン管理クラス
    /// </summary>
    public class TargetIconManager : MonoBehaviour
    {
        #region Serialize variables

        /// <summary>
        /// 3Dカメラ
        /// </summary>
        [SerializeField]
        private Camera _3DCamera = null;
        /// <summary>
        /// アイコン
        /// </summary>
    	[SerializeField]
    	private GameObject _PrefabTargetIcon = null;
        /// <summary>
        /// マップデータプロバイダー
        /// </summary>
        [SerializeField]
        private MapDataProvider _Mapprovider = null;

        #endregion Serialize variables

        #region Private variables

        /// <summary>
        /// ターゲットアイコン
        /// </summary>
        private GameObject[] _AllyIconAry;
        /// <summary>
        /// ターゲットアイコン
        /// </summary>
        private GameObject[] _EnemIconAry;

        #endregion Private variables

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            //クローン作成
            _AllyIconAry = new GameObject[5];
            _EnemIconAry = new GameObject[5];
            // Each pass creates one ally icon and one enemy icon, and both are parented to this
            // object.
            for(int i = 0;i < 5;i++) {
                _AllyIconAry[i] = GameObject.Instantiate(_PrefabTargetIcon) as GameObject;
                _EnemIconAry[i] = GameObject.Instantiate(_PrefabTargetIcon) as GameObject;
                GameObjectEx.SetParent(_AllyIconAry[i], this.gameObject, false);
                GameObjectEx.SetParent(_EnemIconAry[i], this.gameObject, false);
            }


            for(int i = 0;i < 5;i++) {
                // Ally icons are positioned only here, 200 units above their hex in main camera
                // space.
                _AllyIconAry[i].transform.position = Get3Dto2DPos(_Mapprovider.GetHexPosition(SIDE.ALLY, i));
                _AllyIconAry[i].transform.position += new Vector3(0.0f, 200.0f, 0.0f);
            }
        }


        /// <summary>
        /// 位置取得
        /// </summary>
        public void PostionUpdate()
        {
            //敵はメインプロセスでないと判定できないので、位置は毎回取る
            for(int i = 0;i < 5;i++) {
                _EnemIconAry[i].transform.position = Get3Dto2DPos(_Mapprovider.GetHexPosition(SIDE.ENEM, i));
                _EnemIconAry[i].transform.position += new Vector3(0.0f, 200.0f, 0.0f);
            }
            //ボスなら個別補正
            if(UnitDataManager.Instance().IsSoltieBoss()) {
                // A boss sortie lifts enemy slot 0 by a further 50, so it ends up 250 above its
                // hex.
                _EnemIconAry[0].transform.position += new Vector3(0.0f, 50.0f, 0.0f);
            }
        }

        /// <summary>
        /// 表示を消す
        /// </summary>
        public void Clear()
        {
            for(int i = 0;i < 5;i++) {
                _AllyIconAry[i].SetActive(false);
                _EnemIconAry[i].SetActive(false);
            }
        }

        /// <summary>
        /// 指定した配列以外はアイコンを表示にしない
        /// </summary>
        /// <param name="side">陣営</param>
        /// <param name="dispAry">表示するアイコンの配列</param>
        public void SetDisplay(SIDE side, int[] dispAry)
        {
            if(side == SIDE.ALLY) {
                for(int i = 0;i < dispAry.Length;i++) {
                    // Indices must be 0 to 4. This method only turns icons on, so Clear has to run
                    // first for only the listed icons to be shown.
                    _AllyIconAry[dispAry[i]].SetActive(true);
                }
            } else {
                for(int i = 0;i < dispAry.Length;i++) {
                    _EnemIconAry[dispAry[i]].SetActive(true);
                }
            }
        }

        /// <summary>
        /// 表示非表示
        /// </summary>
        public void IsActive(bool Is)
        {
            // Shows or hides the whole container, while each icon keeps its own active state.
            this.gameObject.SetActive(Is);
        }

        /// <summary>
        /// 座標変換
        /// </summary>
        /// <param name="pos">3D座標</param>
        /// <returns>2D座標</returns>
        private Vector3 Get3Dto2DPos(Vector3 pos)
        {
            // The point is converted through viewport coordinates so that a position seen by the
            // 3D camera matches the same screen spot under the main camera. The z value is then
            // set to 0.
            Vector3 pos1 = _3DCamera.WorldToViewportPoint(pos);
            Vector3 pos2 = BATTLEMAIN.BattleMain.MainCamera().ViewportToWorldPoint(pos1);
            return new Vector3(pos2.x, pos2.y, 0.0f);
        }
    }
}
