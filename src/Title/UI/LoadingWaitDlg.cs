/*
 * Manages loading overlays as children of one static instance. LoadStart adds a copy of the
 * sub-loading prefab, LoadEnd removes the children, and IsLoad reports whether a child or loading
 * coroutine exists. DownLoadAsset builds the download panel and queues a download for each valid
 * asset bundle whose cache check reports a miss. It adds sprite and model loaders when a player id
 * is set and runs the tasks one at a time, reporting the fraction done. It waits for the panel's
 * bar to reach full before releasing its sprites and removing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ServerData;

public class LoadWaitDlgManager : MonoBehaviour
{
	public GameObject m_loadWaitObj;

	public GameObject m_downloadObj;

	public GameObject m_subLoadingObj;


	private static LoadWaitDlgManager s_instance;

	private Image _touchImage;

	private GameObject _SkeletonGraphic_sd;

	private IEnumerator _LoadingCoroutine;

	private void Start()
	{
		// Registered in Start, so static calls made earlier return early or report false.
		s_instance = this;
	}

	public static void LoadStart(bool Is = true, float wait = 0.5f)
	{
		if (s_instance == null)
		{
			return;
		}
		// While assets download, existing children stay so the download panel is not destroyed;
		// the loading copy is added on top of it.
		if (!TitleMain.IsDownloadingAssets)
		{
			GameObjectEx.DestroyChildObject(s_instance.gameObject);
		}
		GameObject obj = UnityEngine.Object.Instantiate(s_instance.m_subLoadingObj);
		GameObjectEx.SetParent(obj, s_instance.gameObject, false);
	}

	public static void LoadEnd()
	{
		if (s_instance == null)
		{
			return;
		}
		if (s_instance._LoadingCoroutine != null)
		{
			s_instance.StopCoroutine(s_instance._LoadingCoroutine);
		}
		s_instance._LoadingCoroutine = null;
		s_instance._SkeletonGraphic_sd = null;
		if (!TitleMain.IsDownloadingAssets)
		{
			GameObjectEx.DestroyChildObject(s_instance.gameObject);
		}
	}

	public static bool IsLoad()
	{
		if (s_instance == null)
		{
			return false;
		}
		// True while any overlay child remains under the instance.
		return s_instance._LoadingCoroutine != null || s_instance.transform.childCount != 0;
	}

	public static IEnumerator DownLoadAsset()
	{
        GameObjectEx.DestroyChildObject(s_instance.gameObject);
		float startTime = Time.realtimeSinceStartup;
		GameObject downLoadObj = UnityEngine.Object.Instantiate(s_instance.m_downloadObj);
		GameObjectEx.SetParent(downLoadObj, s_instance.gameObject, false);
		DownloadObjManager downLoadObjMng = downLoadObj.GetComponent<DownloadObjManager>();
		downLoadObjMng.LoadVerInit();
		downLoadObjMng.AnimInit();
        // Runs on the instance independently of this coroutine, animating the bar toward the
        // targets set below.
        s_instance.StartCoroutine(downLoadObjMng.LoadVerUpdate());
        List<System.Func<IEnumerator>> loadingList = new List<System.Func<IEnumerator>>();
        foreach (AssetBundleVer assetVer in AssetBundles.Assets.Values)
        {
            if (assetVer.IsValid && assetVer.TryAndGetCacheStatus(out var hit) && !hit)
            {
                // Since C# 5 each foreach iteration has its own variable, so each lambda keeps its
                // own bundle.
                loadingList.Add(() => DownloadAndCache(assetVer));
            }
        }
        if (GlobalData.playerId != 0)
		{
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadUnitIconBgSprite));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadUnitIconFlameSprite));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadUnitIconDataSprite));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadUnitDataSlotSprite));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadUnitSlotBgSprite));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadUnitSlotFlameSprite));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadUnitSlotWeaponSprite));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadItemIcon));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.UpdateSDModel));
			loadingList.Add(new System.Func<IEnumerator>(GlobalData.LoadEquipItemIcon));
			loadingList.Add(new System.Func<IEnumerator>(LoadStandCharacter));
		}
		loadingList.Add(new System.Func<IEnumerator>(Cleanup));
		// Stored as float so ct / total is a fractional division; 3 of 12 tasks gives 0.25.
		// Cleanup is always queued, so total is at least 1.
		float total = loadingList.Count;
		int ct = 0;
        foreach (System.Func<IEnumerator> task in loadingList)
		{
			// A Unity coroutine yielding an IEnumerator runs it to completion first, so the tasks
			// run strictly in list order.
			yield return task();
			ct++;
			downLoadObjMng.LoadVerSet(ct / total);
		}
		// Waits for the bar's own animation to reach 1, so the panel closes showing 100.
		while (!downLoadObjMng.IsComplete)
		{
			yield return null;
		}
		downLoadObjMng.ReleaseResource();
        GameObjectEx.DestroyChildObject(s_instance.gameObject);
	}

    private static IEnumerator DownloadAndCache(AssetBundleVer ver)
    {
        // Temporary host for the cache component; destroyed once its download finishes.
        var go = new GameObject(ver.name);
        var cache = go.AddComponent<ResourceManager.ResourceCache>();
        yield return cache.DownloadAndCache(ver);
        Destroy(go);
    }


    private static IEnumerator LoadStandCharacter()
	{
		// Looks up the home unit only when this task runs, after the earlier tasks, and returns
		// the loader's enumerator for the caller to run.
		GlobalData.UnitData userHomeUnit = GlobalData.GetUserHomeUnit();
		return GlobalData.LoadStandCharacterData(userHomeUnit.stand_img);
	}

	private static IEnumerator Cleanup()
	{
		// Last task: a forced full garbage collection followed by unloading unused assets.
		System.GC.Collect(2, System.GCCollectionMode.Forced);
		Resources.UnloadUnusedAssets();
		yield return null;
	}

}
