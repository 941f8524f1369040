/*
 * Plays background music, voices and sound effects through a fixed set of AudioSources. Public
 * calls pick a source by SOUND_TYPE or VOICE_TYPE and start coroutines that do the rest over
 * several frames: load a clip through a pool of ResourceManager loaders, assign it, play it and
 * ramp its volume toward the user's saved settings. Music alternates between two sources, so a new
 * track can fade in while the old one fades out, and m_currBGMNo records which source is current.
 * The loader pool exists only after Init, which Start, SoundLoad, VoiceLoad and Replay each call
 * first.
 */
using System;
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public AudioSource m_advBGM1;   //BGM再生用AudioSource
	public AudioSource m_advBGM2;   //変更BGM用AudioSource
	public AudioSource m_advVoice;  //Voice再生用AudioSouce
	public AudioSource m_advVoiceWoman; //女性Voice再生用AudioSouce
	public AudioSource m_advVoiceBG;  //ガチャVoice再生用AudioSouce
	/// <summary>
	/// Indexed by the SOUND_TYPE offset from ADV_SE; offsets outside the array make the play, stop
	/// and fade calls return without effect.
	/// </summary>
	public AudioSource[] m_advSE;  //SE用AudioSouce

	/// <summary>
	/// ADV_SE and SLG_SE both equal 4, and callers add an offset to it to reach further SE slots,
	/// so the value 6 (ADV_SE + 2) selects m_advSE[2].
	/// </summary>
	public enum SOUND_TYPE
	{
		ADV_BGM = 0,
		ADV_VOICE,
		ADV_VOICE_WOMAN,
		ADV_VOICE_BG,
		ADV_SE,
		SLG_SE = ADV_SE,	//ゲーム側(AudioMain)のSEもADVのSE用AudioSourceで鳴らす
	}

	/// <summary>
	/// VoiceThreadLoad maps GACHA through SELECT to fields of the card's voice data; BATTLE_OH and
	/// the values after it have no mapping there, so loading them plays nothing.
	/// </summary>
	public enum VOICE_TYPE
	{
		GACHA = 0,
		HOME_0,
		HOME_1,
		HOME_2,
		ATTACK,
		DAMAGE,
		SKILL_0,
		SKILL_1,
		TRAINING,
		WIN,
		LOSE,
		SELECT,
		SORITE,
		BATTLE_OH,		//13 戦闘開始（チュートリアル）
		VOICE_14,		//14 勝利（チュートリアル）
		VOICE_15,		//15 戦闘終了（チュートリアル）
		SUMMON,			//出撃（チュートリアル）
		SKILL,			//スキル
		DEATH_ENEM,		//撃破（チュートリアル）
		SPECIAL,		//必殺スキル
	}

	/// <summary>
	/// Which BGM source is current; NUM means none has been chosen yet, and every ternary on it
	/// then falls to m_advBGM2.
	/// </summary>
	private enum CurrentBGMNo
	{
		BGM1 = 0,
		BGM2,
		NUM
	};

	private CurrentBGMNo m_currBGMNo = CurrentBGMNo.NUM;
	/// <summary>
	/// Fade time of the latest BGM request made through SoundLoad.
	/// </summary>
	private uint m_bgmFade;
	/// <summary>
	/// Set by Init so that its setup runs only once.
	/// </summary>
	private bool m_isInit;

	/// <summary>
	/// Pool of loader slots allocated by Init; a null entry is free, and each load coroutine takes
	/// one slot and clears it when it finishes or fails.
	/// </summary>
	private ResourceManager[] m_res;

	///サウンドファイル再生処理
	///@param SOUND_TYPE type
	///@param string name
	///@param bool isPlay
	///@param uint fadeTime(default=0, BGMのみ使用)
	///@param bool bLoop(default=false, 繰り返し:true)
	///@param float pan(default=0f, 左:-1 ~ 右:1)
	///@param bool bStack(default=false, 非推奨)
	///@param bool bSameChk(default=false, 同じ音が再生されていた場合に停止して初めから再生:false, 止めずに再生を継続:true)
	///@param bool isSystemSE(default=false)
	///@param bool isWaitSwichScene(default=false)
	public void SoundLoad(SOUND_TYPE type, string name, bool isPlay, uint fadeTime = 0, bool bLoop = false, float pan = 0f, bool bStack = false, bool bSameChk = false, bool isSystemSE = false, bool isWaitSwichScene = false)
	{
		// Allocates the loader pool on the first call, so the coroutine finds it even if this runs
		// before Start.
		Init();

		//ログ
		string info = name;
		// Builds a short name: for example Data\bgm\title.wma becomes title, and anything after a
		// first NUL character is dropped.
		if (info.IndexOf("Data\\bgm\\") >= 0)
		{
			info = info.Replace(".wma", string.Empty);
			info = info.Replace("Data\\bgm\\", string.Empty);
		}
		else if (name.IndexOf("Data\\se\\") >= 0)
		{
			info = info.Replace(".voi", string.Empty);
			info = info.Replace("Data\\se\\", string.Empty);
		}
		else if (name.IndexOf("Data\\voice\\") >= 0)
		{
			info = info.Replace(".voi", string.Empty);
			info = info.Replace("Data\\voice\\", string.Empty);
		}
		int last = info.IndexOf('\0');
		if (last >= 0)
		{
			info = info.Remove(last);
		}

		if (type == SOUND_TYPE.ADV_BGM)
		{
			m_bgmFade = fadeTime;
		}

		// Loading and playback happen in the coroutine over later frames, so this method returns
		// at once and overlapping calls each run their own coroutine.
		StartCoroutine(SoundThreadLoad(type, name, isPlay, fadeTime, bLoop, pan, bSameChk, isSystemSE, isWaitSwichScene));

		//サウンドデータ保存
		SoundData.SoundDataStruct data = new SoundData.SoundDataStruct();
		{
			// Copies name into a fixed 260-char buffer: shorter names are padded with NUL, and
			// longer ones are cut at 260 characters.
			char[] _file = new char[260];

			//ファイル名格納
			for (int i = 0; i < _file.Length; i++)
			{
				if (i < name.Length) _file[i] = name[i];
				else _file[i] = '\0';
			}

			data.file_intl = _file;
			data.bLoop = bLoop;
			data.fadeTime = fadeTime;
			// The cast truncates toward zero, so 0.5 and -0.5 both store 0, and only -1 and 1 stay
			// non-zero.
			data.pan = (int)pan;
		}
	}

	///サウンドファイル再生処理
	///@param VOICE_TYPE type
	///@param uint card_id
	///@param bool isPlay
	///@param uint fadeTime(default=0, BGMのみ使用)
	///@param bool bLoop(default=false, 繰り返し:true)
	///@param float pan(default=0f, 左：-1 ~ 右：1
	///@param bool bStack(default=false, 非推奨)
	///@param bool bSameChk(default=false, 同じ音が再生されていた場合は止める:false, 止めない:true)
	///@param bool isSystemSE(default=false)
	public void VoiceLoad(VOICE_TYPE type, uint card_id, bool isPlay, uint fadeTime = 0, bool bLoop = false, float pan = 0f, bool bStack = false, bool bSameChk = false, bool isSystemSE = false)
	{
		Init();

		// Resolves the card's voice file and plays it on m_advVoice asynchronously; fadeTime
		// becomes the fade-in length.
		StartCoroutine(VoiceThreadLoad(type, card_id, isPlay, fadeTime, bLoop, pan, bSameChk, isSystemSE));

		//サウンドデータ保存
		SoundData.SoundDataStruct data = new SoundData.SoundDataStruct();
		{
			char[] _file = new char[260];

			//ファイル名格納
			for (int i = 0; i < _file.Length; i++)
			{
				if (i < name.Length) _file[i] = name[i];
				else _file[i] = '\0';
			}

			data.file_intl = _file;
			data.bLoop = bLoop;
			data.fadeTime = fadeTime;
			data.pan = (int)pan;
		}
	}

	///サウンドファイル再生処理
	///@param int ID
	public void Replay(int ID)
	{
		Init();

	}

	///サウンドファイル停止処理
	///@param SOUND_TYPE type
	///@param bool isSwitchScene(default=false, シーン遷移時の停止ならtrue、SoundData初期化時に利用)
	///@param int time
	public void Stop(SOUND_TYPE type, int time = 0, bool isSwitchScene = false)
	{
		AudioSource tempSource = null;

		switch (type)
		{
			case SOUND_TYPE.ADV_BGM:
				// Only the source marked current is stopped, and while m_currBGMNo is NUM that is
				// m_advBGM2.
				tempSource = (m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM1 : m_advBGM2;
				break;
			case SOUND_TYPE.ADV_VOICE:
				tempSource = m_advVoice;
				break;
			case SOUND_TYPE.ADV_VOICE_WOMAN:
				tempSource = m_advVoiceWoman;
				break;
			case SOUND_TYPE.ADV_VOICE_BG:
				tempSource = m_advVoiceBG;
				break;
			case SOUND_TYPE.ADV_SE:
			default:
				if (0 > (int)(type - SOUND_TYPE.ADV_SE) || m_advSE.Length <= (int)(type - SOUND_TYPE.ADV_SE)) return;
				else tempSource = m_advSE[(int)(type - SOUND_TYPE.ADV_SE)];
				break;
		}

		if (tempSource == null)
		{
			return;
		}

		if (time != 0)
		{
			// A non-zero time is a fade-out length in milliseconds; the fade coroutine stops the
			// source and releases its clip when the volume reaches 0 or the time runs out.
			StartCoroutine(SoundThreadFade(tempSource, type, (uint)time, true));
		}
		else
		{
			// Immediate stop: clearing the clip lets UnloadUnusedAssets free its audio data.
			tempSource.Stop();
			tempSource.clip = null;
			Resources.UnloadUnusedAssets();
		}
	}

	///サウンドファイル停止処理
	///@param VOICE_TYPE type
	///@param bool isSwitchScene(default=false, シーン遷移時の停止ならtrue、SoundData初期化時に利用)
	///@param int time
	public void Stop(VOICE_TYPE type, int time = 0, bool isSwitchScene = false)
	{
		AudioSource tempSource = null;
		{
			// Only GACHA has a source here; every other voice type returns without stopping
			// anything, and no fade is offered.
			if (type == VOICE_TYPE.GACHA)
			{
				tempSource = m_advVoice;
			}
		}

		if (tempSource == null)
		{
			return;
		}

		tempSource.Stop();
		tempSource.clip = null;
		Resources.UnloadUnusedAssets();
	}

	///サウンド停止
	public void AllReset()
	{
		// Stops the current BGM source, the three voice sources and SE slots 0 to 3; slots beyond
		// the array length are skipped by Stop's bounds check.
		Stop(SOUND_TYPE.ADV_BGM);
		Stop(SOUND_TYPE.ADV_VOICE);
		Stop(SOUND_TYPE.ADV_VOICE_WOMAN);
		Stop(SOUND_TYPE.ADV_VOICE_BG);
		Stop(SOUND_TYPE.ADV_SE);
		Stop(SOUND_TYPE.ADV_SE + 1);
		Stop(SOUND_TYPE.ADV_SE + 2);
		Stop(SOUND_TYPE.ADV_SE + 3);
	}

	///ボリュームの再セット
	public void SetVolume()
	{
		// Reapplies saved volumes only to sources playing at this moment; idle sources get theirs
		// from the fade coroutine that starts on their next play.
		SystemData SysData = SceneManager.GetDataManager().GetSystemData();
		SystemData.SystemDataStruct SystemDataProp = SysData.SystemDataProperty;

		if (m_advBGM1.isPlaying)
		{
			m_advBGM1.volume = SystemDataProp.adv_bgm_volume;
		}

		if (m_advBGM2.isPlaying)
		{
			m_advBGM2.volume = SystemDataProp.adv_bgm_volume;
		}

		if (m_advVoice.isPlaying)
		{
			// A non-zero adv_voice_playtype mutes only m_advVoice; the woman and BG voice sources
			// keep the voice volume.
			m_advVoice.volume = (SystemDataProp.adv_voice_playtype != 0u ? 0f : SystemDataProp.adv_voice_volume);
		}

		if (m_advVoiceWoman.isPlaying)
		{
			m_advVoiceWoman.volume = SystemDataProp.adv_voice_volume;
		}

		if (m_advVoiceBG.isPlaying)
		{
			m_advVoiceBG.volume = SystemDataProp.adv_voice_volume;
		}

		for (int i = 0; i < m_advSE.Length; ++i)
		{
			if (m_advSE[i].isPlaying)
			{
				// Settings at or below 0.1 count as silence, so 0.1 gives 0 and 0.25 stays 0.25;
				// the fade coroutine does not apply this threshold, so a newly started SE fades to
				// the raw setting.
				m_advSE[i].volume = SystemDataProp.adv_se_volume <= 0.1f ? 0 : SystemDataProp.adv_se_volume;
			}
		}

		SceneManager.GetDataManager().SetResetVolume();
	}

	///フェードイン
	public void SoundFadeIn(SOUND_TYPE type, uint time)
	{
		AudioSource tempSource = null;

		switch (type)
		{
			case SOUND_TYPE.ADV_BGM:
				tempSource = (m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM1 : m_advBGM2;
				// For BGM the current source is derived again from which clip is loaded: m_advBGM1
				// whenever it holds a clip, otherwise m_advBGM2, and m_currBGMNo is updated to
				// match, overriding the first pick.
				if (m_advBGM1.clip == null)
				{
					m_currBGMNo = CurrentBGMNo.BGM2;
					tempSource = m_advBGM2;
				}
				else
				{
					m_currBGMNo = CurrentBGMNo.BGM1;
					tempSource = m_advBGM1;
				}
				break;
			case SOUND_TYPE.ADV_VOICE:
				tempSource = m_advVoice;
				break;
			case SOUND_TYPE.ADV_VOICE_WOMAN:
				tempSource = m_advVoiceWoman;
				break;
			case SOUND_TYPE.ADV_VOICE_BG:
				tempSource = m_advVoiceBG;
				break;
			case SOUND_TYPE.ADV_SE:
			default:
				if (0 > (int)(type - SOUND_TYPE.ADV_SE) || m_advSE.Length <= (int)(type - SOUND_TYPE.ADV_SE)) return;
				else tempSource = m_advSE[(int)(type - SOUND_TYPE.ADV_SE)];
				break;
		}

		// Fades from the source's present volume up to the saved setting for this type over time
		// milliseconds.
		StartCoroutine(SoundThreadFade(tempSource, type, time, false));
	}

	///フェードアウト
	public void SoundFadeOut(SOUND_TYPE type, uint time)
	{
		AudioSource tempSource = null;

		switch (type)
		{
			case SOUND_TYPE.ADV_BGM:
				tempSource = (m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM1 : m_advBGM2;
				// Picks the BGM source the same way as SoundFadeIn, so the fade-out targets
				// m_advBGM1 whenever it holds a clip.
				if (m_advBGM1.clip == null)
				{
					m_currBGMNo = CurrentBGMNo.BGM2;
					tempSource = m_advBGM2;
				}
				else
				{
					m_currBGMNo = CurrentBGMNo.BGM1;
					tempSource = m_advBGM1;
				}
				break;
			case SOUND_TYPE.ADV_VOICE:
				tempSource = m_advVoice;
				break;
			case SOUND_TYPE.ADV_VOICE_WOMAN:
				tempSource = m_advVoiceWoman;
				break;
			case SOUND_TYPE.ADV_VOICE_BG:
				tempSource = m_advVoiceBG;
				break;
			case SOUND_TYPE.ADV_SE:
			default:
				if (0 > (int)(type - SOUND_TYPE.ADV_SE) || m_advSE.Length <= (int)(type - SOUND_TYPE.ADV_SE)) return;
				else tempSource = m_advSE[(int)(type - SOUND_TYPE.ADV_SE)];
				break;
		}

		// The fade-out ends by stopping the source and releasing its clip.
		StartCoroutine(SoundThreadFade(tempSource, type, time, true));
	}

	///ボイス再生位置に移動する事を抑止
	public bool IsPlayVoice()
	{
		// Only the main and woman voices count; m_advVoiceBG is not checked.
		if (m_advVoice.clip != null && m_advVoice.isPlaying)
		{
			return true;
		}

		if (m_advVoiceWoman.clip != null && m_advVoiceWoman.isPlaying)
		{
			return true;
		}

		return false;
	}

	public void PauseVoice()
	{
		// Sources without a clip are skipped, and m_advVoiceBG is not paused here or resumed by
		// UnpauseVoice.
		if (m_advVoice.clip != null)
		{
			m_advVoice.Pause();
		}
		if (m_advVoiceWoman.clip != null)
		{
			m_advVoiceWoman.Pause();
		}
	}

	public void UnpauseVoice()
	{
		if (m_advVoice.clip != null)
		{
			m_advVoice.UnPause();
		}
		if (m_advVoiceWoman.clip != null)
		{
			m_advVoiceWoman.UnPause();
		}

	}

	/// <summary>
	/// Loads and plays one sound over several frames. It trims the path and picks the target
	/// source, switching BGM sources for a new track. A matching clip that is already loaded is
	/// reused when allowed; otherwise the clip is loaded through a pooled ResourceManager. It then
	/// waits for the data, assigns and plays the clip with a fade-in, and retires the previous BGM
	/// source.
	/// </summary>
	private IEnumerator SoundThreadLoad(SOUND_TYPE type, string name, bool isPlay, uint time, bool bLoop, float pan, bool bSameChk, bool isSystemSE, bool isWaitSwichScene)
	{
		//ファイル名のトリム
		string filename = name;

		//bgmから削除
		if (filename.IndexOf("Data\\bgm\\") >= 0)
		{
			filename = filename.Replace(".wma", string.Empty);
			filename = filename.Replace("Data\\bgm\\", string.Empty);
		}
		//seから削除
		else if (name.IndexOf("Data\\se\\") >= 0)
		{
			filename = filename.Replace(".voi", string.Empty);
			filename = filename.Replace("Data\\se\\", string.Empty);
		}
		//voiceから削除
		else if (name.IndexOf("Data\\voice\\") >= 0)
		{
			filename = filename.Replace(".voi", string.Empty);
			filename = filename.Replace("Data\\voice\\", string.Empty);
			// Voice paths keep only their last segment, so Data\voice\a\b.voi becomes b.
			string[] splitName = filename.Split('\\');
			filename = splitName[splitName.Length - 1];
		}

		//不要な文字列をカット
		int last = filename.IndexOf('\0');
		if (last >= 0)
		{
			// Cuts everything from the first NUL character onward, so NUL-padded names compare
			// equal to clip names.
			filename = filename.Remove(last);
		}

		AudioSource tempSource = null;

		switch (type)
		{
			case SOUND_TYPE.ADV_BGM:
				// For BGM, isPlay false stops the current source and ends; its clip stays
				// assigned.
				if (!isPlay)
				{
					AudioSource currentSource = (m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM1 : m_advBGM2;
					currentSource.Stop();
					yield break;
				}

				//既に再生中か調べる
				if (IsPlaySameFile((m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM1 : m_advBGM2, filename))
				{
					//同じ音なら止めずに再生継続
					if (bSameChk)
					{
						// Same track already playing with bSameChk set: playback continues and the
						// volume snaps to the BGM setting, because a fade time of 0 ends on its
						// first step.
						StartCoroutine(SoundThreadFade((m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM1 : m_advBGM2, type, 0, false));
						yield break;
					}
					//同じBGMが再生中の場合は何もしない
					//ただしガチャに関しては例外
					if (SceneManager.GetSceneForeFront() != SceneManager.GAME_SCENE.GACHA && type == SOUND_TYPE.ADV_BGM) yield break;
				}

				//ガチャシーンの場合特別扱い。BGM2を停止
				//ガチャシーン以外の普通の遷移
				if (SceneManager.GetSceneForeFront() == SceneManager.GAME_SCENE.GACHA &&
					type == SOUND_TYPE.ADV_BGM)
				{
					// In the gacha scene the track is reloaded into m_advBGM1 even when it is
					// already playing, after m_advBGM2 is stopped and cleared.
					m_advBGM2.Stop();
					m_advBGM2.clip = null;
					Resources.UnloadUnusedAssets();
					m_currBGMNo = CurrentBGMNo.BGM1;
					tempSource = m_advBGM1;
				}
				else
				{
					// Otherwise the idle source takes the new track and m_currBGMNo advances to
					// it: NUM loads into BGM1 (NUM + 1 wraps to BGM1), BGM1 loads into BGM2, and
					// BGM2 loads into BGM1.
					tempSource = (m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM2 : m_advBGM1;
					m_currBGMNo++;
					if (m_currBGMNo >= CurrentBGMNo.NUM)
					{
						m_currBGMNo = CurrentBGMNo.BGM1;
					}
				}

				break;
			case SOUND_TYPE.ADV_VOICE:
				tempSource = m_advVoice;
				break;
			case SOUND_TYPE.ADV_VOICE_WOMAN:
				tempSource = m_advVoiceWoman;
				break;
			case SOUND_TYPE.ADV_VOICE_BG:
				tempSource = m_advVoiceBG;
				break;
			case SOUND_TYPE.ADV_SE:
			default:
				// Out-of-range SE offsets end the load before any source is touched.
				if (0 > (int)(type - SOUND_TYPE.ADV_SE) || m_advSE.Length <= (int)(type - SOUND_TYPE.ADV_SE)) yield break;
				else tempSource = m_advSE[(int)(type - SOUND_TYPE.ADV_SE)];
				break;
		}

		if (tempSource == null)
		{
			yield break;
		}

		//ロードされていた場合加工せず再利用する
		if (((type != SOUND_TYPE.ADV_BGM) && IsSameFile(tempSource, filename)) ||
			((type == SOUND_TYPE.ADV_BGM) && IsSameFile((m_currBGMNo == CurrentBGMNo.BGM1) ? m_advBGM1 : m_advBGM2, filename)))
		{
			//same処理 引数は再生条件と同じ音を再度再生した場合に、頭にもどして再生するか継続再生するか
			//BGMは一つのファイルを２つのオーディソースで作ったりしてるから、BGMの場合はSameを適用しないようにしとく。
			if (isPlay && bSameChk)
			{
				// With bSameChk an already-loaded clip is replayed without loading again. SE slot
				// 0 (exactly ADV_SE) is stopped first, so it restarts from the beginning. Any
				// other source that is still playing fails the check below and is loaded again
				// from scratch.
				if (type == SOUND_TYPE.ADV_SE)
				{
					tempSource.Stop(); // 既に再生 しかし止めてるので再生する
				}

				//何かおかしい場合は素直に再生する
				if (!tempSource.isPlaying && tempSource.clip.loadState == AudioDataLoadState.Loaded)
				{
					tempSource.Play();
					if (time >= 0)
					{
						StartCoroutine(SoundThreadFade(tempSource, type, time, false));
					}
					if (type == SOUND_TYPE.ADV_BGM)
					{
						// Retires the previous BGM source, as at the end of this coroutine.
						AudioSource s = ((m_currBGMNo == CurrentBGMNo.BGM1) ? (m_advBGM2) : (m_advBGM1));
						if (s.clip != null)
						{
							if (s.isPlaying)
							{
								StartCoroutine(SoundThreadFade(((m_currBGMNo == CurrentBGMNo.BGM1) ? (m_advBGM2) : (m_advBGM1)), type, time, true));
							}
							else
							{
								s.Stop();
								s.clip = null;
								Resources.UnloadUnusedAssets();
							}
						}
					}
					yield break;
				}
			}
		}


		//既にクリップが指定されていたら解放
		if (tempSource.clip != null && tempSource.clip.loadState == AudioDataLoadState.Loading)
		{
			// A clip whose data is still loading is told to drop that data before the source
			// releases it.
			tempSource.clip.UnloadAudioData();
		}

		tempSource.loop = bLoop;
		tempSource.panStereo = pan;
		tempSource.clip = null;

		ResourceManager res = null;
		// Takes the first free pool slot; if all 100 are taken, every pooled loader is released
		// and slot 0 is reused.
		for (int i = 0; i < m_res.Length; i++)
		{
			if (m_res[i] == null)
			{
				res = m_res[i] = new ResourceManager();
				break;
			}
		}
		if (res == null)
		{
			ReleaseResource();
			res = m_res[0] = new ResourceManager();
		}

		bool isAsync = false;
		isAsync = true;
		string seName = "se";
		// The SE bank is chosen by substring, checked in this order: hit, atk, spa map to hit_se,
		// effect_se, special_effect_se, and the name loses its last three characters (swordhit
		// loads sword from hit_se). This check runs for every sound type, not only SE.
		if (filename.ToString().Contains("hit"))
		{
			seName = "hit_se";
			filename = filename.Remove(filename.Length - 3);
		}
		else if (filename.ToString().Contains("atk"))
		{
			seName = "effect_se";
			filename = filename.Remove(filename.Length - 3);
		}
		else if (filename.ToString().Contains("spa"))
		{
			seName = "special_effect_se";
			filename = filename.Remove(filename.Length - 3);
		}

		switch (type)
		{
			case SOUND_TYPE.ADV_BGM:
				// A rejected request frees the loader and its slot and abandons the load, leaving
				// the source without a clip.
				if (!res.LoadResourceAsync("bgm", filename, null, isAsync, false, true, false))
				{
					res.Finalization();
					m_res[System.Array.IndexOf(m_res, res)] = null;
					res = null;
					yield break;
				}
				break;
			case SOUND_TYPE.ADV_VOICE:
			case SOUND_TYPE.ADV_VOICE_WOMAN:
			case SOUND_TYPE.ADV_VOICE_BG:
				if (!res.LoadResourceAsync("voice", filename, null, isAsync, false, true, false))
				{
					res.Finalization();
					m_res[System.Array.IndexOf(m_res, res)] = null;
					res = null;
					yield break;
				}
				break;
			case SOUND_TYPE.ADV_SE:
			default:
				if (!res.LoadResourceAsync(seName, filename, null, isAsync, false, true, false))
				{
					res.Finalization();
					m_res[System.Array.IndexOf(m_res, res)] = null;
					res = null;
					yield break;
				}
				break;
		}
		// Yields one frame at a time until the loader finishes.
		while (res.IsLoading())
		{
			yield return null;
		}
		AudioClip clip = res.UpdateAudioResource();

		// Releases the loader once the clip is taken, and clears every slot holding it so the pool
		// can reuse them.
		res.ReleaseResource();
		res.Finalization();
		for (int i = 0; i < m_res.Length; i++)
		{
			if (m_res[i] == res) m_res[i] = null;
		}
		res = null;

		if (clip == null)
		{ 
			yield break;
		}
		// The clip is named with the trimmed file name so later IsSameFile and IsPlaySameFile
		// calls can recognise it.
		clip.name = filename;

		// Waits until the audio data is loaded or has failed; a failed clip is not assigned.
		while (clip.loadState == AudioDataLoadState.Loading || clip.loadState == AudioDataLoadState.Unloaded)
		{
			yield return null;
		}

		if (clip.loadState == AudioDataLoadState.Failed)
		{
			yield break;
		}

		tempSource.clip = clip;

		if (isPlay)
		{
			// With isWaitSwichScene set, playback is held until the scene switch finishes.
			while (SceneManager.IsSwitchScene() == true && isWaitSwichScene == true)
			{
				yield return null;
			}
			tempSource.Play();
			SceneManager.GetDataManager().SetResetVolume();
			if (time >= 0)
			{
				// Fades in from the source's present volume to the saved setting for this type.
				StartCoroutine(SoundThreadFade(tempSource, type, time, false));
			}
		}

		if (type == SOUND_TYPE.ADV_BGM)
		{
			// m_currBGMNo now names the new source, so the other one holds the previous track: it
			// fades out over the same time if playing, otherwise its clip is cleared at once.
			AudioSource s = ((m_currBGMNo == CurrentBGMNo.BGM1) ? (m_advBGM2) : (m_advBGM1));
			if (s.clip != null)
			{
				if (s.isPlaying)
				{
					StartCoroutine(SoundThreadFade(((m_currBGMNo == CurrentBGMNo.BGM1) ? (m_advBGM2) : (m_advBGM1)), type, time, true));
				}
				else
				{
					s.Stop();
					s.clip = null;
					Resources.UnloadUnusedAssets();
				}
			}
		}
	}

	///ボイスロード
	private IEnumerator VoiceThreadLoad(VOICE_TYPE type, uint card_id, bool isPlay, uint time, bool bLoop, float pan, bool bSameChk, bool isSystemSE)
	{
		AudioSource tempSource = null;
        GlobalData.VoiceData voice = GlobalData.GetVoiceData(card_id);

        // A returned entry whose card_id is 0 stops the load.
        if (voice.card_id == 0)
        {
            yield break;
        }

        string filename = null;
        switch (type)
        {
        case VOICE_TYPE.GACHA:
            {
				filename = voice.gacha;
                break;
            }
        case VOICE_TYPE.HOME_0:
            {
				filename = voice.home0;
                break;
            }
        case VOICE_TYPE.HOME_1:
            {
				filename = voice.home1;
                break;
            }
        case VOICE_TYPE.HOME_2:
            {
				filename = voice.home2;
                break;
            }
        // SORITE reads the battle_start field, and SELECT further below reads battle_select.
        case VOICE_TYPE.SORITE:
            {
				filename = voice.battle_start;
                break;
            }
        case VOICE_TYPE.ATTACK:
            {
				filename = voice.attack;
                break;
            }
        case VOICE_TYPE.DAMAGE:
            {
				filename = voice.damage;
                break;
            }
        case VOICE_TYPE.SKILL_0:
            {
				filename = voice.skill0;
                break;
            }
        case VOICE_TYPE.SKILL_1:
            {
				filename = voice.skill1;
                break;
            }
        case VOICE_TYPE.TRAINING:
            {
				filename = voice.training;
                break;
            }
        case VOICE_TYPE.WIN:
            {
				filename = voice.win;
                break;
            }
        case VOICE_TYPE.LOSE:
            {
				filename = voice.lose;
                break;
            }
        case VOICE_TYPE.SELECT:
            {
				filename = voice.battle_select;
                break;
            }
        default:
            {
                yield break;
            }
        }

        // Every voice type plays on m_advVoice and fades as ADV_VOICE, so adv_voice_playtype
        // muting applies.
        tempSource = m_advVoice;

        if (tempSource == null)
        {
            yield break;
        }

		//ロードされていた場合加工せず再利用する
		if (IsSameFile(tempSource, filename + card_id.ToString()))
		{
			//same処理 引数は再生条件と同じ音を再度再生した場合に、頭にもどして再生するか継続再生するか
			if (isPlay && bSameChk)
			{
				//何かおかしい場合は素直に再生する
				if (!tempSource.isPlaying && tempSource.clip.loadState == AudioDataLoadState.Loaded)
				{
					// Unlike SE slot 0, the source is not stopped first, so this replay only runs
					// once it has already stopped.
					tempSource.Play();
					if (time >= 0)
					{
						StartCoroutine(SoundThreadFade(tempSource, SOUND_TYPE.ADV_VOICE, time, false));
					}
					yield break;
				}
			}
		}

		//既にクリップが指定されていたら解放
		if (tempSource.clip != null && tempSource.clip.loadState == AudioDataLoadState.Loading)
		{
			tempSource.clip.UnloadAudioData();
		}

		tempSource.loop = bLoop;
		tempSource.panStereo = pan;
		tempSource.clip = null;
		
		ResourceManager res = null;
		for (int i = 0; i < m_res.Length; i++)
		{
			if (m_res[i] == null)
			{
				res = m_res[i] = new ResourceManager();
				break;
			}
		}
		if (res == null)
		{
			ReleaseResource();
			res = m_res[0] = new ResourceManager();
		}

		bool isAsync = false;
		isAsync = true;
		// Voices load from the character_voice bank keyed by card id, and playback does not wait
		// for scene switches.
		if (!res.LoadResourceAsync("character_voice", filename, card_id, false, true, false)) {
			res.Finalization();
			m_res[System.Array.IndexOf(m_res, res)] = null;
			res = null;
			yield break;
		}
		while (res.IsLoading()) {
			yield return null;
		}
		AudioClip clip = res.UpdateAudioResource();

		res.ReleaseResource();
		res.Finalization();
		for (int i = 0; i < m_res.Length; i++)
		{
			if (m_res[i] == res) m_res[i] = null;
		}
		res = null;

		if (clip == null)
		{
			yield break;
		}
		clip.name = filename + card_id.ToString();

		while (clip.loadState == AudioDataLoadState.Loading || clip.loadState == AudioDataLoadState.Unloaded)
		{
			yield return null;

		}



		if (clip.loadState == AudioDataLoadState.Failed)
		{
			yield break;
		}

		tempSource.clip = clip;

		if (isPlay)
		{
			tempSource.Play();
			SceneManager.GetDataManager().SetResetVolume();
			if (time >= 0)
			{
				StartCoroutine(SoundThreadFade(tempSource, SOUND_TYPE.ADV_VOICE, time, false));
			}
		}
	}

	/// <summary>
	/// Ramps a source's volume toward a target, measuring elapsed milliseconds each frame. Each
	/// step closes the fraction of the remaining gap equal to the share of remaining time that
	/// passed, which is linear overall: from 0.2 toward 1.0 over 500 ms, 100 ms later the volume is
	/// 0.36 with 400 ms left, then 0.52 with 300 ms left.
	/// </summary>
	private IEnumerator SoundThreadFade(
			AudioSource tempSource,
			SOUND_TYPE type,
			uint time,
			bool fadeOut)
	{
		// A fade-in targets the saved setting for the type, with 0 for the main voice when
		// adv_voice_playtype is non-zero; a fade-out targets 0. Other types keep the -1 start
		// value.
		float toVol = -1.0f;
		if (fadeOut == false)
		{
			SystemData SysData = SceneManager.GetDataManager().GetSystemData();
			SystemData.SystemDataStruct SystemDataProp = SysData.SystemDataProperty;

			if (type == SOUND_TYPE.ADV_BGM)
			{
				toVol = SystemDataProp.adv_bgm_volume;
			}
			else if (type == SOUND_TYPE.ADV_VOICE)
			{
				toVol = (SystemDataProp.adv_voice_playtype != 0u ? 0f : SystemDataProp.adv_voice_volume);
			}
			else if (type == SOUND_TYPE.ADV_VOICE_WOMAN)
			{
				toVol = SystemDataProp.adv_voice_volume;
			}
			else if (type == SOUND_TYPE.ADV_VOICE_BG)
			{
				toVol = SystemDataProp.adv_voice_volume;
			}
			else if (type >= SOUND_TYPE.ADV_SE && type <= (SOUND_TYPE.ADV_SE + 3))
			{
				toVol = SystemDataProp.adv_se_volume;
			}
		}
		else
		{
			toVol = 0.0f;
		}

		float toVolume = toVol;
		DataManager pData = SceneManager.GetDataManager();
		if (pData == null)
			yield break;

		// Time is milliseconds since midnight built from DateTime.Now; if midnight passes between
		// frames, the unsigned difference wraps to a huge value and the fade ends at once.
		ulong startTime = ((ulong)DateTime.Now.Hour * 60 * 60 * 1000) + ((ulong)DateTime.Now.Minute * 60 * 1000) + ((ulong)DateTime.Now.Second * 1000) + ((ulong)DateTime.Now.Millisecond);

		while (true)
		{
			ulong nowTime = ((ulong)DateTime.Now.Hour * 60 * 60 * 1000) + ((ulong)DateTime.Now.Minute * 60 * 1000) + ((ulong)DateTime.Now.Second * 1000) + ((ulong)DateTime.Now.Millisecond);
			ulong dTime = nowTime - startTime;
			startTime = nowTime;

			// Frames that fall within the same millisecond are skipped.
			if (dTime > 0)
			{
				float now = tempSource.volume;
				bool end = (time <= dTime);
				float adv = ((time > 0) ? ((float)dTime / time) : 0f);
				float val = end ? toVolume : ((toVolume - now) * adv) + now;
				uint next = ((!end) ? (time - (uint)dTime) : 0);

				time = next;
				// Ends when time runs out or the volume has already reached the target, so a time
				// of 0 ends on the first step; a fade-out then stops the source, clears its clip
				// and unloads unused assets.
				if ((fadeOut == false && now >= toVolume) || (fadeOut == true && now <= toVolume) || end == true)
				{
					tempSource.volume = toVol;
					if (fadeOut == true)
					{
						tempSource.Stop();
						tempSource.clip = null;
						Resources.UnloadUnusedAssets();
					}
					break;
				}
				else
				{
					tempSource.volume = val;
				}
			}

			yield return null;
		}
	}

	///同じモノが格納されているか調べる
	///@param UnityEngine.AudioSource audio
	///@param string name
	///@return true:成功 false:失敗
	private bool IsSameFile(AudioSource audio, string name)
	{
		// Matches by clip name, which the load coroutines set to the trimmed file name.
		if (audio.clip == null)
		{
			return false;
		}

		if (name != audio.clip.name)
		{
			return false;
		}

		return true;
	}
	
	///同じモノが格納されているか、再生中か調べる
	///@param UnityEngine.AudioSource audio
	///@param string name
	///@return true:成功 false:失敗
	private bool IsPlaySameFile(AudioSource audio, string name)
	{
		// Also requires the source to be playing, so a paused or stopped source never matches.
		if(audio.clip == null || !audio.isPlaying)
		{
			return false;
		}	

		if (name != audio.clip.name)
		{
			return false;
		}

		return true;
	}
	
	
	///リソース情報の解放
	private void ReleaseResource()
	{
		// The null check lets this run before Init allocates the pool; every slot ends up null,
		// including ones an unfinished load is still using.
		if (m_res != null) {
			for (int i = 0; i < m_res.Length; i++) {
				if (m_res[i] != null) {
					m_res[i].ReleaseResource();
					m_res[i].Finalization();
				}
				m_res[i] = null;
			}
		}
	}

	void Start()
	{
		Init();
	}

	private void Init()
	{
		if (m_isInit == true) {
			return;
		}
		m_isInit = true;

		m_currBGMNo = CurrentBGMNo.NUM;

		// 100 slots; when all are busy, a load coroutine releases the whole pool.
		m_res = new ResourceManager[ 100 ];
		for (int i=0; i<m_res.Length; i++) {
			m_res[i] = null;
		}
	}

	void OnDestroy()
	{
    	//ゲーム終了時にリソースを解放
		ReleaseResource();
	}
}
