/*
 * Plays a gacha reveal animation for each drawn unit, one unit after another. AnimStart loads the
 * models and sprites. For each unit, SetObj or SetKeepObj rebuilds the scene: the background
 * chosen by terrain, the hero models, the SD model, the cutin textures and the rank visuals.
 * FallAnim or FallAnimKeep then fires animator triggers and waits on the camera height, a tap and
 * a skip request. Update, FallAnim and ClickSkipBtn coordinate through the flags m_isSkip,
 * m_isScreenClick, m_isMouseButtonUp and m_AnimStarted. When the unit loop ends or is skipped,
 * control returns to GachaMain through GachaAnimEnd or KeepGachaAnimEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle.Script.Units;

/// <summary>
/// This class never assigns its public scene and asset references, so they must all be set before
/// AnimStart runs; a missing one fails at its first use.
/// </summary>
public class GachaAnimMng : MonoBehaviour
{
    /// <summary>
    /// Gets the per-unit trigger in FallAnim and is sped up ten times on a tap. It is one of five
    /// animators (camera, box, sky box, para, bg) that Update sets back to speed 1.
    /// </summary>
    public Animator m_camPosAnim;
    public Animator m_boxPosAnim;
    /// <summary>
    /// Receives the same trigger string as the camera animator.
    /// </summary>
    public Animator m_cardFlash02Anim;
    /// <summary>
    /// Plays the rank reveal; its material and texture are chosen per unit in SetObj/SetKeepObj.
    /// </summary>
    public Animator m_rankAnim;
    public Animator m_bgAnim;
    public Animator m_SkyBoxAnim;
    public Animator m_paraAnim;
    public Animator m_evoLightAnim;
    /// <summary>
    /// Gets monoSSR only for a non-probabilly unit of rare 5 or more, which is the case where
    /// m_heriSSR is spawned; every other unit gets mono.
    /// </summary>
    public Animator m_heriAnim;
    /// <summary>
    /// Gets the same trigger as the camera. Its children named R, Res, SSR, ev_SR and ev_SSR are
    /// checked by active state to pick which AudioSource to rewind, or to jump ahead on a tap.
    /// </summary>
    public Animator m_seAnim;

    /// <summary>
    /// Its material is replaced from m_rankMat[rare].
    /// </summary>
    public MeshRenderer m_rankRenderer;
    /// <summary>
    /// Indexed by rare directly, not rare minus one, so a unit of rare 5 reads index 5 and the
    /// array needs at least six entries.
    /// </summary>
    public Material[] m_rankMat;
    public Material m_rankMat2;
    /// <summary>
    /// Indexed by rare in the same way as m_rankMat, and its texture is written into the shared
    /// m_rankMat2.
    /// </summary>
    public Texture2D[] m_rantTex;
    /// <summary>
    /// Parent for the single hero model; m_heriParent2 and m_heriParent3 hold the two extra copies
    /// that are spawned only on the rare 5+ random path.
    /// </summary>
    public GameObject m_heriParent;
    public GameObject m_heriParent2;
    public GameObject m_heriParent3;
    /// <summary>
    /// Candidate hero prefabs for the random path, chosen by RandVal(100) with thresholds 80 and
    /// 50.
    /// </summary>
    public GameObject m_heriR1;
    public GameObject m_heriR2;
    public GameObject m_heriR3;
    /// <summary>
    /// Hero prefab used only for a non-probabilly unit of rare 5 or more.
    /// </summary>
    public GameObject m_heriSSR;
    /// <summary>
    /// Holds at most one background instance, named BG_OBJ_NAME, which is replaced per unit.
    /// </summary>
    public GameObject m_bgParent;
    public GameObject m_bgLand;
    public GameObject m_bgSky;
    public GameObject m_bgSea;
    /// <summary>
    /// Supplies m_gachaUnitData for normal draws and m_gachaKeepUnitData for the keep path.
    /// </summary>
    public GachaData m_gachaData;
    public GachaMain m_gachaMain;

    //アニメトリガー
    public const string ANIM_TRG_MONO = "mono";
    /// <summary>
    /// Each trigger name is set on several animators at once. mono/monoSSR are for non-probabilly
    /// units below or at rare 5+, exSR/exSSR are for probabilly units, and Res is a 10% variant of
    /// exSSR.
    /// </summary>
    public const string ANIM_TRG_MONO_SSR = "monoSSR";
    public const string ANIM_TRG_EX_SR = "exSR";
    public const string ANIM_TRG_EX_SSR = "exSSR";
    public const string ANIM_TRG_RES = "Res";

    //変更するオブジェクト
    public const string SD_OBJ_NAME = "SDpos";
    /// <summary>
    /// CUTIN_NAME_NAME names the child of m_boxPos1 that shows the card name texture. BG_OBJ_NAME
    /// lets the previous background be found and destroyed.
    /// </summary>
    public const string CUTIN_NAME_NAME = "cutinName";
    public const string BG_OBJ_NAME = "BG_OBJ";

    /// <summary>
    /// A material asset whose mainTexture is overwritten for each unit. If a unit has no cutin
    /// sprite, the previous unit's texture stays.
    /// </summary>
    public Material m_gachaUnitMat;

    public GameObject m_openObj;
    public GameObject m_skipBtnCanvas;
    public GameObject m_CamPos;
    public GameObject m_boxPos1;
    /// <summary>
    /// One object per rarity, indexed by rare minus one; all are hidden before the current unit's
    /// entry is shown.
    /// </summary>
    public GameObject[] m_charaBgObj;
    public Camera m_iCamera;
    public GameObject m_gachaScreenObj;
    /// <summary>
    /// Set by ClickSkipBtn and cleared only in Init, so once set it ends the current FallAnim and
    /// the rest of the unit loop.
    /// </summary>
    private bool m_isSkip;
    /// <summary>
    /// Set by ClickScreenCheck on a counted press. It is cleared by Update once the camera drops to
    /// y 280, and at the start of each unit.
    /// </summary>
    private bool m_isScreenClick;
    /// <summary>
    /// Arms tap detection; a press counts only while this is true, so a held button cannot count
    /// twice.
    /// </summary>
    private bool m_isMouseButtonUp;
    /// <summary>
    /// True only while a FallAnim coroutine runs; it switches Update between its idle reset and tap
    /// polling.
    /// </summary>
    private bool m_AnimStarted = false;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Idle branch: every frame between units, it forces normal animator speeds, drops any
        // pending tap and hides the box.
        if (m_AnimStarted == false)
        {
            m_camPosAnim.speed = 1f;
            m_boxPosAnim.speed = 1f;
            m_SkyBoxAnim.speed = 1f;
            m_paraAnim.speed = 1f;
            m_bgAnim.speed = 1f;
            m_isScreenClick = false;
            m_boxPos1.SetActive(false);
        }
        else
        {
            // FallAnim's first loop exits at y 290, and this resets the speed-up only at 280. A
            // tap flag set during the fall therefore stays set until the camera has dropped
            // another 10 units.
            if (m_CamPos.transform.localPosition.y <= 280f && m_camPosAnim.speed != 1f)
            {
                m_camPosAnim.speed = 1f;
                m_boxPosAnim.speed = 1f;
                m_SkyBoxAnim.speed = 1f;
                m_paraAnim.speed = 1f;
                m_bgAnim.speed = 1f;
                m_isScreenClick = false;
            }
            // Taps are polled only while an animation runs, so presses between units are ignored.
            ClickScreenCheck();
        }
    }

    /// <summary>
    /// Brings the scene back to its start state before a run. The camera parent goes back to y 300,
    /// which is above the 290 threshold FallAnim waits on.
    /// </summary>
    public void Init()
    {
        m_iCamera.transform.GetParent().transform.localPosition = new Vector3(-10f, 300f, -10f);
        m_openObj.SetActive(false);
        m_skipBtnCanvas.SetActive(false);
        m_isSkip = false;
        m_isScreenClick = false;
        m_isMouseButtonUp = false;
        m_boxPos1.transform.localPosition = new Vector3(0f, 0f, 0f);
        // Collapses these two meshes under para to zero scale.
        m_boxPos1.transform.Find("para/polySurface5").transform.localScale = new Vector3(0f, 0f, 0f);
        m_boxPos1.transform.Find("para/polySurface6").transform.localScale = new Vector3(0f, 0f, 0f);
        for (int i = 0; i < m_charaBgObj.Length; i++)
        {
            m_charaBgObj[i].SetActive(false);
        }
    }

    //通常ガチャアニメ開始
    public IEnumerator AnimStart(bool keepGacha, int keepCredit, uint gachaId)
    {
        // Init must run first: it clears m_isSkip, so a skip from an earlier run does not end this
        // one at once.
        Init();

        // The loading dialog stays up until LoadEnd, after the awaited loads finish.
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        // The normal path reads m_gachaUnitData with equip_pcostume_id. The else path reads
        // m_gachaKeepUnitData, passes 0 and costume_id, and ends through KeepGachaAnimEnd.
        if (keepGacha == false)
        {
            //ガチャキャラのモデル読み込み
            for (int i = 0; i < m_gachaData.m_gachaUnitData.Length; i++)
            {
                // GetSDModel is called here for every unit before the wait on LoadSDModel. SetObj
                // later calls it again with the same arguments to get the model it instantiates.
                GlobalData.GetSDModel(m_gachaData.m_gachaUnitData[i].unit_data.card_id, m_gachaData.m_gachaUnitData[i].unit_data.rare, m_gachaData.m_gachaUnitData[i].unit_data.equip_pcostume_id);
            }
            yield return GlobalData.LoadSDModel();

            //ユニットアイコン
            for (int i = 0; i < m_gachaData.m_gachaUnitData.Length; i++)
            {
                GlobalData.GetUnitIconSprite(m_gachaData.m_gachaUnitData[i].unit_data.card_id, m_gachaData.m_gachaUnitData[i].unit_data.rare, m_gachaData.m_gachaUnitData[i].unit_data.equip_pcostume_id);
                GlobalData.GetSpineUnitIconSprite(m_gachaData.m_gachaUnitData[i].unit_data.card_id, m_gachaData.m_gachaUnitData[i].unit_data.rare, m_gachaData.m_gachaUnitData[i].unit_data.equip_pcostume_id);
                GlobalData.GetUnitIconBgSprite(m_gachaData.m_gachaUnitData[i].unit_data.rare);
                GlobalData.GetUnitIconFrameSprite(m_gachaData.m_gachaUnitData[i].unit_data.rare);
                GlobalData.GetUnitCardWeaponIconSprite(m_gachaData.m_gachaUnitData[i].unit_data.weapon);

                GlobalData.GetUnitCardNameSprite(m_gachaData.m_gachaUnitData[i].unit_data.card_id);

                GlobalData.GetGachaUnitCutinSprite(m_gachaData.m_gachaUnitData[i].unit_data.card_id, m_gachaData.m_gachaUnitData[i].unit_data.rare, m_gachaData.m_gachaUnitData[i].unit_data.equip_pcostume_id);
            }
            // These three loaders run as separate coroutines and are not awaited, so they may
            // still be running when the reveal loop starts. Only the cutin and card name sprites,
            // which SetObj reads, are awaited.
            StartCoroutine(GlobalData.LoadOnlyUnitIconSprite());
            StartCoroutine(GlobalData.LoadOnlySpineUnitIconSprite());
            StartCoroutine(GlobalData.LoadOnlyUnitIconPartsSprite());

            yield return GlobalData.LoadGachaUnitCutinSprite();
            yield return GlobalData.LoadOnlyUnitCardNameSprite();

            // BGM停止
            AudioMain.StopBGM();

            //メモリ開放
            System.GC.Collect();

            // Closes the loading dialog opened with LoadStart at the top.
            LoadWaitDlgManager.LoadEnd();

            //ユニット数ループ
            for (int i = 0; i < m_gachaData.m_gachaUnitData.Length; i++)
            {
                // For each unit: rebuild the scene, reset the input flags, run the fall animation,
                // then tidy up.
                m_gachaScreenObj.SetActive(false);
                SetObj(m_gachaData.m_gachaUnitData[i]);
                // SetObj has already rebuilt the scene for this unit, so a skip still leaves that
                // unit's objects in place.
                if (m_isSkip == true)
                {
                    break;
                }
                // Showing the box and setting m_AnimStarted lets Update leave its idle reset and
                // start polling taps. Setting m_isMouseButtonUp lets the first press count even if
                // no release was seen.
                m_boxPos1.SetActive(true);
                m_isMouseButtonUp = true;
                m_isScreenClick = false;
                m_AnimStarted = true;
                // Starting at y 300 keeps FallAnim's wait loop (y >= 290) from ending before the
                // animation has moved the camera.
                m_iCamera.transform.GetParent().transform.localPosition = new Vector3(-10f, 300f, -10f);
                yield return FallAnim(m_gachaData.m_gachaUnitData[i]);
                m_iCamera.transform.GetParent().transform.localPosition = new Vector3(-10f, 300f, -10f);
                m_gachaScreenObj.SetActive(false);
                m_boxPos1.SetActive(false);
                // Clearing this makes Update reset the speeds to 1 and hide the box again until
                // the next unit.
                m_AnimStarted = false;
                // Catches a skip made during FallAnim, whose yield break returns here.
                if (m_isSkip == true)
                {
                    break;
                }
            }

            // BGM再生
            AudioMain.PlayBGM(AudioMain.BGM.GACHA, true, 0, true, 0f, false, false, false);

            // Called whether the loop ran to the end or was skipped.
            m_gachaMain.GachaAnimEnd();
        }
        else
        {
            //リバイバル
            //ガチャキャラのモデル読み込み
            for (int i = 0; i < m_gachaData.m_gachaKeepUnitData.Length; i++)
            {
                // The keep data is passed with 0 as the third argument and costume_id as the
                // fourth, unlike the normal path's three arguments.
                GlobalData.GetSDModel(m_gachaData.m_gachaKeepUnitData[i].card_id, m_gachaData.m_gachaKeepUnitData[i].rare,0, m_gachaData.m_gachaKeepUnitData[i].costume_id);
            }
            yield return GlobalData.LoadSDModel();

            //ユニットアイコン
            for (int i = 0; i < m_gachaData.m_gachaKeepUnitData.Length; i++)
            {
                GlobalData.GetUnitIconSprite(m_gachaData.m_gachaKeepUnitData[i].card_id, m_gachaData.m_gachaKeepUnitData[i].rare,0, m_gachaData.m_gachaKeepUnitData[i].costume_id);
                // This call takes the same three-argument form as the normal path, with costume_id
                // third.
                GlobalData.GetSpineUnitIconSprite(m_gachaData.m_gachaKeepUnitData[i].card_id, m_gachaData.m_gachaKeepUnitData[i].rare, m_gachaData.m_gachaKeepUnitData[i].costume_id);
                GlobalData.GetUnitIconBgSprite(m_gachaData.m_gachaKeepUnitData[i].rare);
                GlobalData.GetUnitIconFrameSprite(m_gachaData.m_gachaKeepUnitData[i].rare);
                GlobalData.GetUnitCardWeaponIconSprite(m_gachaData.m_gachaKeepUnitData[i].weapon);

                GlobalData.GetUnitCardNameSprite(m_gachaData.m_gachaKeepUnitData[i].card_id);

                GlobalData.GetGachaUnitCutinSprite(m_gachaData.m_gachaKeepUnitData[i].card_id, m_gachaData.m_gachaKeepUnitData[i].rare, 0, m_gachaData.m_gachaKeepUnitData[i].costume_id);
            }
            StartCoroutine(GlobalData.LoadOnlyUnitIconSprite());
            StartCoroutine(GlobalData.LoadOnlySpineUnitIconSprite());
            StartCoroutine(GlobalData.LoadOnlyUnitIconPartsSprite());

            yield return GlobalData.LoadGachaUnitCutinSprite();
            yield return GlobalData.LoadOnlyUnitCardNameSprite();

            // BGM停止
            AudioMain.StopBGM();

            //メモリ開放
            System.GC.Collect();

            LoadWaitDlgManager.LoadEnd();

            //ユニット数ループ
            for (int i = 0; i < m_gachaData.m_gachaKeepUnitData.Length; i++)
            {
                m_gachaScreenObj.SetActive(false);
                // Same per-unit sequence as the normal loop, but with the keep data types.
                SetKeepObj(m_gachaData.m_gachaKeepUnitData[i]);
                if (m_isSkip == true)
                {
                    break;
                }
                m_boxPos1.SetActive(true);
                m_isMouseButtonUp = true;
                m_isScreenClick = false;
                m_AnimStarted = true;
                m_iCamera.transform.GetParent().transform.localPosition = new Vector3(-10f, 300f, -10f);
                yield return FallAnimKeep(m_gachaData.m_gachaKeepUnitData[i]);
                m_iCamera.transform.GetParent().transform.localPosition = new Vector3(-10f, 300f, -10f);
                m_gachaScreenObj.SetActive(false);
                m_boxPos1.SetActive(false);
                m_AnimStarted = false;
                if (m_isSkip == true)
                {
                    break;
                }
            }

            // BGM再生
            AudioMain.PlayBGM(AudioMain.BGM.GACHA, true, 0, true, 0f, false, false, false);

            // The only place keepCredit and gachaId are used; they are handed back to GachaMain
            // unchanged.
            m_gachaMain.KeepGachaAnimEnd(keepCredit, gachaId);
        }
    }


    /// <summary>
    /// Prepares the scene for one unit. FallAnim then only fires triggers on these objects, so
    /// every per-unit visual is set here.
    /// </summary>
    private void SetObj(GachaData.GachaUnitData unit)
    {
        m_openObj.SetActive(false);

        for (int i = 0; i < m_charaBgObj.Length; i++)
        {
            m_charaBgObj[i].SetActive(false);
        }

        // A rare of 1 shows index 0; a rare of 0 or above the array length throws.
        m_charaBgObj[unit.unit_data.rare - 1].SetActive(true);

        //既にBGオブジェクトがあれば削除
        if (GameObjectEx.GetChild(m_bgParent, BG_OBJ_NAME) != null)
        {
            // Removes the previous unit's background so only one instance stays under m_bgParent.
            Object.Destroy(GameObjectEx.GetChild(m_bgParent, BG_OBJ_NAME));
        }
        //背景モデル
        GameObject go = null;
        // A terrain other than these three leaves go null, and no background is added for this
        // unit.
        switch (unit.unit_data.terrain)
        {
            case TERRAIN.LAND:
                go = Instantiate(m_bgLand) as GameObject;
                break;
            case TERRAIN.SKY:
                go = Instantiate(m_bgSky) as GameObject;
                break;
            case TERRAIN.OCEAN:
                go = Instantiate(m_bgSea) as GameObject;
                break;
        }
        if (go != null)
        {
            go.name = BG_OBJ_NAME;
            go.SetParent(m_bgParent);
        }

        //ヒーロー
        GameObjectEx.DestroyChildObject(m_heriParent);
        GameObjectEx.DestroyChildObject(m_heriParent2);
        GameObjectEx.DestroyChildObject(m_heriParent3);

        GameObject HeroModel = null;
        GameObject HeroModel2 = null;
        GameObject HeroModel3 = null;

        // A non-probabilly unit of rare 5+ always gets the SSR hero. Every other unit gets a
        // random hero. If RandVal(100) returns 0 to 99, R1 has 20%, R2 30% and R3 50%; for
        // example, 65 picks R2.
        if (unit.is_probabilly == false && unit.unit_data.rare >= 5)
        {
            HeroModel = Instantiate(m_heriSSR) as GameObject;
        }
        else
        {
            int rande = RandManager.RandVal(100);
            GameObject m_modelBase = null;

            if (rande >= 80)
            {
                m_modelBase = m_heriR1;
            }
            else if (rande >= 50)
            {
                m_modelBase = m_heriR2;
            }
            else
            {
                m_modelBase = m_heriR3;
            }

            HeroModel = Instantiate(m_modelBase) as GameObject;
            // Only on the random path and only at rare 5+, a second draw under 10 adds two more
            // copies of the same prefab. FallAnim may remove them again when it picks the Res
            // trigger.
            if (unit.unit_data.rare >= 5 && RandManager.RandVal(100) < 10)
            {
                HeroModel2 = Instantiate(m_modelBase) as GameObject;
                HeroModel3 = Instantiate(m_modelBase) as GameObject;
            }

        }
        // All spawned hero parents are moved to the same local position (158, 310, 8).
        Vector3 pos = new Vector3();
        pos.x = 158f;
        pos.y = 310f;
        pos.z = 8f;
        if (HeroModel != null)
        {
            HeroModel.SetParent(m_heriParent);
            m_heriParent.transform.localPosition = pos;
        }
        if (HeroModel2 != null)
        {
            HeroModel2.SetParent(m_heriParent2);
            m_heriParent2.transform.localPosition = pos;
        }
        if (HeroModel3 != null)
        {
            HeroModel3.SetParent(m_heriParent3);
            m_heriParent3.transform.localPosition = pos;
        }


        //SD変更
        GameObjectEx.DestroyChildObject(m_boxPos1.transform.Find(SD_OBJ_NAME).gameObject);
        // Instantiates the SD model prepared during AnimStart's loading.
        GameObject MainUnitModelUIPos1 = Instantiate(GlobalData.GetSDModel(unit.unit_data.card_id, unit.unit_data.rare, unit.unit_data.equip_pcostume_id)) as GameObject;
        Renderer[] renList = MainUnitModelUIPos1.GetComponentsInChildren<Renderer>();
        for (int ii = 0; ii < renList.Length; ii++)
        {
            if (ii == 0)
            {
                // Reading .material gives renderer 0 its own material copy with the unlit shader.
                // The other renderers then take that same copy through sharedMaterial, so the
                // whole model draws with one unlit material.
                renList[ii].material.shader = Shader.Find("Unlit/Texture");
            }
            else
            {
                renList[ii].sharedMaterial = renList[0].sharedMaterial;
            }
        }
        // Moves the model and all its children to the 3D layer.
        MainUnitModelUIPos1.SetLayerRecursively("3D");
        if (MainUnitModelUIPos1 != null)
        {
            MainUnitModelUIPos1.SetParent(m_boxPos1.transform.Find(SD_OBJ_NAME).gameObject);
            // Turns the model 180 degrees about Y after parenting it under SDpos.
            MainUnitModelUIPos1.transform.Rotate(new Vector3(0, 180, 0));
        }
        //カットイン変更
        GameObject cutinObj = GameObjectEx.GetChild(m_boxPos1, CUTIN_NAME_NAME);
        if (cutinObj != null)
        {
            // Uses the whole texture of the card name sprite as the cutin object's main texture.
            cutinObj.GetComponent<MeshRenderer>().material.mainTexture = GlobalData.GetUnitCardNameSprite(unit.unit_data.card_id).texture;
        }

        //変更
        Sprite tmpGachaUnitCutinSprite = GlobalData.GetGachaUnitCutinSprite(unit.unit_data.card_id, unit.unit_data.rare , unit.unit_data.equip_pcostume_id);
        // If this returns null, m_gachaUnitMat keeps the texture of the previous unit.
        if (tmpGachaUnitCutinSprite != null)
        {
            m_gachaUnitMat.mainTexture = tmpGachaUnitCutinSprite.texture;
        }
        
        
        //ランク
        m_rankRenderer.material = m_rankMat[unit.unit_data.rare];
        // m_rankMat and m_rantTex are both indexed by rare with no minus one, unlike m_charaBgObj.
        m_rankMat2.mainTexture = m_rantTex[unit.unit_data.rare];

    }
    /// <summary>
    /// Matches SetObj step for step but reads rare, terrain, card_id and costume_id directly from
    /// the keep record. It passes 0 as the third model and cutin argument.
    /// </summary>
    private void SetKeepObj(GachaData.GachaKeepUnitData unit)
    {
        m_openObj.SetActive(false);

        for (int i = 0; i < m_charaBgObj.Length; i++)
        {
            m_charaBgObj[i].SetActive(false);
        }

        // Same rare minus one indexing as SetObj.
        m_charaBgObj[unit.rare - 1].SetActive(true);

        //既にBGオブジェクトがあれば削除
        if (GameObjectEx.GetChild(m_bgParent, BG_OBJ_NAME) != null)
        {
            Object.Destroy(GameObjectEx.GetChild(m_bgParent, BG_OBJ_NAME));
        }
        //背景モデル
        GameObject go = null;
        switch (unit.terrain)
        {
            case TERRAIN.LAND:
                go = Instantiate(m_bgLand) as GameObject;
                break;
            case TERRAIN.SKY:
                go = Instantiate(m_bgSky) as GameObject;
                break;
            case TERRAIN.OCEAN:
                go = Instantiate(m_bgSea) as GameObject;
                break;
        }
        if (go != null)
        {
            go.name = BG_OBJ_NAME;
            go.SetParent(m_bgParent);
        }

        //ヒーロー
        GameObjectEx.DestroyChildObject(m_heriParent);
        GameObjectEx.DestroyChildObject(m_heriParent2);
        GameObjectEx.DestroyChildObject(m_heriParent3);

        GameObject HeroModel = null;
        GameObject HeroModel2 = null;
        GameObject HeroModel3 = null;

        // Same hero choice as SetObj: SSR hero for a non-probabilly unit of rare 5+, random
        // R1/R2/R3 otherwise.
        if (unit.is_probabilly == false && unit.rare >= 5)
        {
            HeroModel = Instantiate(m_heriSSR) as GameObject;
        }
        else
        {
            int rande = RandManager.RandVal(100);
            GameObject m_modelBase = null;

            if (rande >= 80)
            {
                m_modelBase = m_heriR1;
            }
            else if (rande >= 50)
            {
                m_modelBase = m_heriR2;
            }
            else
            {
                m_modelBase = m_heriR3;
            }

            HeroModel = Instantiate(m_modelBase) as GameObject;
            if (unit.rare >= 5 && RandManager.RandVal(100) < 10)
            {
                HeroModel2 = Instantiate(m_modelBase) as GameObject;
                HeroModel3 = Instantiate(m_modelBase) as GameObject;
            }

        }
        Vector3 pos = new Vector3();
        pos.x = 158f;
        pos.y = 310f;
        pos.z = 8f;
        if (HeroModel != null)
        {
            HeroModel.SetParent(m_heriParent);
            m_heriParent.transform.localPosition = pos;
        }
        if (HeroModel2 != null)
        {
            HeroModel2.SetParent(m_heriParent2);
            m_heriParent2.transform.localPosition = pos;
        }
        if (HeroModel3 != null)
        {
            HeroModel3.SetParent(m_heriParent3);
            m_heriParent3.transform.localPosition = pos;
        }


        //SD変更
        GameObjectEx.DestroyChildObject(m_boxPos1.transform.Find(SD_OBJ_NAME).gameObject);
        // Same unlit material sharing as SetObj, applied to the keep unit's model.
        GameObject MainUnitModelUIPos1 = Instantiate(GlobalData.GetSDModel(unit.card_id, unit.rare, 0, unit.costume_id)) as GameObject;
        Renderer[] renList = MainUnitModelUIPos1.GetComponentsInChildren<Renderer>();
        for (int ii = 0; ii < renList.Length; ii++)
        {
            if (ii == 0)
            {
                renList[ii].material.shader = Shader.Find("Unlit/Texture");
            }
            else
            {
                renList[ii].sharedMaterial = renList[0].sharedMaterial;
            }
        }
        MainUnitModelUIPos1.SetLayerRecursively("3D");
        if (MainUnitModelUIPos1 != null)
        {
            MainUnitModelUIPos1.SetParent(m_boxPos1.transform.Find(SD_OBJ_NAME).gameObject);
            MainUnitModelUIPos1.transform.Rotate(new Vector3(0, 180, 0));
        }
        //カットイン変更
        GameObject cutinObj = GameObjectEx.GetChild(m_boxPos1, CUTIN_NAME_NAME);
        if (cutinObj != null)
        {
            cutinObj.GetComponent<MeshRenderer>().material.mainTexture = GlobalData.GetUnitCardNameSprite(unit.card_id).texture;
        }

        //変更
        Sprite tmpGachaUnitCutinSprite = GlobalData.GetGachaUnitCutinSprite(unit.card_id, unit.rare, 0, unit.costume_id);
        if (tmpGachaUnitCutinSprite != null)
        {
            m_gachaUnitMat.mainTexture = tmpGachaUnitCutinSprite.texture;
        }
        
        
        //ランク
        m_rankRenderer.material = m_rankMat[unit.rare];
        // Indexed by rare directly, as in SetObj.
        m_rankMat2.mainTexture = m_rantTex[unit.rare];

    }

    /// <summary>
    /// Runs one unit's reveal. It chooses a trigger, waits for the camera to drop below y 290 (sped
    /// up by a tap), then holds the result screen until a tap or a skip.
    /// </summary>
    private IEnumerator FallAnim(GachaData.GachaUnitData unit)
    {
        m_openObj.SetActive(true);
        m_skipBtnCanvas.SetActive(true);
        string animTrg = "";
        // Probabilly and rare 5+ give exSSR, or Res on a 10% draw, which removes the extra hero
        // copies. Probabilly below 5 gives exSR. Otherwise the trigger is monoSSR at rare 5+ and
        // mono below.
        if (unit.is_probabilly == true)
        {
            if (unit.unit_data.rare >= 5)
            {
                animTrg = ANIM_TRG_EX_SSR;
                if (RandManager.RandVal(100) < 10)
                {
                    animTrg = ANIM_TRG_RES;
                    GameObjectEx.DestroyChildObject(m_heriParent2);
                    GameObjectEx.DestroyChildObject(m_heriParent3);
                }
            }
            else
            {
                animTrg = ANIM_TRG_EX_SR;
            }
        }
        else
        {
            if (unit.unit_data.rare >= 5)
            {
                animTrg = ANIM_TRG_MONO_SSR;
            }
            else
            {
                animTrg = ANIM_TRG_MONO;
            }
        }

        m_camPosAnim.SetTrigger(animTrg);

        if (unit.is_probabilly == true || unit.unit_data.rare < 5)
        {
            m_heriAnim.SetTrigger(ANIM_TRG_MONO);
        }
        else
        {
            m_heriAnim.SetTrigger(ANIM_TRG_MONO_SSR);
        }
        m_cardFlash02Anim.SetTrigger(animTrg);
        m_bgAnim.SetTrigger(animTrg);
        // A non-probabilly unit below rare 5 leaves the evo light animator untriggered.
        if (unit.is_probabilly == true || unit.unit_data.rare >= 5)
        {
            m_evoLightAnim.SetTrigger(animTrg);
        }
        m_boxPosAnim.SetTrigger(animTrg);
        m_rankAnim.SetTrigger(animTrg);
        m_seAnim.SetTrigger(animTrg);
        // Rewinds the first active sound child in the order R, Res, SSR, ev_SR, ev_SSR; only one
        // is rewound even if several are active.
        if (GameObjectEx.Find(m_seAnim,"R").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "R").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim,"Res").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "Res").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim, "SSR").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "SSR").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim,"ev_SR").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "ev_SR").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim, "ev_SSR").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "ev_SSR").GetComponent<AudioSource>().time = 0f;
        }

        //ガチャのBOXモデルアニメーション再生
        if (GameObjectEx.GetChild(m_boxPos1, "BOX") != null)
        {
            // The BOX child under m_boxPos1 also receives the trigger, if it exists and has an
            // Animator.
            Animator m_boxAnim = GameObjectEx.GetChild(m_boxPos1, "BOX").GetComponent<Animator>();
            if (m_boxAnim != null)
            {
                m_boxAnim.SetTrigger(animTrg);
            }
        }

        // Skip and tap are not checked during this half second; a skip made then is handled when
        // the loop starts.
        yield return new WaitForSeconds(0.5f);

        // Waits while the camera is at y 290 or higher. After a tap, each frame sets the five
        // animators to speed 10 and the active sound to a later time: 4 s for R/Res, 6 s for SSR,
        // 2 s for ev_SR/ev_SSR. This repeats while the flag stays set.
        while (m_CamPos.transform.localPosition.y >= 290f)
        {
            if (m_isSkip == true)
            {
                yield break;
            }
            if (m_isScreenClick == true)
            {
                m_camPosAnim.speed = 10f;
                m_boxPosAnim.speed = 10f;
                m_SkyBoxAnim.speed = 10f;
                m_paraAnim.speed = 10f;
                m_bgAnim.speed = 10f;
                if (GameObjectEx.Find(m_seAnim,"R").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "R").GetComponent<AudioSource>().time = 4f;
                }
                else if (GameObjectEx.Find(m_seAnim, "Res").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "Res").GetComponent<AudioSource>().time = 4f;
                }
                else if (GameObjectEx.Find(m_seAnim, "SSR").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "SSR").GetComponent<AudioSource>().time = 6f;
                }
                else if (GameObjectEx.Find(m_seAnim,"ev_SR").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "ev_SR").GetComponent<AudioSource>().time = 2f;
                }
                else if (GameObjectEx.Find(m_seAnim, "ev_SSR").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "ev_SSR").GetComponent<AudioSource>().time = 2f;
                }
            }
            yield return null;
        }
        
        //SD変更
        if (unit.unit_data.rare >= 5)
        {
            // GetChild(0) assumes SDpos holds the instantiated model as its first child.
            GameObject sdModel = m_boxPos1.transform.Find(SD_OBJ_NAME).GetChild(0).gameObject;
            if (sdModel != null)
            {
                Animator win = sdModel.GetComponent<Animator>();
                win.SetTrigger("Win");
            }
        }
        
        bool isEnd = false;

        //SD変更
        if (unit.unit_data.rare >= 5)
        {
            // Wait is set in the same frame as Win, so both triggers are pending on the SD
            // animator together.
            GameObject sdModel = m_boxPos1.transform.Find(SD_OBJ_NAME).GetChild(0).gameObject;
            if (sdModel != null)
            {
                Animator wait = sdModel.GetComponent<Animator>();
                wait.SetTrigger("Wait");
            }
        }

        // Shows the result screen that stays up until the tap that ends this unit.
        m_gachaScreenObj.SetActive(true);

        // The gacha voice starts once, on the first frame that SDpos has reached a local x scale
        // of 30 and no voice is playing; until then it checks every frame.
        bool play_voice = false;
        while (!isEnd)
        {
            // 声が出てくる前に再生開始する場合
            if (!play_voice)
            {
                // 声が鳴り始める直前くらいのサイズになったら
                if (m_boxPos1.transform.Find(SD_OBJ_NAME).gameObject.transform.localScale.x >= 30f)
                {
                    if (!AudioMain.IsPlayingVoice())
                    {
                        AudioMain.PlayVoice(AudioManager.VOICE_TYPE.GACHA, unit.unit_data.card_id);
                        play_voice = true;
                    }
                }
            }

            // Exiting by yield break skips the hiding of m_openObj and m_skipBtnCanvas below;
            // SetObj and Init hide them later.
            if (m_isSkip == true)
            {
                if (AudioMain.IsPlayingVoice())
                {
                    AudioMain.StopVoice(AudioManager.VOICE_TYPE.GACHA);
                }
                yield break;
            }
            // A tap still set from the fall phase, if Update has not yet cleared it at y 280, ends
            // this loop on its first frame.
            if (m_isScreenClick == true)
            {
                if (AudioMain.IsPlayingVoice())
                {
                    AudioMain.StopVoice(AudioManager.VOICE_TYPE.GACHA);
                }
                isEnd = true;
            }

            yield return null;
        }

        // Stops any voice that is still playing after the tap, so it does not carry into the next
        // unit.
        if (AudioMain.IsPlayingVoice())
        {
            AudioMain.StopVoice(AudioManager.VOICE_TYPE.GACHA);
        }

        m_openObj.SetActive(false);
        m_skipBtnCanvas.SetActive(false);
    }

    /// <summary>
    /// Runs the same reveal as FallAnim, reading rare and card_id directly from the keep record.
    /// </summary>
    private IEnumerator FallAnimKeep(GachaData.GachaKeepUnitData unit)
    {
        m_openObj.SetActive(true);
        m_skipBtnCanvas.SetActive(true);

        string animTrg = "";
        // Same trigger table as FallAnim, including the 10% Res variant that removes the extra
        // hero copies.
        if (unit.is_probabilly == true)
        {
            if (unit.rare >= 5)
            {
                animTrg = ANIM_TRG_EX_SSR;
                if (RandManager.RandVal(100) < 10)
                {
                    animTrg = ANIM_TRG_RES;
                    GameObjectEx.DestroyChildObject(m_heriParent2);
                    GameObjectEx.DestroyChildObject(m_heriParent3);
                }
            }
            else
            {
                animTrg = ANIM_TRG_EX_SR;
            }
        }
        else
        {
            if (unit.rare >= 5)
            {
                animTrg = ANIM_TRG_MONO_SSR;
            }
            else
            {
                animTrg = ANIM_TRG_MONO;
            }
        }

        m_camPosAnim.SetTrigger(animTrg);

        if (unit.is_probabilly == true || unit.rare < 5)
        {
            m_heriAnim.SetTrigger(ANIM_TRG_MONO);
        }
        else
        {
            m_heriAnim.SetTrigger(ANIM_TRG_MONO_SSR);
        }
        m_cardFlash02Anim.SetTrigger(animTrg);
        m_bgAnim.SetTrigger(animTrg);
        if (unit.is_probabilly == true || unit.rare >= 5)
        {
            m_evoLightAnim.SetTrigger(animTrg);
        }
        m_boxPosAnim.SetTrigger(animTrg);
        m_rankAnim.SetTrigger(animTrg);
        m_seAnim.SetTrigger(animTrg);
        if (GameObjectEx.Find(m_seAnim,"R").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "R").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim,"Res").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "Res").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim, "SSR").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "SSR").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim,"ev_SR").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "ev_SR").GetComponent<AudioSource>().time = 0f;
        }
        else if (GameObjectEx.Find(m_seAnim, "ev_SSR").gameObject.activeSelf == true)
        {
            GameObjectEx.Find(m_seAnim, "ev_SSR").GetComponent<AudioSource>().time = 0f;
        }

        //ガチャのBOXモデルアニメーション再生
        if (GameObjectEx.GetChild(m_boxPos1, "BOX") != null)
        {
            Animator m_boxAnim = GameObjectEx.GetChild(m_boxPos1, "BOX").GetComponent<Animator>();
            if (m_boxAnim != null)
            {
                m_boxAnim.SetTrigger(animTrg);
            }
        }

        yield return new WaitForSeconds(0.5f);

        // Same camera wait and tap speed-up as FallAnim.
        while (m_CamPos.transform.localPosition.y >= 290f)
        {
            if (m_isSkip == true)
            {
                yield break;
            }
            if (m_isScreenClick == true)
            {
                m_camPosAnim.speed = 10f;
                m_boxPosAnim.speed = 10f;
                m_SkyBoxAnim.speed = 10f;
                m_paraAnim.speed = 10f;
                m_bgAnim.speed = 10f;
                if (GameObjectEx.Find(m_seAnim,"R").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "R").GetComponent<AudioSource>().time = 4f;
                }
                else if (GameObjectEx.Find(m_seAnim, "Res").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "Res").GetComponent<AudioSource>().time = 4f;
                }
                else if (GameObjectEx.Find(m_seAnim, "SSR").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "SSR").GetComponent<AudioSource>().time = 6f;
                }
                else if (GameObjectEx.Find(m_seAnim, "ev_SR").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "ev_SR").GetComponent<AudioSource>().time = 2f;
                }
                else if (GameObjectEx.Find(m_seAnim,"ev_SSR").gameObject.activeSelf == true)
                {
                    GameObjectEx.Find(m_seAnim, "ev_SSR").GetComponent<AudioSource>().time = 2f;
                }
            }
            yield return null;
        }
        //SD変更
        if (unit.rare >= 5)
        {
            GameObject sdModel = m_boxPos1.transform.Find(SD_OBJ_NAME).GetChild(0).gameObject;
            if (sdModel != null)
            {
                Animator win = sdModel.GetComponent<Animator>();
                win.SetTrigger("Win");
            }
        }
        bool isEnd = false;

        //SD変更
        if (unit.rare >= 5)
        {
            GameObject sdModel = m_boxPos1.transform.Find(SD_OBJ_NAME).GetChild(0).gameObject;
            if (sdModel != null)
            {
                Animator wait = sdModel.GetComponent<Animator>();
                wait.SetTrigger("Wait");
            }
        }

        m_gachaScreenObj.SetActive(true);
        bool play_voice = false;
        // Same voice start at SDpos x scale 30, and the same tap or skip ending, as FallAnim.
        while (!isEnd)
        {
            // 声が出てくる前に再生開始する場合
            if (!play_voice)
            {
                // 声が鳴り始める直前くらいのサイズになったら
                if (m_boxPos1.transform.Find(SD_OBJ_NAME).gameObject.transform.localScale.x >= 30f)
                {
                    if (!AudioMain.IsPlayingVoice())
                    {
                        AudioMain.PlayVoice(AudioManager.VOICE_TYPE.GACHA, unit.card_id);
                        play_voice = true;
                    }
                }
            }
            if (m_isSkip == true)
            {
                if (AudioMain.IsPlayingVoice())
                {
                    AudioMain.StopVoice(AudioManager.VOICE_TYPE.GACHA);
                }
                yield break;
            }
            if (m_isScreenClick == true)
            {
                if (AudioMain.IsPlayingVoice())
                {
                    AudioMain.StopVoice(AudioManager.VOICE_TYPE.GACHA);
                }
                isEnd = true;
            }

            yield return null;
        }

        if (AudioMain.IsPlayingVoice())
        {
            AudioMain.StopVoice(AudioManager.VOICE_TYPE.GACHA);
        }

        m_openObj.SetActive(false);
        m_skipBtnCanvas.SetActive(false);
    }

    /// <summary>
    /// Sets the skip flag that the running coroutine and AnimStart's loop both read; Init clears
    /// it.
    /// </summary>
    public void ClickSkipBtn()
    {
        m_isSkip = true;
        EventLog.Log("SkipGachaAnimation");
    }

    //タップチェック
    public void ClickScreenCheck()
    {
        // Edge detection: a press counts only if the button was released since the last counted
        // press, or AnimStart re-armed it. A button still held from an earlier tap therefore does
        // not count again.
        if (m_isMouseButtonUp == true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_isMouseButtonUp = false;
                m_isScreenClick = true;
            }
        }

        // Re-arms detection on release, whether or not a press was counted this frame.
        if (Input.GetMouseButtonUp(0))
        {
            m_isMouseButtonUp = true;
        }
    }

}
