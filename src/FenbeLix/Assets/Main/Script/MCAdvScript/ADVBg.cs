/*
 * Manages numbered ADV background layers. BgLoad makes a fresh copy of m_baseObject for a number
 * and starts its image load, then either shows it at once or parks it hidden in m_flipNo2Menu.
 * Flip sets the parked images to their starting look and raises STATE_FLIP_START on m_main. Update
 * waits for async loading to finish, runs the transition by elapsed time through FlipProgress, and
 * then FlipEnd moves every parked object into m_bgNo2Menu, destroying whatever it replaces. Every
 * public entry calls Init first, so the dictionaries exist even before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

//-----------------------------------------------
// 背景（BG・CG）表示関係
// 背景番号ごとに画像を読み込み、Flipで画面を切り替えます
//-----------------------------------------------
public class ADVBg : MonoBehaviour {
	// ADV進行処理
	public ADVMain m_main;
	// 背景の元になるオブジェクト（ADVObjBody付き）
	public GameObject m_baseObject;
	// 画面切り替え用のルール画像
	public Texture[] m_transitionSprite;

	// 表示中の背景（番号 → オブジェクト）
	private Dictionary<int, GameObject> m_bgNo2Menu;
	// 読み込み済みで次のFlipで表示する背景
	private Dictionary<int, GameObject> m_flipNo2Menu;
	// 最後に読んだ画像のアドレス
	private Dictionary<int, string> m_bgNo2Addres;

	// 切り替えの情報
	private float m_flipTime;			// 切り替えにかける時間（秒）
	private float m_flipTimeStart;		// 切り替え開始時間
	private Texture m_ruleTex;			// 切り替えに使うルール画像（なければ透明度で切り替え）

	// 切り替え時の回転
	private int m_rotStart;
	private int m_rotEnd;
	private int m_rotLoop;				// 0:回転しない

	// 読み込みを停止しているか（ジャンプ中）
	private bool m_isNoLoading;

	// 初期化済みか
	private bool m_isInit;

	/// <summary>
	/// 背景の読み込み
	/// </summary>
	/// <param name="no">背景番号</param>
	/// <param name="pFile">画像</param>
	/// <param name="vignetteO">ビネットＯ 0:画面全体 1:ウインドウ周辺</param>
	/// <param name="vignetteT">ビネットＴ カラーの割合</param>
	/// <param name="bCache">キャッシュに保持しておくか</param>
	/// <param name="bHMirr">左右反転</param>
	/// <param name="bVMirr">上下反転</param>
	/// <param name="pFile2">差分画像（nullなら無し）。あれば画像の代わりに表示する</param>
	/// <param name="bFlip">true:次のFlipで表示する false:すぐに表示する</param>
	public bool BgLoad(int no, string pFile, int vignetteO, int vignetteT, bool bCache, bool bHMirr, bool bVMirr, string pFile2, bool bFlip)
	{
		Init();

		pFile = ConvertFileName(pFile);
		// A null diff image becomes the empty string, and later checks treat that as having no
		// diff image.
		pFile2 = (pFile2 != null) ? ConvertFileName(pFile2) : string.Empty;
		// A name that is empty after conversion, for example one that starts with '\0', returns
		// false before any object is created.
		if (pFile == string.Empty)
		{
			return false;
		}

		// A new object is made on every call, even when this number is already shown; the previous
		// object is destroyed only when this one replaces it.
		GameObject obj = CreateMenu(no);
		GameObject body = obj.GetComponent<ADVObjBody>().m_body;

		// 画像を読み込む
		string file = (pFile2 != string.Empty) ? pFile2 : pFile;
		string extension = Path.GetExtension(file);
		// The extension is cut off for the loader, so "bg_common\b01.png" is requested as
		// "bg_common\b01".
		string trueFile = (extension != string.Empty) ? file.Replace(extension, string.Empty) : file;
		bool isCatchLoad = body.GetComponent<ADVLoadRawImageOnly>().RequestLoadRawImage(trueFile, m_main);
		if (!isCatchLoad)
		{
			// When the load is not ready at once, the async loading state is set, and Update holds
			// back a pending flip until loading ends.
			m_main.SetADVState(ADVMain.ADV_STATE.STATE_LOADING_ASYNC, true);
		}

		// 反転
		Vector3 scale = body.transform.localScale;
		// Taking Abs first keeps repeated loads from stacking flips: x = -2 with bHMirr false
		// becomes 2, and with bHMirr true becomes -2.
		body.transform.localScale = new Vector3(Mathf.Abs(scale.x) * (bHMirr ? -1f : 1f), Mathf.Abs(scale.y) * (bVMirr ? -1f : 1f), scale.z);

		ADVScriptAnime tween = body.GetComponent<ADVScriptAnime>();
		if (tween != null)
		{
			tween.ChangeSpriteAddress = (pFile2 != string.Empty) ? pFile2 : null;
		}

		// 最後に読んだ画像のアドレスを保存する
		m_bgNo2Addres[no] = pFile;

		if (bFlip)
		{
			// 前に読んでいた切り替え待ちの画像は破棄
			GameObject prev = null;
			// Only one object per number can wait for a flip, so an earlier unshown load for the
			// same number is dropped.
			if (m_flipNo2Menu.TryGetValue(no, out prev) && prev != null)
			{
				Destroy(prev);
			}
			m_flipNo2Menu[no] = obj;
			// The image stays hidden until Flip enables it.
			body.GetComponent<RawImage>().enabled = false;
		}
		else
		{
			ShowMenu(no, obj);
		}

		// 最後に操作したオブジェクト
		m_main.SetLastWindow(body);

		return true;
	}

	/// <summary>
	/// 画面の切り替え。読み込んだ背景を time(ミリ秒) かけて表示します
	/// </summary>
	/// <param name="time">切り替えにかける時間（ミリ秒）</param>
	/// <param name="pFile">ルール画像（空なら透明度で切り替え）</param>
	public bool Flip(int time, string pFile)
	{
		Init();

		// 前の切り替えは終わらせる
		if (m_main.IsFlipRun())
		{
			// Ending an unfinished flip shows its objects and clears its rule texture and rotation
			// before the new flip is set up.
			FlipEnd();
		}
		if (m_flipNo2Menu.Count == 0)
		{
			// With nothing waiting, the call returns false and leaves every state flag as it was.
			return false;
		}

		// Milliseconds become seconds, so 500 gives 0.5; zero or a negative value gives 0, which
		// Update turns into a rate of 1 and finishes on the next frame.
		m_flipTime = (time > 0) ? time / 1000f : 0f;

		// ルール画像
		m_ruleTex = null;
		pFile = (pFile != null) ? ConvertFileName(pFile) : string.Empty;
		if (Path.GetExtension(pFile) == ".png")
		{
			string sTex = pFile.Replace(".png", string.Empty);
			// The name is stripped down to the texture name, so "Data\bg\effect\wipe01.tig"
			// becomes "bg_effect\wipe01.png" and then "wipe01". A name with no match, or one that
			// is not a png, leaves m_ruleTex null and the flip becomes an alpha fade.
			sTex = sTex.Replace("Data\\bg\\effect", string.Empty).Replace("bg_effect\\", string.Empty);
			for (int i = 0; i < m_transitionSprite.Length; i++)
			{
				if (m_transitionSprite[i] != null && sTex == m_transitionSprite[i].name)
				{
					m_ruleTex = m_transitionSprite[i];
					break;
				}
			}
		}

		foreach (GameObject obj in m_flipNo2Menu.Values)
		{
			RawImage image = obj.GetComponent<ADVObjBody>().m_body.GetComponent<RawImage>();
			image.enabled = true;
			if (m_ruleTex != null)
			{
				// The rule shader starts at 0 with a white color; without a rule texture the image
				// starts fully transparent.
				image.material.SetTexture("_RuleTex", m_ruleTex);
				image.material.SetFloat("_Rule", 0.0f);
				image.color = Color.white;
			}
			else
			{
				image.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			}
		}

		// 読み込みが終わってから切り替えを始める
		m_main.SetADVState(ADVMain.ADV_STATE.STATE_FLIP_START, true);

		return true;
	}

	/// <summary>
	/// 切り替え時の画面回転の設定（次のFlipで使います）
	/// </summary>
	/// <param name="start">始点となる角度</param>
	/// <param name="end">終点となる角度</param>
	/// <param name="loop">繰り返し回数（−１で切り替えの間ずっと）</param>
	public void FlipRot(int start, int end, int loop)
	{
		m_rotStart = start;
		m_rotEnd = end;
		// These values are only stored here; FlipProgress applies them, and FlipEnd or AllReset
		// clears m_rotLoop, so a setting lasts for one flip.
		m_rotLoop = loop;
	}

	/// <summary>
	/// 切り替え中なら、すぐに終わらせます
	/// </summary>
	public void SetNonActiveFlip()
	{
		Init();

		if (m_main.IsFlipRun())
		{
			FlipEnd();
		}
	}

	/// <summary>
	/// 動かしているかどうか
	/// </summary>
	public bool IsRunAnime()
	{
		Init();

		foreach (GameObject obj in AllMenus())
		{
			ADVScriptAnime tween = obj.GetComponent<ADVObjBody>().m_body.GetComponent<ADVScriptAnime>();
			// The result is true only when some object has both of its animation checks true.
			if (tween != null && tween.IsChaeckRunSpriteAnime() && tween.IsVerAnimationRun())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 背景番号で持っているオブジェクトを取得する（切り替え待ちを優先）
	/// 持っていなければ作成して保存
	/// </summary>
	public GameObject GetBGMenu(int no)
	{
		Init();

		GameObject obj = null;
		// An object waiting for a flip wins over the one on screen. A newly created object goes
		// straight into m_bgNo2Menu and keeps its image disabled.
		if (m_flipNo2Menu.TryGetValue(no, out obj) && obj != null)
		{
			return obj;
		}
		if (m_bgNo2Menu.TryGetValue(no, out obj) && obj != null)
		{
			return obj;
		}
		obj = CreateMenu(no);
		m_bgNo2Menu[no] = obj;
		return obj;
	}

	/// <summary>
	/// 読み込みを停止する
	/// </summary>
	public void ControlLoad(bool off)
	{
		Init();

		// The flag is kept so that objects made later by CreateMenu start in the same load state.
		m_isNoLoading = off;
		foreach (GameObject obj in AllMenus())
		{
			ADVLoadRawImageOnly load = obj.GetComponent<ADVObjBody>().m_body.GetComponent<ADVLoadRawImageOnly>();
			if (load != null)
			{
				load.ControlLoad(off);
			}
		}
	}

	/// <summary>
	/// シーン中の情報を初期化する
	/// </summary>
	public void AllReset()
	{
		Init();

		foreach (GameObject obj in AllMenus())
		{
			Destroy(obj);
		}
		m_bgNo2Menu.Clear();
		m_flipNo2Menu.Clear();
		m_bgNo2Addres.Clear();

		// The transition state flags are cleared here, because the objects they referred to have
		// just been destroyed.
		m_rotLoop = 0;
		m_main.SetADVState(ADVMain.ADV_STATE.STATE_FLIP_START, false);
		m_main.SetADVState(ADVMain.ADV_STATE.STATE_FLIP_RUN, false);
		m_main.SetADVState(ADVMain.ADV_STATE.STATE_BG_ANIME_RUN, false);
	}

	// とりあえずメンバ変数も初期化
	public void ReleaseResource()
	{
		AllReset();
		for (int i = 0; i < m_transitionSprite.Length; ++i)
		{
			// After this, Flip finds no rule texture (null entries are skipped) and falls back to
			// alpha fades.
			m_transitionSprite[i] = null;
		}
	}

	void Start()
	{
		Init();
	}

	void Init()
	{
		// Init runs only once; later calls return at once.
		if (m_isInit)
		{
			return;
		}

		m_bgNo2Menu = new Dictionary<int, GameObject>();
		m_flipNo2Menu = new Dictionary<int, GameObject>();
		m_bgNo2Addres = new Dictionary<int, string>();

		m_isInit = true;
	}

	void Update()
	{
		Init();

		// 読み込みが終わったら切り替え開始
		if (m_main.IsADVState(ADVMain.ADV_STATE.STATE_FLIP_START) && !m_main.IsLoadingAsync())
		{
			m_main.SetADVState(ADVMain.ADV_STATE.STATE_FLIP_START, false);
			m_main.SetADVState(ADVMain.ADV_STATE.STATE_FLIP_RUN, true);
			// The clock starts when loading ends, not when Flip was called, so load time does not
			// shorten the transition.
			m_flipTimeStart = Time.time;
		}

		// 切り替え中
		if (m_main.IsADVState(ADVMain.ADV_STATE.STATE_FLIP_RUN))
		{
			// With m_flipTime 0.5 and 0.2 s elapsed, rate is 0.4.
			float rate = (m_flipTime > 0f) ? (Time.time - m_flipTimeStart) / m_flipTime : 1f;
			// Effect skip jumps straight to the finished state.
			if (rate >= 1f || m_main.IsEffectSkip())
			{
				FlipEnd();
			}
			else
			{
				FlipProgress(rate);
			}
		}

		m_main.SetADVState(ADVMain.ADV_STATE.STATE_BG_ANIME_RUN, IsRunAnime());
	}

	/// <summary>
	/// 切り替えの途中経過（rate 0〜1）
	/// </summary>
	void FlipProgress(float rate)
	{
		foreach (GameObject obj in m_flipNo2Menu.Values)
		{
			GameObject body = obj.GetComponent<ADVObjBody>().m_body;
			RawImage image = body.GetComponent<RawImage>();
			if (m_ruleTex != null)
			{
				image.material.SetFloat("_Rule", rate);
			}
			else
			{
				image.color = new Color(1.0f, 1.0f, 1.0f, rate);
			}

			if (m_rotLoop != 0)
			{
				// A negative loop count means one full start-to-end sweep over the whole flip.
				// With start 0, end 360, loop 2 and rate 0.75, t is 1.5, its fraction is 0.5, and
				// the angle is 180 degrees.
				float loop = (m_rotLoop > 0) ? m_rotLoop : 1f;
				float t = rate * loop;
				t -= (int)t;
				body.transform.localRotation = Quaternion.Euler(0f, 0f, m_rotStart + (m_rotEnd - m_rotStart) * t);
			}
		}
	}

	/// <summary>
	/// 切り替えを終わらせ、前の背景を破棄します
	/// </summary>
	void FlipEnd()
	{
		foreach (KeyValuePair<int, GameObject> pair in m_flipNo2Menu)
		{
			GameObject body = pair.Value.GetComponent<ADVObjBody>().m_body;
			RawImage image = body.GetComponent<RawImage>();
			if (m_ruleTex != null)
			{
				// The rule is forced to 1 so an ended or skipped flip shows the whole image, and
				// the rotation goes back to none.
				image.material.SetFloat("_Rule", 1.0f);
			}
			body.transform.localRotation = Quaternion.identity;
			ShowMenu(pair.Key, pair.Value);
		}
		// Clearing the pending set means each Flip needs new BgLoad calls with bFlip set.
		m_flipNo2Menu.Clear();
		m_ruleTex = null;
		m_rotLoop = 0;

		m_main.SetADVState(ADVMain.ADV_STATE.STATE_FLIP_START, false);
		m_main.SetADVState(ADVMain.ADV_STATE.STATE_FLIP_RUN, false);
	}

	/// <summary>
	/// 背景番号の表示を obj に替えます
	/// </summary>
	void ShowMenu(int no, GameObject obj)
	{
		GameObject prev = null;
		// The prev != obj check keeps a re-shown object, such as one from GetBGMenu, from being
		// destroyed.
		if (m_bgNo2Menu.TryGetValue(no, out prev) && prev != null && prev != obj)
		{
			Destroy(prev);
		}
		m_bgNo2Menu[no] = obj;

		RawImage image = obj.GetComponent<ADVObjBody>().m_body.GetComponent<RawImage>();
		image.enabled = true;
		image.color = Color.white;
	}

	/// <summary>
	/// 背景番号のオブジェクトを新しく作成します
	/// </summary>
	GameObject CreateMenu(int no)
	{
		GameObject obj = GameObject.Instantiate(m_baseObject);

		// 作成時に親の子にしておく
		obj.transform.SetParent(transform, false);
		// z is set to -no so that the sorting below can read each child's number back from its
		// position.
		obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, -no);

		// 番号の小さい背景が奥になるように、同じ番号までの後ろに並べる
		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			// Children count here when their number is at most no. Existing numbers 1, 3, 3, 5
			// with a new 3 give index 3, which puts it after both 3s and before 5, so higher
			// numbers are drawn in front.
			if (child != obj.transform && child.localPosition.z >= -no)
			{
				index++;
			}
		}
		obj.transform.SetSiblingIndex(index);

		GameObject body = obj.GetComponent<ADVObjBody>().m_body;
		if (body.GetComponent<RawImage>() != null)
		{
			// New objects stay hidden until ShowMenu or Flip enables them.
			body.GetComponent<RawImage>().enabled = false;
		}
		ADVLoadRawImageOnly loadRawImage = body.GetComponent<ADVLoadRawImageOnly>();
		if (loadRawImage != null)
		{
			loadRawImage.ControlLoad(m_isNoLoading);
		}

		return obj;
	}

	/// <summary>
	/// スクリプトの画像名をリソース名にします
	/// </summary>
	string ConvertFileName(string pFile)
	{
		var nullIndex = pFile.IndexOf('\0');
		if (nullIndex >= 0)
		{
			// Everything from the first NUL character on is dropped.
			pFile = pFile.Remove(nullIndex);
		}
		pFile = pFile.Replace(".tig", ".png");
		pFile = pFile.Replace(".tds", ".png");
		pFile = pFile.Replace("Data\\bg\\common", "bg_common");
		pFile = pFile.Replace("Data\\bg\\effect", "bg_effect");
		// For example, "Data\bg\common\b01.tds" becomes "bg_common\b01.png".
		pFile = pFile.Replace("Data\\bg\\tutorial", "bg_tutorial");
		return pFile;
	}

	List<GameObject> AllMenus()
	{
		// Objects from both dictionaries are collected, skipping destroyed or null entries, so
		// callers can destroy or query them without checking again.
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject obj in m_bgNo2Menu.Values)
		{
			if (obj != null) list.Add(obj);
		}
		foreach (GameObject obj in m_flipNo2Menu.Values)
		{
			if (obj != null) list.Add(obj);
		}
		return list;
	}
}
