/*
 * Shows a yes/no dialog and a check dialog through static methods on one instance. Callers either
 * poll IsCancel and IsComplete, set by the button handlers, or pass callbacks that the handlers
 * run after closing both panels. Without an instance, the callback overloads call the cancel
 * callback, or the check callback, at once and show nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationDlg : MonoBehaviour 
{
	public static ConfirmationDlg s_instance = null;
	
	public Text m_confirmationText = null;
	public Button m_YesBtn = null;
	public Button m_NoBtn = null;

    public Button m_CloseBtn = null; //閉じるボタン

    public Text m_confirmationCheckText = null;
	
	/// <summary>
	/// Set by the button handlers, and reset to false by Init, the close methods and any
	/// ResetDialog that passes its guard.
	/// </summary>
	public static bool IsCancel = false;
	public static bool IsComplete = false;

    System.Action m_confirmCallback = null;
    System.Action m_cancelCallback = null;

    public GameObject m_dlgObj = null;
    public GameObject m_checkDlgObj = null;
	
	// Use this for initialization
	void Start () 
    {
        if (s_instance == null) {
			s_instance = this;
		}
	}

    public static void Init()
    {
        if (s_instance != null)
        {
            s_instance.m_dlgObj.SetActive(false);

            s_instance.m_checkDlgObj.SetActive(false);

            IsCancel = false;
            IsComplete = false;
        }       
    }

    /// <summary>
    /// Returns without resetting while there is no user data or tutorial_step is above zero.
    /// Callbacks, button states and flags from the previous use are then kept.
    /// </summary>
    static void ResetDialog()
    {
        GlobalData.UserData data = GlobalData.GetUserData();
        if (data == null || data.tutorial_step > 0)
            return;

        s_instance.m_confirmCallback = null;
        s_instance.m_cancelCallback = null;

        s_instance.m_YesBtn.interactable = true;
        s_instance.m_NoBtn.interactable = true;

        s_instance.m_CloseBtn.interactable = true;

        IsCancel = false;
		IsComplete = false;
    }

    public static void OpenConfirmationDlg( string text)
    {
        if (s_instance != null)
        {
            ResetDialog();

            // This overload stores no callbacks, so a click only sets the flags and leaves the
            // dialog open until CloseConfirmationDlg.
            s_instance.m_confirmationText.text = text;

            s_instance.m_dlgObj.SetActive(true);           
        }
    }

	
	public static void OpenConfirmationDlg(string message , System.Action confirmCallback , System.Action cancelCallback = null)
    {
        if (s_instance == null)
        {
            // With no instance, the confirm callback is never called; only the cancel callback
            // runs.
            if (cancelCallback != null) {
                cancelCallback();
            }
			return;
		}

        ResetDialog();

        s_instance.m_confirmCallback = confirmCallback;
        s_instance.m_cancelCallback = cancelCallback;

        s_instance.m_confirmationText.text = message;

        s_instance.m_dlgObj.SetActive(true);
	}
	
	public static void CloseConfirmationDlg()
    {
		if(s_instance != null){
            s_instance.m_dlgObj.SetActive(false);

			IsCancel = false;
			IsComplete = false;
		}
	}

    public static void OpenConfirmationCheckDlg(string text)
    {
        if (s_instance != null)
        {
            ResetDialog();

            s_instance.m_confirmationCheckText.text = text;
            s_instance.m_checkDlgObj.SetActive(true);
        }
    }

    public static void OpenConfirmationCheckDlg(string message, System.Action callback)
    {
        if (s_instance == null)
        {
            if (callback != null) {
                callback();
            }
            return;
        }

        ResetDialog();

        // The callback is stored as the cancel callback. Either button closes the dialog, but only
        // ClickCancelBtn calls it, because the confirm callback is null here.
        s_instance.m_cancelCallback = callback;

        s_instance.m_confirmationCheckText.text = message;
        s_instance.m_checkDlgObj.SetActive(true);
    }

    public static void CloseConfirmationCheckDlg()
    {
        if (s_instance != null)
        {
            s_instance.m_checkDlgObj.SetActive(false);

            IsCancel = false;
            IsComplete = false;
        }
    }

    public void ClickCancelBtn()
    {
		IsCancel = true;
		IsComplete = false;

        // With no callbacks stored, only the flags change. Otherwise the callback is copied first,
        // because Close nulls both fields before it is called.
        if (m_confirmCallback != null || m_cancelCallback != null)
        {
            System.Action callback = m_cancelCallback;
            Close();
            if (callback != null)
            {
                callback();
            }
        }
	}
	
	public void ClickCompleteBtn()
    {
		IsComplete = true;
		IsCancel = false;

        if (m_confirmCallback != null || m_cancelCallback != null)
        {
            System.Action callback = m_confirmCallback;
            Close();
            if (callback != null)
            {
                callback();
            }

        }
	}
    //全てActive = falseに設定する
    void Close()
    {
        m_confirmCallback = null;
        m_cancelCallback = null;

        if (m_dlgObj.activeSelf == true)
        {
            m_dlgObj.SetActive(false);
        }
        if (m_checkDlgObj.activeSelf == true)
        {
            m_checkDlgObj.SetActive(false);
        }

    }
}
