/*
 * Declares EnemUnitCore, a MonoBehaviour with no members.
 */
using UnityEngine;
using UniRx;
using Battle.Script.Skills;
using Battle.Script.UIs.StatusBar;

namespace Battle.Script.Units
{
    public class EnemUnitCore : MonoBehaviour 
    {
    }
}
