/*
 * Sound settings panel with three sliders indexed by SOUND_TYPE. OnEnable copies the saved SLG
 * volumes into the sliders. Each slider change writes the value to both the SLG and the ADV volume
 * of its type, saves the config and reapplies the volumes. OnDown and OnUp switch a slider's
 * highlight while it is being dragged.
 */
using UnityEngine;

public class HomeSoundConfig : MonoBehaviour
{
	public enum SOUND_TYPE
	{
		BGM = 0,
		SE,
		VOICE,
		NUM
	}

	/// <summary>
	/// Cached in OnEnable and written through by OnChangeValue, so the panel must first have been
	/// enabled while a data manager with system data existed.
	/// </summary>
	private SystemData	m_SystemData;

	/// <summary>
	/// All three arrays are sized three, matching BGM, SE and VOICE; NUM is the count.
	/// </summary>
	[SerializeField]
	private UnityEngine.UI.Slider[]	_Sliders = new UnityEngine.UI.Slider[3];

	[SerializeField]
	private UnityEngine.UI.Image[]	_BackGrounds = new UnityEngine.UI.Image[3];
	[SerializeField]
	private UnityEngine.UI.Image[]	_Colliders = new UnityEngine.UI.Image[3];
	[SerializeField]
	private Sprite	_Colliders_On_Img;
	[SerializeField]
	private Sprite	_Colliders_Off_Img;

	void OnEnable()
	{
		DataManager	data = SceneManager.GetDataManager();

		if( data != null )
		{
			m_SystemData = data.GetSystemData();
			if( m_SystemData != null )
			{
				_Sliders[(int)SOUND_TYPE.BGM].	value = m_SystemData.m_sysDataStruct.slg_bgm_volume;
				_Sliders[(int)SOUND_TYPE.SE].	value = m_SystemData.m_sysDataStruct.slg_se_volume;
				_Sliders[(int)SOUND_TYPE.VOICE].value = m_SystemData.m_sysDataStruct.slg_voice_volume;
			}
		}
	}

	// スライダーのイベント
	// パラメータは送られないが任意に[0:bgm,1:se,2:voice]を入れる
	public void	OnChangeValue( int typeNo )
	{
		// A typeNo outside 0 to 2 changes nothing but still saves and reapplies the volumes.
		if( typeNo == (int)SOUND_TYPE.BGM )
		{
			m_SystemData.m_sysDataStruct.slg_bgm_volume = _Sliders[(int)typeNo].value;
			m_SystemData.m_sysDataStruct.adv_bgm_volume = _Sliders[(int)typeNo].value;//ADVも音量共通にする
		}
		else if( typeNo == (int)SOUND_TYPE.SE )
		{
			m_SystemData.m_sysDataStruct.slg_se_volume = _Sliders[(int)typeNo].value;
			m_SystemData.m_sysDataStruct.adv_se_volume = _Sliders[(int)typeNo].value;//ADVも音量共通にする
		}
		else if( typeNo == (int)SOUND_TYPE.VOICE )
		{
			m_SystemData.m_sysDataStruct.slg_voice_volume = _Sliders[(int)typeNo].value;
			m_SystemData.m_sysDataStruct.adv_voice_volume = _Sliders[(int)typeNo].value;//ADVも音量共通にする
		}

		SceneManager.GetDataManager().SaveDataConfig();

		// 音量逆算
		SceneManager.GetDataManager().SetResetVolume();
	}

	// ドラック開始
	// パラメータは送られないが任意に[0:bgm,1:se,2:voice]を入れる
	public void	OnDown( int typeNo )
	{
		_BackGrounds[(int)typeNo].enabled = true;
		_Colliders[(int)typeNo].sprite = _Colliders_On_Img;
	}

	// ドラック終了
	// パラメータは送られないが任意に[0:bgm,1:se,2:voice]を入れる
	public void	OnUp( int typeNo )
	{
		_BackGrounds[(int)typeNo].enabled = false;
		_Colliders[(int)typeNo].sprite = _Colliders_Off_Img;
	}

	// 即時表示、非表示用
	public void	IsActive( bool Is )
	{
		gameObject.SetActive( Is );
	}
}
