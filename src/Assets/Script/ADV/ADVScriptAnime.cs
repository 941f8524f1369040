/*
 * Plays scripted tweens on one UI object, such as moves, rotations, scales, colour fades,
 * sprite-sheet frame changes and a close flag. It also drives eye and mouth sprites through an
 * Animator. Entries are stored by number, and each entry links to a child (firstNo) that starts
 * alongside it and a successor (nextNo) that starts when it ends. Starting an entry puts it in a
 * run list, and Update advances that list by the frame's delta time, splitting time between
 * parallel children and carrying leftover time into successors. Every public entry point calls
 * Init first, which lazily creates the containers and captures the starting transform and colour
 * values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Runtime.InteropServices;

public class ADVScriptAnime : MonoBehaviour
{
	//Matの参照先
	public Material m_transitionMatBG;
	/// <summary>
	/// SetChildColor compares each image's material with this one and the BG material above. When
	/// one matches, the colour is also written into the material's _Color property.
	/// </summary>
	public Material m_transitionMatEffect;
	public int m_defaultLayerNo = -1;

	/// <summary>
	/// Position, rotation and scale tweens each act on their own transform. Init falls back to this
	/// object's transform for any of the three left unassigned.
	/// </summary>
	public Transform m_moveTransform;
	public Transform m_roteTransform;
	public Transform m_scaleTransform;

	/// <summary>
	/// Caps how many linked entry numbers IsAnimeRun and AnimeClear collect while walking
	/// firstNo/nextNo links.
	/// </summary>
	private const byte ANIME_MAX = 50;

	/// <summary>
	/// Plain kinds tween toward an absolute target, _D kinds add a total offset spread linearly
	/// over the duration, and _DA kinds add x·t²/2 with t in seconds.
	/// </summary>
	public enum AnimeKind : byte
	{
		NON = 0,
		ANIME_MOVE,
		ANIME_MOVE_D,
		ANIME_MOVE_DA,
		ANIME_ROT,
		ANIME_ROT_D,
		ANIME_ROT_DA,
		ANIME_SCALE,
		ANIME_SCALE_D,
		ANIME_SCALE_DA,
		ANIME_COLOR,
		ANIME_COLOR_D,
		ANIME_COLOR_DA,
		ANIME_WAIT,
		ANIME_PARTS,
		ANIME_CLOSE,
	}

	/// <summary>
	/// One stored animation step. The meaning of x, y, z and w depends on kind: scale x/y are
	/// percent (divided by 100), colour channels are 0–255 (divided by 255), and z stays unscaled
	/// for scale.
	/// </summary>
	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class AnimeInfo
	{
		public AnimeKind kind;
		public float x;
		public float y;
		public float z;
		public float w;
		/// <summary>
		/// Duration in milliseconds, and every update path divides it by 1000. A value of 0 makes
		/// the step snap to its end in a single slice.
		/// </summary>
		public float time;
		/// <summary>
		/// Non-zero numbers link to other entries: firstNo is started in the same frame as this
		/// entry, and nextNo is started once this entry's time has fully elapsed.
		/// </summary>
		public int firstNo;
		public int nextNo;
		/// <summary>
		/// For ANIME_PARTS, this is the sprite-sheet cell index passed to SetUVTexture.
		/// </summary>
		public int state;
	}

	/// <summary>
	/// Snapshot that ReInit takes of the local position, rotation, scale and image colour.
	/// GetFastValue reads it back.
	/// </summary>
	private struct InitValue
	{
		public Vector3 pos;
		public Quaternion rot;
		public Vector3 scale;
		public Color color;
	}

	/// <summary>
	/// Progress of one entry that is currently playing; AnimeUpdate creates and removes these as
	/// entries start and finish.
	/// </summary>
	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class RunAnime
	{
		public int animeNo;
		/// <summary>
		/// Seconds of this entry already consumed in earlier slices; AnimeUpdate adds runTime to it
		/// after each slice.
		/// </summary>
		public float runElapsedTime;
		public bool  isRunThisFrame;
		/// <summary>
		/// Seconds this entry may consume during the current frame's pass. For a successor this is
		/// the leftover time of its predecessor.
		/// </summary>
		public float runTime;

		public RunAnime(int no)
		{
			animeNo = no;
			runElapsedTime = 0.0f;
			isRunThisFrame = false;
			runTime = 0.0f;
		}
		/// <summary>
		/// Called on every run entry at the start of each AnimeUpdate so the pass loop will process
		/// each entry exactly once per frame.
		/// </summary>
		public void InitEveryFrame(float time)
		{
			this.isRunThisFrame = false;
			this.runTime  = time;
		}
	}

	/// <summary>
	/// Holds the values GetFastValue returns and the end values that ReproductionAnimeLast
	/// accumulates for a chain.
	/// </summary>
	private struct LastValue
	{
		public Vector3 pos;
		public Quaternion rot;
		public Vector3 scale;
		public Color color;
		public int UV;
	}
	private bool m_isInit = false;
	/// <summary>
	/// Time.time when the current start entry began; -1 means nothing is playing, and Update runs
	/// only while this is 0 or more.
	/// </summary>
	private float m_timeStart = -1.0f;
	/// <summary>
	/// Time.time of the previous update; a negative value makes the next AnimeUpdateProcess restart
	/// from zero elapsed time.
	/// </summary>
	private float m_timePrev = -1.0f;
	/// <summary>
	/// Extra seconds added once to the next frame's delta; any negative value means none.
	/// </summary>
	private float m_timePlus = -1.0f;
	/// <summary>
	/// All registered entries keyed by number. Number 0 is treated as "no link" everywhere, so it
	/// can never be reached through firstNo or nextNo.
	/// </summary>
	private Dictionary<int, AnimeInfo> m_animeInfoList;
	/// <summary>
	/// Entries currently playing, in processing order. Children are inserted right after their
	/// parent and successors are appended at the end.
	/// </summary>
	private List<RunAnime>             m_runAnimeList;

	/// <summary>
	/// Root entry of the current playback; 0 stops Update and makes IsVerAnimationRun return false.
	/// </summary>
	private int                        m_startAnimeNo = 0;
	private InitValue                  m_initVal;
	private bool                       m_isRunSpriteAnime = false;

	/// <summary>
	/// Set by an ANIME_CLOSE entry when it completes, and read through GetCloseFlg.
	/// </summary>
	private bool m_isClose = false;

	private LastValue                  m_lastVal;

	/// <summary>
	/// Pixel size of one sprite-sheet cell, computed in SetCut as the sheet size divided by the
	/// cell counts.
	/// </summary>
	private float m_fTW = -1.0f, m_fTH = -1.0f;
	private int   m_iXCnt = 1, m_iYCnt = 1;
	/// <summary>
	/// Index of the sprite-sheet cell last applied by SetUVTexture; -1 until one is applied.
	/// </summary>
	private int   m_curUV = -1;
	private string m_changeSpriteAddress;

	public Animator m_charaAnim;
	public Image m_eye01;
	public Image m_eye02;
	public Image m_mouth01;
	public Image m_mouth02;

	//Anim
	public void AddVerAnimation(AnimeKind aKind, int no, float x, float y, float z, float w, float time, int firstNo = 0, int nextNo = 0, int state = 0)
	{
		// Registers an entry under number no. If the number already exists the call does nothing,
		// so the first definition wins. The first entry added while no start entry is set also
		// begins playback at once.
		Init();

		AnimeInfo animeInfo = null;
		m_animeInfoList.TryGetValue(no, out animeInfo);

		if (animeInfo != null)
		{
			return;
		}
		AnimeInfo item = new AnimeInfo();
		item.kind = aKind;
		item.x = x;
		item.y = y;
		item.z = z;
		item.w = w;
		item.time = time;
		item.firstNo = firstNo;
		item.nextNo = nextNo;
		item.state = state;

		m_animeInfoList.Add(no, item);

		// m_startAnimeNo is 0 after Init and after the clear calls, so this only auto-starts while
		// nothing else has been started.
		if (m_startAnimeNo == 0)
		{
			AddVerAnimationStart(no);
		}
	}

	public bool IsVerAnimationRun(int no)
	{
		Init();

		// Reports false until a start entry is set and its start time is recorded; after that it
		// asks IsAnimeRun about entry no.
		return (0 != this.m_startAnimeNo && 0 <= m_timeStart) ? IsAnimeRun(no) : false;
	}

	public bool IsVerAnimationRun()
	{
		Init();

		return (0 != this.m_startAnimeNo && 0 <= m_timeStart) ? IsAnimeRun(m_startAnimeNo) : false;
	}

	public void AddVerAnimationStart(int no)
	{
		// Does nothing for an unknown number. Otherwise it captures the current transform values
		// and makes no the root, then sets m_timePrev to -1 so the next update restarts elapsed
		// time from zero.
		Init();
		bool isFind = false;
		AnimeInfo animeInfo = null;
		m_animeInfoList.TryGetValue(no, out animeInfo);
		if (animeInfo == null)
		{
			return;
		}
		ReInit();

		m_startAnimeNo = no;
		m_timeStart = Time.time;
		m_timePrev = -1.0f;
		isFind = false;
		// Existing run entries are kept, and no is added only if it is not already running, so an
		// in-progress instance keeps its progress.
		for (int i = 0; i < m_runAnimeList.Count; i++)
		{
			if (m_startAnimeNo == m_runAnimeList[i].animeNo)
			{
				isFind = true;
				break;
			}
		}
		if (isFind == false)
		{
			RunAnime runAnime = new RunAnime(m_startAnimeNo);
			m_runAnimeList.Add(runAnime);
		}
	}

	public void VerAnimationClearRun(int no)
	{
		Init();
		// Setting the root to 0 when it matches makes Update stop calling AnimeUpdateProcess;
		// stored entries and the run list stay as they are.
		RecursionAnimeClear(no, no);
		if (no == m_startAnimeNo)
		{
			m_startAnimeNo = 0;
		}
	}

	public void VerAnimationClear(float x, float y)
	{
		Init();
		// Clears only the root number, which halts per-frame processing without removing entries
		// or run progress.
		m_startAnimeNo = 0;
	}

	void Start()
	{
	}

	public void ReInit()
	{
		Init();
		// Captures the current local position, rotation and scale from the three target
		// transforms. Colour is taken from an Image on this object, else from a RawImage, and is
		// left unchanged if there is neither.
		this.m_initVal.pos = m_moveTransform.localPosition;
		this.m_initVal.rot = m_roteTransform.localRotation;
		this.m_initVal.scale = m_scaleTransform.localScale;
		if (transform.GetComponent<Image>() != null)
		{
			m_initVal.color = transform.GetComponent<Image>().color;
		}
		else if (transform.GetComponent<RawImage>() != null)
		{
			m_initVal.color = transform.GetComponent<RawImage>().color;
		}
	}

	public void InitRunAnimeList()
	{
		// Empties the run list so that nothing keeps playing, while registered entries remain
		// available to start again.
		m_runAnimeList.Clear();
	}

	public bool IsChaeckRunSpriteAnime()
	{
		return m_isRunSpriteAnime;
	}
	public void SetFlgChaeckRunSpriteAnime(bool on)
	{
		m_isRunSpriteAnime = on;
	}

	public void SetCut(int xCnt, int yCnt, float width, float height, int uv = -1)
	{
		Init();
		// A zero count would divide by zero when computing the cell size, so the call returns
		// early and keeps the previous grid.
		if (xCnt == 0 || yCnt == 0)
		{
			return;
		}
		m_iXCnt = xCnt;
		m_iYCnt = yCnt;

		if (this.transform.GetComponent<RawImage>() != null)
		{
			Texture tex = this.transform.GetComponent<RawImage>().texture;
			if (tex != null)
			{
				// A width or height of 0 or less means the whole texture of the RawImage is used,
				// when there is one with a texture.
				if (width <= 0)
				{
					width = tex.width;
				}
				if (height <= 0)
				{
					height = tex.height;
				}
			}
		}
		// For example, a 1024×512 sheet cut 4×2 gives 256×256 cells.
		m_fTW = width  / m_iXCnt;
		m_fTH = height / m_iYCnt;

		// Passing uv applies that cell right away; -1 only sets up the grid.
		if (uv != -1)
		{
			SetUVTexture(uv);
		}
	}

	public string ChangeSpriteAddress
	{
		get { return m_changeSpriteAddress; }
		set { m_changeSpriteAddress = value; }
	}
	/// <summary>
	/// Returns the values captured by the last ReInit, together with the current sprite cell, and
	/// always reports true. It also writes them into m_lastVal.
	/// </summary>
	public bool GetFastValue(out Vector3 pos, out Vector3 scale, out Quaternion rot, out Color col, out int uv)
	{
		m_lastVal.pos.x = m_initVal.pos.x;
		m_lastVal.pos.y = m_initVal.pos.y;
		m_lastVal.pos.z = m_initVal.pos.z;
		m_lastVal.scale.x = m_initVal.scale.x;
		m_lastVal.scale.y = m_initVal.scale.y;
		m_lastVal.scale.z = m_initVal.scale.z;
		m_lastVal.rot.x = m_initVal.rot.x;
		m_lastVal.rot.y = m_initVal.rot.y;
		m_lastVal.rot.z = m_initVal.rot.z;
		m_lastVal.rot.w = m_initVal.rot.w;
		m_lastVal.color.r = m_initVal.color.r;
		m_lastVal.color.g = m_initVal.color.g;
		m_lastVal.color.b = m_initVal.color.b;
		m_lastVal.color.a = m_initVal.color.a;
		m_lastVal.UV = m_curUV;

		pos   = m_lastVal.pos;
		scale = m_lastVal.scale;
		rot   = m_lastVal.rot;
		col   = m_lastVal.color;
		uv    = m_lastVal.UV;

		return true;
	}

	public float GetAnimeElapsedTime()
	{
		// Seconds since the current playback started; AnimeUpdateProcess resets m_timeStart on its
		// restart frame.
		return Time.time - m_timeStart;
	}
	public void SetAnimeElapsedTime(float eTime)
	{
		// The value is added to the delta of the next frame only, which lets a caller jump
		// playback forward; negative values are ignored.
		m_timePlus = eTime;
	}
	public int GetStartAnimeNo()
	{
		return m_startAnimeNo;
	}
	public void GetCutNum(out int xCut, out int yCut)
	{
		xCut = m_iXCnt;
		yCut = m_iYCnt;
	}
	public void GetCutWidthHeight(out float width, out float height)
	{
		width  = m_fTW;
		height = m_fTH;
	}
	public void SetCloseFlg(bool on)
	{
		m_isClose = on;
	}
	public bool GetCloseFlg()
	{
		return m_isClose;
	}
	/// <summary>
	/// Copies entries into the caller's arrays in dictionary key order, stopping at array.Length,
	/// then fills the slots from the key count up to arrayNo.Length with empty entries and number
	/// 0. array must be at least as long as arrayNo for the fill loop.
	/// </summary>
	public void ConvertAnimeDictionaryToArray(ref AnimeInfo[] array, ref int[] arrayNo)
	{
		Init();

		int[] keysArray = new int[this.m_animeInfoList.Keys.Count];
		m_animeInfoList.Keys.CopyTo(keysArray, 0);

		for (int i = 0; i < keysArray.Length && i < array.Length; i++)
		{
			int key = keysArray[i];

			AnimeInfo animeInfo = null;
			m_animeInfoList.TryGetValue(key, out animeInfo);
			if (animeInfo != null)
			{
				array[i] = animeInfo;
			}
			arrayNo[i] = key;
		}
		for (int i = keysArray.Length; i < arrayNo.Length; i++)
		{
			array[i] = new AnimeInfo();
			arrayNo[i] = 0;
		}
	}

	public void AnimeUpdateProcess()
	{
		float time;

		//アニメーションを再生し直し
		if(m_timePrev < 0)
		{
			// Restart frame: 0 seconds elapse, and the start time becomes now. That makes
			// m_timeStart equal m_timePrev below, which IsAnimeRun treats as running.
			time = 0.0f;
			m_timeStart = Time.time;

			AnimeInfo animeInfo = null;
			m_animeInfoList.TryGetValue(m_startAnimeNo, out animeInfo);
			bool isFind = false;
			// Re-adds the root to the run list if it finished or was cleared, so starting the same
			// number again replays it.
			for (int i = 0; i < m_runAnimeList.Count; i++)
			{
				if (m_startAnimeNo == m_runAnimeList[i].animeNo)
				{
					isFind = true;
				}
			}

			if (animeInfo != null && isFind == false)
			{
				RunAnime runAnime = new RunAnime(m_startAnimeNo);
				m_runAnimeList.Add(runAnime);
			}
		}
		else
		{
			// Normal frame, where the delta is the time since the previous update.
			time = Time.time - m_timePrev;
		}
		if(m_timePlus >= 0.0f)
		{
			time += m_timePlus;
			m_timePlus = -1.0f;
		}
		// Recorded after the delta is taken so the next frame measures only its own interval.
		m_timePrev = Time.time;

		AnimeUpdate(time);

	}

	private void RecursionAnimeClear(int animeNo, int delNo)
	{
	}

	private void AnimeClear(int delNo)
	{
		// Walks outward from delNo, breadth first, along firstNo and nextNo links, skipping
		// numbers already collected. It stops at the first empty slot or after ANIME_MAX numbers.
		int[] checkAnimeNo = new int[ANIME_MAX];
		for(int i=0; i<checkAnimeNo.Length; i++)
		{
			checkAnimeNo[i] = 0;
		}
		checkAnimeNo[0] = delNo;

		int nextIndex = 1;
		for(int i=0; i<ANIME_MAX; i++)
		{
			if(checkAnimeNo[i] == 0){break;}

			AnimeInfo animeInfo = null;
			m_animeInfoList.TryGetValue(checkAnimeNo[i], out animeInfo);
			if(animeInfo == null || checkAnimeNo[i] == 0)
			{
				continue;
			}

			int firstNo = animeInfo.firstNo;
			int nextNo = animeInfo.nextNo;
			if(firstNo != 0 && nextIndex < ANIME_MAX)
			{
				int notFind = 0;
				for(notFind=0; notFind<checkAnimeNo.Length; notFind++)
				{
					if(checkAnimeNo[notFind] == firstNo)
					{
						break;
					}
				}
				if (notFind >= checkAnimeNo.Length)
				{
					checkAnimeNo[nextIndex] = firstNo;
					nextIndex++;
				}
			}
			if(nextNo != 0 && nextIndex < ANIME_MAX)
			{
				int notFind = 0;
				for (notFind = 0; notFind < checkAnimeNo.Length; notFind++)
				{
					if (checkAnimeNo[notFind] == nextNo)
					{
						break;
					}
				}
				if (notFind >= checkAnimeNo.Length)
				{
					checkAnimeNo[nextIndex] = nextNo;
					nextIndex++;
				}
			}
		}
	}

	//アニメーションが動いているかを調べる
	private bool RecursionIsAnimeRun(int animeNo, float timeElapsed, int checkNo)
	{
		//アニメ情報の取得
		AnimeInfo animeInfo = null;
		// Searches the link graph from animeNo for checkNo, subtracting the durations in seconds
		// from timeElapsed on the way down. Unknown entries or number 0 end a branch with false.
		m_animeInfoList.TryGetValue(animeNo, out animeInfo);
		if(animeInfo == null || animeNo==0)
		{
			return false;
		}

		//アニメ情報の設定
		float time    = animeInfo.time/1000.0f;
		int   firstNo = animeInfo.firstNo;
		int   nextNo  = animeInfo.nextNo;

		//チェック対象ならば
		if(checkNo == animeNo)
		{
			// The checked entry counts as running while the remaining time has not passed its
			// duration. Example: duration 500 ms and 0.3 s remaining gives 0.3 - 0.5 ≤ 0, so it is
			// running.
			if(0.0f >= (timeElapsed - time))
			{
				return true;
			}
			else
			{
				bool ret = false;
				if(firstNo != 0)
				{
					// Once the checked entry's own time has passed, it is still running if its
					// child is running. Failing that, it is running if its successor is running
					// with the time that is left over.
					ret = RecursionIsAnimeRun(firstNo, timeElapsed, firstNo);
				}
				if(nextNo != 0 && ret == false)
				{
					ret = RecursionIsAnimeRun(nextNo, (timeElapsed - time), nextNo);
				}
				return ret;
			}
		}
		else
		{
			bool ret = false;
			if (firstNo != 0)
			{
				// Off the checked entry, both links receive the elapsed time minus this entry's
				// duration, and the search continues for checkNo.
				ret = RecursionIsAnimeRun(firstNo, timeElapsed - time, checkNo);
			}
			if (nextNo != 0 && ret == false)
			{
				ret = RecursionIsAnimeRun(nextNo, timeElapsed - time, checkNo);
			}
			return ret;
		}
	}

	private bool IsAnimeRun(int checkNo)
	{
		// On the restart frame both timestamps equal the same Time.time, so the animation counts
		// as running before any slice has been consumed.
		if (m_timeStart == m_timePrev)
		{
			return true;
		}

		// Collects checkNo and every number reachable through firstNo/nextNo, up to ANIME_MAX,
		// without duplicates.
		int[] checkAnimeNo = new int[ANIME_MAX];
		for (int i = 0; i < checkAnimeNo.Length; i++)
		{
			checkAnimeNo[i] = 0;
		}
		checkAnimeNo[0] = checkNo;

		int nextIndex = 1;
		for (int i = 0; i < ANIME_MAX; i++)
		{
			if (checkAnimeNo[i] == 0) { break; }

			AnimeInfo animeInfo = null;
			m_animeInfoList.TryGetValue(checkAnimeNo[i], out animeInfo);
			if (animeInfo == null)
			{
				continue;
			}

			int firstNo = animeInfo.firstNo;
			int nextNo = animeInfo.nextNo;
			if (firstNo != 0 && nextIndex < ANIME_MAX)
			{
				int notFind = 0;
				for (notFind = 0; notFind < checkAnimeNo.Length; notFind++)
				{
					if (checkAnimeNo[notFind] == firstNo)
					{
						break;
					}
				}
				if (notFind >= checkAnimeNo.Length)
				{
					checkAnimeNo[nextIndex] = firstNo;
					nextIndex++;
				}
			}
			if (nextNo != 0 && nextIndex < ANIME_MAX)
			{
				int notFind = 0;
				for (notFind = 0; notFind < checkAnimeNo.Length; notFind++)
				{
					if (checkAnimeNo[notFind] == nextNo)
					{
						break;
					}
				}
				if (notFind >= checkAnimeNo.Length)
				{
					checkAnimeNo[nextIndex] = nextNo;
					nextIndex++;
				}
			}
		}

		// The chain counts as running if any collected number still has a run-list entry, so a
		// finished root with a child or successor still playing reports true.
		bool isRun = false;
		for (int i = 0; i < checkAnimeNo.Length; i++)
		{
			if (checkAnimeNo[i] != 0)
			{
				for (int j = 0; j < m_runAnimeList.Count; j++)
				{
					if (m_runAnimeList[j].animeNo == checkAnimeNo[i])
					{
						isRun = true;
						break;
					}
				}
			}
		}
		return isRun;
	}

	private void RecursionAnimeUpdate(int animeNo, float timeElapsed)
	{
		AnimeInfo animeInfo = null;
		// Applies one entry using the total time since it began rather than a per-frame slice. The
		// child is evaluated first with the same elapsed time, then this entry, then the successor
		// with the time left after this entry.
		m_animeInfoList.TryGetValue(animeNo, out animeInfo);
		if(animeInfo == null || animeNo == 0)
		{
			return;
		}

		AnimeKind aKind = animeInfo.kind;
		float x    = animeInfo.x;
		float y    = animeInfo.y;
		float z    = animeInfo.z;
		float w    = animeInfo.w;
		float time = animeInfo.time/1000.0f;
		int firstNo = animeInfo.firstNo;
		int nextNo = animeInfo.nextNo;

		if(firstNo != 0)
		{
			RecursionAnimeUpdate(firstNo, timeElapsed);
		}

		float normTimeElapsed = 0.0f;
		// normTimeElapsed is the fraction of the duration that has passed, clamped to 1; a zero
		// duration counts as complete.
		if(time==0)
		{
			normTimeElapsed = 1.0f;
		}
		else
		{
			normTimeElapsed = timeElapsed/time;
			if(normTimeElapsed >= 1.0f)
			{
				normTimeElapsed = 1.0f;
			}
		}

		Vector3 tmpPos = Vector3.zero;
		Quaternion tmpRot = Quaternion.identity;
		Quaternion tmpQuat = Quaternion.identity;
		Color tmpColor = Color.clear;

		// dTime is the elapsed time capped at the duration, which the _DA kinds square.
		float dTime = time >= timeElapsed ? timeElapsed : time;

		if(transform.GetComponent<Image>() != null)
		{
			tmpColor = transform.GetComponent<Image>().color;
		}
		else if(transform.GetComponent<RawImage>() != null)
		{
			tmpColor = transform.GetComponent<RawImage>().color;
		}

		switch(aKind)
		{
		case AnimeKind.ANIME_MOVE:
			tmpPos.x = m_moveTransform.localPosition.x + (x - m_moveTransform.localPosition.x) * normTimeElapsed;
			tmpPos.y = m_moveTransform.localPosition.y + (y - m_moveTransform.localPosition.y) * normTimeElapsed;
			tmpPos.z = m_moveTransform.localPosition.z + (z - m_moveTransform.localPosition.z) * normTimeElapsed;
			m_moveTransform.localPosition = tmpPos;
			break;
		case AnimeKind.ANIME_MOVE_D:
			tmpPos.x = m_moveTransform.localPosition.x + x*normTimeElapsed;
			tmpPos.y = m_moveTransform.localPosition.y + y*normTimeElapsed;
			tmpPos.z = m_moveTransform.localPosition.z + z*normTimeElapsed;
			m_moveTransform.localPosition = tmpPos;
			break;
		case AnimeKind.ANIME_MOVE_DA:
			tmpPos.x = m_moveTransform.localPosition.x + x*dTime*dTime/2.0f;
			tmpPos.y = m_moveTransform.localPosition.y + y*dTime*dTime/2.0f;
			tmpPos.z = m_moveTransform.localPosition.z + z*dTime*dTime/2.0f;
			m_moveTransform.localPosition = tmpPos;
			break;
		case AnimeKind.ANIME_ROT:
			tmpQuat = Quaternion.Euler(x,y,z);
			tmpRot.x = transform.localRotation.x + (tmpQuat.x - transform.localRotation.x) * normTimeElapsed;
			tmpRot.y = transform.localRotation.y + (tmpQuat.y - transform.localRotation.y) * normTimeElapsed;
			tmpRot.z = transform.localRotation.z + (tmpQuat.z - transform.localRotation.z) * normTimeElapsed;
			tmpRot.w = transform.localRotation.w + (tmpQuat.w - transform.localRotation.w) * normTimeElapsed;
			transform.localRotation = tmpRot;
			break;
		case AnimeKind.ANIME_ROT_D:
			tmpQuat = Quaternion.Euler(x*normTimeElapsed, y*normTimeElapsed, z*normTimeElapsed);
			tmpRot = transform.localRotation;
			tmpRot *= tmpQuat;
			transform.localRotation = tmpRot;
			break;
		case AnimeKind.ANIME_ROT_DA:
			tmpQuat = Quaternion.Euler(x*dTime*dTime/2.0f, y*dTime*dTime/2.0f, z*dTime*dTime/2.0f);
			tmpRot = transform.localRotation;
			tmpRot *= tmpQuat;
			transform.localRotation = tmpRot;
			break;
		case AnimeKind.ANIME_SCALE:
			tmpPos.x = transform.localScale.x + (x/100.0f - transform.localScale.x) * normTimeElapsed;
			tmpPos.y = transform.localScale.y + (y/100.0f - transform.localScale.y) * normTimeElapsed;
			tmpPos.z = transform.localScale.z + (z        - transform.localScale.z) * normTimeElapsed;
			transform.localScale = tmpPos;
			break;
		case AnimeKind.ANIME_SCALE_D:
			tmpPos.x = transform.localScale.x + (x/100.0f) * normTimeElapsed;
			tmpPos.y = transform.localScale.y + (y/100.0f) * normTimeElapsed;
			tmpPos.z = transform.localScale.z + (z)        * normTimeElapsed;
			transform.localScale = tmpPos;
			break;
		case AnimeKind.ANIME_SCALE_DA:
			tmpPos.x = transform.localScale.x + (x/100.0f) * dTime*dTime/2.0f;
			tmpPos.y = transform.localScale.y + (y/100.0f) * dTime*dTime/2.0f;
			tmpPos.z = transform.localScale.z + (z)        * dTime*dTime/2.0f;
			transform.localScale = tmpPos;
			break;
		case AnimeKind.ANIME_COLOR:
			if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
			{
				float col_r = x/255.0f;
				float col_g = y/255.0f;
				float col_b = z/255.0f;
				float col_a = w/255.0f;

				tmpColor.r = tmpColor.r + (col_r - tmpColor.r) * normTimeElapsed;
				tmpColor.g = tmpColor.g + (col_g - tmpColor.g) * normTimeElapsed;
				tmpColor.b = tmpColor.b + (col_b - tmpColor.b) * normTimeElapsed;
				tmpColor.a = tmpColor.a + (col_a - tmpColor.a) * normTimeElapsed;

				SetChildColor(transform, tmpColor);
			}
			break;
		case AnimeKind.ANIME_COLOR_D:
			if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
			{
				float col_r = x/255.0f;
				float col_g = y/255.0f;
				float col_b = z/255.0f;
				float col_a = w/255.0f;

				tmpColor.r = tmpColor.r + col_r * normTimeElapsed;
				tmpColor.g = tmpColor.g + col_g * normTimeElapsed;
				tmpColor.b = tmpColor.b + col_b * normTimeElapsed;
				tmpColor.a = tmpColor.a + col_a * normTimeElapsed;

				SetChildColor(transform, tmpColor);
			}
			break;
		case AnimeKind.ANIME_COLOR_DA:
			if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
			{
				float col_r = x/255.0f;
				float col_g = y/255.0f;
				float col_b = z/255.0f;
				float col_a = w/255.0f;

				tmpColor.r = tmpColor.r + col_r * dTime*dTime/2.0f;
				tmpColor.g = tmpColor.g + col_g * dTime*dTime/2.0f;
				tmpColor.b = tmpColor.b + col_b * dTime*dTime/2.0f;
				tmpColor.a = tmpColor.a + col_a * dTime*dTime/2.0f;

				SetChildColor(transform, tmpColor);
			}
			break;
		case AnimeKind.ANIME_PARTS:
			if(timeElapsed >= time)
			{
				SetUVTexture(animeInfo.state);
			}
			break;
		case AnimeKind.ANIME_WAIT:
			break;
		case AnimeKind.ANIME_CLOSE:
			if(timeElapsed >= time)
			{
				m_isClose = true;
			}
			break;
		}

		// The successor runs only once this entry's duration has fully passed, and it receives the
		// overflow. For example, 1.2 s elapsed on a 1 s entry gives 0.2 s.
		float nextTimeElapsed = timeElapsed - time;
		if(nextTimeElapsed >= 0 && nextNo != 0)
		{
			RecursionAnimeUpdate(nextNo, nextTimeElapsed);
		}
	}

	private void AnimeUpdate(float timeElapsed)
	{
		// Hands each running entry the whole frame delta as its budget and marks it as not yet
		// processed.
		for (int i = 0; i < m_runAnimeList.Count; i++)
		{
			m_runAnimeList[i].InitEveryFrame(timeElapsed);
		}
		// Each pass processes the first unprocessed entry and may insert or append more. Passes
		// repeat until every entry, including those added in this frame, has consumed its slice.
		while (true)
		{
			bool isUpdate = false;
			int i = 0;
			for (i = 0; i < m_runAnimeList.Count; i++)
			{
				if (m_runAnimeList[i].isRunThisFrame == false)
				{
					break;
				}
			}
			if (i < m_runAnimeList.Count)
			{
				AnimeInfo animeInfo = null;
				m_animeInfoList.TryGetValue(m_runAnimeList[i].animeNo, out animeInfo);
				// Entries whose number is gone or 0 are dropped, and the scan restarts.
				if (animeInfo == null || m_runAnimeList[i].animeNo == 0)
				{
					m_runAnimeList.RemoveAt(i);
					continue;
				}

				AnimeKind aKind = animeInfo.kind;
				float x = animeInfo.x;
				float y = animeInfo.y;
				float z = animeInfo.z;
				float w = animeInfo.w;
				float time = animeInfo.time / 1000.0f;
				int firstNo = animeInfo.firstNo;
				int nextNo = animeInfo.nextNo;

				// The child is inserted right after its parent with the parent's budget, so it
				// plays in parallel and is processed next in this frame.
				if (firstNo != 0)
				{
					bool isFind = false;
					for (int j = 0; j < m_runAnimeList.Count; j++)
					{
						if (m_runAnimeList[j].animeNo == firstNo)
						{
							isFind = true;
							break;
						}
					}
					if (isFind == false)
					{
						RunAnime runAnime = new RunAnime(firstNo);
						runAnime.InitEveryFrame(m_runAnimeList[i].runTime);
						m_runAnimeList.Insert((i+1), runAnime);
					}
				}

				float normTimeElapsed = 0.0f;
				bool isRunEnd = false;
				// rate is the fraction already consumed before this slice; it is forced to 0 for a
				// zero duration so the absolute kinds snap straight to their target.
				float rate = m_runAnimeList[i].runElapsedTime / time;
				if (time == 0)
				{
					normTimeElapsed = 1.0f;
					isRunEnd = true;
					rate = 0.0f;
				}
				else if((m_runAnimeList[i].runTime + m_runAnimeList[i].runElapsedTime) >= time)
				{
					// The final slice uses only what remains of the duration. Over the whole run
					// the slices sum to exactly 1, so the _D offsets total x. Example: time 1 s,
					// with 0.9 s consumed, gives 0.1.
					normTimeElapsed = 1.0f - m_runAnimeList[i].runElapsedTime / time;
					isRunEnd = true;
				}
				else
				{
					// A mid-run slice is the budget as a fraction of the duration. Example: a 0.25
					// s budget on a 1 s entry gives 0.25.
					normTimeElapsed = m_runAnimeList[i].runTime/time;
				}

				Vector3 tmpPos = Vector3.zero;
				Quaternion tmpRot = Quaternion.identity;
				Quaternion tmpQuat = Quaternion.identity;
				Color tmpColor = Color.clear;

				// s and e bound this slice within the duration, and e²−s² summed over all slices
				// equals time². As a result the _DA kinds add x·time²/2 in total. For example,
				// x=100 over 2 s adds 200.
				float s = m_runAnimeList[i].runElapsedTime;
				float e = m_runAnimeList[i].runElapsedTime + m_runAnimeList[i].runTime > time ? time : m_runAnimeList[i].runElapsedTime + m_runAnimeList[i].runTime;
				float dTime = e * e - s * s;

				if (transform.GetComponent<Image>() != null)
				{
					tmpColor = transform.GetComponent<Image>().color;
				}
				else if (transform.GetComponent<RawImage>() != null)
				{
					tmpColor = transform.GetComponent<RawImage>().color;
				}

				switch (aKind)
				{
					case AnimeKind.ANIME_MOVE:
						// Moves a share of the remaining distance equal to the slice divided by
						// the remaining time. Example: time 1 s, rate 0.5, slice 0.25 gives
						// 0.25/0.5, so half of the rest, which lands at 75% of the full path; the
						// last slice uses factor 1 and reaches the target exactly.
						tmpPos.x = m_moveTransform.localPosition.x + (x - m_moveTransform.localPosition.x) / (1.0f - rate) * normTimeElapsed;
						tmpPos.y = m_moveTransform.localPosition.y + (y - m_moveTransform.localPosition.y) / (1.0f - rate) * normTimeElapsed;
						tmpPos.z = m_moveTransform.localPosition.z + (z - m_moveTransform.localPosition.z) / (1.0f - rate) * normTimeElapsed;
						m_moveTransform.localPosition = tmpPos;
						break;
					case AnimeKind.ANIME_MOVE_D:
						tmpPos.x = m_moveTransform.localPosition.x + x * normTimeElapsed;
						tmpPos.y = m_moveTransform.localPosition.y + y * normTimeElapsed;
						tmpPos.z = m_moveTransform.localPosition.z + z * normTimeElapsed;
						m_moveTransform.localPosition = tmpPos;
						break;
					case AnimeKind.ANIME_MOVE_DA:
						tmpPos.x = m_moveTransform.localPosition.x + x * dTime / 2.0f;
						tmpPos.y = m_moveTransform.localPosition.y + y * dTime / 2.0f;
						tmpPos.z = m_moveTransform.localPosition.z + z * dTime / 2.0f;
						m_moveTransform.localPosition = tmpPos;
						break;
					case AnimeKind.ANIME_ROT:
						tmpQuat = Quaternion.Euler(x, y, z);
						// Interpolates the four quaternion components separately toward the Euler
						// target, using the same remaining-share factor as the move case.
						tmpRot.x = m_roteTransform.localRotation.x + (tmpQuat.x - m_roteTransform.localRotation.x) / (1.0f - rate) * normTimeElapsed;
						tmpRot.y = m_roteTransform.localRotation.y + (tmpQuat.y - m_roteTransform.localRotation.y) / (1.0f - rate) * normTimeElapsed;
						tmpRot.z = m_roteTransform.localRotation.z + (tmpQuat.z - m_roteTransform.localRotation.z) / (1.0f - rate) * normTimeElapsed;
						tmpRot.w = m_roteTransform.localRotation.w + (tmpQuat.w - m_roteTransform.localRotation.w) / (1.0f - rate) * normTimeElapsed;
						m_roteTransform.localRotation = tmpRot;
						break;
					case AnimeKind.ANIME_ROT_D:
						tmpQuat = Quaternion.Euler(x * normTimeElapsed, y * normTimeElapsed, z * normTimeElapsed);
						tmpRot = m_roteTransform.localRotation;
						tmpRot *= tmpQuat;
						m_roteTransform.localRotation = tmpRot;
						break;
					case AnimeKind.ANIME_ROT_DA:
						tmpQuat = Quaternion.Euler(x * dTime / 2.0f, y * dTime / 2.0f, z * dTime / 2.0f);
						tmpRot = m_roteTransform.localRotation;
						tmpRot *= tmpQuat;
						m_roteTransform.localRotation = tmpRot;
						break;
					case AnimeKind.ANIME_SCALE:
						// The x and y targets are percentages, so 50 means a scale of 0.5, while z
						// is used as given.
						tmpPos.x = m_scaleTransform.localScale.x + (x / 100.0f - m_scaleTransform.localScale.x) / (1.0f - rate) * normTimeElapsed;
						tmpPos.y = m_scaleTransform.localScale.y + (y / 100.0f - m_scaleTransform.localScale.y) / (1.0f - rate) * normTimeElapsed;
						tmpPos.z = m_scaleTransform.localScale.z + (z - m_scaleTransform.localScale.z) / (1.0f - rate) * normTimeElapsed;
						m_scaleTransform.localScale = tmpPos;
						break;
					case AnimeKind.ANIME_SCALE_D:
						tmpPos.x = m_scaleTransform.localScale.x + (x / 100.0f) * normTimeElapsed;
						tmpPos.y = m_scaleTransform.localScale.y + (y / 100.0f) * normTimeElapsed;
						tmpPos.z = m_scaleTransform.localScale.z + (z) * normTimeElapsed;
						m_scaleTransform.localScale = tmpPos;
						break;
					case AnimeKind.ANIME_SCALE_DA:
						tmpPos.x = m_scaleTransform.localScale.x + (x / 100.0f) * dTime / 2.0f;
						tmpPos.y = m_scaleTransform.localScale.y + (y / 100.0f) * dTime / 2.0f;
						tmpPos.z = m_scaleTransform.localScale.z + (z) * dTime / 2.0f;
						m_scaleTransform.localScale = tmpPos;
						break;
					case AnimeKind.ANIME_COLOR:
						if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
						{
							// The target channels are 0–255 values, and the result is pushed to
							// this object and all of its descendants.
							float col_r = x / 255.0f;
							float col_g = y / 255.0f;
							float col_b = z / 255.0f;
							float col_a = w / 255.0f;

							tmpColor.r = tmpColor.r + (col_r - tmpColor.r) / (1.0f - rate)* normTimeElapsed;
							tmpColor.g = tmpColor.g + (col_g - tmpColor.g) / (1.0f - rate)* normTimeElapsed;
							tmpColor.b = tmpColor.b + (col_b - tmpColor.b) / (1.0f - rate)* normTimeElapsed;
							tmpColor.a = tmpColor.a + (col_a - tmpColor.a) / (1.0f - rate)* normTimeElapsed;

							SetChildColor(transform, tmpColor);
						}
						break;
					case AnimeKind.ANIME_COLOR_D:
						if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
						{
							float col_r = (x / 255.0f);
							float col_g = (y / 255.0f);
							float col_b = (z / 255.0f);
							float col_a = (w / 255.0f);

							tmpColor.r = tmpColor.r + col_r * normTimeElapsed;
							tmpColor.g = tmpColor.g + col_g * normTimeElapsed;
							tmpColor.b = tmpColor.b + col_b * normTimeElapsed;
							tmpColor.a = tmpColor.a + col_a * normTimeElapsed;

							SetChildColor(transform, tmpColor);
						}
						break;
					case AnimeKind.ANIME_COLOR_DA:
						if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
						{
							float col_r = (x / 255.0f);
							float col_g = (y / 255.0f);
							float col_b = (z / 255.0f);
							float col_a = (w / 255.0f);

							tmpColor.r = tmpColor.r + col_r * dTime / 2.0f;
							tmpColor.g = tmpColor.g + col_g * dTime / 2.0f;
							tmpColor.b = tmpColor.b + col_b * dTime / 2.0f;
							tmpColor.a = tmpColor.a + col_a * dTime / 2.0f;

							SetChildColor(transform, tmpColor);
						}
						break;
					case AnimeKind.ANIME_PARTS:
						// normTimeElapsed reaches 1 only when the duration is 0 or the whole
						// duration falls within the entry's first slice; only then is the cell in
						// state applied.
						if (1.0f <= normTimeElapsed)
						{
							SetUVTexture(animeInfo.state);
						}
						break;
					case AnimeKind.ANIME_WAIT:
						break;
					case AnimeKind.ANIME_CLOSE:
						if (1.0f <= normTimeElapsed)
						{
							m_isClose = true;
						}
						break;
				}

				m_runAnimeList[i].isRunThisFrame = true;
				// The full budget is added even on the final slice, so for a finishing entry
				// runElapsedTime can exceed time; the excess becomes the successor's budget below.
				m_runAnimeList[i].runElapsedTime += m_runAnimeList[i].runTime;
				isUpdate = true;

				// A successor is started only if it is not already running. It is appended at the
				// end with the leftover time, so a later pass in this same frame plays it.
				if (nextNo != 0 && isRunEnd == true)
				{
					bool isFind = false;
					for (int j = 0; j < m_runAnimeList.Count; j++)
					{
						if (m_runAnimeList[j].animeNo == nextNo)
						{
							isFind = true;
							break;
						}
					}
					if (isFind == false)
					{
						RunAnime runAnime = new RunAnime(nextNo);
						// Example: time 1 s, 0.9 s consumed and a 0.3 s budget give runElapsedTime
						// 1.2, so the successor starts with 0.2 s.
						float overTime = m_runAnimeList[i].runElapsedTime - time;

						runAnime.InitEveryFrame(overTime < 0 ? 0 : overTime);
						m_runAnimeList.Add(runAnime);
					}
				}
				if (isRunEnd == true)
				{
					// The finished entry is removed after its successor is queued. Later entries
					// shift down one place, and the next pass rescans from the start.
					m_runAnimeList.RemoveAt(i);
				}
			}

			// No unprocessed entry was found, so every run entry has had its slice this frame.
			if (isUpdate == false)
			{
				break;
			}
		}
		System.GC.Collect();
	}

	private void ReproductionAnimeLast(int animeNo)
	{
		// Folds a chain's end values into m_lastVal without touching the object, visiting the
		// child first, then this entry, then the successor.
		AnimeInfo animeInfo = null;
		m_animeInfoList.TryGetValue(animeNo, out animeInfo);
		if(animeInfo == null || animeNo == 0)
		{
			return;
		}

		AnimeKind aKind = animeInfo.kind;
		float x    = animeInfo.x;
		float y    = animeInfo.y;
		float z    = animeInfo.z;
		float w    = animeInfo.w;
		float time = animeInfo.time;
		int firstNo = animeInfo.firstNo;
		int nextNo = animeInfo.nextNo;

		if(firstNo != 0)
		{
			ReproductionAnimeLast(firstNo);
		}

		Vector3 tmpPos = Vector3.zero;
		Quaternion  tmpRot  = Quaternion.identity;
		Quaternion  tmpQuat = Quaternion.identity;
		Color  tmpColor = Color.clear;

		// The colour kinds start from the accumulated colour, not from the colour of the live
		// image.
		tmpColor = m_lastVal.color;

		switch(aKind)
		{
		case AnimeKind.ANIME_MOVE:
			tmpPos.x = m_lastVal.pos.x + (x - m_lastVal.pos.x);
			tmpPos.y = m_lastVal.pos.y + (y - m_lastVal.pos.y);
			tmpPos.z = m_lastVal.pos.z + (z - m_lastVal.pos.z);
			m_lastVal.pos = tmpPos;
			break;
		case AnimeKind.ANIME_MOVE_D:
			tmpPos.x = m_lastVal.pos.x + x;
			tmpPos.y = m_lastVal.pos.y + y;
			tmpPos.z = m_lastVal.pos.z + z;
			m_lastVal.pos = tmpPos;
			break;
		case AnimeKind.ANIME_MOVE_DA:
			tmpPos.x = m_lastVal.pos.x + x*time*time/2.0f;
			tmpPos.y = m_lastVal.pos.y + y*time*time/2.0f;
			tmpPos.z = m_lastVal.pos.z + z*time*time/2.0f;
			m_lastVal.pos = tmpPos;
			break;
		case AnimeKind.ANIME_ROT:
			tmpQuat = Quaternion.Euler(x,y,z);
			tmpRot.x = m_lastVal.rot.x + (tmpQuat.x - m_lastVal.rot.x);
			tmpRot.y = m_lastVal.rot.y + (tmpQuat.y - m_lastVal.rot.y);
			tmpRot.z = m_lastVal.rot.z + (tmpQuat.z - m_lastVal.rot.z);
			tmpRot.w = m_lastVal.rot.w + (tmpQuat.w - m_lastVal.rot.w);
			m_lastVal.rot = tmpRot;
			break;
		case AnimeKind.ANIME_ROT_D:
			tmpQuat = Quaternion.Euler(x,y,z);
			tmpRot = m_lastVal.rot;
			tmpRot *= tmpQuat;
			m_lastVal.rot = tmpRot;
			break;
		case AnimeKind.ANIME_ROT_DA:
			tmpQuat = Quaternion.Euler(x*time*time/2.0f, y*time*time/2.0f, z*time*time/2.0f);
			tmpRot = m_lastVal.rot;
			tmpRot *= tmpQuat;
			m_lastVal.rot = tmpRot;
			break;
		case AnimeKind.ANIME_SCALE:
			tmpPos.x = m_lastVal.scale.x + (x/100.0f - m_lastVal.scale.x);
			tmpPos.y = m_lastVal.scale.y + (y/100.0f - m_lastVal.scale.y);
			tmpPos.z = m_lastVal.scale.z + (z        - m_lastVal.scale.z);
			m_lastVal.scale = tmpPos;
			break;
		case AnimeKind.ANIME_SCALE_D:
			tmpPos.x = m_lastVal.scale.x + (x/100.0f);
			tmpPos.y = m_lastVal.scale.y + (y/100.0f);
			tmpPos.z = m_lastVal.scale.z + (z);
			m_lastVal.scale = tmpPos;
			break;
		case AnimeKind.ANIME_SCALE_DA:
			tmpPos.x = m_lastVal.scale.x + (x/100.0f) * time*time/2.0f;
			tmpPos.y = m_lastVal.scale.y + (y/100.0f) * time*time/2.0f;
			tmpPos.z = m_lastVal.scale.z + (z)        * time*time/2.0f;
			m_lastVal.scale = tmpPos;
			break;
		case AnimeKind.ANIME_COLOR:
			if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
			{
				float col_r = x / 255.0f;
				float col_g = y / 255.0f;
				float col_b = z / 255.0f;
				float col_a = w / 255.0f;

				tmpColor.r = tmpColor.r + (col_r - tmpColor.r);
				tmpColor.g = tmpColor.g + (col_g - tmpColor.g);
				tmpColor.b = tmpColor.b + (col_b - tmpColor.b);
				tmpColor.a = tmpColor.a + (col_a - tmpColor.a);

				m_lastVal.color = tmpColor;
			}
			break;
		case AnimeKind.ANIME_COLOR_D:
			if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
			{
				float col_r = x / 255.0f;
				float col_g = y / 255.0f;
				float col_b = z / 255.0f;
				float col_a = w / 255.0f;

				tmpColor.r = tmpColor.r + col_r;
				tmpColor.g = tmpColor.g + col_g;
				tmpColor.b = tmpColor.b + col_b;
				tmpColor.a = tmpColor.a + col_a;

				m_lastVal.color = tmpColor;
			}
			break;
		case AnimeKind.ANIME_COLOR_DA:
			if (transform.GetComponent<Image>() != null || transform.GetComponent<RawImage>() != null)
			{
				float col_r = x / 255.0f;
				float col_g = y / 255.0f;
				float col_b = z / 255.0f;
				float col_a = w / 255.0f;

				tmpColor.r = tmpColor.r + col_r * time*time/2.0f;
				tmpColor.g = tmpColor.g + col_g * time*time/2.0f;
				tmpColor.b = tmpColor.b + col_b * time*time/2.0f;
				tmpColor.a = tmpColor.a + col_a * time*time/2.0f;

				m_lastVal.color = tmpColor;
			}
			break;
		case AnimeKind.ANIME_PARTS:
			m_lastVal.UV = animeInfo.state;
			break;
		case AnimeKind.ANIME_WAIT:
			break;
		case AnimeKind.ANIME_CLOSE:
			break;
		}

		// The successor is folded after this entry, so an absolute kind later in the chain
		// overrides the earlier offsets.
		if(nextNo != 0)
		{
			ReproductionAnimeLast(nextNo);
		}
	}

	private void SetChildColor(Transform trans, Color col)
	{
		// Applies the colour to the Image and the RawImage on this transform, if present, and then
		// recurses into every child.
		Image image = trans.GetComponent<Image>();
		if (image != null)
		{
			image.color = col;
			// Only the two transition materials have their _Color set; any other material is left
			// untouched.
			if(image.material == m_transitionMatBG || image.material == m_transitionMatEffect)
			{
				image.material.SetColor("_Color", col);
			}
		}

		RawImage rImage = trans.GetComponent<RawImage>();
		if (rImage != null)
		{
			rImage.color = col;
			if(rImage.material == m_transitionMatBG || rImage.material == m_transitionMatEffect)
			{
				rImage.material.SetColor("_Color", col);
			}
		}

		for (int i=0; i<trans.childCount; i++)
		{
			SetChildColor(trans.GetChild(i), col);
		}
	}

	private void SetUVTexture(int uv)
	{
		// The counts start at 1 and SetCut rejects zeros, so both being 0 happens only if they are
		// changed elsewhere.
		if(m_iXCnt == 0 && m_iYCnt == 0)
		{
			return;
		}

		RawImage rImage = transform.GetComponent<RawImage>();
		if (rImage == null)
		{
			return;
		}

		// Cells are numbered row by row from the top, but UV y grows upward, so the row is
		// flipped. Example: a 4×2 grid with uv 5 gives column 1 and row 2−1−1 = 0, the bottom row.
		int cnt = uv % m_iXCnt;
		int cnty = m_iYCnt-1 - (uv / m_iXCnt);

		Rect rect = rImage.uvRect;
		// Converts the cell's pixel bounds to the 0–1 UV range. With 256 px cells on a 1024×512
		// sheet, column 1 spans 0.25–0.5 and row 0 spans 0–0.5.
		rect.xMin = (cnt * m_fTW) / rImage.texture.width;
		rect.xMax = ((cnt+1) * m_fTW) / rImage.texture.width;
		rect.yMin = (cnty * m_fTH) / rImage.texture.height;
		rect.yMax = ((cnty + 1) * m_fTH) / rImage.texture.height;
		rImage.uvRect = rect;
		// Resizes the RawImage to match the pixel size of the selected region.
		rImage.SetNativeSize();

		m_curUV = uv;
	}

	private void Init()
	{
		// Runs once per component; later calls return at once. Update can only reach
		// AnimeUpdateProcess after a public call has set a start number, and every such call runs
		// Init first, so the lists exist.
		if (m_isInit == true)
		{
			return;
		}
		m_isInit = true;

		if (m_animeInfoList == null)
		{
			m_animeInfoList = new Dictionary<int, AnimeInfo>();
		}
		if (m_runAnimeList == null)
		{
			m_runAnimeList = new List<RunAnime>();
		}
		// Starts with nothing playing and no time offsets pending.
		m_startAnimeNo = 0;
		m_timeStart = -1.0f;
		m_timePrev = -1.0f;
		m_timePlus = -1.0f;

		if(m_moveTransform == null){m_moveTransform = this.transform;}
		if(m_roteTransform == null){m_roteTransform = this.transform;}
		if(m_scaleTransform == null){m_scaleTransform = this.transform;}

		// Takes the first snapshot of the transform and colour only after the target transforms
		// have been defaulted, because ReInit reads all three.
		ReInit();
	}

	void Update()
	{
		// Advances playback only while a root entry is set and a start time has been recorded.
		if (0 != m_startAnimeNo && 0 <= m_timeStart)
		{
			AnimeUpdateProcess();
		}
	}

	public void SetEye(Sprite eye01, Sprite eye02, ADVCharaControl.CHARA_IMAGE_DEF def)
	{
		// Both eye images are required; if either is missing the call does nothing. Size and
		// placement come from the first parts_draw entry.
		if (m_eye01 != null && m_eye02 != null)
		{
			this.m_eye01.sprite = eye01;
			this.m_eye02.sprite = eye02;

			this.m_eye01.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(def.parts_draw[0].width, def.parts_draw[0].height);

			// The draw y is negated and shifted, and half the part size is added, so the value
			// stored is the centre of the part. Example: drawx 1000, drawy 200 and size 100×50
			// give (90, 315).
			Vector3 pos = new Vector3(def.parts_draw[0].drawx, -def.parts_draw[0].drawy);
			pos.x -= 960.0f;
			pos.y += 540.0f;
			pos.x += def.parts_draw[0].width/2;
			pos.y -= def.parts_draw[0].height/2;

			this.m_eye02.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(def.parts_draw[0].width, def.parts_draw[0].height);
			this.m_eye01.transform.GetComponent<RectTransform>().transform.localPosition = pos;
			this.m_eye02.transform.GetComponent<RectTransform>().transform.localPosition = pos;
		}
	}
	public void EyeBlink()
	{
		if (m_charaAnim != null)
		{
			StartCoroutine(Blink());
		}
	}
	public IEnumerator Blink()
	{
		// Waits for the current state on layer 0 to finish at least one cycle, so the trigger is
		// not fired in the middle of a clip.
		while (m_charaAnim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
		{
			yield return null;
		}

		// Fires the trigger, then waits until the Blink state is active and has finished one cycle
		// before the coroutine ends.
		m_charaAnim.SetTrigger("Blink");

		while (m_charaAnim.GetCurrentAnimatorStateInfo(0).IsName("Blink") == false)
		{
			yield return null;
		}

		while (m_charaAnim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
		{
			yield return null;
		}
	}

	public void SetMouth(Sprite mouth01, Sprite mouth02, ADVCharaControl.CHARA_IMAGE_DEF def)
	{
		if (m_mouth01 != null && m_mouth02 != null)
		{
			this.m_mouth01.sprite = mouth01;
			this.m_mouth02.sprite = mouth02;

			// Both mouth images get the size of the first parts_draw entry; if either image is
			// unassigned nothing changes.
			this.m_mouth01.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(def.parts_draw[0].width, def.parts_draw[0].height);
			this.m_mouth02.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(def.parts_draw[0].width, def.parts_draw[0].height);

			// Uses the same centre-placement arithmetic as SetEye, so both eye and mouth parts
			// line up from the same data.
			Vector3 pos = new Vector3(def.parts_draw[0].drawx, -def.parts_draw[0].drawy);
			pos.x -= 960.0f;
			pos.y += 540.0f;
			pos.x += def.parts_draw[0].width/2;
			pos.y -= def.parts_draw[0].height/2;

			this.m_mouth01.transform.GetComponent<RectTransform>().transform.localPosition = pos;
			this.m_mouth02.transform.GetComponent<RectTransform>().transform.localPosition = pos;
		}
	}
	public void MouthTalk()
	{
		if (m_charaAnim != null)
		{
			StartCoroutine(Talk());
		}
	}
	public IEnumerator Talk()
	{
		// Follows the same pattern as Blink with the Talk trigger and state: it waits for the
		// current clip to end, fires the trigger, then waits for Talk to play through once.
		while (m_charaAnim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
		{
			yield return null;
		}

		m_charaAnim.SetTrigger("Talk");

		while (m_charaAnim.GetCurrentAnimatorStateInfo(0).IsName("Talk") == false)
		{
			yield return null;
		}

		while (m_charaAnim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
		{
			yield return null;
		}
	}

	public void ReleaseResource()
	{
		// After this, SetChildColor no longer matches any material against these two, so only the
		// image colours are set.
		m_transitionMatBG = null;
		m_transitionMatEffect = null;
	}
}
