/*
 * Static front end for sound playback. Each static call forwards to the AudioManager of the first
 * AudioMain to wake, and returns quietly when there is none or when SceneManager.IsCreateInstance
 * is false. SetSoundData turns server id and number pairs into file-name maps for BGM, generic SE
 * and battle SE, which the play methods look up by enum. Attack effect sounds and voices build
 * their names or ids directly instead. SetSoundData must run before PlayBGM, and before the SE
 * calls if they are to make any sound.
 */
using System.Collections.Generic;

using SimpleJSON;

using UnityEngine;

public class AudioMain : MonoBehaviour
{
    public struct SoundDataGroup
    {
        public SoundData[] bgm_data;
        public SoundData[] se_data;
        public SoundData[] se_battle_data;

        /// <summary>
        /// A missing or empty section leaves its array null, and SetSoundData reads every array's
        /// Length, so all three sections must be present.
        /// </summary>
        public SoundDataGroup(JSONNode node)
        {
            bgm_data = null;
            se_data = null;
            se_battle_data = null;

            if (node.Count > 0)
            {
                // BGM
                if (node["bgm_data"].Count > 0)
                {
                    bgm_data = new SoundData[node["bgm_data"].Count];
                    for (int i = 0; i < bgm_data.Length; i++)
                    {
                        // Entries are read by index, so each array keeps the server's order.
                        bgm_data[i] = new SoundData(node["bgm_data"][i]);
                    }
                }

                // 汎用SE
                if (node["se_data"].Count > 0)
                {
                    se_data = new SoundData[node["se_data"].Count];
                    for (int i = 0; i < se_data.Length; i++)
                    {
                        se_data[i] = new SoundData(node["se_data"][i]);
                    }
                }

                // 戦闘用SE
                if (node["se_battle_data"].Count > 0)
                {
                    se_battle_data = new SoundData[node["se_battle_data"].Count];
                    for (int i = 0; i < se_battle_data.Length; i++)
                    {
                        se_battle_data[i] = new SoundData(node["se_battle_data"][i]);
                    }
                }
            }
        }
    }

    public struct SoundData
    {
        public ushort id;

        public ushort no; // 音を再生する時に必要

        public SoundData(JSONNode node)
        {
            // An empty node yields id 0 and no 0.
            if (node.Count > 0)
            {
                id = node["id"].AsUShort;
                no = node["no"].AsUShort;
            }
            else
            {
                id = 0;
                no = 0;
            }
        }
    }

    /// <summary>
    /// SetSoundData casts server ids straight to these enums, so the values must match the server's
    /// BGM ids; ids 2 and 3 have no member here.
    /// </summary>
    public enum BGM
    {
        TITLE = 1,
        HOME = 4,
        GACHA = 5,
        FORMATION = 6,
        BATTLE =7,
        QUEST = 8,
        REMODEL = 9,
        RESULT =10,
        COLLECTION = 11,
        SHOP = 12,
        EVENT = 13,
    }

    // 汎用SE
    public enum SE_GENERIC
    {
        /// <summary>
        /// Ids start at 1 and run one by one up to FANFARE at 5.
        /// </summary>
        BTN_CLICK = 1,
        RETURN,
        BATTLE_BTN_CLICK,
        PAGE,
        FANFARE

    }

    // 戦闘用
    public enum SE_BATTLE
    {
        /// <summary>
        /// Values run on from 2 by one each, so inserting a member shifts every later id away from
        /// the server's numbering; BATTLE_NUM ends the list.
        /// </summary>
        WAVE_ON = 2,                //ターン開始SE
        START_CUTIN,                //戦闘開始カットイン出現SE
        LAND_MOVE,                  //地上移動
        OCENA_MOVE,                 //海上移動
        SKY_MOVE,                   //空移動
        DEAD,                       //死亡
        SKILL,                      //スキル
        SP_SKILL,                   //必殺スキル
        MOVE_TAIYA,                 //移動系必殺スキル
        NONE4,
        NONE5,
        BUFF,                       //バフ
        DEBUFF,                     //デバフ
        HEAL,                       //回復
        ABNORMAL,                   //状態異常
        ACTIVE＿LANE,               //行動レーン選択開始
        NONE6,
        BLAST_LAND,                //地上必殺（範囲）
        BLAST_SEA,                 //海上必殺（範囲）
        NONE7,
        NONE8,
        NONE9,
        RESOLUSSON,                //蘇生
        VICTORY,                   //戦闘終了
        LOSE,                      //戦闘失敗
        TRESURE,                   //チェスト
        SELECT,                    //選択系アクション
        ACTIVE_LANE_NEXT,          //次レーン行動へ
        HISATU_SKY_KO,             //空必殺単体
        HISATU_SKY_ALL,            //空必殺範囲
        HISATU_LAND_KO,            //地上必殺単体
        HISATU_LAND_ALL,           //地上必殺範囲
        HISATU_OCEAN_KO,           //海上必殺単体
        HISATU_OCEAN_ALL,          //海上必殺範囲
        WARRNING,                  //ウォーニング
        BATTLE_NUM                    //最大変数
    }
    
    /// <summary>
    /// The AudioManager that does all loading and playback for the static calls.
    /// </summary>
    [SerializeField]
    private AudioManager m_iAdv;
    /// <summary>
    /// Set by the first Awake only; later AudioMain objects stay alive but the static methods never
    /// use them.
    /// </summary>
    private static AudioMain instance;
    /// <summary>
    /// Maps from enum to file name, filled by SetSoundData.
    /// </summary>
    private Dictionary<SE_GENERIC, string> m_Se_Generic = new Dictionary<SE_GENERIC, string>();
    private Dictionary<SE_BATTLE, string> m_Se_Battle = new Dictionary<SE_BATTLE, string>();
    private Dictionary<BGM, string> m_BgmDict = new Dictionary<BGM, string>();
    /// <summary>
    /// Records the BGM last passed to PlayBGM.
    /// </summary>
    private BGM m_Bgm = BGM.HOME;

    /// <summary>
    /// Unlike the SE methods, there is no ContainsKey check here, so a BGM not registered by
    /// SetSoundData makes the dictionary indexer throw KeyNotFoundException. Only name, isPlay,
    /// fadeTime, bLoop and pan reach the AudioManager.
    /// </summary>
    public static void PlayBGM(BGM name, bool isPlay = true, uint fadeTime = 0, bool bLoop = false, float pan = 0.0f, bool bStack = false, bool bSameChk = false, bool isSystemSE = false)
    {
        if (instance == null)
            return;

        if( false == SceneManager.IsCreateInstance() )
            return; // 忍者対策

        // Stored before the lookup, so m_Bgm changes even if the lookup below throws.
        instance.m_Bgm = name;
        instance.m_iAdv.SoundLoad(AudioManager.SOUND_TYPE.ADV_BGM, instance.m_BgmDict[name], isPlay, fadeTime, bLoop, pan, false, false, false, false);
    }

    public static void StopBGM()
    {
        if (instance == null)
            return;

        if( false == SceneManager.IsCreateInstance() )
            return; // 忍者対策

        instance.m_iAdv.Stop(AudioManager.SOUND_TYPE.ADV_BGM, 0);
    }

    public static void CheckFadeOutBgm(SceneManager.GAME_SCENE nextScene)
    {
    } // CheckFadeOutBgm()

    public static void PlaySE_Generic(int channel, SE_GENERIC name)
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        if (instance.m_Se_Generic.ContainsKey(name))
        {
            // Channels are consecutive SOUND_TYPE values starting from SLG_SE, so channel 2 plays
            // on SLG_SE + 2. Names that are not in the map play nothing.
            instance.m_iAdv.SoundLoad((AudioManager.SOUND_TYPE)((int)AudioManager.SOUND_TYPE.SLG_SE + channel), instance.m_Se_Generic[name], true, 0, false, 0.0f, false, false, true);
        }
    }

    public static void PlaySE_Battle(SE_BATTLE name)
    {
        PlaySE_Battle(0, name);
    }

    public static void PlaySE_Battle(int channel, SE_BATTLE name)
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        if (instance.m_Se_Battle.ContainsKey(name))
        {
            instance.m_iAdv.SoundLoad((AudioManager.SOUND_TYPE)((int)AudioManager.SOUND_TYPE.SLG_SE + channel), instance.m_Se_Battle[name], true, 0, false, 0.0f, false, false, true);
        }
    }

    public static void PlaySE_Atk_Effect(int channel, Battle.Script.Effects.ATTACK_EFFECT_TYPE type)
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        // The file name is the effect type's numeric value plus a suffix, so value 3 gives 3atk;
        // the hit and special variants below use hit and spa.
        string str = ((int)type).ToString();
        str += "atk";

        instance.m_iAdv.SoundLoad((AudioManager.SOUND_TYPE)((int)AudioManager.SOUND_TYPE.SLG_SE + channel), str, true, 0, false, 0.0f, false, false, true);
    }

    public static void PlaySE_Hit_Effect(int channel, Battle.Script.Effects.ATTACK_EFFECT_TYPE type)
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        string str = ((int)type).ToString();
        str += "hit";

        instance.m_iAdv.SoundLoad((AudioManager.SOUND_TYPE)((int)AudioManager.SOUND_TYPE.SLG_SE + channel), str, true, 0, false, 0.0f, false, false, true);
    }

    public static void PlaySE_SpecialAtk_Effect(int channel, Battle.Script.Effects.ATTACK_EFFECT_TYPE type)
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        string str = ((int)type).ToString();
        str += "spa";

        instance.m_iAdv.SoundLoad((AudioManager.SOUND_TYPE)((int)AudioManager.SOUND_TYPE.SLG_SE + channel), str, true, 0, false, 0.0f, false, false, true);
    }

    public static void PlayVoice(AudioManager.VOICE_TYPE type, uint card_id)
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        // The AudioManager picks the voice file from the voice type and the card id.
        instance.m_iAdv.VoiceLoad(type, card_id, true, 0, false, 0.0f, false, false, true);
    }
    public static void PlayVoice(AudioManager.VOICE_TYPE type, int card_id)
    {
        PlayVoice(type, (uint)card_id);
    }
    public static void PlayVoice(string file, bool isWaitSwitchScene = false)
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        // Plays a named file on the ADV_VOICE_WOMAN channel, the same one StopVoice() stops;
        // isWaitSwitchScene is passed through to SoundLoad.
        instance.m_iAdv.SoundLoad(AudioManager.SOUND_TYPE.ADV_VOICE_WOMAN, file, true, 0, false, 0.0f, false, true, false, isWaitSwitchScene );
    }

    /// <summary>
    /// Returns false whenever one of the guards stops the call.
    /// </summary>
    public static bool IsPlayingVoice()
    {
        if (instance == null)
            return false;

        if (false == SceneManager.IsCreateInstance())
            return false; // 忍者対策

        return instance.m_iAdv.IsPlayVoice();
    }
    public static void PauseVoice()
    {
        instance.m_iAdv.PauseVoice();
    }
    public static void UnpauseVoice()
    {
        instance.m_iAdv.UnpauseVoice();
    }
    public static void StopVoice()
    {
        if (instance == null)
            return;

        if (false == SceneManager.IsCreateInstance())
            return; // 忍者対策

        instance.m_iAdv.Stop(AudioManager.SOUND_TYPE.ADV_VOICE_WOMAN, 0);
    }

    /// <summary>
    /// Stops by voice type, while StopVoice() stops the ADV_VOICE_WOMAN channel.
    /// </summary>
    public static void StopVoice(AudioManager.VOICE_TYPE type)
    {
        if (instance == null)
            return;

        if ( false == SceneManager.IsCreateInstance() )
            return; // 忍者対策

        instance.m_iAdv.Stop(type, 0);
    }

    /// <summary>
    /// Both fade calls pass the type and the time through unchanged, under the same guards as the
    /// other methods.
    /// </summary>
    public static void SoundFadeIn(AudioManager.SOUND_TYPE type, uint time)
    {
        if( instance == null )
            return;

        if ( false == SceneManager.IsCreateInstance() )
            return; // 忍者対策

        instance.m_iAdv.SoundFadeIn( type, time );
    }

    public static void SoundFadeOut(AudioManager.SOUND_TYPE type, uint time)
    {
        if( instance == null )
            return;

        if ( false == SceneManager.IsCreateInstance() )
            return; // 忍者対策

        instance.m_iAdv.SoundFadeOut( type, time );
    }

    /// <summary>
    /// Clears and rebuilds all three maps, and each number becomes a zero-padded file name: no 7
    /// gives bgm_07, sys_se007 or slg_se007. Dictionary.Add throws on a repeated id, so ids must be
    /// unique within each section.
    /// </summary>
    public static void SetSoundData(SoundDataGroup data)
    {
        if ( false == SceneManager.IsCreateInstance() )
            return; // 忍者対策

        // With no instance the data is dropped, so this must run after an AudioMain has woken.
        if (instance != null)
        {
            instance.m_BgmDict.Clear();
            for (int i = 0; i < data.bgm_data.Length; i++)
            {
                instance.m_BgmDict.Add((BGM)data.bgm_data[i].id, "bgm_" + data.bgm_data[i].no.ToString("D2"));
            }
            instance.m_Se_Generic.Clear();
            for (int i = 0; i < data.se_data.Length; i++)
            {
                instance.m_Se_Generic.Add((SE_GENERIC)data.se_data[i].id, "sys_se" + data.se_data[i].no.ToString("D3"));
            }
            instance.m_Se_Battle.Clear();
            for (int i = 0; i < data.se_battle_data.Length; i++)
            {
                instance.m_Se_Battle.Add((SE_BATTLE)data.se_battle_data[i].id, "slg_se" + data.se_battle_data[i].no.ToString("D3"));
            }
        }
    }
    private void Init()
    {

    }

    private void Awake()
    {
        // The first one wins, and a later duplicate leaves instance unchanged.
        if (instance == null)
        {
            instance = this;
            Init();
        }
    }
}
