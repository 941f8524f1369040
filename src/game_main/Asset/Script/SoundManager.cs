/*
 * Maps 0–1 volume settings for six channels (BGM, SE and voice, each for ADV and SLG) onto exposed
 * AudioMixer parameters. GetSoundManager hands out one lazily created instance whose mixer starts
 * as null. SetVolume and GetVolume do nothing, or return 0, until InitSoundMgr supplies a mixer.
 * SetResetVolume pushes the stored user settings through SetVolume.
 */
using UnityEngine;
using UnityEngine.Audio;

//--------------------------------------------------------------------
//  サウンド管理
//--------------------------------------------------------------------
public class SoundManager
{
    /// <summary>
    /// Created on first GetSoundManager call and reused afterwards.
    /// </summary>
    private static SoundManager s_soundDummy = null;

    public static int VOLUME_DB_MIN = -40;
    public static int VOLUME_DB_MAX = 0;
    /// <summary>
    /// Used for silence, well below the -40 dB floor of the normal range, so zero volume is
    /// effectively muted.
    /// </summary>
    public static int VOLUME_DB_ZERO = -80;

    //	操作する音量のタイプ
    public enum VOLUME_TYPE
    {
        ADV_BGM,		//	ADV内のBGMの音量
        SLG_BGM,		//	戦闘内でのBGMの音量
        ADV_SE,			//	ADV内のSEの音量
        SLG_SE,			//	戦闘内でのSEの音量
        ADV_VOICE,		//	ADV内のボイス音量
        SLG_VOICE,		//	戦闘内でのボイス音量
    }

    //	オーディオミキサー
    private AudioMixer m_audioMixer = null;

    //---------------------------------------------------------------
    //	インスタンスの取得
    //---------------------------------------------------------------
    public static SoundManager GetSoundManager()
    {
        if (s_soundDummy != null)
        {
            return s_soundDummy;
        }

        //	新たにインスタンスを作成する
        s_soundDummy = new SoundManager();

        //	新たに作成したものが最新の物であることを識別する為に渡しておく
        s_soundDummy.InitSoundMgr(null);
        // The new instance was given a null mixer, so it stays inert until InitSoundMgr is called
        // again with a real one.
        return s_soundDummy;
    }


    //---------------------------------------------------------------
    //	サウンドマネージャー初期化処理
    //---------------------------------------------------------------
    public void InitSoundMgr(AudioMixer mixer)
    {
        // Replaces any earlier mixer; passing null turns the setters and getters back into no-ops.
        m_audioMixer = mixer;
    }

    //---------------------------------------------------------------
    //	音量のセット処理（0.0～1.0を-40dB～0dBの範囲に変換
    //---------------------------------------------------------------
    public void SetVolume(SoundManager.VOLUME_TYPE type, float value)
    {
        if (m_audioMixer == null)
        {
            return;
        }

        switch (type)
        {
            case SoundManager.VOLUME_TYPE.ADV_BGM:
                // A value of 0 or below gives -80 dB. Otherwise Mathf.Lerp clamps the value to
                // 0–1: 0.5 gives -20 dB, 0.01 gives -39.6 dB, and 1.5 gives 0 dB.
                if (value <= 0.0f)
                    m_audioMixer.SetFloat("ADV_BGMVolume", VOLUME_DB_ZERO);
                else
                    m_audioMixer.SetFloat("ADV_BGMVolume", Mathf.Lerp(VOLUME_DB_MIN, VOLUME_DB_MAX, value));
                break;
            case SoundManager.VOLUME_TYPE.SLG_BGM:
                if (value <= 0.0f)
                    m_audioMixer.SetFloat("SLG_BGMVolume", VOLUME_DB_ZERO);
                else
                    m_audioMixer.SetFloat("SLG_BGMVolume", Mathf.Lerp(VOLUME_DB_MIN, VOLUME_DB_MAX, value));
                break;
            case SoundManager.VOLUME_TYPE.ADV_SE:
                if (value <= 0.0f)
                    m_audioMixer.SetFloat("ADV_SEVolume", VOLUME_DB_ZERO);
                else
                    m_audioMixer.SetFloat("ADV_SEVolume", Mathf.Lerp(VOLUME_DB_MIN, VOLUME_DB_MAX, value));
                break;
            case SoundManager.VOLUME_TYPE.SLG_SE:
                if (value <= 0.0f)
                    m_audioMixer.SetFloat("SLG_SEVolume", VOLUME_DB_ZERO);
                else
                    m_audioMixer.SetFloat("SLG_SEVolume", Mathf.Lerp(VOLUME_DB_MIN, VOLUME_DB_MAX, value));
                break;
            case SoundManager.VOLUME_TYPE.ADV_VOICE:
                if (value <= 0.0f)
                    m_audioMixer.SetFloat("ADV_VoiceVolume", VOLUME_DB_ZERO);
                else
                    m_audioMixer.SetFloat("ADV_VoiceVolume", Mathf.Lerp(VOLUME_DB_MIN, VOLUME_DB_MAX, value));
                break;
            case SoundManager.VOLUME_TYPE.SLG_VOICE:
                if (value <= 0.0f)
                    m_audioMixer.SetFloat("SLG_VoiceVolume", VOLUME_DB_ZERO);
                else
                    m_audioMixer.SetFloat("SLG_VoiceVolume", Mathf.Lerp(VOLUME_DB_MIN, VOLUME_DB_MAX, value));
                break;
        }
    }

    //---------------------------------------------------------------
    //	指定した音量タイプの現在の値を取得する
    //---------------------------------------------------------------
    public float GetVolume(SoundManager.VOLUME_TYPE type)
    {
        if (m_audioMixer == null)
        {
            return 0.0f;
        }

        // Returns decibels, not the 0–1 input. After SetVolume(type, 0.5) this reads -20, and
        // after a mute -80. A parameter the mixer lacks yields 0, the same as full volume.
        float value = 0.0f;

        switch (type)
        {
            case SoundManager.VOLUME_TYPE.ADV_BGM:
                if (m_audioMixer.GetFloat("ADV_BGMVolume", out value))
                    return value;
                return 0.0f;
            case SoundManager.VOLUME_TYPE.SLG_BGM:
                if (m_audioMixer.GetFloat("SLG_BGMVolume", out value))
                    return value;
                return 0.0f;
            case SoundManager.VOLUME_TYPE.ADV_SE:
                if (m_audioMixer.GetFloat("ADV_SEVolume", out value))
                    return value;
                return 0.0f;
            case SoundManager.VOLUME_TYPE.SLG_SE:
                if (m_audioMixer.GetFloat("SLG_SEVolume", out value))
                    return value;
                return 0.0f;
            case SoundManager.VOLUME_TYPE.ADV_VOICE:
                if (m_audioMixer.GetFloat("ADV_VoiceVolume", out value))
                    return value;
                return 0.0f;
            case SoundManager.VOLUME_TYPE.SLG_VOICE:
                if (m_audioMixer.GetFloat("SLG_VoiceVolume", out value))
                    return value;
                return 0.0f;
        }
        return 0.0f;
    }

    //---------------------------------------------------------------
    //	ユーザーの保存音量からのリセット処理
    //---------------------------------------------------------------
    public void SetResetVolume()
    {
        DataManager dataManager = SceneManager.GetDataManager();
        // If either lookup returns null, the mixer is left unchanged.
        if (dataManager == null)
        {
            return;
        }
        SystemData systemData = dataManager.GetSystemData();
        if (systemData == null)
        {
            return;
        }

        // Each stored value goes through the same 0–1 to dB mapping and the same null-mixer check
        // as a direct SetVolume call.
        SetVolume(VOLUME_TYPE.ADV_BGM, systemData.m_sysDataStruct.adv_bgm_volume);
        SetVolume(VOLUME_TYPE.ADV_SE, systemData.m_sysDataStruct.adv_se_volume);
        SetVolume(VOLUME_TYPE.ADV_VOICE, systemData.m_sysDataStruct.adv_voice_volume);
        SetVolume(VOLUME_TYPE.SLG_BGM, systemData.m_sysDataStruct.slg_bgm_volume);
        SetVolume(VOLUME_TYPE.SLG_SE, systemData.m_sysDataStruct.slg_se_volume);
        SetVolume(VOLUME_TYPE.SLG_VOICE, systemData.m_sysDataStruct.slg_voice_volume);
    }
}
