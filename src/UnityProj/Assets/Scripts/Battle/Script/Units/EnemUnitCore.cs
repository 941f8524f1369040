using UnityEngine;
using UniRx;
using Battle.Script.Skills;
using Battle.Script.UIs.StatusBar;
using Battle.Script.Battles;

namespace Battle.Script.Units
{
    public class EnemUnitCore : MonoBehaviour 
    {
    }
}
