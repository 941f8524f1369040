/*
 * Appends message lines to one text label and, when the receive button is pressed, shows the wait
 * overlay and raises the public m_isReceive flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeReceiveDlgMng : MonoBehaviour {
    public Text m_messageText;
    public bool m_isReceive = false;

    //初期化
    public void Init()
    {
    }

    //メッセージ追加
    public void SetData(string[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            m_messageText.text += data[i]+"\n\n";
        }
    }
    public void SetData(string data)
    {
        m_messageText.text += data + "\n\n";
    }

    //受け取るボタン押下
    public void ClickReceiveBtn()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        // Setting this makes HomeMain.PresentReceive skip its own LoadStart; HomeMain.EndLoading
        // later clears the flag and ends the overlay.
        HomeMain.IgnoreServerLoadScreen = true;
        m_isReceive = true;

    }
}
