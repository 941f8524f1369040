/*
 * Holds two inspector-assigned UI images for a lane element.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Script.UIs.ActiveLanes
{
    public class ActiveLaneChild : MonoBehaviour
    {
        public Image _Chara;
        public Image _SideBg;
    }
}
