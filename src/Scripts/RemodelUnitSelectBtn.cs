/*
 * Shows the rarity stars and the critical icon on the character select button, and passes its
 * clicks to RemodelUnitMng. SetData turns on the first rare children of m_rarerityParent; with
 * five children and rare 3, the first three show.
 */
using UnityEngine;

public class RemodelUnitSelectBtn : MonoBehaviour {

    public UnityEngine.UI.Image m_criticalIcon;
    public GameObject m_rarerityParent;

    public RemodelUnitMng m_unitMng;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Init() 
    {
        // Hides the critical icon and every star.
        m_criticalIcon.enabled = false;
        for (int i = 0; i < m_rarerityParent.transform.childCount; ++i)
        {
            GameObjectEx.GetChild(m_rarerityParent, i).SetActive(false);
        }
    }

    public void SetData(bool critical, byte rare)
    {
        m_criticalIcon.enabled = critical;
        for (int i = 0; i < m_rarerityParent.transform.childCount; ++i)
        {
            GameObjectEx.GetChild(m_rarerityParent, i).SetActive(i < rare);
        }
    }

    public void OnClick()
    {
        m_unitMng.ClickCharSelectBtn();
    }

}
