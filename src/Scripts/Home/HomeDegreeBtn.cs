/*
 * One selectable button in the degree window. Init stores its degree id, image and owning window.
 * A push saves the id locally, sends it to the server under the loading overlay, then hides the
 * window, whose OnDisable refreshes the history panel's degree image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class HomeDegreeBtn : MonoBehaviour
{

    [SerializeField]
    private Image _DegreeImg = null;
    [SerializeField]
    private Image _SelectImg = null;
    private int m_MyNumber;
    public int MyNumber { get { return m_MyNumber; } }
    private GameObject _Window = null;


    public void Init(int num,Sprite degree, GameObject win)
    {
        _DegreeImg.sprite = degree;
        m_MyNumber = num;
        _Window = win;

    }


    public void Select(bool Is)
    {
        _SelectImg.gameObject.SetActive(Is);
    }
    public void OnPush()
    {
        StartCoroutine(SendPlayer());
    }
    IEnumerator SendPlayer()
    {
        LoadWaitDlgManager.LoadStart(true);
        GlobalData.UpdateUserDegree((uint)m_MyNumber);

        yield return ServerData.SendPlayerDegree((uint)m_MyNumber);

        LoadWaitDlgManager.LoadEnd();
        _Window.SetActive(false);
    }
}
