using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボタンを押した時にSEを鳴らす
/// (EquipItemManager.RemoveListenersAudioSafe はリスナーを消した後に Se を付け直す)
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonClickSE : MonoBehaviour
{
	public AudioMain.SE_GENERIC m_se = AudioMain.SE_GENERIC.BTN_CLICK;

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(Se);
	}

	/// <summary>
	/// SEを鳴らす
	/// </summary>
	public void Se()
	{
		AudioMain.PlaySE_Generic(1, m_se);
	}
}
