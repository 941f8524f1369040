/*
 * Lists degree buttons so the player can pick a degree. OnDisplay stores the history panel, shows
 * the unlocked count and total, creates the buttons once, highlights the current degree and opens
 * the window. Closing the window calls back the history panel's DegreeUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HomeDegreeWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject _BtnParentObj = null;
    [SerializeField]
    private GameObject _BtnPrefab = null;
    [SerializeField]
    private Text _TextNm = null;
    [SerializeField]
    private Text _TextMax = null;

    private HomeMilitaryHistory m_History = null;
    private List<HomeDegreeBtn> m_BtnList = new List<HomeDegreeBtn>();
    public void IsActive(bool Is)
    {
        gameObject.SetActive(Is);
    }
    public void OnDisplay(int[] id, int selectId,HomeMilitaryHistory history,int num,int max)
    {
        m_History = history;
        _TextNm.text = num.ToString();
        _TextMax.text = max.ToString();

        // Buttons are created only on the first display, so later calls reuse them and take no
        // notice of a changed id list.
        if (m_BtnList.Count == 0) CreateDegreePrefab(id);
        for (int d = 0; d < m_BtnList.Count; d++)
        {
            // Exactly the buttons whose id equals selectId show the selection frame.
            m_BtnList[d].Select(m_BtnList[d].MyNumber == selectId);
        }
        IsActive(true);
    }
    void OnDisable()
    {
        // Relies on OnDisplay having stored m_History before the window is first disabled.
        m_History.DegreeUpdate();
    }
    void CreateDegreePrefab(int[] id)
    {
        for (int l = 0; l < id.Length; l++)
        {
            GameObject duplicateDestination = Instantiate(_BtnPrefab);
            HomeDegreeBtn nowInfo = duplicateDestination.GetComponent<HomeDegreeBtn>();
            nowInfo.Init(id[l], GlobalData.GetDegreeImg(id[l]),this.gameObject);
            duplicateDestination.SetParent(_BtnParentObj, false);
            m_BtnList.Add(nowInfo);
        }
    }



    void OnDestroy()
    {
        for (int c = 0; c < m_BtnList.Count; c++)
        {
            // Each button object is destroyed with the window, and the list is dropped.
            Destroy(m_BtnList[c].gameObject);
            m_BtnList[c] = null;
        }
        m_BtnList.Clear();
        m_BtnList = null;
    }
}
