/// <summary>
/// ローディング処理(非同期読み込みレベル)を行います。
/// </summary>
public class ResourceManager
{
    /// <summary>
    /// The ResourceBody component that does the real loading and holds every result; each public
    /// method here only checks its m_isLoading flag and reads its result fields. Once Finalization
    /// sets it to null, every loader returns false and every Update method returns null.
    /// </summary>
    private ResourceBody m_body;
    /// <summary>
    /// Host GameObject created for this manager alone, so the ResourceBody on it can run
    /// coroutines; a destroy release ends with Break calling Destroy on it.
    /// </summary>
    private UnityEngine.GameObject m_obj;

    /// <summary>
    /// Name given to every host GameObject, so each manager instance adds one more object with this
    /// same name to the scene.
    /// </summary>
    public const string RESOURCE_MANAGER = "ResourceManager";

    /// <summary>
    /// Static switch shared by all managers. LoadListAsync and the LoadResourceAsync and
    /// LoadResourceAllAsync overloads return false without doing anything while it is false.
    /// LoadResource and IsIncludedList do not check it. It starts false, so nothing loads through
    /// those methods until other code sets it true.
    /// </summary>
    public static bool isResourceManagerEnable = false;

    /// ローディング処理をコンストラクタ
    public ResourceManager()
	{
        // AddComponent is needed because ResourceBody is a MonoBehaviour: only a component on a
        // live GameObject can call StartCoroutine.
        m_obj = new UnityEngine.GameObject(RESOURCE_MANAGER);
        m_body = m_obj.AddComponent<ResourceBody>();
	}

    /// <summary>
    /// 非同期でリソースを読む
    /// </summary>
    public ResourceManager(string assetName, string fileName, ResourceList inList, bool isAsync = true )
    {
        // Same setup as the plain constructor, followed by an immediate load. The bool from
        // LoadResourceAsync is discarded, so if loading is disabled the constructor still succeeds
        // and later polls just return null.
        m_obj = new UnityEngine.GameObject(RESOURCE_MANAGER);
        m_body = m_obj.AddComponent<ResourceBody>();

        // The ResourceList-based LoadResourceAsync; with isAsync false the result is already in
        // the body when the constructor returns.
        LoadResourceAsync(assetName, fileName, inList, isAsync );
    }

    public void Finalization()
    {
        // Must run before m_body is cleared, because ReleaseResourceDestroy does nothing once
        // m_body is null and the host GameObject would then never be destroyed.
        ReleaseResourceDestroy();
        m_body = null;
        m_obj  = null;
    }

    /// <summary>
    /// リスト情報をロードする
    /// </summary>
    public bool LoadListAsync(string assetName, bool isAsync = true)
    {
        // 使用不可だったら
        if (isResourceManagerEnable == false)
        {
            // Each loader returns false without starting anything in three cases: loading
            // disabled, body released, or a load already running on this body. Only one load per
            // manager can run at a time, so callers must check this result.
            return false;
        }
        // 初回一番読み
        if (m_body == null)
        {
            return false;
        }
        // ロード中
        if (m_body != null && m_body.m_isLoading == true)
        {
            return false;
        }

        // The async path sets m_isLoading before its coroutine waits a frame, so polls report busy
        // until the list is parsed. The sync path has parsed the list before returning, so
        // UpdatList can be read right away.
        if (isAsync)
        {
            m_body.CreateStartListAsync(assetName);
        }
        else
        {
            m_body.CreateStartList(assetName);
        }
        // True only means a request was started, not that the list was found; a failed read leaves
        // m_resultList null.
        return true;
    }

    /// <summary>
    /// ローディング処理開始
    /// </summary>
    public bool LoadResourceAsync(string assetName, string fileName, ResourceList inList = null, bool isAsync = true, bool isModel = false, bool isSound = false, bool isElementary = false )
    {
        // 使用不可だったら
        if (isResourceManagerEnable == false)
        {
            return false;
        }
        // 初回一番読み
        if (m_body == null)
        {
            return false;
        }
        // ロード中
        if (m_body != null && m_body.m_isLoading == true)
        {
            return false;
        }

        // isAsync picks a coroutine that spreads the work over frames, or LoadStart, which spins
        // on the download in this call and has filled the result fields before returning.
        if (isAsync)
        {
            // 非同期ビッグバンアタック
            m_body.LoadStartAsync(assetName, fileName, inList, isModel, isSound, isElementary );
        }
        else
        {
            // 即パンチ
            m_body.LoadStart( assetName, fileName, inList, isModel, isSound, isElementary );
        }
        // As with the list loader, true means started, not succeeded; poll IsLoading and then the
        // matching Update method.
        return true;
    }

    /// <summary>
    /// The uint overload skips the list lookup and uses the given file number directly. It always
    /// runs as a coroutine, and overload resolution sends it to the body's uint LoadStartAsync.
    /// </summary>
    public bool LoadResourceAsync(string assetName, string fileName, uint fileNo, bool isModel = false, bool isSound = false, bool isElementary = false)
    {
        // 使用不可だったら
        if (isResourceManagerEnable == false)
        {
            return false;
        }
        // 初回一番読み
        if (m_body == null)
        {
            return false;
        }
        // ロード中
        if (m_body != null && m_body.m_isLoading == true)
        {
            return false;
        }

        // 非同期ビッグバンアタック
        m_body.LoadStartAsync(assetName, fileName, fileNo, isModel, isSound, isElementary);
        return true;
    }

    /// <summary>
    /// Synchronous load by file number, without the isResourceManagerEnable check the other loaders
    /// make. It blocks the caller until the bundle download ends and only reads it as a TextAsset,
    /// so the result comes back through UpdateResource.
    /// </summary>
    public bool LoadResource(string assetName, string fileName, int fileNo)
    {
        // 初回一番読み
        if (m_body == null)
        {
            return false;
        }
        // ロード中
        if (m_body != null && m_body.m_isLoading == true)
        {
            return false;
        }

        m_body.LoadStart(assetName, fileName, fileNo);
        return true;
    }

    /// <summary>
    /// Loads every entry of the list whose file number equals fileNo from one bundle. The results
    /// are dictionaries keyed by asset name, read back through UpdateAssetAryResource,
    /// UpdateSpriteAryResource and UpdateGameAryResource.
    /// </summary>
    public bool LoadResourceAllAsync(string assetName, int fileNo, ResourceList inList, bool isAsync = true, bool isModel = false, bool isSound = false, bool isElementary = false)
    {
        // 使用不可だったら
        if (isResourceManagerEnable == false)
        {
            return false;
        }
        // 初回一番読み
        if (m_body == null)
        {
            return false;
        }
        // ロード中
        if (m_body != null && m_body.m_isLoading == true)
        {
            return false;
        }

        if (isAsync)
        {
            // 非同期ビッグバンアタック
            m_body.LoadAllStartAsync(assetName, fileNo, inList, isModel, isSound, isElementary);
        }
        return true;
    }

    /// <summary>
    /// ローディングの更新処理
    /// </summary>
    public ResourceList UpdatList()
    {
        // The Update methods are polls: each returns null while a load runs and the stored result
        // once m_isLoading is false. A null after loading has ended means nothing was loaded, so
        // IsLoading is needed to tell waiting from failure.
        if (m_body == null)
        {
            return null;
        }

        if (m_body.m_isLoading == false)
        {
            // m_resultList is cleared at the start of a ResourceList-based load, so after such a
            // load this returns the list that load used or built, not only one from LoadListAsync.
            return m_body.m_resultList;
        }
        return null;
    }

    /// <summary>
    /// Bytes of a TextAsset result, already run through code.Decode by the loader.
    /// </summary>
    public byte[] UpdateResource()
    {
        if (m_body == null)
        {
            return null;
        }
        if (m_body.m_isLoading == false)
        {
            return m_body.m_resultObject;
        }
        return null;
    }

    /// <summary>
    /// Model result, set only when the load was started with isModel.
    /// </summary>
    public UnityEngine.GameObject UpdateAssetResource()
    {
        if (m_body == null)
        {
            return null;
        }
        if (m_body.m_isLoading == false)
        {
            return m_body.m_Object;
        }
        return null;
    }

    /// <summary>
    /// Audio result, set only when the load was started with isSound.
    /// </summary>
    public UnityEngine.AudioClip UpdateAudioResource()
    {
        if (m_body == null)
        {
            return null;
        }
        if (m_body.m_isLoading == false)
        {
            return m_body.m_clip;
        }
        return null;
    }

    /// <summary>
    /// Sprite result, set only when the load was started with isElementary.
    /// </summary>
    public UnityEngine.Sprite UpdateSpriteResource()
    {
        if (m_body == null)
        {
            return null;
        }
        if (m_body.m_isLoading == false)
        {
            return m_body.m_sprite;
        }
        return null;
    }

    /// <summary>
    /// ローディングの更新処理(配列用)
    /// </summary>
    public System.Collections.Generic.Dictionary<string, byte[]> UpdateAssetAryResource()
    {
        // The dictionary results are created only when the all-data load got its bundle, so they
        // stay null after a failed download even when loading is finished.
        if (m_body == null)
        {
            return null;
        }
        if (m_body.m_isLoading == false)
        {
            return m_body.m_resultObjectAry;
        }
        return null;
    }

    public System.Collections.Generic.Dictionary<string, UnityEngine.Sprite> UpdateSpriteAryResource()
    {
        if (m_body == null)
        {
            return null;
        }
        if (m_body.m_isLoading == false)
        {
            return m_body.m_resultSpriteAry;
        }
        return null;
    }

    public System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> UpdateGameAryResource()
    {
        if (m_body == null)
        {
            return null;
        }
        if (m_body.m_isLoading == false)
        {
            return m_body.m_resultGameAry;
        }
        return null;
    }

    /// <summary>
    /// リソースの解放処理
    /// </summary>
    public void ReleaseResource()
    {
        // Clears the body's results and sets its cancel flag, so a running coroutine stops at its
        // next check. The host GameObject stays alive and can be used again.
        if (m_body != null)
        {
            m_body.LoadRelease();
        }
    }

    /// <summary>
    /// Destroy release. If the body is idle it is torn down and destroyed at once; if a coroutine
    /// is running, the destroy is left to that coroutine's final Break.
    /// </summary>
    protected void ReleaseResourceDestroy()
    {
        if (m_body != null)
        {
            m_body.LoadRelease(isDestroy: true);
        }
    }

    /// <summary>
    /// True between the start of a load and its final Break, or the end of a synchronous call.
    /// </summary>
    public bool IsLoading()
    {
        if (m_body != null && m_body.m_isLoading == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// アセットバンドルリストを参照してfileNoを取得するIsIncludedList 使用版
    /// </summary>
    public bool IsIncludedList(string assetName, string fileName, ResourceList inList)
    {
        // ロード中
        if (m_body != null && m_body.m_isLoading == true)
        {
            // Returns false while busy, which callers cannot tell apart from a name that is not in
            // the list.
            return false;
        }
        // The body's version clears earlier single results and may read and parse the list file
        // synchronously when inList is null.
        return m_body.IsIncludedList(assetName, fileName, inList);
    }

    public static void ClearCache()
    {
    }

    /// <summary>
    /// キャッシュ済みかどうかを返す
    /// </summary>
    public static System.Collections.IEnumerator IsCache(string AssetName, int fileNo, uint hash)
    {
        // Unity's cache cannot be queried until Caching.ready is true, so the routine yields
        // frames until then.
        while (!UnityEngine.Caching.ready)
            yield return null;
        string path = ServerData.GetStreamingAssetPath(AssetName, fileNo);
        // The last value yielded is the bool from IsVersionCached for version 1 of the path built
        // from the asset name and file number; a caller running this iterator reads it from
        // Current.
        yield return UnityEngine.Caching.IsVersionCached(path, 1);
    }

    /// <summary>
    /// アセットバンドルリスト
    /// </summary>
    public class ResourceList
    {
        /// <summary>
        /// Starts with an empty list that CreateResourceList fills entry by entry while parsing.
        /// </summary>
        public ResourceList(string name)
        {
            this.name = name;
            this.list = new System.Collections.Generic.List<AssetInfo>();
        }

        /// <summary>
        /// List&lt;T&gt;'s enumerable constructor copies the entries, so a list built from the
        /// static cache array can be changed without touching the cached array.
        /// </summary>
        public ResourceList(string assetName, System.Collections.Generic.IEnumerable<AssetInfo> cachedList)
        {
            this.name = assetName;
            this.list = new System.Collections.Generic.List<AssetInfo>(cachedList);
        }

        public string name { get; private set; }
        /// <summary>
        /// The private setter only fixes which list is held; its contents stay open, and
        /// CreateResourceList adds entries through this property.
        /// </summary>
        public System.Collections.Generic.List<AssetInfo> list { get; private set; }
    }
    /// <summary>
    /// アセットバンドル情報
    /// </summary>
    public class AssetInfo
    {
        /// <summary>
        /// One entry of a list file: an asset name and the number of the bundle file that holds it.
        /// The number is a ushort, so it ranges 0 to 65535.
        /// </summary>
        public AssetInfo(string assetName, ushort fileNo = 0)
        {
            this.assetName = assetName;
            this.fileNo = fileNo;
        }

        public string assetName { get; private set; }
        public ushort fileNo { get; private set; }
    }

    public class ResourceCache : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Pre-fetches one bundle into Unity's cache without keeping it. Each round tries
        /// LoadFromCacheOrDownload up to twice; if both attempts fail, it shows a question dialog,
        /// waits for the player's answer and starts another round. An attempt counts as successful
        /// only with no error, progress at least 0.9 and isDone true.
        /// </summary>
        public System.Collections.IEnumerator DownloadAndCache(ServerData.AssetBundleVer asset)
        {
            // An invalid asset ends the routine before anything is downloaded.
            if (!asset.IsValid) yield break;
            while (!UnityEngine.Caching.ready)
                yield return null;
            string path = asset.GetStreamingAssetPath();
            UnityEngine.WWW download;
            do
            {
                // Fixed version 1 together with the asset's crc decides whether the cached copy
                // can be used or a new download is needed.
                download = UnityEngine.WWW.LoadFromCacheOrDownload(path, 1, asset.crc);
                yield return ErrorDialogManager.GenerateWait(download);
                // The first failure gets one immediate retry before the player is bothered.
                if (download.error != null || download.progress < 0.9f || !download.isDone)
                {
                    download.Dispose();
                    download = UnityEngine.WWW.LoadFromCacheOrDownload(path, 1, asset.crc);
                    yield return ErrorDialogManager.GenerateWait(download);
                }
                if (download.error != null || download.progress < 0.9f || !download.isDone)
                {
                    download.Dispose();
                    download = null;
                    // The player's answer is waited for but not inspected, so every answer leads
                    // to another round.
                    ErrorDialogManager.AddError(this, isQuestion: true, label: "ダウンロード中にエラーが起こりました。");
                    yield return ErrorDialogManager.PlayerAnswer();
                }
            } while (download == null);
            UnityEngine.AssetBundle bundle = download.assetBundle;
            asset.SetAsCached();
            // Unload(false) frees the bundle's data but leaves any objects already loaded from it;
            // the download was needed only to fill the cache.
            bundle.Unload(false);
            download.Dispose();
        }
    }
    /// <summary>
    /// ローディング処理
    /// </summary>
    public class ResourceBody : UnityEngine.MonoBehaviour
	{
        /// <summary>
        /// Static list of asset names that some body is currently downloading. Every download
        /// coroutine waits while its asset name is present, so at most one body at a time downloads
        /// bundles of the same asset name. Entries are removed in Break and OnDestroy.
        /// </summary>
        private static System.Collections.Generic.List<string> s_loadAsset = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Static cache of parsed lists by asset name, shared by all bodies. A null value marks a
        /// read in progress or a read that failed, and it is treated as not cached.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, AssetInfo[]> s_resourceLists
            = new System.Collections.Generic.Dictionary<string, AssetInfo[]>();

        /// <summary>
        /// Single results of the latest load; each load clears them first and fills at most one of
        /// them.
        /// </summary>
        public UnityEngine.GameObject m_Object       = null;
        public UnityEngine.AudioClip  m_clip         = null;
        public UnityEngine.Sprite     m_sprite       = null;

        // 結果受け取り用
        public byte[]                 m_resultObject    = null;
        /// <summary>
        /// Results of LoadResourceAllDataAsync keyed by each entry's asset name; every load path
        /// except the all-data one leaves them alone, and LoadRelease clears them.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, byte[]>                 m_resultObjectAry    = null;
        public System.Collections.Generic.Dictionary<string, UnityEngine.Sprite>     m_resultSpriteAry    = null;
        public System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> m_resultGameAry    = null;

        /// <summary>
        /// Parsed list from the latest list read; the ResourceList-based loaders also use it as
        /// their working list when no list is passed in.
        /// </summary>
        public ResourceList           m_resultList   = null;

        // 読み込み中
        public bool                   m_isLoading    = false;

        /// <summary>
        /// Bundle kept from download until Break unloads it with false, which leaves the objects
        /// loaded from it usable as results.
        /// </summary>
        private UnityEngine.AssetBundle m_assetBundle = null;
        /// <summary>
        /// Download in progress or just finished; it is disposed before a new load starts and again
        /// in Break.
        /// </summary>
        private UnityEngine.WWW m_www;
        /// <summary>
        /// The exact asset name this body put into s_loadAsset, so Break and OnDestroy remove only
        /// that registration.
        /// </summary>
        private string m_loadAssetName = null;

        /// <summary>
        /// Destroy state: 0 alive, 1 destroy requested, 2 destroyed. Break destroys the GameObject
        /// only when it sees 1, and LoadRelease acts on a destroy request only at 0, so the object
        /// is destroyed once at most.
        /// </summary>
        private byte  m_isDestroy    = 0; 
        /// <summary>
        /// Cancel flag set by LoadRelease. Loading coroutines check it after their waits and call
        /// Break when it is set; every Start method and Break itself reset it to false.
        /// </summary>
        private bool  m_isBreak       = false;
        /// <summary>
        /// Runs when the body is destroyed together with its scene. If no name is registered,
        /// m_loadAssetName is null and Remove finds nothing.
        /// </summary>
        private void OnDestroy()
        {
            // 読み込み中に破棄された(シーンと共に)ら、そのアセットの読み込み中を解く
            s_loadAsset.Remove(m_loadAssetName);
        }

        /// <summary>
        /// Same as a destroy release: idle bodies are destroyed at once, busy ones when their
        /// coroutine reaches Break.
        /// </summary>
        public void LoadReleaseWhenSwitchScene()
        {
            LoadRelease(isDestroy: true);
        }

        /// <summary>
        /// m_isLoading is set before the coroutine starts because CreateResourceListAsync waits a
        /// frame before doing anything, and polls must see the body as busy during that frame.
        /// </summary>
        public void CreateStartListAsync( string assetName )
        {
            m_isBreak = false;
            m_isLoading = true;
            StartCoroutine(CreateResourceListAsync(assetName));
        }

        /// <summary>
        /// Does not set m_isLoading itself; CreateResourceList sets it and clears it in its finally
        /// block within this call.
        /// </summary>
        public void CreateStartList( string assetName )
        {
            m_isBreak = false;
            CreateResourceList(assetName);
        }

        /// <summary>
        /// StartCoroutine runs the coroutine right away up to its first yield, so m_isLoading is
        /// already true when this method returns.
        /// </summary>
        public void LoadStartAsync(string assetName, string fileName, ResourceList inList, 
            bool isModel, bool isSound, bool isElementary )
        {
            m_isBreak = false;
            StartCoroutine(LoadResourceAsync(assetName, fileName, inList,  isModel, isSound, isElementary));
        }

        /// <summary>
        /// Starts the all-data coroutine, which filters the list by fileno after the bundle has
        /// been downloaded.
        /// </summary>
        public void LoadAllStartAsync( string assetName, int fileno, ResourceList inList, 
            bool isModel, bool isSound, bool isElementary )
        {
            m_isBreak = false;
            StartCoroutine(LoadResourceAllDataAsync(assetName, fileno, inList, isModel, isSound, isElementary));
        }

        public void LoadStartAsync(string assetName, string fileName, int fileNo, bool isModel, bool isSound, bool isElementary)
        {
            m_isBreak = false;
            StartCoroutine(LoadResourceAsync(assetName, fileName, fileNo, isModel, isSound, isElementary));
        }

        /// <summary>
        /// The uint overload routes to the uint coroutine, whose model error dialog receives the
        /// file number.
        /// </summary>
        public void LoadStartAsync(string assetName, string fileName, uint fileNo, bool isModel, bool isSound, bool isElementary)
        {
            m_isBreak = false;
            StartCoroutine(LoadResourceAsync(assetName, fileName, fileNo, isModel, isSound, isElementary));
        }

        /// <summary>
        /// Blocking counterpart of LoadStartAsync; list lookup, download and asset load all finish
        /// inside this call.
        /// </summary>
        public void LoadStart( string assetName, string fileName, ResourceList inList, 
            bool isModel, bool isSound, bool isElementary )
        {
            m_isBreak = false;
            LoadResource(assetName, fileName, inList, isModel, isSound, isElementary);
        }

        /// <summary>
        /// Blocking load by file number with all flags at their defaults, so the bundle entry is
        /// read as a TextAsset.
        /// </summary>
        public void LoadStart(string assetName, string fileName, int fileNo)
        {
            m_isBreak = false;
            LoadResource(assetName, fileName, fileNo);
        }

        /// <summary>
        /// Reports whether fileName appears in the list. As a side effect it clears the single
        /// results and m_resultList, so it must not be called between a finished load and reading
        /// its result. With no list passed, the list file is read and parsed synchronously.
        /// </summary>
        public bool IsIncludedList(string assetName, string fileName, ResourceList inList)
        {
            m_isLoading = true;

            // 結果初期化
            m_resultObject = null;
            m_Object       = null;
            m_clip         = null;
            m_resultList   = null;
            m_sprite       = null;

            ResourceList list = null;
            if (inList == null)
            {
                // A failed or empty read leaves m_resultList null, which ends the check with
                // false.
                this.CreateResourceList(assetName);
                if (m_resultList == null)
                {
                    m_isLoading = false;
                    return false;
                }
                else
                {
                    list = m_resultList;
                }
            }
            else
            {
                list = inList;
            }

            // リストから該当するファイルを探す
            int fileNo = -1;
            for (int i = 0; i < list.list.Count; i++)
            {
                if (list.list[i].assetName == fileName)
                {
                    fileNo = list.list[i].fileNo;
                    break;
                }
            }
            m_isLoading = false;
            if (fileNo == -1)
            {
                // 見つからなかった
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears every result except m_resultList and sets the cancel flag. With isDestroy on the
        /// first call: a busy body is only marked, and its running coroutine destroys it in Break;
        /// an idle body is torn down now and its coroutines are stopped. A plain release leaves
        /// m_isBreak set until the next Start method resets it.
        /// </summary>
        public void LoadRelease( bool isDestroy = false )
        {
            // 結果初期化
            m_resultObject = null;
            m_Object       = null;
            m_clip         = null;
            m_sprite       = null;
            m_resultObjectAry    = null;
            m_resultSpriteAry    = null;
            m_resultGameAry = null;
            m_isBreak      = true;

            if( isDestroy == true && m_isDestroy == 0 )
            {

                // コルーチンの非同期読み込み破棄
                if ( m_isLoading == true)
                {
                    // Leaves teardown to the running coroutine so its bundle and download are
                    // released along its own exit path.
                    m_isDestroy = 1;
                }
                else
                {
                    m_isDestroy = 1;
                    // Break runs first because it releases the bundle, the download and the name
                    // registration and destroys the GameObject; StopAllCoroutines alone would skip
                    // all of that.
                    Break();
                    StopAllCoroutines();
                }
            }
        }

        /// <summary>
        /// Common exit of every loading coroutine. It clears the busy flag, releases the bundle and
        /// download, and unregisters the asset name so bodies waiting on the same name can go on.
        /// It destroys the GameObject if a destroy was requested and resets the cancel flag.
        /// Calling it again afterwards finds nothing left to release.
        /// </summary>
        private void Break()
        {
            m_isLoading = false;

            if (m_assetBundle != null)
            {
                // Unload(false) keeps already loaded assets alive, so m_Object, m_clip and
                // m_sprite stay valid after the bundle is gone.
                m_assetBundle.Unload(false);
                m_assetBundle = null;
            }
            if (m_www != null)
            {
                m_www.Dispose();
                m_www = null;
            }

            if ( m_loadAssetName != null)
            {
                s_loadAsset.Remove(m_loadAssetName);
                m_loadAssetName = null;
            }


           if (m_isDestroy == 1)
            {
                Destroy(gameObject);
                // State 2 blocks a second Destroy here and makes LoadRelease ignore further
                // destroy requests.
                m_isDestroy = 2;
            }

            m_isBreak = false;
        }

        /// <summary>
        /// コルーチンでは無く、同期なのかよくわからない。
        /// </summary>
        public System.Collections.IEnumerator CreateResourceListAsync(string assetName)
        {
            // Waits one frame, then parses synchronously. When another coroutine yields this
            // iterator, Unity runs it as a nested coroutine, so the caller resumes after the
            // parse.
            yield return null;
            CreateResourceList( assetName );
        }

        public void CreateResourceList(string assetName)
        {
            UnityEngine.WWW www = null;
            try
            {
                {
                    AssetInfo[] cachedList;
                    // Cache hit: the result is a fresh list copied from the cached array. The
                    // finally block still runs on this return, so m_isLoading ends up false even
                    // when nothing was loaded from file.
                    if (s_resourceLists.TryGetValue(assetName, out cachedList) && cachedList != null)
                    {
                        m_resultList = new ResourceList(assetName, cachedList);
                        return;
                    }
                    // リストをロード中とする
                    s_resourceLists[assetName] = null;
                }
                // The list file is fetched by passing -1 as the file number.
                string path = ServerData.GetStreamingAssetPath(assetName, -1);

                // A name length is one byte, at most 255, so the name plus the terminator written
                // at index length always fits in 256 chars.
                var nameBuf = new char[256];

                // リソース情報ファイルを読み込む＝全てのリソースファイルの情報を得る
                m_isLoading = true;

                m_resultList = null;

                www = new UnityEngine.WWW(path);
                // Spins on the calling thread until the request reports done; nothing else on this
                // thread runs meanwhile.
                while (!www.isDone)
                    ;
                if (!string.IsNullOrEmpty(www.error))
                {
                    // On error m_resultList stays null and the cache entry stays null; the finally
                    // block still clears the busy flag and disposes the request.
                    return;
                }

                var bytes = www.bytes;
                // The downloaded bytes are run through code.Decode first, and the parser below
                // then reads the same array.
                code.Decode(bytes, bytes.Length);

                int bfi = 0;
                var newList = new ResourceList(assetName);
                // Layout: a two-byte little-endian entry count, then for each entry a one-byte
                // name length, that many name bytes and a two-byte little-endian file number.
                // Example: 03 00 gives 3 entries; an entry 04 61 62 63 64 05 01 gives name "abcd"
                // and file number 0x0105 = 261.
                int fileCount = bytes[0] | (bytes[1] << 8);
                bfi += 2;
                for (int i = 0; i < fileCount; i++)
                {
                    int length = bytes[bfi];
                    bfi++;
                    for (int j = 0; j < length; j++)
                    {
                        // Each byte is widened to one char with no character decoding.
                        nameBuf[j] = (char)bytes[bfi];
                        bfi++;
                    }
                    // The terminator is not used; the string constructor below takes the explicit
                    // length.
                    nameBuf[length] = '\0';
                    string name = new string(nameBuf, 0, length);
                    ushort fl, fh;
                    fl = bytes[bfi];
                    bfi++;
                    fh = bytes[bfi];
                    bfi++;

                    newList.list.Add(new AssetInfo(name, (ushort)(fl | (fh << 8))));
                }
                // The cache holds its own array, and m_resultList keeps the List that was just
                // built.
                s_resourceLists[assetName] = newList.list.ToArray();
                m_resultList = newList;
            }
            finally
            {
                // Runs on every exit, including the cache hit and the error return, so the busy
                // flag never stays set after this method.
                m_isLoading = false;
                if (www != null)
                {
                    www.Dispose();
                }
            }
        }

        //============================== アセットバンドルのロード処理
        /// <summary>
        /// ロード処理（コルーチンバージョン）
        /// </summary>
        private System.Collections.IEnumerator LoadResourceAsync
            ( string assetName, string fileName, ResourceList inList, 
                     bool isModel, bool isSound, bool isElementary )
        {
            // Loads one named asset: finds its file number in the given or freshly read list, then
            // hands over to the int coroutine for the download and asset load.
            m_isLoading = true;

            // 結果初期化
            m_resultObject = null;
            m_resultList   = null;
            m_Object       = null;
            m_sprite       = null;
            m_clip         = null;

            ResourceList list = null;
            if (inList == null)
            {
                // Nested list read. A destroy request made meanwhile, or a failed read, ends the
                // load before any download.
                yield return CreateResourceListAsync(assetName);
                if( m_isDestroy > 0 || m_resultList == null)
                {
                    Break();
                    yield break;
                }
                else
                {
                    list = m_resultList;
                }
            }
            else
            {
                list = inList;
            }

            // アセットのファイル番号を取る
            int fileNo = -1;
            for (int i = 0; i < list.list.Count; i++)
            {
                if (list.list[i].assetName == fileName)
                {
                    fileNo = list.list[i].fileNo;
                    break;
                }
            }

            list = null;
            // The inner coroutine has already called Break on every exit; this second call finds
            // nothing left to release.
            yield return LoadResourceAsync(assetName, fileName, fileNo, isModel, isSound, isElementary);
            Break();
        }

        /// <summary>
        /// LoadResourceAsyncの配列版 
        /// 2017/01/16
        /// </summary>
        private System.Collections.IEnumerator LoadResourceAllAsync
            ( string assetName, string fileName, ResourceList inList, 
                     bool isModel, bool isSound, bool isElementary )
        {
            m_isLoading = true;

            // 結果初期化
            m_resultObject    = null;
            m_resultList      = null;
            m_Object          = null;
            m_sprite          = null;
            m_clip            = null;
            m_resultObjectAry = null;
            m_resultSpriteAry = null;
            m_resultGameAry    = null;

            ResourceList list = null;
            if (inList == null)
            {
                yield return CreateResourceListAsync(assetName);
                if (m_isDestroy > 0 || m_resultList == null)
                {
                    Break();
                    yield break;
                }
                else
                {
                    list = m_resultList;
                }
            }
            else
            {
                list = inList;
            }

            // リストからロードするファイルを見つける
            int fileNo = -1;
            for (int i = 0; i < list.list.Count; i++)
            {
                if (list.list[i].assetName == fileName)
                {
                    fileNo = list.list[i].fileNo;
                    break;
                }
            }

            yield return LoadResourceAllAsync(assetName, fileName, list, isModel, isSound, isElementary );
            Break();
        }

        //============================== アセットバンドルのロード処理
        /// <summary>
        /// ロード処理（コルーチンバージョン）
        /// </summary>
        private System.Collections.IEnumerator LoadResourceAsync
            ( string assetName, string fileName, int fileNo, bool isModel, bool isSound, bool isElementary )
        {
            // Downloads bundle fileNo of assetName and loads fileName from it as the type picked
            // by the flags. It clears only the single results; the dictionary results are left
            // alone.
            m_isLoading = true;

            // 結果初期化
            m_resultObject = null;
            m_Object       = null;
            m_sprite       = null;
            m_clip         = null;

            // Releases the previous load's bundle and download before starting a new one.
            if (m_assetBundle != null)
            {
                m_assetBundle.Unload(false);
                m_assetBundle = null;
            }
            if (m_www != null)
            {
                m_www.Dispose();
                m_www = null;
            }

            // Each frame it first checks for cancellation, then waits while any body, this one
            // included, has the same asset name registered. This keeps downloads of one asset name
            // in sequence.
            while (true)
            {
                m_www = null;

                // 目的のアセットファイルをロード＝リソースを得る
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }

                // ロード中か同じの探す .. ゲージの▟哀れ
                if (s_loadAsset.Contains(assetName) == true)
                {
                    yield return null;
                    continue;
                }
                break;
            }

            m_loadAssetName = System.String.Copy(assetName);
            // From here on Break must run, or the name stays registered and every later load of
            // this asset name waits forever.
            s_loadAsset.Add(m_loadAssetName);

            yield return null;
            // A negative file number skips the download entirely; m_assetBundle stays null, so the
            // load ends with no result.
            if (fileNo >= 0)
            {
                while (!UnityEngine.Caching.ready)
                    yield return null;
                // Only for this one asset and file pair, the load waits while
                // GlobalData.PreLoadingReikaSprite is true.
                if (assetName == "standchara" &&
                    fileName == "reika_A_dat")
                {
                    while (GlobalData.PreLoadingReikaSprite)
                        yield return null;
                }
                ServerData.AssetBundleVer asset
                    = ServerData.AssetBundles.GetAsset(assetName, (ushort)fileNo);
                if (!asset.IsValid)
                {
                    Break();
                    yield break;
                }
                m_www = asset.GetDownload();
                yield return ErrorDialogManager.GenerateWait(m_www);
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                // A download counts as failed when it is missing, has an error, or has progress
                // below 0.9 or isDone false. A failed one is released, including any partly
                // obtained bundle, before the error dialog runs.
                if (m_www == null || m_www.error != null || m_www.progress < 0.9f || !m_www.isDone)
                {
                    // Error
                    if (m_www != null)
                    {
                        if (m_www.assetBundle != null)
                        {
                            m_www.assetBundle.Unload(false);
                        }
                        m_www.Dispose();
                        m_www = null;
                    }
                    var it = AssetBundleError(asset);
                    yield return it;
                    // it.Current holds the last value the error routine yielded: null when the
                    // player chose return or the load was cancelled, or the new WWW after a
                    // successful retry.
                    if (it.Current == null)
                    {
                        Break();
                        yield break;
                    }
                    if (it.Current is UnityEngine.WWW)
                    {
                        m_www = (UnityEngine.WWW)it.Current;
                    }
                    // Even after a retry, a return answer recorded by the dialog manager aborts
                    // the load.
                    if (ErrorDialogManager.IsReturn() == true)
                    {
                        Break();
                        yield break;
                    }
                }
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                if (m_www != null)
                {
                    m_assetBundle = m_www.assetBundle;
                    asset.SetAsCached();
                }
            }

            // The type is picked in the order model, sound, sprite, otherwise TextAsset, so when
            // several flags are set only the first one counts.
            if (m_assetBundle != null)
            {
                UnityEngine.AssetBundleRequest request = null;
                if (isModel)
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.GameObject));
                }
                else if (isSound)
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.AudioClip));
                }
                else if (isElementary)
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.Sprite));
                }
                else
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.TextAsset));
                }
                yield return ErrorDialogManager.GenerateWait(request);
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                // Same success test as for the download; a failed request goes to a retry dialog
                // that reloads from the same bundle.
                if (request == null || request.asset == null || request.progress < 0.9f || !request.isDone)
                {
                    // Error
                    System.Collections.IEnumerator it = null;
                    if (isModel)
                    {
                        it = AssetBundleRequestError(fileName.ToString(), typeof(UnityEngine.GameObject));
                    }
                    else if (isSound)
                    {
                        it = AssetBundleRequestError(fileName.ToString(), typeof(UnityEngine.AudioClip));
                    }
                    else if (isElementary)
                    {
                        it = AssetBundleRequestError(fileName.ToString(), typeof(UnityEngine.Sprite));
                    }
                    else
                    {
                        it = AssetBundleRequestError(fileName.ToString(),
                            typeof(UnityEngine.TextAsset));
                    }
                    yield return it;
                    if (it.Current == null)
                    {
                        Break();
                        yield break;
                    }
                    if (it.Current is UnityEngine.AssetBundleRequest)
                    {
                        request = (UnityEngine.AssetBundleRequest)it.Current;
                    }
                }
                if (ErrorDialogManager.IsReturn() == true)
                {
                    Break();
                    yield break;
                }
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                // Sprites are checked first. Otherwise a TextAsset result is decoded into
                // m_resultObject, and only then are model or sound assets taken.
                if (request != null && request.asset != null)
                {
                    // ファイル結果を受け取る
                    UnityEngine.TextAsset resourceFile = request.asset as UnityEngine.TextAsset;
                    if (isElementary)
                    {
                        m_sprite = request.asset as UnityEngine.Sprite;
                    }
                    // バイナリ化されているかチェック
                    else if( resourceFile )
                    {
                        m_resultObject = resourceFile.bytes;
                        code.Decode(m_resultObject, m_resultObject.Length);
                    }
                    else if (isModel)
                    {
                        m_Object = request.asset as UnityEngine.GameObject;
                    }
                    else if (isSound)
                    {
                        m_clip = request.asset as UnityEngine.AudioClip;
                    }
                }
            }
            // Runs on success too: it clears m_isLoading, which lets the Update polls return the
            // result, and it unloads the bundle while keeping the loaded assets.
            Break();
        }

        /// <summary>
        /// LoadResourceAsyncの配列版 
        /// 2017/01/16
        /// </summary>
        private System.Collections.IEnumerator LoadResourceAllDataAsync
            ( string assetName, int fileNo, ResourceList inList, 
              bool isModel, bool isSound, bool isElementary )
        {
            // Downloads one bundle, then loads every list entry with the requested file number
            // from it into the dictionary results. It follows the same download, wait and error
            // steps as the single-asset coroutine, but the list is read after the download.
            m_isLoading = true;

            // 結果初期化
            m_resultObject    = null;
            m_Object          = null;
            m_sprite          = null;
            m_clip            = null;
            m_resultObjectAry = null;
            m_resultSpriteAry = null;
            m_resultGameAry   = null;

            if (m_assetBundle != null)
            {
                m_assetBundle.Unload(false);
                m_assetBundle = null;
            }
            if (m_www != null)
            {
                m_www.Dispose();
                m_www = null;
            }

            while (true)
            {
                m_www = null;

                // 目的のアセットファイルをロード＝リソースを得る
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }

                // ロード中か同じの探す .. ゲージの▟哀れ
                if (s_loadAsset.Contains(assetName) == true)
                {
                    yield return null;
                    continue;
                }
                break;
            }

            m_loadAssetName = System.String.Copy(assetName);
            s_loadAsset.Add(m_loadAssetName);

            yield return null;
            // Unlike the single-asset versions, there is no check for a negative file number here;
            // the (ushort) cast below turns -1 into 65535.
            while (!UnityEngine.Caching.ready)
                yield return null;
            ServerData.AssetBundleVer asset
                = ServerData.AssetBundles.GetAsset(assetName, (ushort)fileNo);
            if (!asset.IsValid)
            {
                Break();
                yield break;
            }
            m_www = asset.GetDownload();
            yield return ErrorDialogManager.GenerateWait(m_www);
            if (m_isBreak == true)
            {
                Break();
                yield break;
            }
            if (m_www == null || m_www.error != null || m_www.progress < 0.9f || !m_www.isDone)
            {
                // Error
                if (m_www != null)
                {
                    if (m_www.assetBundle != null)
                    {
                        m_www.assetBundle.Unload(false);
                    }
                    m_www.Dispose();
                    m_www = null;
                }
                var it = AssetBundleError(asset);
                yield return it;
                if (it.Current == null)
                {
                    Break();
                    yield break;
                }
                if (it.Current is UnityEngine.WWW)
                {
                    m_www = (UnityEngine.WWW)it.Current;
                }
                if (ErrorDialogManager.IsReturn() == true)
                {
                    Break();
                    yield break;
                }
            }
            if (m_isBreak == true)
            {
                Break();
                yield break;
            }
            if (m_www != null)
            {
                m_assetBundle = m_www.assetBundle;
                asset.SetAsCached();
            }

            var srcList = inList;
            if (srcList == null)
            {
                yield return CreateResourceListAsync(assetName);
                // The nested list read clears m_isLoading in its finally block, so the flag is set
                // again or polls would report the load as finished too early.
                m_isLoading = true;
                srcList = m_resultList;
            }
            // Only entries whose number matches are kept. Example: for fileNo 3 and entries (a,3),
            // (b,1), (c,3), the entries a and c are loaded in list order.
            inList = new ResourceList(assetName);
            if (srcList != null)
            {
                for (var i = 0; i < srcList.list.Count; ++i)
                {
                    if (srcList.list[i].fileNo == fileNo)
                        inList.list.Add(srcList.list[i]);
                }
            }

            if (m_assetBundle != null)
            {
                // The dictionaries are created only when a bundle is present; otherwise they stay
                // null after the load.
                m_resultObjectAry = new System.Collections.Generic.Dictionary<string, byte[]>();
                m_resultSpriteAry = new System.Collections.Generic.Dictionary<string, UnityEngine.Sprite>();
                m_resultGameAry   = new System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>();
                for (int i = 0; i < inList.list.Count; ++i)
                {
                    UnityEngine.AssetBundleRequest request = null;
                    if (isModel)
                    {
                        request = m_assetBundle.LoadAssetAsync(inList.list[i].assetName, typeof(UnityEngine.GameObject));
                    }
                    else if (isSound)
                    {
                        request = m_assetBundle.LoadAssetAsync(inList.list[i].assetName, typeof(UnityEngine.AudioClip));
                    }
                    else if (isElementary)
                    {
                        request = m_assetBundle.LoadAssetAsync(inList.list[i].assetName, typeof(UnityEngine.Sprite));
                    }
                    else
                    {
                        request = m_assetBundle.LoadAssetAsync(inList.list[i].assetName, typeof(UnityEngine.TextAsset));
                    }
                    // Each entry is waited for in turn, so cancellation and errors are checked
                    // between entries.
                    yield return ErrorDialogManager.GenerateWait(request);
                    if (m_isBreak == true)
                    {
                        Break();
                        yield break;
                    }
                    if (request == null || request.asset == null || request.progress < 0.9f || !request.isDone)
                    {
                        // Error
                        System.Collections.IEnumerator it = null;
                        if (isModel)
                        {
                            it = AssetBundleRequestError(inList.list[i].assetName, typeof(UnityEngine.GameObject));
                        }
                        else if (isSound)
                        {
                            it = AssetBundleRequestError(inList.list[i].assetName, typeof(UnityEngine.AudioClip));
                        }
                        else if (isElementary)
                        {
                            it = AssetBundleRequestError(inList.list[i].assetName, typeof(UnityEngine.Sprite));
                        }
                        else
                        {
                            it = AssetBundleRequestError(inList.list[i].assetName,
                                typeof(UnityEngine.TextAsset));
                        }
                        yield return it;
                        if (it.Current == null)
                        {
                            Break();
                            yield break;
                        }
                        if (it.Current is UnityEngine.AssetBundleRequest)
                        {
                            request = (UnityEngine.AssetBundleRequest)it.Current;
                        }
                    }
                    if (ErrorDialogManager.IsReturn() == true)
                    {
                        Break();
                        yield break;
                    }
                    if (m_isBreak == true)
                    {
                        Break();
                        yield break;
                    }
                    if (request != null && request.asset != null)
                    {
                        // ファイル結果を受け取る
                        UnityEngine.TextAsset resourceFile = request.asset as UnityEngine.TextAsset;
                        if (isElementary)
                        {
                            m_sprite = request.asset as UnityEngine.Sprite;
                            // Dictionary.Add throws on a key that is already present, so each
                            // asset name may appear only once among the matching entries.
                            m_resultSpriteAry.Add(inList.list[i].assetName, m_sprite);
                        }
                        // バイナリ化されているかチェック
                        else if (resourceFile)
                        {
                            var bytes = resourceFile.bytes;
                            code.Decode(bytes, bytes.Length);
                            m_resultObjectAry.Add(inList.list[i].assetName, bytes);
                        }
                        else if (isModel)
                        {
                            m_Object = request.asset as UnityEngine.GameObject;
                            // m_Object ends up holding the last model loaded, as well as its
                            // dictionary entry.
                            m_resultGameAry.Add(inList.list[i].assetName, m_Object);
                        }
                        else if (isSound)
                        {
                            // Sounds have no dictionary; only the last clip loaded is kept in
                            // m_clip.
                            m_clip = request.asset as UnityEngine.AudioClip;
                        }
                    }
                }
            }
            // Runs after the last entry and releases the bundle and the name registration, leaving
            // the dictionaries filled.
            Break();
        }

        //============================== アセットバンドルのロード処理
        private System.Collections.IEnumerator LoadResourceAsync
            ( string assetName, string fileName, uint fileNo, bool isModel, bool isSound, bool isElementary )
        {
            // Same download and asset steps as the int version, without the special pre-loading
            // wait. It passes fileNo to the model error dialog, so a return answer there can clear
            // that model.
            m_isLoading = true;

            // 結果初期化
            m_resultObject = null;
            m_Object       = null;
            m_clip         = null;
            m_sprite       = null;

            if (m_assetBundle != null)
            {
                m_assetBundle.Unload(false);
                m_assetBundle = null;
            }
            if (m_www != null)
            {
                m_www.Dispose();
                m_www = null;
            }

            while (true)
            {
                m_www = null;

                // 目的のアセットファイルをロード＝リソースを得る
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }

                // ロード中か同じの探す .. ゲージの▟哀れ
                if (s_loadAsset.Contains(assetName) == true)
                {
                    yield return null;
                    continue;
                }
                break;
            }

            m_loadAssetName = System.String.Copy(assetName);
            s_loadAsset.Add(m_loadAssetName);

            yield return null;
            if (fileNo >= 0)
            {
                while (!UnityEngine.Caching.ready)
                    yield return null;
                ServerData.AssetBundleVer asset
                    = ServerData.AssetBundles.GetAsset(assetName, (ushort)fileNo);
                if (!asset.IsValid)
                {
                    Break();
                    yield break;
                }
                m_www = asset.GetDownload();
                yield return ErrorDialogManager.GenerateWait(m_www);
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                if (m_www == null || m_www.error != null || m_www.progress < 0.9f || !m_www.isDone)
                {
                    // Error
                    if (m_www != null)
                    {
                        if (m_www.assetBundle != null)
                        {
                            m_www.assetBundle.Unload(false);
                        }
                        m_www.Dispose();
                        m_www = null;
                    }
                    var it = AssetBundleError(asset);
                    yield return it;
                    if (it.Current == null)
                    {
                        Break();
                        yield break;
                    }
                    if (it.Current is UnityEngine.WWW)
                    {
                        m_www = (UnityEngine.WWW)it.Current;
                    }
                    if (ErrorDialogManager.IsReturn() == true)
                    {
                        Break();
                        yield break;
                    }
                }
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                if (m_www != null)
                {
                    m_assetBundle = m_www.assetBundle;
                    asset.SetAsCached();
                }
            }

            if (m_assetBundle != null)
            {
                UnityEngine.AssetBundleRequest request = null;
                if (isModel)
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.GameObject));
                }
                else if (isSound)
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.AudioClip));
                }
                else if (isElementary)
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.Sprite));
                }
                else
                {
                    request = m_assetBundle.LoadAssetAsync(fileName.ToString(), typeof(UnityEngine.TextAsset));
                }
                yield return ErrorDialogManager.GenerateWait(request);
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                if (request == null || request.asset == null || request.progress < 0.9f || !request.isDone)
                {
                    // Error
                    System.Collections.IEnumerator it = null;
                    if (isModel)
                    {
                        // Only this call passes the file number; the other error calls use the
                        // default 0, so for them the return answer skips GlobalData.ClearSDModel.
                        it = AssetBundleRequestError(fileName.ToString(), typeof(UnityEngine.GameObject), fileNo);
                    }
                    else if (isSound)
                    {
                        it = AssetBundleRequestError(fileName.ToString(), typeof(UnityEngine.AudioClip));
                    }
                    else if (isElementary)
                    {
                        it = AssetBundleRequestError(fileName.ToString(), typeof(UnityEngine.Sprite));
                    }
                    else
                    {
                        it = AssetBundleRequestError(fileName.ToString(),
                            typeof(UnityEngine.TextAsset));
                    }
                    yield return it;
                    if (it.Current == null)
                    {
                        Break();
                        yield break;
                    }
                    if (it.Current is UnityEngine.AssetBundleRequest)
                    {
                        request = (UnityEngine.AssetBundleRequest)it.Current;
                    }
                }
                if (ErrorDialogManager.IsReturn() == true)
                {
                    Break();
                    yield break;
                }
                if (m_isBreak == true)
                {
                    Break();
                    yield break;
                }
                if (request != null && request.asset != null)
                {
                    // ファイル結果を受け取る
                    UnityEngine.TextAsset resourceFile = request.asset as UnityEngine.TextAsset;
                    // バイナリ化されているかチェック
                    if( resourceFile )
                    {
                        m_resultObject = resourceFile.bytes;
                        code.Decode(m_resultObject, m_resultObject.Length);
                    }
                    else if (isModel)
                    {
                        m_Object = request.asset as UnityEngine.GameObject;
                    }
                    else if (isSound)
                    {
                        m_clip = request.asset as UnityEngine.AudioClip;
                    }
                    else if (isElementary)
                    {
                        m_sprite = request.asset as UnityEngine.Sprite;
                    }
                }
            }
            Break();
        }

        /// <summary>
        /// ロード処理（非コルーチンバージョン）
        /// </summary>
        private void LoadResource(string assetName, string fileName, ResourceList inList,
            bool isModel, bool isSound, bool isElementary)
        {
            // Blocking counterpart of the ResourceList coroutine: lookup and load finish inside
            // this call, and a missing name ends with -1 and no result.
            m_isLoading = true;

            // 結果初期化
            m_resultObject = null;
            m_Object       = null;
            m_clip         = null;
            m_resultList   = null;
            m_sprite       = null;

            ResourceList list = null;
            if (inList == null)
            {
                this.CreateResourceList(assetName);
                // A failed list read has already cleared m_isLoading in CreateResourceList; it is
                // set false again here before returning.
                if( m_resultList == null )
                {
                    m_isLoading = false;
                    return;
                }
                else
                {
                    list = m_resultList;
                }
            }
            else
            {
                list = inList;
            }

            // リストから該当するファイルを探す
            int fileNo = -1;
            for (int i = 0; i < list.list.Count; i++)
            {
                if (list.list[i].assetName == fileName)
                {
                    fileNo = list.list[i].fileNo;
                    break;
                }
            }

            list = null;
            LoadResource(assetName, fileName, fileNo, isModel, isSound, isElementary);
        }

        //============================== アセットバンドルのロード処理
        private void LoadResource(string assetName, string fileName, int fileNo,
            bool isModel = false, bool isSound = false, bool isElementary = false)
        {
            // Blocking load that reads the bundle straight from this path, not through
            // ServerData.AssetBundles and the cache.
            string path = ServerData.GetStreamingAssetPath(assetName, fileNo);

            UnityEngine.AssetBundle assetBundle = null;

            m_isLoading = true;

            // 結果初期化
            m_resultObject = null;
            m_Object       = null;
            m_clip         = null;
            m_sprite       = null;

            // 過去読み込みの GameObject を削除
            UnityEngine.Resources.UnloadUnusedAssets();

            // 目的のアセットファイルをロード＝リソースを得る
            if (fileNo >= 0 )
            {
                UnityEngine.WWW www = new UnityEngine.WWW(path);

                // Spins on the calling thread until the download is done.
                while (!www.isDone)
                    ;

                if (www == null || !string.IsNullOrEmpty(www.error))
                {
                    // On error the request is disposed and loading ends with every result null.
                    m_isLoading = false;
                    if( www != null )
                    {
                        www.Dispose();
                    }
                    return;
                }
                assetBundle = www.assetBundle;
            }

            // UnityEngine.Object's bool conversion is false for a null or destroyed bundle, which
            // also covers the skipped download for a negative file number.
            if (assetBundle)
            {
                // リソース内から、目的のファイル = assetName のゲームオブジェクトを得る
                if (isModel)
                {
                    UnityEngine.GameObject assetObj
                        = assetBundle.LoadAsset(fileName.ToString(), typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
                    if (assetObj)
                    {
                        m_Object = assetObj;
                    }
                }
                else if (isSound)
                {
                    UnityEngine.AudioClip assetObj
                        = assetBundle.LoadAsset(fileName.ToString(), typeof(UnityEngine.AudioClip)) as UnityEngine.AudioClip;
                    if (assetObj)
                    {
                        m_clip = assetObj;
                    }
                 }
                else if (isElementary)
                {
                    UnityEngine.Sprite assetObj
                        = assetBundle.LoadAsset(fileName.ToString(), typeof(UnityEngine.Sprite)) as UnityEngine.Sprite;
                    if (assetObj)
                    {
                        m_sprite = assetObj;
                    }
                }
                else
                {
                    UnityEngine.TextAsset assetObj
                        = assetBundle.LoadAsset(fileName.ToString(), typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
                    if ( assetObj)
                    {
                        m_resultObject = assetObj.bytes;
                        code.Decode(m_resultObject, m_resultObject.Length);
                    }
                }
            }
            if( assetBundle != null )
            {
                // Unload(false) releases the bundle but keeps the asset just loaded from it as the
                // result.
                assetBundle.Unload(false);
                assetBundle = null;
            }

            m_isLoading = false;
        }

        /// <summary>
        /// Error dialog loop for a failed bundle download. It waits frame by frame for the player's
        /// answer, and cancellation ends the dialog. Return yields null, which the caller treats as
        /// abort; retry downloads again. A successful retry ends the dialog and yields the new WWW
        /// as the last value, which the caller reads through Current. A failed retry shows a new
        /// dialog and waits again.
        /// </summary>
        private System.Collections.IEnumerator AssetBundleError(ServerData.AssetBundleVer asset)
        {
            ErrorDialogManager.AddError(this, isQuestion: false, label: asset.GetStreamingAssetPath());
            bool waiting = true;
            UnityEngine.WWW www = null;
            while(waiting)
            {
                while (!ErrorDialogManager.PlayerAnswerSync())
                {
                    if( m_isBreak == true)
                    {
                        ErrorDialogManager.EndError(this);
                        yield break;
                    }
                    yield return null;
                }
                if (ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETURN)
                {
                    waiting = false;
                    www = null;
                    yield return www;
                }
                else if (ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETRY)
                {
                    www = asset.GetDownload();
                    // Yielding a WWW from a coroutine makes Unity wait until that download
                    // finishes.
                    yield return www;
                    // Here a retry counts as successful with no error and either isDone true or
                    // progress above 0.9.
                    if ((www != null && www.error == null && www.isDone) ||
                        (www != null && www.error == null && www.progress > 0.9f))
                    {
                        ErrorDialogManager.EndError(this);
                        waiting = false;
                        yield return www;
                    }
                    else
                    {
                        // The message says whether the WWW was missing, had no error text, or
                        // failed with a given error; the failed download is released before the
                        // next dialog.
                        string w = "WWW is NULL";
                        if (www != null)
                        {
                            if (www.error == null)
                            {
                                w = "NULL";
                            }
                            else
                            {
                                w = www.error;
                            }
                            if (www.assetBundle != null)
                            {
                                www.assetBundle.Unload(false);
                            }
                            www.Dispose();
                        }
                        ErrorDialogManager.AddError(this, isQuestion: false, label: "Error: " + asset.GetStreamingAssetPath() + "\nWWW Error: " + w);
                    }
                }
            }
        }

        private System.Collections.IEnumerator AssetBundleListError(string str)
        {
            yield break;
        }

        /// <summary>
        /// Error dialog loop for a failed asset request from the current bundle. The last value
        /// yielded is the request: null after a return answer or cancellation, or the new request
        /// after a successful retry.
        /// </summary>
        private System.Collections.IEnumerator AssetBundleRequestError(string name, System.Type type, uint fileNo = 0)
        {
            ErrorDialogManager.AddError(this, isQuestion: false, label: System.String.Format(
                "Failed with name {0}, type {1}, no {2}", name, type, fileNo));
            bool waiting = true;
            UnityEngine.AssetBundleRequest request = null;
            while (waiting)
            {
                while (!ErrorDialogManager.PlayerAnswerSync())
                {
                    if (m_isBreak == true)
                    {
                        ErrorDialogManager.EndError(this);
                        yield break;
                    }
                    yield return null;
                }
                if (ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETURN)
                {
                    // fileNo is non-zero only when the uint loader passes it for a model; the
                    // default 0 skips ClearSDModel.
                    if (fileNo > 0)
                    {
                        GlobalData.ClearSDModel(fileNo);
                    }
                    ErrorDialogManager.EndError(this);
                    ErrorDialogManager.AnswerInit();
                    waiting = false;
                    request = null;
                    // A return answer also cancels the pending scene load through SceneManager.
                    SceneManager.CancelSceneLoad();
                }
                else if (ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETRY)
                {
                    ErrorDialogManager.AnswerInit();
                    // Retries on m_assetBundle, which the calling loader still holds at this
                    // point.
                    request = m_assetBundle.LoadAssetAsync(name, type);
                    yield return request;
                    // Here a retry counts as successful when the asset is non-null and either
                    // isDone is true or progress is at least 0.9.
                    if ((request != null && request.asset != null && request.isDone) ||
                        (request != null && request.asset != null && request.progress >= 0.9f))
                    {
                        ErrorDialogManager.EndError(this);
                        waiting = false;
                    }
                    else
                    {
                        ErrorDialogManager.AddError(this, isQuestion: false, label: System.String.Format(
                            "Retry request failed with name {0}, type {1}, no {2}", name, type, fileNo));
                    }
                }
            }
            // Final value for the caller's it.Current; null makes the loader call Break without a
            // result.
            yield return request;
        }

    }
}
