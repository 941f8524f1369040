using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the manager and the two button sprites; it has no click handling of its own.
/// </summary>
public class HomeFriengListTypeBtn : MonoBehaviour {

    public FriendMng m_mng;
    public Image m_btnImg;
    public Sprite m_selectImg;
    public Sprite m_normalImg;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
