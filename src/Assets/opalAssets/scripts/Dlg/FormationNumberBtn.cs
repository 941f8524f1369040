using UnityEngine;

public class FormationNumberBtn : MonoBehaviour
{
    public int    m_FormationNumber;
    public FormationSlotGroup m_formationSlotGroup;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// m_FormationNumber is fixed per button and passed through unchanged.
    /// </summary>
    public void OnClick()
    {
        m_formationSlotGroup.ClickFormationNumberBtn(m_FormationNumber);
    }
}
