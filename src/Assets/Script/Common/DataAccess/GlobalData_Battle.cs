/*
 * Loads battle and menu sprites for the shared GlobalData instance through ResourceManager
 * coroutines, filling image fields on its cached lists and arrays only where they are still null.
 * Most loaders follow one path: fetch an asset list, build or filter a request, start async loads,
 * poll IsLoading once per frame, gather results into a name-to-sprite or name-to-bytes dictionary,
 * release each manager, then match entries by padded ids. Character cut-in loads split card ids
 * into an immediate set and a delayed set. The delayed stages wait on releaseDelayedLoading flags
 * 0, 1 and 2 in turn; the first two raise the flag for the next, and each marks its slot in
 * DataLoadManager.s_Loads.delayedCutInSprites_Created. Static accessors search the filled data
 * linearly and return null when the instance or entry is absent.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public partial class GlobalData : MonoBehaviour
{
    /// <summary>
    /// Loads the held-back damage cut-in sprites for an AssetCollection built elsewhere, then fills
    /// m_BattleDmgCutin entries that still have no image. Nothing starts until
    /// releaseDelayedLoading[0] is set, and at the end it sets releaseDelayedLoading[1], which is
    /// what lets LoadBattleSkillUnitSpriteDelayed go on.
    /// </summary>
    private System.Collections.IEnumerator LoadBattleDmgCutSpriteDelayed(AssetCollection assetCollection)
    {
        // Polls once per frame; this coroutine never sets the flag itself.
        while (!releaseDelayedLoading[0])  // Being managed by Battle.Script.GameManager.DataLoadManager now.
            yield return null;

        // One ResourceManager per delayed group, so each group loads separately and can be polled
        // and released on its own.
        ResourceManager[] res = new ResourceManager[assetCollection.DelayedCollection.Count];
        for (int i = 0; i < assetCollection.DelayedCollection.Count; i++)
            res[i] = new ResourceManager();

        int resIndex = 0;
        foreach (var pair in assetCollection.DelayedCollection)
        {
            // Each group's key is cast to int and passed as the id for its request. A false return
            // ends the coroutine here, so the flags set at the end stay unset on that path.
            if (!res[resIndex++].LoadResourceAllAsync("chara_dmg_cut", (int)pair.Key, pair.Value, true, false, false, true))
                yield break;
        }

        // Every manager is checked each frame, and the loop yields at least once even when all
        // loads are already finished.
        bool doneLoading = false;
        while (!doneLoading)
        {
            doneLoading = true;
            for (int i = 0; i < assetCollection.DelayedCollection.Count; i++)
            {
                if (res[i].IsLoading())
                {
                    doneLoading = false;
                }
            }
            yield return null;
        }

        // Merges every group's sprites into one map keyed by sprite name; Dictionary.Add throws on
        // a repeated key, so names must be distinct across groups.
        Dictionary<string, Sprite> bytes = new Dictionary<string, Sprite>();
        for (int i = 0; i < assetCollection.DelayedCollection.Count; i++)
        {
            Dictionary<string, Sprite> file = res[i].UpdateSpriteAryResource();
            if (file != null) foreach (var pair in file)
                bytes.Add(pair.Key, pair.Value);
            // Each manager is released and finalized right after its sprites are copied out, and
            // its slot is cleared.
            res[i].ReleaseResource();
            res[i].Finalization();
            res[i] = null;
        }

        if (bytes == null)
            yield break;

        // Only entries without an image are filled, so sprites assigned earlier are kept.
        for (int i = 0; i < m_BattleDmgCutin.Count; i++)
        {
            if (m_BattleDmgCutin[i].img != null)
                continue;

            // The asset name is the card id padded to three digits plus a suffix from no: card 7
            // with no 0 gives "007_d0", any other no gives "007_d1". An id of 1234 stays "1234",
            // since D3 only pads.
            string assetName = m_BattleDmgCutin[i].card_id.ToString("D3");
            if (m_BattleDmgCutin[i].no == 0)
                assetName += "_d0";
            else
                assetName += "_d1";

            // Entries with no matching sprite keep a null image.
            if (bytes.ContainsKey(assetName))
            {
                m_BattleDmgCutin[i].img = bytes[assetName];
            }
        }
        // Slot 0 marks the damage cut-in stage as done for DataLoadManager.
        Battle.Script.GameManager.DataLoadManager.s_Loads.delayedCutInSprites_Created[0] = true;
        // Managing when this "coroutine" is destroyed.
        releaseDelayedLoading[1] = true;
    }

    /// <summary>
    /// Loads skill name sprites for m_battleSkillNameImg entries that lack one, asking only for the
    /// assets those entries need.
    /// </summary>
    private System.Collections.IEnumerator LoadBattleSkillNameSprite()
    {
        ResourceManager res = null;

        res = new ResourceManager();
        res.LoadListAsync("skillname", false);
        ResourceManager.ResourceList itemList = res.UpdatList();
        res.ReleaseResource();
        res.Finalization();
        res = null;
        // Walks the list from the end so RemoveAt never shifts an entry not yet visited. An entry
        // is kept only if its assetName equals the three-digit id of some skill still missing an
        // image, e.g. "012" for skill_id 12; all others are dropped.
        for (int i = itemList.list.Count - 1; i >= 0; i--)
        {
            bool remove = true;
            for (int j = 0; j < m_battleSkillNameImg.Count; j++)
            {
                if (itemList.list[i].assetName == m_battleSkillNameImg[j].skill_id.ToString("D3") &&
                    m_battleSkillNameImg[j].img == null)
                {
                    remove = false;
                    break;
                }
            }
            if (remove)
            {
                itemList.list.RemoveAt(i);
            }
        }
        res = new ResourceManager();
        // The filtered list loads as one batch under id 0; a false return ends the coroutine with
        // no images assigned.
        if (!res.LoadResourceAllAsync("skillname", 0, itemList, true, false, false, true))
        {
            yield break;
        }

        while (res.IsLoading())
        {
            yield return null;
        }
        // The sprite map is read before the manager is released.
        Dictionary<string, Sprite> bytes = res.UpdateSpriteAryResource();
        res.ReleaseResource();
        res.Finalization();
        res = null;
        if (bytes == null)
        {
            yield break;
        }

        for (int i = 0; i < m_battleSkillNameImg.Count; i++)
        {
            if (m_battleSkillNameImg[i].img != null)
                continue;

            // Same three-digit key as the filter above, so a sprite requested there is found here
            // by exact name.
            string sSkillId = m_battleSkillNameImg[i].skill_id.ToString("D3");
            {
                if (bytes.ContainsKey(sSkillId))
                {
                    m_battleSkillNameImg[i].img = bytes[sSkillId];
                }
            }
        }
    }

    /// <summary>
    /// Same steps as LoadBattleSkillNameSprite, applied to the "specialskillname" assets and
    /// m_battleSpecialSkillNameImg.
    /// </summary>
    private System.Collections.IEnumerator LoadBattleSpecialSkillNameSprite()
    {
        ResourceManager res = null;

        res = new ResourceManager();
        res.LoadListAsync("specialskillname", false);
        ResourceManager.ResourceList itemList = res.UpdatList();
        res.ReleaseResource();
        res.Finalization();
        res = null;
        // Back-to-front filtering keeps indexes valid during RemoveAt; a list entry survives only
        // when a special skill still lacking an image has that three-digit id.
        for (int i = itemList.list.Count - 1; i >= 0; i--)
        {
            bool remove = true;
            for (int j = 0; j < m_battleSpecialSkillNameImg.Count; j++)
            {
                if (itemList.list[i].assetName == m_battleSpecialSkillNameImg[j].skill_id.ToString("D3") &&
                    m_battleSpecialSkillNameImg[j].img == null)
                {
                    remove = false;
                    break;
                }
            }
            if (remove)
            {
                itemList.list.RemoveAt(i);
            }
        }
        res = new ResourceManager();
        if (!res.LoadResourceAllAsync("specialskillname", 0, itemList, true, false, false, true))
        {
            yield break;
        }

        while (res.IsLoading())
        {
            yield return null;
        }
        Dictionary<string, Sprite> bytes = res.UpdateSpriteAryResource();
        res.ReleaseResource();
        res.Finalization();
        res = null;
        if (bytes == null)
        {
            yield break;
        }

        for (int i = 0; i < m_battleSpecialSkillNameImg.Count; i++)
        {
            if (m_battleSpecialSkillNameImg[i].img != null)
                continue;

            // Skill id 5 looks up "005".
            string sSkillId = m_battleSpecialSkillNameImg[i].skill_id.ToString("D3");
            {
                if (bytes.ContainsKey(sSkillId))
                {
                    m_battleSpecialSkillNameImg[i].img = bytes[sSkillId];
                }
            }
        }
    }

    /// <summary>
    /// Loads skill character sprites in two phases: ids not in m_idsToDelay now, the rest later
    /// through LoadBattleSkillUnitSpriteDelayed, which receives this same AssetCollection.
    /// </summary>
    private System.Collections.IEnumerator LoadBattleSkillUnitSprite()
    {
        ResourceManager resList = null;

        resList = new ResourceManager();
        resList.LoadListAsync("skillchara", false);
        // The AssetCollection starts from the full "skillchara" list; AddId and AddDelayedId then
        // place each card id into Collection or DelayedCollection.
        AssetCollection assetCollection = new AssetCollection(resList.UpdatList());
        resList.ReleaseResource();
        resList.Finalization();
        resList = null;
        // Only cards still without an image are requested, and membership in m_idsToDelay decides
        // the phase.
        for (int i = 0; i < m_battleSkillUnitImg.Count; i++)
        {
            if (m_battleSkillUnitImg[i].img == null)
            {
                if (m_idsToDelay.Contains(m_battleSkillUnitImg[i].card_id))
                {
                    assetCollection.AddDelayedId(m_battleSkillUnitImg[i].card_id);
                }
                else
                {
                    assetCollection.AddId(m_battleSkillUnitImg[i].card_id);
                }
            }
        }

        // One manager per immediate group, indexed in the order Collection is enumerated; the same
        // order is used again when reading results.
        ResourceManager[] res = new ResourceManager[assetCollection.Collection.Count];
        for (int i = 0; i < assetCollection.Collection.Count; i++)
            res[i] = new ResourceManager();

        int resIndex = 0;
        foreach (var pair in assetCollection.Collection)
        {
            // Only the first asset of each group's list is requested. A group with a null or empty
            // list ends the coroutine before later groups start, and short-circuit evaluation
            // leaves resIndex unadvanced for that group.
            if (pair.Value.list == null || pair.Value.list.Count == 0 ||
                !res[resIndex++].LoadResourceAsync("skillchara", pair.Value.list[0].assetName, pair.Key, false, false, true))
                yield break;
        }

        bool doneLoading = false;
        while (!doneLoading)
        {
            doneLoading = true;
            for (int i = 0; i < assetCollection.Collection.Count; i++)
            {
                if (res[i].IsLoading())
                {
                    doneLoading = false;
                }
            }
            yield return null;
        }

        // Maps each group's first asset name to its single sprite; this enumeration must follow
        // the request loop's order so res[resIndex] lines up with the right group.
        Dictionary<string, Sprite> bytes = new Dictionary<string, Sprite>();
        resIndex = 0;
        foreach (var pair in assetCollection.Collection)
        {
            bytes.Add(pair.Value.list[0].assetName, res[resIndex].UpdateSpriteResource());
            res[resIndex].ReleaseResource();
            res[resIndex].Finalization();
            res[resIndex++] = null;
        }

        if (bytes == null)
            yield break;

        for (int i = 0; i < m_battleSkillUnitImg.Count; i++)
        {
            if (m_battleSkillUnitImg[i].img != null)
                continue;

            // Card 42 looks up "042", matched exactly.
            string assetName = m_battleSkillUnitImg[i].card_id.ToString("D3");
            if (bytes.ContainsKey(assetName))
            {
                m_battleSkillUnitImg[i].img = bytes[assetName];
            }
        }

        // Any delayed id, even one this category does not use, hands the collection to the delayed
        // coroutine; with none, slot 1 is marked done here since no second phase will run.
        if (m_idsToDelay.Count > 0)
        {
            StartCoroutine(LoadBattleSkillUnitSpriteDelayed(assetCollection));
        }
        else
        {
            Battle.Script.GameManager.DataLoadManager.s_Loads.delayedCutInSprites_Created[1] = true;
        }
    }
    /// <summary>
    /// Second phase for skill character sprites, started only by LoadBattleSkillUnitSprite.
    /// </summary>
    private System.Collections.IEnumerator LoadBattleSkillUnitSpriteDelayed(AssetCollection assetCollection)
    {
        // Waits for releaseDelayedLoading[1], which LoadBattleDmgCutSpriteDelayed sets as it ends,
        // so the delayed stages run one after another.
        while (!releaseDelayedLoading[1])    // Being managed by Battle.Script.GameManager.DataLoadManager.
            yield return null;

        ResourceManager[] res = new ResourceManager[assetCollection.DelayedCollection.Count];
        for (int i = 0; i < assetCollection.DelayedCollection.Count; i++)
            res[i] = new ResourceManager();

        int resIndex = 0;
        foreach (var pair in assetCollection.DelayedCollection)
        {
            // Same request rules as the first phase: first asset of each delayed group, and an
            // empty group stops the coroutine.
            if (pair.Value.list == null || pair.Value.list.Count == 0 ||
                !res[resIndex++].LoadResourceAsync("skillchara", pair.Value.list[0].assetName, pair.Key, false, false, true))
                yield break;
        }

        bool doneLoading = false;
        while (!doneLoading)
        {
            doneLoading = true;
            for (int i = 0; i < assetCollection.DelayedCollection.Count; i++)
            {
                if (res[i].IsLoading())
                {
                    doneLoading = false;
                }
            }
            yield return null;
        }

        // First asset names must be distinct across groups, since Add throws on a repeat.
        Dictionary<string, Sprite> bytes = new Dictionary<string, Sprite>();
        resIndex = 0;
        foreach (var pair in assetCollection.DelayedCollection)
        {
            bytes.Add(pair.Value.list[0].assetName, res[resIndex].UpdateSpriteResource());
            res[resIndex].ReleaseResource();
            res[resIndex].Finalization();
            res[resIndex++] = null;
        }

        if (bytes == null)
            yield break;

        for (int i = 0; i < m_battleSkillUnitImg.Count; i++)
        {
            if (m_battleSkillUnitImg[i].img != null)
                continue;

            string assetName = m_battleSkillUnitImg[i].card_id.ToString("D3");
            if (bytes.ContainsKey(assetName))
            {
                m_battleSkillUnitImg[i].img = bytes[assetName];
            }
        }
        // Slot 1 is marked done here after both phases, or by the first phase when nothing was
        // delayed.
        Battle.Script.GameManager.DataLoadManager.s_Loads.delayedCutInSprites_Created[1] = true;
        releaseDelayedLoading[2] = true; // To cascade and quit and destroy the next Coroutine(s) if there are any.
    }

    /// <summary>
    /// Same two-phase flow as LoadBattleSkillUnitSprite, for "specialskillchara" assets and
    /// m_battleSpecialSkillUnitImg, reporting through slot 2.
    /// </summary>
    private System.Collections.IEnumerator LoadBattleSpecialSkillUnitSprite()
    {
        ResourceManager resList = null;

        resList = new ResourceManager();
        resList.LoadListAsync("specialskillchara", false);
        AssetCollection assetCollection = new AssetCollection(resList.UpdatList());
        resList.ReleaseResource();
        resList.Finalization();
        resList = null;
        for (int i = 0; i < m_battleSpecialSkillUnitImg.Count; i++)
        {
            if (m_battleSpecialSkillUnitImg[i].img == null)
            {
                if (m_idsToDelay.Contains(m_battleSpecialSkillUnitImg[i].card_id))
                {
                    assetCollection.AddDelayedId(m_battleSpecialSkillUnitImg[i].card_id);
                }
                else
                {
                    assetCollection.AddId(m_battleSpecialSkillUnitImg[i].card_id);
                }
            }
        }

        ResourceManager[] res = new ResourceManager[assetCollection.Collection.Count];
        for (int i = 0; i < assetCollection.Collection.Count; i++)
            res[i] = new ResourceManager();

        int resIndex = 0;
        foreach (var pair in assetCollection.Collection)
        {
            // Only list[0] of each group is loaded; a missing or empty list stops the coroutine
            // here.
            if (pair.Value.list == null || pair.Value.list.Count == 0 ||
                !res[resIndex++].LoadResourceAsync("specialskillchara", pair.Value.list[0].assetName, pair.Key, false, false, true))
                yield break;
        }

        bool doneLoading = false;
        while (!doneLoading)
        {
            doneLoading = true;
            for (int i = 0; i < assetCollection.Collection.Count; i++)
            {
                if (res[i].IsLoading())
                {
                    doneLoading = false;
                }
            }
            yield return null;
        }

        Dictionary<string, Sprite> bytes = new Dictionary<string, Sprite>();
        resIndex = 0;
        foreach (var pair in assetCollection.Collection)
        {
            bytes.Add(pair.Value.list[0].assetName, res[resIndex].UpdateSpriteResource());
            res[resIndex].ReleaseResource();
            res[resIndex].Finalization();
            res[resIndex++] = null;
        }

        if (bytes == null)
            yield break;

        for (int i = 0; i < m_battleSpecialSkillUnitImg.Count; i++)
        {
            if (m_battleSpecialSkillUnitImg[i].img != null)
                continue;

            string assetName = m_battleSpecialSkillUnitImg[i].card_id.ToString("D3");
            if (bytes.ContainsKey(assetName))
            {
                m_battleSpecialSkillUnitImg[i].img = bytes[assetName];
            }
        }

        // Hands the same collection to the delayed phase when any ids are held back; otherwise
        // slot 2 is marked done now.
        if (m_idsToDelay.Count > 0)
        {
            StartCoroutine(LoadBattleSpecialSkillUnitSpriteDelayed(assetCollection));
        }
        else
        {
            Battle.Script.GameManager.DataLoadManager.s_Loads.delayedCutInSprites_Created[2] = true;
        }
    }
    /// <summary>
    /// Waits for releaseDelayedLoading[2], set at the end of LoadBattleSkillUnitSpriteDelayed, so
    /// this runs last of the delayed stages.
    /// </summary>
    private System.Collections.IEnumerator LoadBattleSpecialSkillUnitSpriteDelayed(AssetCollection assetCollection)
    {
        while (!releaseDelayedLoading[2])    // Being managed by Battle.Script.GameManager.DataLoadManager.
            yield return null;

        ResourceManager[] res = new ResourceManager[assetCollection.DelayedCollection.Count];
        for (int i = 0; i < assetCollection.DelayedCollection.Count; i++)
            res[i] = new ResourceManager();

        int resIndex = 0;
        foreach (var pair in assetCollection.DelayedCollection)
        {
            if (pair.Value.list == null || pair.Value.list.Count == 0 ||
                !res[resIndex++].LoadResourceAsync("specialskillchara", pair.Value.list[0].assetName, pair.Key, false, false, true))
                yield break;
        }

        bool doneLoading = false;
        while (!doneLoading)
        {
            doneLoading = true;
            for (int i = 0; i < assetCollection.DelayedCollection.Count; i++)
            {
                if (res[i].IsLoading())
                {
                    doneLoading = false;
                }
            }
            yield return null;
        }

        Dictionary<string, Sprite> bytes = new Dictionary<string, Sprite>();
        resIndex = 0;
        foreach (var pair in assetCollection.DelayedCollection)
        {
            bytes.Add(pair.Value.list[0].assetName, res[resIndex].UpdateSpriteResource());
            res[resIndex].ReleaseResource();
            res[resIndex].Finalization();
            res[resIndex++] = null;
        }

        if (bytes == null)
            yield break;

        for (int i = 0; i < m_battleSpecialSkillUnitImg.Count; i++)
        {
            if (m_battleSpecialSkillUnitImg[i].img != null)
                continue;

            string assetName = m_battleSpecialSkillUnitImg[i].card_id.ToString("D3");
            if (bytes.ContainsKey(assetName))
            {
                m_battleSpecialSkillUnitImg[i].img = bytes[assetName];
            }
        }
        // Last stage of the chain; it raises no further release flag.
        Battle.Script.GameManager.DataLoadManager.s_Loads.delayedCutInSprites_Created[2] = true;
    }

    /// <summary>
    /// Builds sprites for m_DegreeData entries that lack one by decoding raw image bytes into
    /// textures, and gives entries still without an image a 10 by 10 solid placeholder.
    /// </summary>
    private System.Collections.IEnumerator LoadDegreeSprite()
    {
        // _cachedItemList is shared with LoadAllDegreeSprite; whichever runs first fetches the
        // "em_degree" list, and later calls reuse it.
        if (_cachedItemList == null)
        {
            ResourceManager listRes = new ResourceManager();
            listRes.LoadListAsync("em_degree", false);
            _cachedItemList = listRes.UpdatList();
            listRes.ReleaseResource();
            listRes.Finalization();
        }

        // An empty list ends the coroutine before any placeholder is made, so entries stay null.
        if (_cachedItemList.list.Count == 0)
            yield break;

        ResourceManager.ResourceList requestedItemList = new ResourceManager.ResourceList("em_degree");
        for (int i = 0; i < m_DegreeData.Count; i++)
        {
            if (m_DegreeData[i].img != null)
                continue;

            // Degree 5 gives "degree_0005"; the first list entry whose asset name contains that
            // text is requested, and the search stops there.
            string sKey = "degree_" + m_DegreeData[i].degree_id.ToString("D4");
            for (int j = 0; j < _cachedItemList.list.Count; j++)
            {
                if (_cachedItemList.list[j].assetName.Contains(sKey))
                {
                    requestedItemList.list.Add(_cachedItemList.list[j]);
                    break;
                }
            }
        }
        // When nothing needs requesting the coroutine ends here, so no placeholders are created on
        // this path either.
        if (requestedItemList.list.Count == 0)
            yield break;

        ResourceManager res = new ResourceManager();
        // Results are read below as raw bytes through UpdateAssetAryResource rather than as
        // sprites. On a refused start the manager is released before leaving.
        if (!res.LoadResourceAllAsync("em_degree", 0, requestedItemList, true, false, false, false))
        {
            res.ReleaseResource();
            res.Finalization();
            yield break;
        }
        while (res.IsLoading())
        {
            yield return null;
        }
        Dictionary<string, byte[]> imageData = res.UpdateAssetAryResource();
        res.ReleaseResource();
        res.Finalization();

        if (imageData == null)
            yield break;

        for (int i = 0; i < m_DegreeData.Count; i++)
        {
            // The lookup here is by exact key on the padded id.
            string key = "degree_" + m_DegreeData[i].degree_id.ToString("D4");
            if (imageData.ContainsKey(key))
            {
                // The texture starts at 1 by 1; LoadImage resizes it to the decoded image, so the
                // rect covers the whole picture. A pivot of Vector2.zero puts the pivot at the
                // bottom-left corner.
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(imageData[key]);
                m_DegreeData[i].img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                // Yields after each sprite so decoding is spread across frames.
                yield return null;
            }
            // Runs when no bytes produced an image, so every entry visited leaves this loop with
            // one.
            if (m_DegreeData[i].img == null)
            {
                int width = 10, height = 10;
                Texture2D tex = new Texture2D(width, height);
                Color fillColor = new Color(1f, 0.4117647f, 0.7058824f);
                // GetPixels returns one color per pixel, 100 for 10 by 10; each is overwritten
                // with the fill color and Apply uploads the change.
                Color[] fillColorArray = tex.GetPixels();
                for (var j = 0; j < fillColorArray.Length; ++j)
                {
                    fillColorArray[j] = fillColor;
                }
                tex.SetPixels(fillColorArray);
                tex.Apply();
                m_DegreeData[i].img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                yield return null;
            }
        }
    }
    /// <summary>
    /// Loads every asset in the "em_degree" list and assigns sprites to all matching
    /// m_AllDegreeData entries, including ones that already have an image; no placeholder is made.
    /// </summary>
    private System.Collections.IEnumerator LoadAllDegreeSprite()
    {
        if (_cachedItemList == null)
        {
            ResourceManager res = new ResourceManager();
            res.LoadListAsync("em_degree", false);
            _cachedItemList = res.UpdatList();
            res.ReleaseResource();
            res.Finalization();
        }

        ResourceManager res1 = new ResourceManager();
        if (!res1.LoadResourceAllAsync("em_degree", 0, _cachedItemList, true, false, false, false))
        {
            res1.ReleaseResource();
            res1.Finalization();
            res1 = null;
            yield break;
        }
        while (res1.IsLoading())
        {
            yield return null;
        }
        Dictionary<string, byte[]> bytes = res1.UpdateAssetAryResource();
        res1.ReleaseResource();
        res1.Finalization();
        res1 = null;

        // Keys follow the four-digit pattern, e.g. degree_id 123 gives "degree_0123"; entries
        // without a matching key are left as they are.
        for (int i = 0; i < m_AllDegreeData.Count; i++)
        {
            string key = "degree_" + m_AllDegreeData[i].degree_id.ToString("D4");
            if (bytes.ContainsKey(key))
            {
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(bytes[key]);
                m_AllDegreeData[i].img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }
        }
    }
    /// <summary>
    /// アイテム画像リストからアイテム画像の取得
    /// </summary>
    /// <param name="itemId">アイテムID</param>
    /// <param name="flameOn">フレームON/OFF</param>
    /// <returns>アイテム画像</returns>
    public static Sprite GetItemIconSprite(ushort itemId, bool flameOn = true)
    {
        // Null comes back when no instance exists, when LoadItemIcon has not built the array, or
        // when no entry has the id.
        if (s_instance == null)
        {
            return null;
        }

        if (s_instance.m_itemImg != null)
        {
            for (int i = 0; i < s_instance.m_itemImg.Length; i++)
            {
                // Linear search where the first entry with the id wins. flameOn picks icon,
                // otherwise icon_no_flame, and either may still be null if its load found no
                // bytes.
                if (itemId == s_instance.m_itemImg[i].item_id)
                {
                    if (flameOn == true)
                    {
                        return s_instance.m_itemImg[i].icon;
                    }
                    else
                    {
                        return s_instance.m_itemImg[i].icon_no_flame;
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// アイテム画像リストからアイテム画像を読込し画像リストに保存
    /// </summary>
    public static System.Collections.IEnumerator LoadItemIcon()
    {
        if (s_instance == null)
            yield break;

        // The array is built once with ids 1 to m_itemIdMax, so slot i holds item i + 1; later
        // calls reuse it and only refill icons.
        if (s_instance.m_itemImg == null)
        {
            s_instance.m_itemImg = new ItemImg[s_instance.m_itemIdMax];
            for (int i = 0; i < s_instance.m_itemIdMax; i++)
            {
                s_instance.m_itemImg[i] = new ItemImg();
                s_instance.m_itemImg[i].item_id = (ushort)(i + 1);
                s_instance.m_itemImg[i].icon = null;
                s_instance.m_itemImg[i].icon_no_flame = null;
            }
        }

        ResourceManager res = null;

        res = new ResourceManager();
        res.LoadListAsync("item", false);
        ResourceManager.ResourceList itemList = res.UpdatList();
        res.ReleaseResource();
        res.Finalization();
        res = null;

        float check_time = Time.realtimeSinceStartup;
        res = new ResourceManager();
        // Framed icons load first; a refusal here ends the coroutine before the frameless set is
        // tried.
        if (!res.LoadResourceAllAsync("item", 0, itemList, true, false, false, false))
        {
            yield break;
        }

        while (res.IsLoading())
        {
            yield return null;
        }
        Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
        res.ReleaseResource();
        res.Finalization();
        res = null;

        if (bytes == null)
        {
            yield break;
        }

        for (int i = 0; i < s_instance.m_itemImg.Length; i++)
        {
            // Keys are the plain decimal id with no padding, e.g. item 12 looks up "12".
            string sItemId = s_instance.m_itemImg[i].item_id.ToString();
            if (bytes.ContainsKey(sItemId))
            {
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(bytes[sItemId]);
                s_instance.m_itemImg[i].icon = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                tex = null;
            }
        }

        // A second pass repeats the same steps for the "item_no_flame" group, filling
        // icon_no_flame.
        res = new ResourceManager();
        res.LoadListAsync("item_no_flame", false);
        ResourceManager.ResourceList itemList2 = res.UpdatList();
        res.ReleaseResource();
        res.Finalization();
        res = null;

        check_time = Time.realtimeSinceStartup;
        res = new ResourceManager();
        if (!res.LoadResourceAllAsync("item_no_flame", 0, itemList2, true, false, false, false))
        {
            yield break;
        }

        while (res.IsLoading())
        {
            yield return null;
        }
        Dictionary<string, byte[]> bytes2 = res.UpdateAssetAryResource();
        res.ReleaseResource();
        res.Finalization();
        res = null;

        if (bytes2 == null)
        {
            yield break;
        }

        for (int i = 0; i < s_instance.m_itemImg.Length; i++)
        {
            string sItemId = s_instance.m_itemImg[i].item_id.ToString();
            if (bytes2.ContainsKey(sItemId))
            {
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(bytes2[sItemId]);
                s_instance.m_itemImg[i].icon_no_flame = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                tex = null;
            }
        }

        // Drops the lists and byte maps once both passes have copied out what they need.
        itemList = null;
        itemList2 = null;
        bytes.Clear();
        bytes2.Clear();
        bytes = null;
        bytes2 = null;
    }

    /// <summary>
    /// 装備品アイテム画像リストから装備品アイテム画像の取得
    /// </summary>
    /// <param name="type">装備品種別</param>
    /// <param name="shape">装備品表示アイコン形状</param>
    /// <param name="rare">装備品レアリティ</param>
    public static Sprite GetEquipItemIconSprite(
        GlobalData.EQUIP_TYPE type,
        GlobalData.EQUIP_SHAPE shape,
        byte rare)
    {
        if (s_instance == null)
        {
            return null;
        }

        if (s_instance.m_equipItemImg != null)
        {
            for (int i = 0; i < s_instance.m_equipItemImg.Length; i++)
            {
                // All three of type, shape and rarity must match; the first hit is returned, and
                // null if the array was never built or nothing matches.
                if (
                    (type == s_instance.m_equipItemImg[i].type) &&
                    (shape == s_instance.m_equipItemImg[i].shape) &&
                    (rare == s_instance.m_equipItemImg[i].rare)
                   )
                {
                    return s_instance.m_equipItemImg[i].icon;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 装備品アイテム画像リストから装備品アイテム画像を読込し画像リストに保存
    /// </summary>
    public static System.Collections.IEnumerator LoadEquipItemIcon()
    {
        if (s_instance == null)
            yield break;

        if (s_instance.m_equipItemImg == null)
        {
            // One slot per type, shape and rarity 1 to 5. Index = iType * shapes * 5 + iShape * 5
            // + iRare; with 3 shape values, type index 1, shape index 2 and rarity index 4 land at
            // 15 + 10 + 4 = 29. Stored enum values and rarity are index plus one, so the enums are
            // taken to number from 1 upward.
            int EquipTypeCount = System.Enum.GetValues(typeof(GlobalData.EQUIP_TYPE)).Length;
            int EquipShapeCount = System.Enum.GetValues(typeof(GlobalData.EQUIP_SHAPE)).Length;
            s_instance.m_equipItemImg = new GlobalData.EquipItemImg[EquipTypeCount * EquipShapeCount * 5];

            for (int iType = 0; iType < EquipTypeCount; iType++)
            {
                for (int iShape = 0; iShape < EquipShapeCount; iShape++)
                {
                    for (int iRare = 0; iRare < 5; iRare++)
                    {
                        s_instance.m_equipItemImg[iType * EquipShapeCount * 5 + iShape * 5 + iRare] = new GlobalData.EquipItemImg()
                        {
                            icon = null,
                            type = (GlobalData.EQUIP_TYPE)(iType + 1),
                            rare = (byte)(iRare + 1),
                            shape = (GlobalData.EQUIP_SHAPE)(iShape + 1)
                        };
                    }
                }
            }
        }

        // Each slot gets its own LoadEquipItemIconSub enumerator, started with StartCoroutine and
        // also kept in this array.
        System.Collections.IEnumerator[] EquipmentItemIconLoads = new System.Collections.IEnumerator[s_instance.m_equipItemImg.Length];
        for (int i = 0; i < s_instance.m_equipItemImg.Length; i++)
        {
            EquipmentItemIconLoads[i] = s_instance.LoadEquipItemIconSub(i);
            s_instance.StartCoroutine(EquipmentItemIconLoads[i]);
        }

        // Each pass calls MoveNext on the enumerators in order and stops at the first that still
        // has steps; the loop ends only after a pass in which every MoveNext returned false.
        bool allLoaded = false;
        while (!allLoaded)
        {
            allLoaded = true;
            for (int i = 0; i < EquipmentItemIconLoads.Length; ++i)
            {
                if (EquipmentItemIconLoads[i].MoveNext())
                {
                    allLoaded = false;
                    break;
                }
            }
            yield return null;
        }
    }
    /// <summary>
    /// Loads one equipment icon for slot i, doing nothing if that slot already has one.
    /// </summary>
    private System.Collections.IEnumerator LoadEquipItemIconSub(int i)
    {
        if (s_instance.m_equipItemImg[i].icon == null)
        {
            ResourceManager res = new ResourceManager();

            string shape = string.Empty;
            // The shape becomes a one-letter suffix; a shape outside the three cases leaves it
            // empty.
            switch (s_instance.m_equipItemImg[i].shape)
            {
                case GlobalData.EQUIP_SHAPE.CIRCLE:
                    shape = "c";
                    break;
                case GlobalData.EQUIP_SHAPE.SQUARE:
                    shape = "s";
                    break;
                case GlobalData.EQUIP_SHAPE.HEXAGONAL:
                    shape = "h";
                    break;
            }

            // The type picks the asset group, and the name is rarity then shape letter, e.g.
            // rarity 3 with SQUARE gives "3s". A type outside the four cases sends no request.
            switch (s_instance.m_equipItemImg[i].type)
            {
                case GlobalData.EQUIP_TYPE.ATK:
                    if (!res.LoadResourceAsync("equip_attack", s_instance.m_equipItemImg[i].rare.ToString() + shape,
                        (ResourceManager.ResourceList)null, true, false, false, false))
                    {
                        // A refused request ends this slot's loader, leaving its icon null.
                        yield break;
                    }
                    break;
                case GlobalData.EQUIP_TYPE.GUARD:
                    if (!res.LoadResourceAsync("equip_guard", s_instance.m_equipItemImg[i].rare.ToString() + shape,
                        (ResourceManager.ResourceList)null, true, false, false, false))
                    {
                        yield break;
                    }
                    break;
                case GlobalData.EQUIP_TYPE.BOOST:
                    if (!res.LoadResourceAsync("equip_boost", s_instance.m_equipItemImg[i].rare.ToString() + shape,
                        (ResourceManager.ResourceList)null, true, false, false, false))
                    {
                        yield break;
                    }
                    break;
                case GlobalData.EQUIP_TYPE.LIFE:
                    if (!res.LoadResourceAsync("equip_life", s_instance.m_equipItemImg[i].rare.ToString() + shape,
                        (ResourceManager.ResourceList)null, true, false, false, false))
                    {
                        yield break;
                    }
                    break;
            }

            while (res.IsLoading())
            {
                yield return null;
            }

            // Null bytes leave the icon null; the manager is released either way.
            byte[] bytes = res.UpdateResource();

            if (bytes != null)
            {
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(bytes);
                s_instance.m_equipItemImg[i].icon = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }

            res.ReleaseResource();
            res.Finalization();
            res = null;
        }
    }
    public static StandCharacterData GetStandCharacterData(string name)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Linear search by exact name; the first match is returned, and null if none matches or
        // there is no instance.
        for (int i = 0; i < s_instance.m_standCharacterData.Count; i++)
        {
            if (s_instance.m_standCharacterData[i].name == name)
            {
                return s_instance.m_standCharacterData[i];
            }
        }
        return null;
    }
    /// <summary>
    /// True while LoadReikaSprite waits for the cache and the download; it is never set when the
    /// asset lookup is not valid.
    /// </summary>
    public static bool PreLoadingReikaSprite { get; private set; }
    public static void LoadReikaSpriteManually()
    {
        // A live instance is needed to host the coroutine; without one the call does nothing.
        if (s_instance == null)
            return;
        s_instance.StartCoroutine(LoadReikaSprite());
    }
    private static System.Collections.IEnumerator LoadReikaSprite()
    {
        // The asset is looked up in the "standchara" group with id 2.
        var asset = ServerData.AssetBundles.GetAsset("standchara", 2);
        if (!asset.IsValid)
            yield break;

        PreLoadingReikaSprite = true;
        // Waits for Unity's cache system to be ready before starting the download.
        while (!UnityEngine.Caching.ready)
            yield return null;

        // The using block disposes the WWW once the download is done.
        using (UnityEngine.WWW www = asset.GetDownload())
        {
            while (!www.isDone)
                yield return null;
            if (!string.IsNullOrEmpty(www.error))
            {
            }
        }
        // The asset is marked cached and the flag cleared once the request has completed.
        asset.SetAsCached();
        PreLoadingReikaSprite = false;
    }
}
