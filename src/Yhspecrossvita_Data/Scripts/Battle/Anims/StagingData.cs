/*
 * Loads battle staging prefabs from "battleanimprefab" in the same two passes as the spine data.
 * CreatePreBattleAnimation allocates one slot per TYPE_NAMES entry and loads only the WAVE slot.
 * CreateAnimation then loads each slot still null, and StagingManager reads the filled array
 * through its Data property to instantiate effects.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Script.Anims
{

    public class StagingData
    {
        public GameObject[] BattleAnimObject { get; private set; }

        /// <summary>
        /// Positions are slot indices: STAGING_TYPE values are cast to index them, and
        /// StagingManager.DmgCutInWait uses 11 and 12 directly for "DmgCutIn" and "DmgCutIn2".
        /// </summary>
        public static string[] TYPE_NAMES = new string[]
        {
            "battle_start",
            "win",
            "wave",
            "warning",
            "miss",
            "escape",
            "counter",
            "skill_cutin",
            "enemy_skill_cutin",
            "cutin",
            "lose",
            "DmgCutIn",
            "DmgCutIn2",
        };

        public IEnumerator CreatePreBattleAnimation()
        {
            this.BattleAnimObject = new GameObject[TYPE_NAMES.Length];

            for (int i = 0; i < this.BattleAnimObject.Length; i++)
            {
                if (i != (int)STAGING_TYPE.WAVE)
                {
                    continue;
                }

                ResourceManager res = new ResourceManager();
                // A failed start leaves the slot null, and CreateAnimation will try that slot
                // again.
                if (res.LoadResourceAsync("battleanimprefab", TYPE_NAMES[i], 0u, true, false, false))
                {
                    while (res.IsLoading())
                    {
                        yield return null;
                    }

                    this.BattleAnimObject[i] = res.UpdateAssetResource();
                }
                res.ReleaseResource();
                res.Finalization();
                res = null;
            }
        }
        public IEnumerator CreateAnimation()
        {
            // Requires CreatePreBattleAnimation to have allocated the array first.
            for (int i = 0; i < this.BattleAnimObject.Length; i++)
            {
                if (this.BattleAnimObject[i] != null)
                {
                    continue;
                }
                ResourceManager res = new ResourceManager();
                if (res.LoadResourceAsync("battleanimprefab", TYPE_NAMES[i], 0u, true, false, false))
                {
                    while (res.IsLoading())
                    {
                        yield return null;
                    }
                    this.BattleAnimObject[i] = res.UpdateAssetResource();
                }
                res.ReleaseResource();
                res.Finalization();
                res = null;
            }
        }
    }
}
