/*
 * Tab button for the friend list. A click asks FriendMng to show the connection type in
 * m_listState, and SetImage switches between the selected and normal sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeFriendListStateBtn : MonoBehaviour {

    public FriendMng m_mng;
    public Image m_btnImg;
    public GlobalData.FRIEND_CONNECTION_TYPE m_listState;
    public Sprite m_selectImg;
    public Sprite m_normalImg;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnClick()
    {
        // A NONE button never changes the list.
        if(m_listState == GlobalData.FRIEND_CONNECTION_TYPE.NONE)
        {
            return;
        }

        m_mng.ChangeListState(m_listState);
    }

    public void SetImage(bool on)
    {
        if (on)
        {
            m_btnImg.sprite = m_selectImg;
        }
        else
        {
            m_btnImg.sprite = m_normalImg;
        }

    }
}
