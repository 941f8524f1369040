/*
 * Shows one formation effect's name and description, plus up to one card icon for each child of
 * m_cardIconParent. Init blanks the slot and keeps a reference to the owning dialog. SetData fills
 * it from FormationEffectData.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormationEffectSlot : MonoBehaviour {

    FormationEffectDlg m_formationEffectDlg;
    GlobalData.FormationEffectData m_formationEffectData;

    //効果名
    public Text m_effectName;
    //効果説明
    public Text m_effectDetailText;

    public GameObject m_cardIconParent;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void Init(FormationEffectDlg dlg)
    {
        m_formationEffectDlg = dlg;
        m_effectName.text       = string.Empty;
        m_effectDetailText.text = string.Empty;
        m_cardIconParent.SetActive(false);
    }

    public void SetData(GlobalData.FormationEffectData data)
    {
        m_formationEffectData = data;
        m_effectName.text = data.name;
        m_effectDetailText.text = data.detail;

        // The icon row is hidden when card_id is null. Otherwise child i is shown only if card_id
        // has a nonzero entry at i; with two ids and three children, the third child is hidden.
        m_cardIconParent.SetActive(data.card_id != null);
        if(m_cardIconParent.activeSelf)
        {
            for(int i = 0; i < m_cardIconParent.transform.childCount; i++)
            {
                GameObjectEx.GetChild(m_cardIconParent, i).SetActive((data.card_id.Length > i) && (data.card_id[i] != 0));
                if (GameObjectEx.GetChild(m_cardIconParent, i).activeSelf)
                {
                    // Each shown child holds the unit icon as its child 0 and the frame as its
                    // child 1.
                    GameObjectEx.GetChild(GameObjectEx.GetChild(m_cardIconParent, i), 0).GetComponent<Image>().sprite
                        = GlobalData.GetUnitIconSprite(data.card_id[i], 1);
                    GameObjectEx.GetChild(GameObjectEx.GetChild(m_cardIconParent, i), 1).GetComponent<Image>().sprite
                        = GlobalData.GetUnitIconFrameSprite(1);
                }
            }
        }
    }

}
