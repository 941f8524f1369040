/*
 * Holds a scene-wide single instance that forwards Init and ViewSetting to its lane controller and
 * exposes the controller's model and view. Awake registers the first instance and removes later
 * ones. OnDestroy releases the static reference only if it points to this instance.
 */
using UnityEngine;

namespace Battle.Script.UIs.ActiveLanes
{
    public class ActiveLaneManager : MonoBehaviour
    {
        [SerializeField]
        private ActiveLaneController _LaneController;

        private static ActiveLaneManager s_Instance = null;
        /// <summary>
        /// Null until Init has run on the controller.
        /// </summary>
        public ActiveLaneModel Model { get { return _LaneController.Model; } }
        public ActiveLaneView View { get { return _LaneController.View; } }

        public static ActiveLaneManager Instance()
        {
            return s_Instance;
        }

        public void Init()
        {
            _LaneController.Init();
        }

        public void ViewSetting()
        {
            _LaneController.ViewSetting();
        }

        // インスタンス破棄時
        private void OnDestroy()
        {
            _LaneController = null;
            if (s_Instance == this)
            {
                // Checking identity keeps a removed duplicate from clearing the live instance.
                s_Instance = null;
            }
        }
        
        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
            else
            {
                //このクラスのインスタンスはひとつのみにする
                Destroy(this);
            }
        }
    }
}
