/*
 * Shows a version string that fades in after a short delay and fades out when the title screen
 * ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static ServerData;

[RequireComponent(typeof (Text))]
[RequireComponent(typeof (CanvasGroup))]
public class VersionLabel : MonoBehaviour {

	private IEnumerator m_animation = null;

	private float m_delayTime = 0.5f;
	private float m_fadeInTime = 1f;

    void Awake()
    {

        var text = GetComponent<UnityEngine.UI.Text>();

        // Live servers show the application version, and other servers show a fixed string.
        if (ServerCall.IsLiveServer)
            text.text = UnityEngine.Application.version;
        else
            text.text = "1.0.3r1109960";
    }

	// Use this for initialization
	IEnumerator Start () {
		yield return new WaitForSeconds(m_delayTime);
		// The subscription is made only after the delay, so a title-screen end that comes sooner
		// does not start a fade-out.
		TitleMain.OnTitleScreenEnd += Remove;

		m_animation = FadeIn();
		yield return m_animation;
	}

	IEnumerator FadeIn()
	{
		float currentFadeInTime = 0f;
		CanvasGroup cGroup = GetComponent<CanvasGroup>();

		while(cGroup.alpha < 1f)
		{
			currentFadeInTime += Time.deltaTime;
			// Alpha rises linearly, so with m_fadeInTime at 1 it reaches 0.25 after 0.25 seconds.
			cGroup.alpha = Mathf.Clamp01(currentFadeInTime/m_fadeInTime);
			yield return null;
		}
		cGroup.alpha = 1f;
		m_animation = null;
	}

	void Remove() {StartCoroutine(FadeOut());}

	IEnumerator FadeOut()
	{
		// Waits for FadeIn to clear m_animation, so the two fades never run at the same time.
		while (m_animation != null)
			yield return null;

		float currentFadeInTime = 0f;
		CanvasGroup cGroup = GetComponent<CanvasGroup>();
		
		while(cGroup.alpha > 0f)
		{
			currentFadeInTime += Time.deltaTime;
			cGroup.alpha = Mathf.Clamp01(1f - currentFadeInTime/m_fadeInTime);
			yield return null;
		}
		cGroup.alpha = 0f;
	}
}
