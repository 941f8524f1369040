/*
 * Loads the three treasure chest prefabs, named "1" to "3" in the treature resource group, into
 * TreasureObjs so TreasureManager can pick one by rarity. CreateTreasureObj must finish before
 * TreasureObjs is read, and Destory drops the references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Script.Objects.Treasures
{
    public class TreasureData
    {
        /// <summary>
        /// Count of chest prefabs; slot i holds the asset named i + 1.
        /// </summary>
        const ushort TREASURE_MAX = 3;

        public GameObject[] TreasureObjs
        {
            get;
            private set;
        }

        public IEnumerator CreateTreasureObj()
        {
            TreasureObjs = new GameObject[TREASURE_MAX];

            ResourceManager.ResourceList bust = new ResourceManager.ResourceList("treature");

            for (int i = 0; i < TREASURE_MAX; i++)
            {
                bust.list.Add(new ResourceManager.AssetInfo((i + 1).ToString(), 0));
            }

            ResourceManager res = new ResourceManager();

            // If loading does not start, TreasureObjs stays an array of three nulls.
            if (res.LoadResourceAllAsync("treature", 0, bust, true, true))
            {
                while (res.IsLoading()) { yield return null; }
                var Hash = res.UpdateGameAryResource();

                for (int i = 0; i < TREASURE_MAX; i++)
                {
                    // Looked up by the same name used to build the list, e.g. slot 0 takes asset
                    // "1".
                    TreasureObjs[i] = Hash[(i + 1).ToString()];

                    //シェーダー反映
                    Renderer[] renderer = TreasureObjs[i].GetComponentsInChildrenWithoutSelf<Renderer>();
                    for (int j = 0; j < renderer.Length; j++)
                    {
                        var shaderName = renderer[j].sharedMaterial.shader.name;
                        renderer[j].sharedMaterial.shader = Shader.Find(shaderName);
                    }
                }
            }

            // The loader is released whether or not loading started.
            res.ReleaseResource();
            res.Finalization();
            res = null;

            yield break;
        }

        /// <summary>
        /// Clears the references only; the prefabs themselves are not destroyed here.
        /// </summary>
        public void Destory()
        {
            for (int i = 0; i < TreasureObjs.Length; i++)
            {
                TreasureObjs[i] = null;
            }

            TreasureObjs = null;
        }

    }
}
