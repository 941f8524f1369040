/*
 * Drives the character layers of an ADV scene, where each index pairs an ADVScriptAnime (a
 * RawImage with move, rotate and scale transforms and an animation list) with an ADVCharacter that
 * loads the image. LoadChar starts a load and records the file and pattern for ResetRestore and
 * for voice lookup. CharIn, CharOut and CharMove then place or fade the layer, and Update clears
 * the run state once animations finish and resets any layer flagged to close. Save flattens every
 * layer into packed SaveData records, and Load rebuilds them after resetting. Init must run before
 * LoadChar, because it allocates m_prevCharInfo; the m_isInit guard makes repeat calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;


//-----------------------------------------------
//キャラクター表示関係
//-----------------------------------------------
public class ADVCharaControl : MonoBehaviour{

	//以前の画像情報
	private struct CharaLoadInfo
	{
		/// <summary>
		/// Path as passed to LoadChar after being cut at its first NUL; Init fills it with "\0",
		/// which ResetRestore treats as never loaded.
		/// </summary>
		public string pFile;
		public int patNo;
	}

	public struct CHARA_IMAGE_DEF
	{
		public string fname;
		public int width;
		public int height;
		public int center;
		public stPartsDraw[] parts_draw;
		public stPartsRead[ , ] parts_read;

		/// <summary>
		/// Allocates only arrays that are still null, so a repeat call keeps existing entries;
		/// missing part names get a StringBuilder of capacity 4, and the read table is 11
		/// expressions by 4 parts.
		/// </summary>
		public void clear()
		{
			//描画用パーツリスト確保
			if( parts_draw == null) parts_draw = new stPartsDraw[MAX_CHARA_PARTS];
			for( int i = 0 ; i < MAX_CHARA_PARTS ; i++){
				if( parts_draw[i].fname == null) parts_draw[i].fname = new System.Text.StringBuilder(4);
			}
			//読み込み用パーツリスト確保
			if( parts_read == null) parts_read = new stPartsRead[MAX_CHARA_EXPRESSION , MAX_CHARA_PARTS];
		}

		/// <summary>
		/// Only drops references; clear must run again before the part arrays are used.
		/// </summary>
		public void release()
		{
			//描画用パーツリスト破棄
			fname = null;
			parts_draw = null;
			//読み込み用パーツリスト破棄
			parts_read = null;
		}


		//描画用パーツリスト
		public struct stPartsDraw
		{
			public System.Text.StringBuilder fname;
			public int drawx;
			public int drawy;
			public int width;
			public int height;
		}

		//読み込み用パーツリスト
		public struct stPartsRead
		{
			public int sx;
			public int sy;
		}
	}

	/// <summary>
	/// Last file and pattern given to LoadChar, kept for voice playback; Init sets an empty string
	/// and -1 for nothing loaded.
	/// </summary>
	public struct VOICE_BY_FACE_DATA
	{
		public string pFile;
		public int patNo;
		public void Init()
		{
			this.pFile = string.Empty;
			this.patNo = -1;
		}
	}
	/// <summary>
	/// Applied to x and y only; z stays 1 so the layer's depth is unchanged.
	/// </summary>
	private const float NOTICE_SPEAKER_SCALE = 1.1f;

	/// <summary>
	/// Packed sequential layout with fixed array sizes so one character's state marshals to a
	/// fixed-size block; Animation and AnimeNo are built with 50 entries, matching ANIME_MAX.
	/// </summary>
	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class SaveData
	{
		public int patNo;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = ADDRESS_LENGTH)]
		public char[] imageAddress;
		public bool isSetAddMat;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = ANIME_MAX)]
		public ADVScriptAnime.AnimeInfo[] Animation;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = ANIME_MAX)]
		public int[] AnimeNo;
		public int startAnimeNo;
		public float cutWidth;		// マスクをかける幅
		public float cutHeight;		// マスクをかける高さ
		public VECTOR3_STRUCT position;
		public VECTOR3_STRUCT scale;
		public QUATERNION_STRUCT rot;
		public COLOR_STRUCT color;
		public float elapsedTime;
		public VECTOR2_STRUCT pivot;
		public bool isEnableImage;
		public SaveData ()
		{
			int i;
			// Filled with NULs so an unused slot starts with '\0', which Load tests to skip empty
			// layers.
			imageAddress = new char[ADDRESS_LENGTH];
			for (i = 0; i < ADDRESS_LENGTH; ++ i)
				imageAddress[i] = '\0';
			Animation = new ADVScriptAnime.AnimeInfo[MAX_DATALIST_NYM];
			AnimeNo = new int[MAX_DATALIST_NYM];
			
			for (i = 0; i < MAX_DATALIST_NYM; ++ i)
			{
				Animation[i] = new ADVScriptAnime.AnimeInfo ();
			    AnimeNo[i] = 0;
			}
		}

        /// <summary>
        /// 構造体のサイズを取得
        /// </summary>
        /// <returns></returns>
        public int GetByteSize()
        {
            // A fixed constant rather than a measured size, so it has to be changed by hand
            // whenever fields are added or resized.
            int size = 2446;
            return size;
        }
}

	/// <summary>
	/// Also the most characters Save can copy from a file name; Array.Copy throws if a name is
	/// longer than 255.
	/// </summary>
	const byte ADDRESS_LENGTH=255;//1スプライト用取得アドレス長
	const byte ANIME_MAX=50;//1キャラァイルにおけるアニメーションの対応アニメ数

	/// <summary>
	/// Plain float mirrors of Vector2, Vector3, Color and Quaternion so SaveData keeps a packed
	/// layout.
	/// </summary>
	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct VECTOR2_STRUCT
	{
		public float x;
		public float y;
	}

	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct VECTOR3_STRUCT
	{
		public float x;
		public float y;
		public float z;
	}

	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct COLOR_STRUCT
	{
		public float r;
		public float g;
		public float b;
		public float a;
	}

	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct QUATERNION_STRUCT
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}

	private VOICE_BY_FACE_DATA m_voiceByFaceData;

	/// <summary>
	/// Used to size every RawImage and, halved, to center it: 1920 x 1080 gives 960, 540.
	/// </summary>
	public static float m_screenWidth = 1920.0f;
	public static float m_screenHeight = 1080.0f;

	/// <summary>
	/// Length of the animation arrays in SaveData; Load walks all 50 entries.
	/// </summary>
	private const int MAX_DATALIST_NYM = 50;

	/// <summary>
	/// Number of bonus path entries scanned in Load.
	/// </summary>
	public const int CHAR_STR_MAX = 64;

	private CHARA_IMAGE_DEF m_buf;
   
    public ADVMain m_main;
    public ADVScriptAnime[] m_charaAnim;
    public ADVCharacter[] m_character;

	public const int MAX_CHARA_PARTS = 4;		//アニメーションで使用できるパーツ数
	public const int MAX_CHARA_EXPRESSION = 11;	//パーツ切り替えで可能な表情モード総数
	public enum PARTS { BASE, EYE, MOUTH, MAX = MAX_CHARA_PARTS }					//パーツ番号
	public enum PAT { NORMAL, EYE_CLOSE, LIP, NUM = MAX_CHARA_EXPRESSION }		//表情番号

	const int m_GCStartCount = 5;		//GC発動までの待ちフレーム数

	bool m_isInit;					// 初期化したらtrue

	/// <summary>
	/// Indexed like m_character and allocated in Init; ResetRestore replays it.
	/// </summary>
	private CharaLoadInfo[] m_prevCharInfo;//以前の画像情報

	private int m_listIndex = new int();
	private int m_loadObjNo = new int();
	private int m_loadPatNo = new int();

	// 音声再生用の表情情報を返す
	public VOICE_BY_FACE_DATA GetVoiceByFaceData
	{
		get{return m_voiceByFaceData;}
	}

	// キャラクター読み込み
	public bool LoadChar( int no , string pFile , int patNo)
	{
		// Only this check returns false; every other path returns true, including a load still
		// pending.
		if( no >= m_charaAnim.Length)
		{
			return false;
		}

		// ヘッダーの0x00判断
		int temp = pFile.IndexOf('\0');
		// Saved paths carry trailing NULs from the fixed char array, so "abc\0\0" is cut to "abc"
		// before use.
		if (temp >= 0)
		{
			pFile = pFile.Remove(temp);
		}

		// The RawImage is enabled and the object activated before loading, since CharaInit and
		// Update leave idle layers disabled and inactive.
		m_charaAnim[no].GetComponent<RawImage>().enabled=true;
		bool ret = true;

		m_charaAnim[no].gameObject.SetActive(true);

        //キャラクター画像読み込み
        m_prevCharInfo[no].patNo = patNo;
        // Stored so ResetRestore can reload the same file and pattern later.
        m_prevCharInfo[no].pFile = pFile;
        m_loadObjNo=no;
        m_loadPatNo=patNo;
		// Tells the character whether messages are in the jump state before the load starts.
		m_character[no].ControlLoad(m_main.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP));	// 早送りの有無設定
		ret = m_character[no].StartLoadData(pFile , patNo , m_main);
		m_main.SetLastWindow(m_charaAnim[m_loadObjNo].gameObject);

		// A false result from StartLoadData marks the main state as loading asynchronously, so the
		// scene waits for the image.
		if (!ret) {
			m_main.SetADVState(ADVMain.ADV_STATE.STATE_LOADING_ASYNC, true);
		}

		// 音声再生で使用する情報を保存
		m_voiceByFaceData.pFile = pFile;
		// Updated even when the load is still pending.
		m_voiceByFaceData.patNo = patNo;

		return true;
	}

	//イン
	public bool CharIn( int no , int sx , int sy , int ex , int ey , float time)
	{
		// Only the end y is negated: ey = 100 gives localPosition.y = -100, lower on screen.
		ey *= -1;

		//透明状態にして表示
		m_character[no].ChangeImageOnOff( true);
		// Starts at sx, sy fully transparent; the layer is then moved to ex, ey and shown fully
		// opaque in the same call.
		m_charaAnim[no].m_moveTransform.localPosition = new Vector3( sx , sy , 0);
		m_charaAnim[no].transform.GetComponent<RawImage>().color = new Color( 1.0f , 1.0f , 1.0f , 0.0f);
		m_charaAnim[no].ReInit();

		//移動
		m_charaAnim[no].VerAnimationClearRun(-1);
		m_charaAnim[no].VerAnimationClearRun(-2);
		m_charaAnim[no].VerAnimationClearRun(-3);
		m_charaAnim[no].m_moveTransform.localPosition = new Vector3( ex , ey , 0);
		m_character[no].SetImageColor(Color.white);
		//表示
		m_charaAnim[no].transform.GetComponent<RawImage>().color = Color.white;
		m_charaAnim[no].ReInit();

		return true;
	}

	//アウト
	public bool CharOut( int no , int ex , int ey , float time)
	{
		// Same y negation as CharIn, though this method sets no position.
		ey *= -1;

		m_character[no].ChangeImageOnOff( true);
		m_charaAnim[no].ReInit();

		m_charaAnim[no].VerAnimationClearRun(-1);
		m_charaAnim[no].VerAnimationClearRun(-2);
		m_charaAnim[no].VerAnimationClearRun(-3);
		// Alpha 0 hides the layer now; the close flag below makes Update fully reset and
		// deactivate it on the next frame.
		m_charaAnim[no].transform.GetComponent<RawImage>().color = new Color( 1.0f , 1.0f , 1.0f , 0.0f);
		m_charaAnim[no].ReInit();
        m_charaAnim[no].SetCloseFlg(true);
		

		return true;
	}

    //移動
    public bool CharMove(int no, int x, int y, float time)
    {
        // Negated like the end point in CharIn: y = 50 gives localPosition.y = -50.
        y *= -1;

        m_character[no].ChangeImageOnOff(true);
        m_charaAnim[no].ReInit();

        m_charaAnim[no].VerAnimationClearRun(-1);
        m_charaAnim[no].VerAnimationClearRun(-2);
        m_charaAnim[no].VerAnimationClearRun(-3);

        m_charaAnim[no].m_moveTransform.localPosition = new Vector3(x, y, 0);
        m_charaAnim[no].transform.GetComponent<RawImage>().color = Color.white;
        m_charaAnim[no].ReInit();
        return true;
    }

    //キャラ系初期化
	public void CharaInit()
	{
        // Uses the same index into m_character, so both arrays need at least m_charaAnim.Length
        // entries.
        for (int i = 0; i < m_charaAnim.Length; i++) {
			m_charaAnim[i].GetComponent<RectTransform>().sizeDelta = new Vector2(m_screenWidth, m_screenHeight);
			m_charaAnim[i].m_moveTransform.localPosition = Vector3.zero;
			m_charaAnim[i].m_roteTransform.localRotation = Quaternion.identity;
			m_charaAnim[i].m_scaleTransform.localScale = new Vector3(1.0f , 1.0f , 1.0f);
			m_charaAnim[i].ReInit();
			// 背景に合わせてサイズ指定しておく / 実際はサイズ移動拡大アニメで変更する
			m_charaAnim[i].VerAnimationClear(m_screenWidth/2, m_screenHeight/2);
            m_charaAnim[i].SetCloseFlg(false);
			//あらかじめロードしていたテクスチャを表示しないように
			m_charaAnim[i].GetComponent<RawImage>().material=null;
			m_charaAnim[i].GetComponent<RawImage>().enabled=false;
			m_character[i].ChangeImageOnOff( false);
			m_charaAnim[i].GetComponent<RectTransform>().sizeDelta = new Vector2(m_screenWidth, m_screenHeight);
			m_character[i].Reset();
			// Left inactive until LoadChar activates it again.
			m_charaAnim[i].gameObject.SetActive(false);
		}
	}

    //発声者の画像を手前に
    public void NoticeSpeaker(int lay)
    {
        //発声者画像を拡大・手前に
        if (lay >= 0)
        {
            // A negative lay means no speaker. The parent moves to sibling index Length - 1, the
            // last slot when the layer parents are those siblings, so it draws in front.
            m_charaAnim[lay].m_scaleTransform.localScale = new Vector3(NOTICE_SPEAKER_SCALE, NOTICE_SPEAKER_SCALE, 1);
            m_charaAnim[lay].transform.GetParent().transform.SetSiblingIndex(m_charaAnim.Length - 1);
        }
    }

    //発声者の画像を手前に
    public void NoticeSpeakerAdd(int lay1 , int lay2 = -1, int lay3 = -1, int lay4 = -1, int lay5 = -1)
    {
        //発声者画像を拡大・手前に
        if (lay5 >= 0)
        {
            // Handled from lay5 down to lay1, so lay1 is moved to the front last and ends up
            // frontmost; the -1 defaults skip unused slots.
            m_charaAnim[lay5].m_scaleTransform.localScale = new Vector3(NOTICE_SPEAKER_SCALE, NOTICE_SPEAKER_SCALE, 1);
            m_charaAnim[lay5].transform.GetParent().transform.SetSiblingIndex(m_charaAnim.Length - 1);
        }

        if (lay4 >= 0)
        {
            m_charaAnim[lay4].m_scaleTransform.localScale = new Vector3(NOTICE_SPEAKER_SCALE, NOTICE_SPEAKER_SCALE, 1);
            m_charaAnim[lay4].transform.GetParent().transform.SetSiblingIndex(m_charaAnim.Length - 1);
        }

        if (lay3 >= 0)
        {
            m_charaAnim[lay3].m_scaleTransform.localScale = new Vector3(NOTICE_SPEAKER_SCALE, NOTICE_SPEAKER_SCALE, 1);
            m_charaAnim[lay3].transform.GetParent().transform.SetSiblingIndex(m_charaAnim.Length - 1);
        }

        if (lay2 >= 0)
        {
            m_charaAnim[lay2].m_scaleTransform.localScale = new Vector3(NOTICE_SPEAKER_SCALE, NOTICE_SPEAKER_SCALE, 1);
            m_charaAnim[lay2].transform.GetParent().transform.SetSiblingIndex(m_charaAnim.Length - 1);
        }

        if (lay1 >= 0)
        {
            m_charaAnim[lay1].m_scaleTransform.localScale = new Vector3(NOTICE_SPEAKER_SCALE, NOTICE_SPEAKER_SCALE, 1);
            m_charaAnim[lay1].transform.GetParent().transform.SetSiblingIndex(m_charaAnim.Length - 1);
        }
    }
    //発声画像を元に戻す
    public void NoticeSpeakerClear()
    {
        // Scale goes back to 1 and each parent returns to index i, restoring the layer order.
        for (int i = 0; i < m_charaAnim.Length; i++)
        {
            m_charaAnim[i].m_scaleTransform.localScale = new Vector3(1, 1, 1);
            m_charaAnim[i].transform.GetParent().transform.SetSiblingIndex(i);
        }
    }

    public bool IsRunAnime()
    {
        bool ret = false;

        for( int i = 0; i < m_charaAnim.Length; i++)
        {
            // True only when some layer has both its sprite animation and its ver animation
            // running.
            if (m_charaAnim[i].IsChaeckRunSpriteAnime() && m_charaAnim[i].IsVerAnimationRun())
            {
                ret = true;
                break;
            }
        }

        return ret;
    }


    public GameObject GetCharMenu(int no)
    {
        // Out-of-range indexes, negative ones included, return null.
        if (no >= 0 && no < m_charaAnim.Length)
        {
            return m_charaAnim[no].gameObject;
        }
        return null;
    }

    public void ResetRestore()
    {
        for( int i = 0; i < m_prevCharInfo.Length; i++)
        {
            //一度も入ったことがなければ処理不要
            if( m_prevCharInfo[i].pFile != "\0")
            {
                //文字列が登録されていたら処理
                if( m_charaAnim[i].GetComponent<RawImage>().enabled)
                {	//前の状態に復帰する
                    LoadChar( i , m_prevCharInfo[i].pFile , m_prevCharInfo[i].patNo);
                }
            }
        }
    }

    /// <summary>
    /// キャラクター情報をセーブ用データ構造に変換
    /// </summary>
    /// <param name="charaNum">キャラの総数</param>
    /// <returns>キャラ情報セーブデータ配列</returns>
    public SaveData[] Save(out int charaNum)
    {
        charaNum = m_character.Length;

        // With no characters the result is null and charaNum is 0, so callers must check before
        // indexing.
        SaveData[] saveData = (charaNum > 0) ? new SaveData[charaNum] : null;
        // 要素を作っておく
        for( int i = 0; i <charaNum; ++ i) {
            saveData[ i] = new SaveData ();
        }

        // データ確保
        for (int i = 0; i < m_character.Length; ++i) {
            string name = m_character[i].GetFileName();
            if (null != name) {
                // The NUL fill from the constructor remains after the copied characters and ends
                // the name on load.
                System.Array.Copy(name.ToCharArray(), saveData[i].imageAddress,
                                             name.ToCharArray ().Length);
            }

            saveData[i].patNo = m_character[i].GetPatNo();
            // Same index as m_character; the two arrays are treated as parallel.
            ADVScriptAnime script = m_charaAnim[i];

            if (null != script) {
                script.ConvertAnimeDictionaryToArray(ref saveData[i].Animation, ref saveData[i].AnimeNo);
                saveData[i].startAnimeNo = script.GetStartAnimeNo();
                Vector3 pos;
				Vector3 scale;
				Quaternion rot;
				Color color;
				int sortOrder;
                // The sort order is read but not saved.
                script.GetFastValue( out pos, out scale, out rot, out color, out sortOrder );

                saveData[i].position.x = pos.x;
                saveData[i].position.y = pos.y;
                saveData[i].position.z = pos.z;
                saveData[i].scale.x = scale.x;
                saveData[i].scale.y = scale.y;
                saveData[i].scale.z = scale.z;
                saveData[i].rot.x = rot.x;
                saveData[i].rot.y = rot.y;
                saveData[i].rot.z = rot.z;
                saveData[i].rot.w = rot.w;
                saveData[i].color.r = color.r;
                saveData[i].color.g = color.g;
                saveData[i].color.b = color.b;
                saveData[i].color.a = color.a;
                saveData[i].elapsedTime = script.GetAnimeElapsedTime();
            }

            // A reference comparison with the main additive-blend material; Load turns blending
            // back on from this flag.
            if (m_charaAnim[i].GetComponent<RawImage>().material == m_main.m_addBlendMat) {
                saveData[i].isSetAddMat = true;
            } else {
                saveData[i].isSetAddMat = false;
            }
            // Stored as the normalised pivot; Load multiplies it by sizeDelta.
            saveData[i].pivot.x = m_charaAnim[i].GetComponent<RectTransform>().pivot.x;
            saveData[i].pivot.y = m_charaAnim[i].GetComponent<RectTransform>().pivot.y;


            saveData[i].isEnableImage = m_charaAnim[i].GetComponent<RawImage>().enabled;
        }

        return saveData;
    }

    //データ読み込み
    public void Load(int charaNum, SaveData[] data)
    {
        // Init does nothing after its first run; CharaInit resets every layer before the saved
        // state is applied.
        Init();
        CharaInit();
        for (int i = 0; i < charaNum; ++i)
        {
            // First char '\0' means the slot held no image, so the layer stays reset.
            if (data[i].imageAddress[0] != 0) // 何かのキャラを表示している
            {
                SystemData.SystemDataStruct sysData = SceneManager.GetDataManager().GetSystemData().SystemDataProperty;
                bool isChanged = false;
                // For each enabled entry j, a saved path equal to before_path_Str loads
                // after_path_Str and one equal to after_path_Str loads before_path_Str; the first
                // match breaks, e.g. saved "a" with entry (a, b) loads "b".
                for (int j = 0; j < ADVCharaControl.CHAR_STR_MAX; j++)
                {
                    if (!m_main.m_EarlyBonusStrData.IsEnableVersion(j))
                    {
                        continue;
                    }

                        string temp = new string(data[i].imageAddress);
                        int index = temp.IndexOf('\0');
                        if (index >= 0)
                        {
                            temp = temp.Remove(index);
                        }

                    if (m_main.m_EarlyBonusStrData.m_earlyBonusStrData[j].before_path_Str != null
                        && m_main.m_EarlyBonusStrData.m_earlyBonusStrData[j].before_path_Str == temp)
                    {
                        LoadChar(i, m_main.m_EarlyBonusStrData.m_earlyBonusStrData[j].after_path_Str, data[i].patNo);
                        isChanged = true;
                        break;
                    }

                    if (m_main.m_EarlyBonusStrData.m_earlyBonusStrData[j].after_path_Str != null
                        && m_main.m_EarlyBonusStrData.m_earlyBonusStrData[j].after_path_Str == temp)
                    {
                        LoadChar(i, m_main.m_EarlyBonusStrData.m_earlyBonusStrData[j].before_path_Str, data[i].patNo);
                        isChanged = true;
                        break;
                    }
                }
                // Without a match the saved path is used; LoadChar cuts off the trailing NULs.
                if( !isChanged)
                {
                    LoadChar(i, new string(data[i].imageAddress), data[i].patNo);
                }

                m_charaAnim[i].GetComponent<ADVScriptAnime>().m_moveTransform.localPosition = new Vector3(data[i].position.x, data[i].position.y, data[i].position.z);
                m_charaAnim[i].GetComponent<ADVScriptAnime>().m_scaleTransform.localScale = new Vector3(data[i].scale.x, data[i].scale.y, data[i].scale.z);
                m_charaAnim[i].GetComponent<ADVScriptAnime>().m_roteTransform.localRotation = new Quaternion(data[i].rot.x, data[i].rot.y, data[i].rot.z, data[i].rot.w);
                m_charaAnim[i].transform.GetComponent<RawImage>().color = new Color(data[i].color.r, data[i].color.g, data[i].color.b, data[i].color.a);
                // Pivot times size: 0.5 * 1920 = 960 while sizeDelta is still the screen size from
                // CharaInit.
                m_charaAnim[i].VerAnimationClear(data[i].pivot.x * m_charaAnim[i].GetComponent<RectTransform>().sizeDelta.x, data[i].pivot.y * m_charaAnim[i].GetComponent<RectTransform>().sizeDelta.y);
                m_charaAnim[i].GetComponent<ADVScriptAnime>().ReInit();

                // アニメ関係
                for (int j = 0; j < MAX_DATALIST_NYM; ++j)
                {
                    // Entries with AnimeNo 0 are empty and skipped.
                    if( data[i].AnimeNo[j] != 0 && data[i].Animation != null)
                    m_charaAnim[i].GetComponent<ADVScriptAnime>().AddVerAnimation(data[i].Animation[j].kind , data[i].AnimeNo[j] , data[i].Animation[j].x , data[i].Animation[j].y , data[i].Animation[j].z , data[i].Animation[j].w , data[i].Animation[j].time , data[i].Animation[j].firstNo , data[i].Animation[j].nextNo , data[i].Animation[j].state);
                }
                // Order matters: the run list is built, the start animation begun, then the saved
                // elapsed time applied to it.
                m_charaAnim[i].GetComponent<ADVScriptAnime>().InitRunAnimeList();
                m_charaAnim[i].GetComponent<ADVScriptAnime>().AddVerAnimationStart(data[i].startAnimeNo);
				m_charaAnim[i].GetComponent<ADVScriptAnime>().SetAnimeElapsedTime(data[i].elapsedTime);
               

                //加算合成を使っていたら
                if (data[i].isSetAddMat)
                {
                    // Only ever switched on here; CharaInit does not turn it off.
                    m_main.SetAddBlend(true);
                }

                // 表示の有効無効情報を復帰
                m_charaAnim[i].gameObject.SetActive(data[i].isEnableImage);
                // RawImageの有無
                m_charaAnim[i].GetComponent<RawImage>().enabled = data[i].isEnableImage;


                // Visibility is restored last, overriding the activation done by LoadChar.
                m_character[i].ChangeImageOnOff(data[i].isEnableImage);
            }
        }
    }

    //動的にロードされるデータを再ロードするため
    public void AllReset()
    {
        // Resets layers through CharaInit only; loaded resources are not released.
        CharaInit();
    }


    //ロード中キャラ表示をOFFに
    public void ControlLoad(bool off)
    {
        // Forwards the flag to every character.
        for (int i = 0; i < m_character.Length; i++)
        {
            m_character[i].ControlLoad(off);
        }
    }
    
	void Start ()
	{
		Init();
	}

	private void Init()
	{
		// Guards against a second run, which would reset m_prevCharInfo and lose restore data.
		if( m_isInit)
		{
			return;
		}
		
		m_isInit = true;

		// 音声再生で使用する情報を破棄
		m_voiceByFaceData.Init ();

		// Allocates the part lists of the shared image buffer.
		m_buf.clear();

		//以前の画像情報
		m_prevCharInfo = new CharaLoadInfo[m_character.Length];
		for ( int i = 0 ; i < m_prevCharInfo.Length; i++)
		{
			// Sentinel tested in ResetRestore for never-loaded slots.
			m_prevCharInfo[i].pFile = "\0";
		}

	}

	void OnDestroy ()
	{

	}

	//キャラのアニメ終了と閉じる指定を監視する
	void Update ()
	{

        // While characters are running, the state is cleared on the first frame no layer has a ver
        // animation running; IsRunningAll really means none is running.
        if (m_main.IsADVState(ADVMain.ADV_STATE.STATE_CHAR_RUN))
        {
            bool IsRunningAll = true;

            for (int i = 0; i < m_charaAnim.Length; i++)
            {
                if (m_charaAnim[i].IsVerAnimationRun())
                {
                    IsRunningAll = false;
                    break;
                }
            }
            if (IsRunningAll)
            {
                m_main.SetADVState(ADVMain.ADV_STATE.STATE_CHAR_RUN,false);
            }
        }
		for (int i = 0; i < m_charaAnim.Length; i++) {
            // Same reset as CharaInit for a single layer, run once per close request because the
            // flag is cleared below.
            if(m_charaAnim[i].GetCloseFlg())
            {
			    m_charaAnim[i].GetComponent<RectTransform>().sizeDelta = new Vector2(m_screenWidth, m_screenHeight);
			    m_charaAnim[i].m_moveTransform.localPosition = Vector3.zero;
			    m_charaAnim[i].m_roteTransform.localRotation = Quaternion.identity;
			    m_charaAnim[i].m_scaleTransform.localScale = new Vector3(1.0f , 1.0f , 1.0f);
			    m_charaAnim[i].ReInit();
			    // 背景に合わせてサイズ指定しておく / 実際はサイズ移動拡大アニメで変更する
			    m_charaAnim[i].VerAnimationClear(m_screenWidth/2, m_screenHeight/2);
                m_charaAnim[i].SetCloseFlg(false);
			    //あらかじめロードしていたテクスチャを表示しないように
			    m_charaAnim[i].GetComponent<RawImage>().material=null;
			    m_charaAnim[i].GetComponent<RawImage>().enabled=false;
			    m_character[i].ChangeImageOnOff( false);
			    m_charaAnim[i].GetComponent<RectTransform>().sizeDelta = new Vector2(m_screenWidth, m_screenHeight);
			    m_character[i].Reset();
			    m_charaAnim[i].gameObject.SetActive(false);
            }
        }
	}

	//目パチ合成画像を設定 def → 合成データ
	public void SetEye ( int lay  , Sprite eye01 , Sprite eye02 , CHARA_IMAGE_DEF def)
	{
		// 取得不可
		if (eye01 == null || eye02 == null)
		{
			// Both sprites are required; otherwise nothing changes.
			return;
		}

		// Bounds are checked against m_character but the call goes to m_charaAnim, relying on both
		// arrays having the same length.
		if (lay >= 0 && lay < m_character.Length)
		{
			m_charaAnim[lay].SetEye( eye01 , eye02 ,def);
		}
	}

	//目パチ
	public void EyeBlink ( int lay)
	{
		if( lay >= 0 && lay < m_character.Length)
		{
			m_charaAnim[lay].EyeBlink ();
		}
	}

	//口パク合成画像を設定 def → 合成データ
	public void SetMouth ( int lay  , Sprite mouth01 , Sprite mouth02 , CHARA_IMAGE_DEF def)
	{
		// 取得不可
		if (mouth01 == null || mouth02 == null)
		{
			return;
		}

		if (lay >= 0 && lay < m_character.Length)
		{
			m_charaAnim[lay].SetMouth( mouth01 , mouth02 , def);
		}
	}

	//口パク
	public void MouthTalk ( int lay)
	{
		// 口パク画像読み込み済みかつ目と顔の向きが正面の場合のみ
		if( lay >= 0 && lay < m_character.Length && m_character[lay].GetPatNo() == 0)
		{
			// Only runs when the character's pattern number is 0.
			m_charaAnim[lay].MouthTalk ();
		}
	}

	//画像消去
	public void ReleaseResource()
	{
		// Layers are reset before their resources are released.
		CharaInit();

		for ( int i = 0 ; i < m_charaAnim.Length ; i++)
		{
			m_charaAnim[i].ReleaseResource();
		}
        for (int i = 0; i < m_character.Length; i++)
		{
			m_character[i].ReleaseResource();
		}
	}
}
