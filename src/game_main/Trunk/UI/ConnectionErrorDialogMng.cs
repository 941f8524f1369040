/*
 * Shows or hides m_ErrorDialog every frame from a static flag, so code without a reference can
 * open it through DialogOpen. The component survives scene loads and clears the flag in Start.
 */
using UnityEngine;

public class ConnectionErrorDialogMng : MonoBehaviour
{

    public GameObject m_ErrorDialog;
    public static bool ErrorDialogOpenFlag;

	// Use this for initialization
	void Start ()
    {
        // Keeps this component alive across scene loads.
        DontDestroyOnLoad(this);
        // Because of this reset, a DialogOpen call made before Start is discarded.
        ErrorDialogOpenFlag = false;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (ErrorDialogOpenFlag == true)
        {
            m_ErrorDialog.SetActive(true);
        }
        else
        {
            m_ErrorDialog.SetActive(false);
        }
	}

    //ダイアログオープン
    public static void DialogOpen()
    {
        ErrorDialogOpenFlag = true;
    }

    //ダイアログクローズ
    public void DialogClose()
    {
        ErrorDialogOpenFlag = false;
    }
    
    //エラーダイアログ状態
    public static bool GetErrorDialogOpenFlag()
    {
        return ErrorDialogOpenFlag;
    }

}
