/*
 * Keeps the settings in one struct and mirrors every field to PlayerPrefs under keys made of a
 * fixed prefix plus the field name. Load reads each key with a default for keys never saved, and
 * Save writes all fields and then flushes PlayerPrefs. The byte and uint fields are stored as
 * ints, so they are cast in both directions.
 */
using UnityEngine;

/// <summary>
/// システム設定(音量、ADVの文字送り等)、PlayerPrefsに保存する
/// </summary>
public class SystemData
{
	/// <summary>
	/// 設定項目(DataManager.SetVolumeで一時的に変える音量)
	/// </summary>
	public enum SystemDataDefine
	{
		ADV_BGM_VOLUME,
		ADV_SE_VOLUME,
		ADV_VOICE_VOLUME,
		SLG_BGM_VOLUME,
		SLG_SE_VOLUME,
		SLG_VOICE_VOLUME,
	}

	/// <summary>
	/// 設定値(音量は0.0～1.0)
	/// </summary>
	public struct SystemDataStruct
	{
		public float	adv_mes_speed;		// 文字送りの速さ(倍率)
		public float	adv_auto_speed;		// オート送りの待ち(倍率)
		public byte		adv_effect;			// 1:演出を瞬殺する
		public uint		adv_voice_playtype;	// 0以外:ボイスを再生しない
		public float	adv_bgm_volume;
		public float	adv_se_volume;
		public float	adv_voice_volume;
		public float	slg_bgm_volume;
		public float	slg_se_volume;
		public float	slg_voice_volume;
	}

	private const string KEY = "SystemData.";

	/// <summary>
	/// Public so callers can change settings in place; SystemDataProperty returns a copy of the
	/// struct, so changes through it never reach this object.
	/// </summary>
	public SystemDataStruct m_sysDataStruct;

	public SystemDataStruct SystemDataProperty
	{
		get { return m_sysDataStruct; }
	}

	/// <summary>
	/// 保存されている設定を読み込む(無ければ初期値)
	/// </summary>
	public void Load()
	{
		m_sysDataStruct.adv_mes_speed		= PlayerPrefs.GetFloat(KEY + "adv_mes_speed", 1f);
		// Defaults: message speed 1, auto wait 0.5, effect and voice type 0, and every volume 1.
		m_sysDataStruct.adv_auto_speed		= PlayerPrefs.GetFloat(KEY + "adv_auto_speed", 0.5f);
		m_sysDataStruct.adv_effect			= (byte)PlayerPrefs.GetInt(KEY + "adv_effect", 0);
		m_sysDataStruct.adv_voice_playtype	= (uint)PlayerPrefs.GetInt(KEY + "adv_voice_playtype", 0);
		m_sysDataStruct.adv_bgm_volume		= PlayerPrefs.GetFloat(KEY + "adv_bgm_volume", 1f);
		m_sysDataStruct.adv_se_volume		= PlayerPrefs.GetFloat(KEY + "adv_se_volume", 1f);
		m_sysDataStruct.adv_voice_volume	= PlayerPrefs.GetFloat(KEY + "adv_voice_volume", 1f);
		m_sysDataStruct.slg_bgm_volume		= PlayerPrefs.GetFloat(KEY + "slg_bgm_volume", 1f);
		m_sysDataStruct.slg_se_volume		= PlayerPrefs.GetFloat(KEY + "slg_se_volume", 1f);
		m_sysDataStruct.slg_voice_volume	= PlayerPrefs.GetFloat(KEY + "slg_voice_volume", 1f);
	}

	/// <summary>
	/// 設定を保存する
	/// </summary>
	public void Save()
	{
		PlayerPrefs.SetFloat(KEY + "adv_mes_speed", m_sysDataStruct.adv_mes_speed);
		PlayerPrefs.SetFloat(KEY + "adv_auto_speed", m_sysDataStruct.adv_auto_speed);
		PlayerPrefs.SetInt(KEY + "adv_effect", m_sysDataStruct.adv_effect);
		// The int is read back with a uint cast, so the round trip keeps the bits of any uint
		// value.
		PlayerPrefs.SetInt(KEY + "adv_voice_playtype", (int)m_sysDataStruct.adv_voice_playtype);
		PlayerPrefs.SetFloat(KEY + "adv_bgm_volume", m_sysDataStruct.adv_bgm_volume);
		PlayerPrefs.SetFloat(KEY + "adv_se_volume", m_sysDataStruct.adv_se_volume);
		PlayerPrefs.SetFloat(KEY + "adv_voice_volume", m_sysDataStruct.adv_voice_volume);
		PlayerPrefs.SetFloat(KEY + "slg_bgm_volume", m_sysDataStruct.slg_bgm_volume);
		PlayerPrefs.SetFloat(KEY + "slg_se_volume", m_sysDataStruct.slg_se_volume);
		PlayerPrefs.SetFloat(KEY + "slg_voice_volume", m_sysDataStruct.slg_voice_volume);
		// PlayerPrefs.Save writes to disk right away instead of waiting for the application to
		// quit.
		PlayerPrefs.Save();
	}
}
