/*
 * Plays the ADV scene's BGM, voices and sound effects on AudioSources assigned in the Inspector.
 * SoundLoad starts the SoundThreadLoad coroutine, which normalizes the name, picks a source and
 * skips reloading when that source already holds the clip. Otherwise it loads the clip through a
 * free ResourceManager slot, plays it and hands volume ramps to SoundThreadFade. BGM alternates
 * between two sources, so the new track fades in while the previous one fades out, and m_currBGMNo
 * records which source holds the current track. Stop, SoundFadeIn and SoundFadeOut find their
 * source the same way, and Init must run before any load because it allocates the slot array.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// ADVのSoundを鳴らすためのもの
/// </summary>


public class ADVAudioManager : MonoBehaviour
{
	// BGM 2形
	public AudioSource		m_advBGM1			= null;					// 	ADV用BGM
	public AudioSource		m_advBGM2			= null;					// 	ADV用BGM

	// ボイス
	public AudioSource		m_advVoice			= null;					// 	ADV用ボイス
	public AudioSource		m_advVoiceWoman		= null;					// 	ADV用ボイス女の子
	public AudioSource		m_advVoiceBG		= null;					// 	ADV用背景で流してるボイス

	// SE
	public AudioSource[]		m_advSE				= null;					// 	ADV用SE

	// BGM存在順番
	private CurrentBGMNo	m_currBGMNo			= CurrentBGMNo.NUM;		// 現在BGM

	private uint 			m_bgmFade 			= 0 ;
	/// <summary>
	/// Set by the first Init call so later calls return at once; Start, SoundLoad and Replay all
	/// call Init, so loading works even before Start.
	/// </summary>
	private	bool			m_isInit			= false;

	/// <summary>
	/// Pool of 100 loader slots created in Init, where a null entry is free. Each load takes the
	/// first free slot and frees it when done, so at most 100 loads can be in flight at once.
	/// </summary>
	ResourceManager[]	m_res	= null;							// リソースDL用

	// サウンドタイプ
	public enum SOUND_TYPE
	{
		ADV_BGM,		// ADV用BGM
		ADV_VOICE,		// ADV用ボイス
		ADV_VOICE_WOMAN,// ADV用ボイス女の子
		ADV_VOICE_BG,	// ADV用背景で流してるボイス
		ADV_SE,			// ADV用SE
		/// <summary>
		/// ADV_SE has the value 4, and SE slot i is addressed as (SOUND_TYPE)(ADV_SE + i); both
		/// aliases share the value 4, so they mean slot 0.
		/// </summary>
		ADV_SE_1 = ADV_SE, SOUND_TYPE_SE = ADV_SE,	// SEの1番目（別名）
	};

	/// <summary>
	/// Tells which of the two BGM sources holds the current track. Init sets it to NUM to mean no
	/// BGM yet, and the first BGM load then uses m_advBGM1 and wraps the value to BGM1.
	/// </summary>
	private enum CurrentBGMNo
	{
		BGM1 = 0,
		BGM2 = 1,

		NUM  = 2,
	}

	/// <summary>
	/// fadeTime is in milliseconds (see SoundThreadFade). The raw name, not file_name, is passed to
	/// SoundThreadLoad, which repeats the same normalization itself.
	/// </summary>
	public void SoundLoad(SOUND_TYPE type, string name, bool isPlay, uint fadeTime=0, bool bLoop=false , float pan=0 ,bool bStack=false ,bool bSameChk = false, bool isSystemSE = false)
	{
		Init();

		// 名前の対応
		string file_name = name;

		// Strips the folder prefix and extension, e.g. "Data\\bgm\\title.wma" becomes "title";
		// only the first matching prefix is handled.
		if( file_name.IndexOf("Data\\bgm\\") >= 0 )											// 	【BGM】
		{
			file_name = file_name.Replace(".wma",string.Empty);
			file_name = file_name.Replace("Data\\bgm\\",string.Empty);
		}
		else if( name.IndexOf("Data\\se\\") >= 0 ) 											// 	【SE】
		{
			file_name = file_name.Replace(".voi",string.Empty);
			file_name = file_name.Replace("Data\\se\\",string.Empty);
		}																				
		else if( name.IndexOf("Data\\voice\\") >= 0 ) 											//	【VOICE】
		{
			file_name = file_name.Replace(".voi",string.Empty);
			file_name = file_name.Replace("Data\\voice\\",string.Empty);
		}
		else if( name.IndexOf("adv_voice\\") >= 0 ) 											//	【adv_VOICE】
		{
			file_name = file_name.Replace(".voi",string.Empty);
			file_name = file_name.Replace("adv_voice\\",string.Empty);
		}
		
		// 文字列が切れているときに調整
		int last = file_name.IndexOf('\0');
		// Names can come from fixed-size char buffers, so everything from the first '\0' on is
		// cut, e.g. "abc\0\0" becomes "abc".
		if ( last >= 0 )
		{
			file_name = file_name.Remove(last);
		}
		
		if( type == SOUND_TYPE.ADV_BGM )
		{
			m_bgmFade = fadeTime;
		}

		// ロード開始
		StartCoroutine( SoundThreadLoad(type,name,isPlay,fadeTime,bLoop,pan,bSameChk,isSystemSE) );
		
		SoundData.SoundDataStruct data = new SoundData.SoundDataStruct();
		
		// Copies name into a 260-character buffer and pads it with '\0'; characters past 260 are
		// dropped.
		char[] name_ary = new char[260];
		int max_loop = name_ary.Length;
		for( int i=0; i<max_loop; i++ )
		{
			if( i < name.Length ) 
			{
				name_ary[i] = name[i];
			}
			else
			{
				name_ary[i] = '\0';
			}
		}
		data.file_intl = name_ary;
		data.bLoop = bLoop;
		data.fadeTime = fadeTime;
		data.pan = (int)pan;
	}

	/// <summary>
	/// Only makes sure Init has run; ID is not read.
	/// </summary>
	public void Replay( int ID = 0 )
	{
		Init();
	}

	/// <summary>
	/// With time 0 the source stops at once, its clip is cleared and unused assets are unloaded.
	/// Otherwise it fades out over time milliseconds, and SoundThreadFade does the same cleanup at
	/// the end. For BGM only the current source is affected.
	/// </summary>
	public void Stop( SOUND_TYPE type, int time = 0 , bool isSwitchScene = false )
	{
		AudioSource tempSource = null;
		
		switch( type )
		{
		case SOUND_TYPE.ADV_BGM:													//	【ADV用BGM】
			tempSource = (m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM1:m_advBGM2; 		//	順番に再生	
			break;
			
		case SOUND_TYPE.ADV_VOICE:													//	【ADV用ボイス】
			tempSource = m_advVoice;
			break;

		case SOUND_TYPE.ADV_VOICE_WOMAN:											//	【ADV用ボイス女の子】
			tempSource = m_advVoiceWoman;
			break;

		case SOUND_TYPE.ADV_VOICE_BG:												//	【ADV用背景で流してるボイス】
			tempSource = m_advVoiceBG;
			break;

		case SOUND_TYPE.ADV_SE:														//	【SE】
		default:
			// Any value from ADV_SE up maps to m_advSE[type - ADV_SE]; an index past the array end
			// returns without doing anything, e.g. ADV_SE+3 when only three SE sources exist.
			if( (int)type-(int)SOUND_TYPE.ADV_SE < 0			||
				(int)type-(int)SOUND_TYPE.ADV_SE >= m_advSE.Length )
			{
				return;
			}
			tempSource = m_advSE[(int)type-(int)SOUND_TYPE.ADV_SE];
			break;
		}

		// 一つも入ってなかったら
		if( tempSource == null ) return;

		if( time != 0 )
		{
			// 	フェードアウト
			StartCoroutine( SoundThreadFade(tempSource,type,(uint)time,true) );
		}
		else
		{
			// 	即時に止める
			tempSource.Stop();
			tempSource.clip = null;
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Stops BGM, all three voice sources and SE slots 0 to 3 at once; Stop's range check skips
	/// slots that m_advSE lacks.
	/// </summary>
	public void AllReset()
	{
		Stop(SOUND_TYPE.ADV_BGM);			
		Stop(SOUND_TYPE.ADV_VOICE);
		Stop(SOUND_TYPE.ADV_VOICE_WOMAN);
		Stop(SOUND_TYPE.ADV_VOICE_BG);
		Stop(SOUND_TYPE.ADV_SE);
		Stop((SOUND_TYPE)( 1 + SOUND_TYPE.ADV_SE ));
		Stop((SOUND_TYPE)( 2 + SOUND_TYPE.ADV_SE ));
		Stop((SOUND_TYPE)( 3 + SOUND_TYPE.ADV_SE ));
	}

	// 	ボリューム調整
	public void SetVolume()
	{
		// Applies the stored volume settings only to sources that are playing; idle sources keep
		// their volume until a later fade sets it.
		SystemData.SystemDataStruct pSystemData = SceneManager.GetDataManager().GetSystemData().SystemDataProperty;

		if( m_advBGM1.isPlaying )
			m_advBGM1.volume = pSystemData.adv_bgm_volume;

		if( m_advBGM2.isPlaying )
			m_advBGM2.volume = pSystemData.adv_bgm_volume;

		// The main voice is muted whenever adv_voice_playtype is nonzero.
		if( m_advVoice.isPlaying )
			m_advVoice.volume		= (pSystemData.adv_voice_playtype!=0)?0:pSystemData.adv_voice_volume;

		if( m_advVoiceWoman.isPlaying )
			m_advVoiceWoman.volume	= pSystemData.adv_voice_volume;

		if( m_advVoiceBG.isPlaying )
			m_advVoiceBG.volume		= pSystemData.adv_voice_volume;

		for( int i=0; i<m_advSE.Length; i++)
		{
			if( m_advSE[i].isPlaying )
			{
				// An SE volume of 0.1 or less counts as silence, e.g. 0.08 becomes 0.
				float fSet = ( pSystemData.adv_se_volume <= 0.1f ) ? 0 : pSystemData.adv_se_volume;
				m_advSE[i].volume		= fSet;
			}
		}

		SceneManager.GetDataManager().SetResetVolume();
	}

	// 	FadeInする
	public void SoundFadeIn(SOUND_TYPE type,uint time)
	{
		// Ramps the chosen source from its current volume up to the configured volume for type.
		// The source is not started here, so it must already be playing to be heard.
		AudioSource tempSource = null;
		
		switch( type )
		{
		case SOUND_TYPE.ADV_BGM:													//	【ADV用BGM】
			tempSource = (m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM1:m_advBGM2; 		//	順番に再生	
			break;
			
		case SOUND_TYPE.ADV_VOICE:													//	【ADV用ボイス】
			tempSource = m_advVoice;
			break;

		case SOUND_TYPE.ADV_VOICE_WOMAN:											//	【ADV用ボイス女の子】
			tempSource = m_advVoiceWoman;
			break;

		case SOUND_TYPE.ADV_VOICE_BG:												//	【ADV用背景で流してるボイス】
			tempSource = m_advVoiceBG;
			break;

		case SOUND_TYPE.ADV_SE:														//	【SE】
		default:
			if( (int)type-(int)SOUND_TYPE.ADV_SE < 0			||
				(int)type-(int)SOUND_TYPE.ADV_SE >= m_advSE.Length )
			{
				return;
			}
			tempSource = m_advSE[(int)type-(int)SOUND_TYPE.ADV_SE];
			break;
		}

		// 	FadeIn開始
		StartCoroutine( SoundThreadFade(tempSource,type,time,false) );
	}

	// 	FadeOutする
	public void SoundFadeOut(SOUND_TYPE type,uint time)
	{
		// Ramps the chosen source down to 0, after which SoundThreadFade stops it, clears the clip
		// and unloads unused assets.
		AudioSource tempSource = null;
		
		switch( type )
		{
		case SOUND_TYPE.ADV_BGM:													//	【ADV用BGM】
			tempSource = (m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM1:m_advBGM2; 		//	順番に再生	
			break;
			
		case SOUND_TYPE.ADV_VOICE:													//	【ADV用ボイス】
			tempSource = m_advVoice;
			break;

		case SOUND_TYPE.ADV_VOICE_WOMAN:											//	【ADV用ボイス女の子】
			tempSource = m_advVoiceWoman;
			break;

		case SOUND_TYPE.ADV_VOICE_BG:												//	【ADV用背景で流してるボイス】
			tempSource = m_advVoiceBG;
			break;

		case SOUND_TYPE.ADV_SE:														//	【SE】
		default:
			if( (int)type-(int)SOUND_TYPE.ADV_SE < 0			||
				(int)type-(int)SOUND_TYPE.ADV_SE >= m_advSE.Length )
			{
				return;
			}
			tempSource = m_advSE[(int)type-(int)SOUND_TYPE.ADV_SE];
			break;
		}

		// 	FadeOut開始
		StartCoroutine( SoundThreadFade(tempSource,type,time,true) );
	}

	/// <summary>
	/// True while the main or the woman voice source has a clip and is playing; the background
	/// voice source is not checked.
	/// </summary>
	public bool IsPlayVoice()
	{
		if( m_advVoice.clip != null && m_advVoice.isPlaying ) return true;
		if( m_advVoiceWoman.clip != null && m_advVoiceWoman.isPlaying ) return true;

		return false;
	}

	// 	SlgSoundの再生用スレッド
	// 	fadeTimeはm_bgmFadeTime以内で再生
	IEnumerator SoundThreadLoad(SOUND_TYPE type,string name,bool isPlay,uint time=0,bool bLoop=false , float pan=0 , bool bSameChk=false, bool isSystemSE = false )
	{
		// Same normalization as in SoundLoad, except that a voice name keeps only its last
		// backslash segment, e.g. "Data\\voice\\ch1\\v01.voi" becomes "v01".
		string file_name = name;

		if( file_name.IndexOf("Data\\bgm\\") >= 0 )											// 	【BGM】
		{
			file_name = file_name.Replace(".wma",string.Empty);
			file_name = file_name.Replace("Data\\bgm\\",string.Empty);
		}
		else if( name.IndexOf("Data\\se\\") >= 0 ) 											// 	【SE】
		{
			file_name = file_name.Replace(".voi",string.Empty);
			file_name = file_name.Replace("Data\\se\\",string.Empty);
		}																				
		else if( name.IndexOf("Data\\voice\\") >= 0 ) 											//	【VOICE】
		{
			file_name = file_name.Replace(".voi",string.Empty);
			file_name = file_name.Replace("Data\\voice\\",string.Empty);
			
			// voice (以下？)がふくまれていたら検索環境が間違ってるので正しもパスに変更
			string[] tmp = file_name.Split('\\');
			file_name = tmp[tmp.Length-1];
		}
		else if( name.IndexOf("adv_voice\\") >= 0 ) 											//	【adv_VOICE】
		{
			file_name = file_name.Replace(".voi",string.Empty);
			file_name = file_name.Replace("adv_voice\\",string.Empty);
		}

		
		// 文字列が切れているときに調整
		int last = file_name.IndexOf('\0');
		if ( last >= 0 )
		{
			file_name = file_name.Remove(last);
		}
		
		// 再生するが相手をきめる
		AudioSource tempSource = null;
		
		switch( type )
		{
		case SOUND_TYPE.ADV_BGM:													//	【ADV用BGM】
			// If the current BGM source is already playing this file, nothing new is loaded. With
			// bSameChk, a zero-length fade-in resets that source to the configured volume on the
			// first frame.
			if( IsPlaySameFile((m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM1:m_advBGM2,file_name) 		// 	同名判定
				)
			{
				if( bSameChk )
				{
					// フェードイン
					StartCoroutine( SoundThreadFade( (m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM1:m_advBGM2,type,0,false ) );
					yield break;
				}
				else
				{
					yield break;
				}
			}			
			// Picks the other source and advances m_currBGMNo to name it. From BGM1 the clip loads
			// into m_advBGM2 and the value becomes BGM2; from NUM it loads into m_advBGM1 and 3
			// wraps to BGM1. After this, the non-current source holds the previous track.
			tempSource = (m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM2:m_advBGM1; 						//	順番に再生	
			m_currBGMNo += 1;
			if( m_currBGMNo >= CurrentBGMNo.NUM )
			{
				m_currBGMNo = CurrentBGMNo.BGM1;
			}
			break;
			
		case SOUND_TYPE.ADV_VOICE:																	//	【ADV用ボイス】
			tempSource = m_advVoice;
			break;

		case SOUND_TYPE.ADV_VOICE_WOMAN:															//	【ADV用ボイス女の子】
			tempSource = m_advVoiceWoman;
			break;

		case SOUND_TYPE.ADV_VOICE_BG:																//	【ADV用背景で流してるボイス】
			tempSource = m_advVoiceBG;
			break;

		case SOUND_TYPE.ADV_SE:																		//	【SE】
		default:
			if( (int)type-(int)SOUND_TYPE.ADV_SE < 0			||
				(int)type-(int)SOUND_TYPE.ADV_SE >= m_advSE.Length )
			{
				yield break;
			}
			tempSource = m_advSE[(int)type-(int)SOUND_TYPE.ADV_SE];
			break;
		}
		
		// 不正チェーク
		if( tempSource == null ) yield break;

		// もし同じだったら
		if(
			( type != SOUND_TYPE.ADV_BGM && IsSameFile(tempSource,file_name ) ) 	//	同名判定
			||
			( type == SOUND_TYPE.ADV_BGM && IsSameFile( ( m_currBGMNo==CurrentBGMNo.BGM1 )?m_advBGM1:m_advBGM2,file_name ) )	
			)
		{
			// Reached when the target source already holds a clip of this name. With isPlay and
			// bSameChk, a loaded clip that has stopped is replayed and faded in instead of
			// reloaded; in every other case execution falls through and the clip is loaded again.
			if( isPlay && bSameChk )
			{
				// フェードイン
				// SEはここで一旦停止す
				if( type == SOUND_TYPE.ADV_SE ) tempSource.Stop();
				
				// The stop just above makes this true for SE slot 0, so that clip restarts from
				// the beginning.
				if( !tempSource.isPlaying && tempSource.clip.loadState == AudioDataLoadState.Loaded )
				{
					tempSource.Play();
					
					if( time >= 0 )
					{	// fadeTime > 0
						StartCoroutine( SoundThreadFade(tempSource,type,time,false) );
					}

					// BGMにフェードアウトさせるかラストはとめる
					if( type == SOUND_TYPE.ADV_BGM )
					{
						// The non-current BGM source holds the previous track: if it is playing it
						// fades out over the same time, and if it is idle it is cleared now.
						AudioSource tmpSound = ((m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM2:m_advBGM1);
						if( tmpSound.clip != null )
						{
							if( tmpSound.isPlaying )
							{	// 再生中だったら透明にする
								StartCoroutine( SoundThreadFade(((m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM2:m_advBGM1),type,time ,true) );
							}
							else
							{
								tmpSound.Stop();
								tmpSound.clip = null;
								Resources.UnloadUnusedAssets();
							}
						}
					}
					yield break;
				}
			}
		}
		
		// データを破棄して再セット
		if( tempSource.clip != null )
		{
			// A clip that is still loading its data is told to unload it before the source drops
			// the clip.
			if( tempSource.clip.loadState == AudioDataLoadState.Loading )
			{
				tempSource.clip.UnloadAudioData();
			}
		}
		
		tempSource.loop				= bLoop;
		tempSource.panStereo		= pan;
		tempSource.clip				= null;
		
		// 格納場所探し
		ResourceManager res = null;
		int resIndex = -1;
		// Takes the first free slot in m_res; when all 100 slots are busy the request ends without
		// loading.
		for( int i=0 ; i<m_res.Length ; ++i )
		{
			if( m_res[i] == null )
			{
				res = m_res[i] = new ResourceManager();
				resIndex = i;
				break;
			}
		}
		
		// 格納場所がなかったら終了
		if( res == null ) yield break;
		
		bool isAsync = true;

		// ダウンロード
		switch( type )
		{
		case SOUND_TYPE.ADV_BGM:
			// The folder depends on type: bgm, voice for all three voice sources, and se or slg_se
			// for SE depending on isSystemSE. If the load fails to start, the slot is freed again.
			if( !res.LoadResourceAsync("bgm", file_name, null, isAsync, false, true, false) )
			{
				// ロードができなかったら終了
				res.Finalization();
				res = null;
				m_res[resIndex] = null;
				yield break;
			}
			break;

		case SOUND_TYPE.ADV_VOICE:
		case SOUND_TYPE.ADV_VOICE_WOMAN:
		case SOUND_TYPE.ADV_VOICE_BG:
			if( !res.LoadResourceAsync("voice", file_name, null, isAsync, false, true, false) )
			{
				// ロードができなかったら終了
				res.Finalization();
				res = null;
				m_res[resIndex] = null;
				yield break;
			}
			break;

		case SOUND_TYPE.ADV_SE:
		default:
			if( !res.LoadResourceAsync(isSystemSE?"slg_se":"se", file_name, null, isAsync, false, true, false) )
			{
				// ロードができなかったら終了
				res.Finalization();
				res = null;
				m_res[resIndex] = null;
				yield break;
			}
			break;
		}
		
		// 終わるまで待機
		while( res.IsLoading() )
		{
			yield return null;
		}

		// The clip is taken before the loader is released, and the slot is then freed for the next
		// request.
		AudioClip pClip = res.UpdateAudioResource();
		
		res.ReleaseResource();
		res.Finalization();
		res = null;
		m_res[resIndex] = null;
		
		// nullだったら
		if( pClip == null )
		{
			yield break;
		}

		// 名前登録
		pClip.name = file_name;

		// The clip was renamed to the normalized name so that IsSameFile and IsPlaySameFile can
		// recognise it later. This loop waits until its audio data is ready; a Failed state ends
		// the coroutine without assigning the clip.
		while( pClip.loadState == AudioDataLoadState.Loading			||
				pClip.loadState == AudioDataLoadState.Unloaded )
		{
			yield return null;
		}
		
		if( pClip.loadState != AudioDataLoadState.Loaded )
		{
			yield break;
		}
		
		// ロードが完了
		tempSource.clip				= pClip;
		
		if( isPlay )
		{
			tempSource.Play();
			
			SceneManager.GetDataManager().SetResetVolume();
			
			// fadeTimeの結果によりVolume変化
			if( type != SOUND_TYPE.ADV_SE && time >= 0 )
			{
				// SE gets no fade-in. Other types ramp from the source's current volume to the
				// setting over time milliseconds, and with time 0 they jump to the setting on the
				// first frame.
				StartCoroutine( SoundThreadFade(tempSource,type,time,false) );
			}		
		}

		// BGMにフェードアウトさせるかラストはとめる
		if( type == SOUND_TYPE.ADV_BGM )
		{
			// Same hand-off as in the same-file branch: the previous BGM fades out or is cleared.
			// This also runs when isPlay is false.
			AudioSource tmpSound = ((m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM2:m_advBGM1);
			if( tmpSound.clip != null )
			{
				if( tmpSound.isPlaying )
				{	// 再生中だったら透明にする
					StartCoroutine( SoundThreadFade( (m_currBGMNo==CurrentBGMNo.BGM1)?m_advBGM2:m_advBGM1,type,time ,true) );
				}
				else
				{
					tmpSound.Stop();
					tmpSound.clip = null;
					Resources.UnloadUnusedAssets();
				}
			}
		}
	}
	
	// 	音量変化を行うため
	IEnumerator SoundThreadFade(AudioSource tempSource,SOUND_TYPE type,uint time,bool fadeOut)
	{
		
		//	 現在の音量と時間に鳴らして開始
		float toVol	= -1;
		
		// A fade-in targets the stored setting for type, the same as SetVolume except that SE has
		// no 0.1 floor; a fade-out targets 0.
		if( fadeOut == false )
		{
			SystemData.SystemDataStruct	pSystemData = SceneManager.GetDataManager().GetSystemData().SystemDataProperty;
			if( type == SOUND_TYPE.ADV_BGM )
			{
				toVol = pSystemData.adv_bgm_volume;
			}
			else if( type == SOUND_TYPE.ADV_VOICE )
			{
				toVol = (pSystemData.adv_voice_playtype!=0)?0:pSystemData.adv_voice_volume;
			}
			else if( type == SOUND_TYPE.ADV_VOICE_WOMAN )
			{
				toVol = pSystemData.adv_voice_volume;
			}
			else if( type == SOUND_TYPE.ADV_VOICE_BG )
			{
				toVol = pSystemData.adv_voice_volume;
			}
			else if( (int)type>=(int)SOUND_TYPE.ADV_SE		&&
					 (int)type<=(int)(SOUND_TYPE.ADV_SE+3)	)
			{
				toVol = pSystemData.adv_se_volume;
			}
		}
		else
		{
			toVol = 0;
		}

		float toVolume = toVol;
		// The clip is kept so that the loop ends as soon as the source gets another clip or loses
		// it, e.g. through a newer load or Stop.
		AudioClip fadeClip = tempSource.clip;

		DataManager pData = SceneManager.GetDataManager();
		if( pData == null )
		{
			yield break;
		}

		// 時刻取得
		UInt64 startTime = (UInt64)DateTime.Now.Hour * 60 * 60 * 1000 + (UInt64)DateTime.Now.Minute * 60 * 1000 + (UInt64)DateTime.Now.Second * 1000 + (UInt32)DateTime.Now.Millisecond;
		
		while( true )
		{
			if( tempSource.clip != fadeClip ) yield break;

			// Time is counted in milliseconds since midnight and read each frame; dTime is the
			// time since the previous frame, and startTime moves forward at every step.
			UInt64 nowTime = (UInt64)DateTime.Now.Hour * 60 * 60 * 1000 + (UInt64)DateTime.Now.Minute * 60 * 1000 + (UInt64)DateTime.Now.Second * 1000 + (UInt32)DateTime.Now.Millisecond;

			// 	経過時間
			UInt64 dTime = nowTime - startTime;
			
			// 	時刻更新
			startTime = nowTime;
			
			//	もし処理できませんでしたら
			if( dTime == 0 )
			{
				// A frame with no measured elapsed time leaves the volume unchanged.
				yield return null;
				continue;
			}

			// 	現在の音量
			float now_vol = tempSource.volume;
			
			//	最後の調整
			bool isLastTime = ( time <= dTime );

			// 	経過割合を算出
			float percent = ( time > 0 )?(float)dTime/(float)time:0;
			
			// 	このフレームで設定する音量
			float setVol = ( isLastTime )	?	toVolume
											:	((toVolume-now_vol)*percent) + now_vol;
			
			// 	次のセット用に時間を短縮
			uint next_time = isLastTime?0:( time - (uint)dTime );
			// time holds the remaining milliseconds, and each frame closes dTime/time of the
			// remaining gap. E.g. volume 0, target 1, time 1000, dTime 20 gives volume 0.02 and
			// time 980; the step that uses up the remaining time sets the target exactly.
			time = next_time;
			
			//	 目標の音量に達した
			if( fadeOut == false && now_vol >= toVolume ||			//	 フェードイン 正該数において数値が大きくなる
				fadeOut == true && now_vol <= toVolume ||			//	 フェードアウト 数値が小さくなる
				isLastTime 											//	終了の判定（時刻がなくなった）
			)
			{
				// 	フェード終了でセット終了（時刻が発生してなかったらmaxでセット
				tempSource.volume = toVol;

				//	フェードが終わったら終了
				if( fadeOut )
				{
					// A finished fade-out also stops the source and releases its clip, as Stop
					// does when time is 0.
					tempSource.Stop();
					tempSource.clip = null;
					Resources.UnloadUnusedAssets();
				}
				
				//	再生終了
				break;
			}
			tempSource.volume = setVol;
			
			yield return null;
		}
	}

	// 	SE,VOICEの完了＝サウンドの削除を待つために必要な物
	private bool IsSameFile( AudioSource audio , string name)
	{
		// Matches by clip name only, whether the clip is playing or not; IsPlaySameFile below also
		// requires the source to be playing.
		if( audio.clip == null ) return false;			// 	サウンドがnullだったのでチェーク不要		
		
		// 	名前をチェーク
		if( name != audio.clip.name ) return false;			// 	名前が違ったので None
				
		return true;
	}

	// 	SE,VOICEの完了＝サウンドの削除を待つために必要な物
	private bool IsPlaySameFile( AudioSource audio , string name )
	{
		if( audio.clip == null ) return false;			// 	サウンドがnullだったのでチェーク不要		
		
		// 	名前をチェーク
		if( name != audio.clip.name ) return false;			// 	名前が違ったので None
		
		// A matching clip that has stopped counts as different, so SoundThreadLoad goes on and
		// loads into the other BGM source.
		if( !audio.isPlaying )		return false;			// 	サウンドは再生されていないため
		
		return true;
	}

	void Start()
	{
		// 最初の初期化
		Init();
	}

	// 初期化
	void Init()
	{
		// Runs once; setting m_currBGMNo to NUM marks that no BGM source has been used yet.
		if( m_isInit ) return;
		
		m_isInit = true;

		m_currBGMNo		= CurrentBGMNo.NUM;
		
		m_res	= new ResourceManager[100];
		for( int i=0 ; i<m_res.Length ; ++i )
		{
			m_res[i]	= null;
		}
	}

	void OnDestroy()
	{
		// Releases loaders still held in slots, for example by load coroutines that ended when the
		// object was destroyed.
		if( m_res != null )
		{
			for( int i=0 ; i<m_res.Length ; ++i )
			{
				if( m_res[i] != null )
				{
					m_res[i].ReleaseResource();
					m_res[i].Finalization();
				}
				m_res[i] = null;
			}
		}
	}
}
