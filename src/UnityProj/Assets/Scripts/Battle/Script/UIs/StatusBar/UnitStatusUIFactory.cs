/*
 * Creates one status label per unit under this object and keeps it in step with the unit's
 * reactive values. SetStatusUI instantiates the label prefab, gives it to the unit core and
 * initializes it. It then subscribes to the unit's position, display, HP ratio and special charge
 * streams. Each position update projects the unit onto the main camera's plane and raises the
 * label by a kind-based height. Some enemy labels are nudged away from overlapping siblings before
 * the height cap. Instance() stays null until Awake registers a factory.
 */
using UnityEngine;
using Battle.Script.Units;
using UniRx;

namespace Battle.Script.UIs.StatusBar
{
    public class UnitStatusUIFactory : MonoBehaviour
    {
        #region Singleton
        private static UnitStatusUIFactory s_Instance = null;

        public static UnitStatusUIFactory Instance()
        {
            return s_Instance;
        }
        /// <summary>
        /// Clears the shared instance only when it points at this object, so destroying a duplicate
        /// leaves the registered factory in place.
        /// </summary>
        private void OnDestroy()
        {
            if (s_Instance == this) s_Instance = null;
        }
        #endregion
        [SerializeField] private Camera _3DCamera;
        [SerializeField] private GameObject m_unitStatusLabel;
        private const float BOSS_HEIGHT = 300;
        private const float UNIT_HEIGHT = 260;

        public void SetStatusUI(UnitCore unitCore)
        {
            UnitStatusLabel statusLabel = Instantiate(m_unitStatusLabel, transform).GetComponent<UnitStatusLabel>();

            unitCore.StatusLabel = statusLabel;

            statusLabel.Init(unitCore.MyNumber, unitCore.UnitParameter.Value.fluct.lv);

            // Offset above the projected position: 260 for non-heiki units, 200 for the aircraft
            // kinds, 100 for the ship kinds and 120 for the tank kinds. Any other heiki kind keeps
            // the default of 200.
            int height=200;

            if(unitCore.Anim.IsHeiki)
            {
                if (unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI || unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI)
                {
                    height = 200;
                }
                else if (unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO || unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN || unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN || unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN)
                {
                    height = 100;
                }
                else if (unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA || unitCore.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA)
                {
                    height = 120;
                }
            }
            else
            {
                height = 260;
            }

            unitCore.Pos.Subscribe(pos =>
           {
               // Units with unit_flag 3 or 4 ignore the kind-based height and use BOSS_HEIGHT,
               // which is 300.
               if (unitCore.UnitParameter.Value.fix.unit_flag == 3 || unitCore.UnitParameter.Value.fix.unit_flag == 4)
               {
                   statusLabel.transform.position = Get3Dto2DPos(pos) + new Vector3(0, BOSS_HEIGHT, 0);
               }
               else
               {
                   statusLabel.transform.position = Get3Dto2DPos(pos) + new Vector3(0, height, 0);
               }

               // Only enemy labels at Hex_Id 3 or above are checked against every child of this
               // factory. If a child is within 200 horizontally and 80 vertically, this label is
               // set 80 below the child when the child is higher, or 80 above it otherwise. For
               // example, a child at y 400 and this label at y 350 give y 320.
               if (unitCore.Side == SIDE.ENEM && unitCore.Hex_Id >= 3)
               {
                   for (int i = 0; i < transform.childCount; i++)
                   {
                       if (this.gameObject.activeSelf)
                       {
                           // A child at exactly the same position, which includes this label
                           // itself, is skipped.
                           if (GameObjectEx.GetChild(gameObject, i).transform.position.x == statusLabel.transform.position.x && GameObjectEx.GetChild(gameObject, i).transform.position.y == statusLabel.transform.position.y && GameObjectEx.GetChild(gameObject, i).transform.position.z == statusLabel.transform.position.z)
                           {
                               continue;
                           }

                           if (Mathf.Abs(GameObjectEx.GetChild(gameObject, i).transform.position.x - statusLabel.transform.position.x) < 200)
                           {
                               if (Mathf.Abs(GameObjectEx.GetChild(gameObject, i).transform.position.y - statusLabel.transform.position.y) < 80)
                               {
                                   float ylabels = 0;

                                   if (GameObjectEx.GetChild(gameObject, i).transform.position.y > statusLabel.transform.position.y)
                                   {
                                       ylabels = GameObjectEx.GetChild(gameObject, i).transform.position.y - 80;
                                   }
                                   else
                                   {
                                       ylabels = GameObjectEx.GetChild(gameObject, i).transform.position.y + 80;
                                   }

                                   statusLabel.transform.localPosition = new Vector3(statusLabel.transform.position.x, ylabels, statusLabel.transform.position.z);
                               }
                           }
                       }
                   }
               }

               // After all other adjustments, the label's height is capped at y 500.
               if (statusLabel.transform.position.y > 500)
               {
                   var pos2 = statusLabel.transform.position;
                   pos2.y = 500;
                   statusLabel.transform.localPosition = pos2;
               }
           }).AddTo(statusLabel.gameObject);

            // The display and position subscriptions are disposed together with the label's
            // GameObject.
            unitCore.Display.Subscribe(a => statusLabel.gameObject.SetActive(a)).AddTo(statusLabel.gameObject);

            unitCore.HpRatio.Subscribe(ratio =>
            {
                statusLabel.SetHealthBar(ratio);
            });

            // The charge value is divided by 100, so 50 fills half the bar; SetSkillBar clamps the
            // result to 0..1.
            unitCore.SpecialChargeValue.Subscribe(ratio =>
            {
                statusLabel.SetSkillBar(ratio / 100f);
            });

        }

        /// <summary>
        /// Converts a world point to the 3D camera's viewport coordinates, then to the main
        /// camera's world space, and sets z to 0.
        /// </summary>
        private Vector3 Get3Dto2DPos(Vector3 pos)
        {
            Vector3 vec3 = _3DCamera.WorldToViewportPoint(pos);
            Vector3 commonCanvasPos = BATTLEMAIN.BattleMain.MainCamera().ViewportToWorldPoint(vec3);
            return new Vector3(commonCanvasPos.x, commonCanvasPos.y, 0);

        }
        /// <summary>
        /// The first factory to wake becomes the shared instance. A later one destroys only its own
        /// component and keeps its GameObject.
        /// </summary>
        public void Awake()
        {
            if (UnitStatusUIFactory.s_Instance == null)
            {
                UnitStatusUIFactory.s_Instance = this;
            }
            else
            {
                Destroy(this);
            }
        }
    }
}
