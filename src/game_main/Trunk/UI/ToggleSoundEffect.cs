/*
 * Plays the generic click sound whenever the Toggle on this object changes value, whether it turns
 * on or off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleSoundEffect : MonoBehaviour
{

    private void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(PlaySound);
    }

    private void PlaySound(bool value)
    {
        AudioMain.PlaySE_Generic(1, AudioMain.SE_GENERIC.BTN_CLICK);
    }
}
