/*
 * Loads spine cut-in prefabs into an array whose slots line up with TYPE_SPINE_NAMES, in two
 * passes. CreatePreSpineAnimation must run first: it allocates the array and loads only the slot
 * at SPINE_TYPE.COMBAT. CreateSpineAnimation then fills every slot that is still null, so an entry
 * loaded in the first pass is not fetched again. Both are coroutines that yield one frame at a
 * time while a ResourceManager load is pending.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Script.Anims
{

    public class SpineAnimData
    {
        public GameObject[] BattleAnimSpineObject { get; private set; }

        /// <summary>
        /// Order matters: a position here is also the slot in BattleAnimSpineObject, so SPINE_TYPE
        /// values cast to int must match these positions.
        /// </summary>
        public static string[] TYPE_SPINE_NAMES = new string[]
        {
            "Defeat",
            "Startcutin_title",
            "Victory",
            "attack_cutin",
            "skill_cutin",
            "boss",
            "Combat_cutin",
            "DmgCut",
        };

        public IEnumerator CreatePreSpineAnimation()
        {
            this.BattleAnimSpineObject = new GameObject[TYPE_SPINE_NAMES.Length];

            for (int i = 0; i < this.BattleAnimSpineObject.Length; i++)
            {
                if (i != (int)SPINE_TYPE.COMBAT)
                {
                    continue;
                }

                ResourceManager res = new ResourceManager();
                // If the load cannot start, the slot stays null and the manager is still released
                // below.
                if (res.LoadResourceAsync("spine_object", TYPE_SPINE_NAMES[i], 0u, true, false, false))
                {
                    while (res.IsLoading())
                    {
                        yield return null;
                    }

                    this.BattleAnimSpineObject[i] = res.UpdateAssetResource();
                }
                // Release and finalize run whether or not the load started, so each slot's manager
                // is closed before the next one is created.
                res.ReleaseResource();
                res.Finalization();
                res = null;
            }
        }
        public IEnumerator CreateSpineAnimation()
        {
            // Needs the array allocated by CreatePreSpineAnimation; reading Length on a null array
            // throws.
            for (int i = 0; i < this.BattleAnimSpineObject.Length; i++)
            {
                if (this.BattleAnimSpineObject[i] != null)
                {
                    continue;
                }
                ResourceManager res = new ResourceManager();
                if (res.LoadResourceAsync("spine_object", TYPE_SPINE_NAMES[i], 0u, true, false, false))
                {
                    while (res.IsLoading())
                    {
                        yield return null;
                    }
                    this.BattleAnimSpineObject[i] = res.UpdateAssetResource();
                }
                res.ReleaseResource();
                res.Finalization();
                res = null;
            }
        }

        public void Destory()
        {
            for (int i = 0; i < this.BattleAnimSpineObject.Length; i++)
            {
                this.BattleAnimSpineObject[i] = null;
            }

            // After this, CreateSpineAnimation cannot run until the pre pass allocates a new
            // array.
            this.BattleAnimSpineObject = null;
        }
    }
}
