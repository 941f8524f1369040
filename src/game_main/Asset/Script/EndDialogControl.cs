/*
 * Works as a quit-confirmation dialog. When a quit starts without m_goQuit set, OnApplicationQuit
 * cancels it, shows the dialog's images and buttons and turns input access 0 off. EndDlgYes then
 * quits; EndDlgNo hides the dialog and restores input. SetForcing lets the next quit through
 * without asking.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndDialogControl : MonoBehaviour
{

    private bool m_goQuit;
    public Image m_dialogImage;

    // Use this for initialization
    void Start()
    {
        m_goQuit = false;
        SetScrollInteractable(this.gameObject, false);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_dialogImage.enabled == true)
        {

        }
    }

    public void EndDlgYes()
    {
        Application.Quit();
        // The flag makes OnApplicationQuit let the quit proceed instead of cancelling it.
        m_goQuit = true;
    }

    public void EndDlgNo()
    {
        SetScrollInteractable(this.gameObject, false);
        Input.SetInputAccess(0, true);
    }

    public void SetForcing()
    {
        m_goQuit = true;
    }

    void OnApplicationQuit()
    {
        if (!m_goQuit)
        {
            Application.CancelQuit();
            SetScrollInteractable(this.gameObject, true);
            Input.SetInputAccess(0, false);
        }
    }

    /// <summary>
    /// Recurses through all descendants before handling the object itself. On true it enables
    /// drawing, raycast hits and button interaction; on false it disables all three.
    /// </summary>
    private void SetScrollInteractable(GameObject me, bool on)
    {
        Transform child = me.transform;
        for (int i = 0; i < child.childCount; i++)
        {
            SetScrollInteractable(child.GetChild(i).gameObject, on);
        }

        if (me.GetComponent<Image>() != null)
        {
            me.GetComponent<Image>().enabled = on;
            me.GetComponent<Image>().raycastTarget = on;
        }
        if (me.GetComponent<RawImage>() != null)
        {
            me.GetComponent<RawImage>().enabled = on;
            me.GetComponent<RawImage>().raycastTarget = on;
        }
        if (me.GetComponent<Button>() != null)
        {
            me.GetComponent<Button>().interactable = on;
        }
    }
}
