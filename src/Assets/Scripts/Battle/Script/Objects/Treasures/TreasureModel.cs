/*
 * Declares TreasureModel, which has no members.
 */
using UnityEngine;

namespace Battle.Script.Objects.Treasures
{
    public class TreasureModel
    {

    }
}
