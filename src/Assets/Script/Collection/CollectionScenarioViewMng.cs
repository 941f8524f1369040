/*
 * Lists scenario chapters fetched from the server and switches the panels of the scenario viewer
 * in the collection screen. SetData clears both slot containers and starts LoadScenarioList, which
 * waits for ServerData.ReadScenarioList and builds one chapter slot per named entry. UpdateData
 * builds group slots from m_collectionData.m_collectionDataGroup.ScenarioView, and selecting a
 * group switches to the view panel. IsReturn tells the caller whether it may leave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CollectionScenarioViewMng : MonoBehaviour
{
    public CollectionData m_collectionData;
    public CollectionMain m_collectionMain;
    
    public GameObject m_ScenarioViewTypeObj;
    public GameObject m_ScenarioViewGroupObj;
    public GameObject m_ScenarioViewGroupSlotParent;
    public GameObject m_ScenarioViewGroupSlot;
    public GameObject m_ScenarioViewObj;
    public GameObject m_ScenarioViewSlotParent;
    public GameObject m_ScenarioViewSlot;


    public GameObject m_ScenarioStageSlotList;
    public GameObject m_ScenarioStageSlotParent;
    public GameObject m_ScenarioStageSlot;

    //キャラクタースタンド
    public StandCharacter m_standCharMng;
    //キャラクタースタンドロード中表示
    public GameObject m_standLoadingObj;

    public ServerData.QuestAllData m_questAllData;
    public CollectionData.ScenarioList m_ScenarioList;

    public Button[] m_countryBtn;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Init()
    {
    }

    /// <summary>
    /// Yielding the enumerator runs the server read as a nested coroutine. Afterwards its Current
    /// holds the last value it yielded, which is taken as the list only when it is a ScenarioList;
    /// otherwise m_ScenarioList keeps its earlier value.
    /// </summary>
    public IEnumerator LoadScenarioList(uint ScenarioType, uint CountryId, bool isBattleAfter)
    {
        var itr = ServerData.ReadScenarioList(ScenarioType, CountryId);
        yield return itr;

        if (itr.Current is CollectionData.ScenarioList)
        {
            m_ScenarioList = (CollectionData.ScenarioList)itr.Current;
        }

        if (m_ScenarioList.ScenarioData != null)
        {
            for (int i = 0; i < m_ScenarioList.ScenarioData.Length; ++i)
            {
                // Entries with a null or empty scenario_name get no slot.
                if (string.IsNullOrEmpty(m_ScenarioList.ScenarioData[i].scenario_name))
                {
                    continue;
                }
                GameObject slot = Instantiate(m_ScenarioViewSlot);
                slot.GetComponent<CollectionScenarioChapterListSlot>()
                    .SetData(this, m_ScenarioList.ScenarioData[i]);
                // Chapters with is_open 0 are still listed, but their button cannot be pressed.
                if (m_ScenarioList.ScenarioData[i].is_open == 0)
                {
                    slot.GetComponent<Button>().interactable = false;
                }
                slot.SetParent(m_ScenarioViewSlotParent, false);
            }
        }
    }
    public void SetData()
    {
        for (int i = 0; i < m_ScenarioViewGroupSlotParent.transform.childCount; i++)
        {
            Destroy(m_ScenarioViewGroupSlotParent.GetChild(i));
        }
        for (int i = 0; i < m_ScenarioViewSlotParent.transform.childCount; i++)
        {
            Destroy(m_ScenarioViewSlotParent.GetChild(i));
        }

        // Fetches the list for the fixed type and country constants defined on CollectionData.
        StartCoroutine(LoadScenarioList(CollectionData.SCENARIO_TYPE, CollectionData.SCENARIO_COUNTRY,true));
    }
    /// <summary>
    /// Rebuilds only the group slots; the chapter slots made by SetData stay in place.
    /// </summary>
    public void UpdateData()
    {
        for (int i = 0; i < m_ScenarioViewGroupSlotParent.transform.childCount; i++)
        {
            Destroy(m_ScenarioViewGroupSlotParent.GetChild(i));
        }
        if (m_collectionData.m_collectionDataGroup.ScenarioView == null)
        {
            return;
        }
        for (int i = 0; i < m_collectionData.m_collectionDataGroup.ScenarioView.Length; ++i)
        {
            GameObject slot = Instantiate(m_ScenarioViewGroupSlot);
            slot.GetComponent<CollectionScenarioViewGroupSlot>()
                .SetData(this, m_collectionData.m_collectionDataGroup.ScenarioView[i]);
            slot.SetParent(m_ScenarioViewGroupSlotParent, false);
        }
    }
    public void OpenUI()
    {
        m_standLoadingObj.SetActive(false);
        m_ScenarioViewTypeObj.SetActive(true);
    }

    //カテゴリー選択
    public void SelectScenarioViewType(uint country, uint type)
    {
    }
    
    public void SelectScenarioViewGroup(CollectionData.ScenarioViewDataGroup data)
    {
        m_ScenarioViewTypeObj.SetActive(false);
        m_ScenarioViewGroupObj.SetActive(false);
        m_ScenarioViewObj.SetActive(true);
        for (int i = 0; i < m_ScenarioViewSlotParent.transform.childCount; i++)
        {
            Destroy(m_ScenarioViewSlotParent.GetChild(i));
        }
        if (data.ScenarioView_data != null)
        {
            StartCoroutine(LoadScenarioCharWait(data));
        }

    }
    /// <summary>
    /// Waits a single frame and creates no slots.
    /// </summary>
    public IEnumerator LoadScenarioCharWait(CollectionData.ScenarioViewDataGroup data)
    {
        yield return null;
    }
    /// <summary>
    /// Shows the load dialog around m_collectionData.ReadScenario and hides it once that coroutine
    /// completes.
    /// </summary>
    public IEnumerator ReadScenario(ushort ScenarioViewId)
    {
        // 処理を非表示にしているのでロード画面表示
        LoadWaitDlgManager.LoadStart();
        var itr = m_collectionData.ReadScenario(ScenarioViewId);
        yield return itr;
        // ロード画面非表示
        LoadWaitDlgManager.LoadEnd();
    }
    /// <summary>
    /// Both branches return true. When the view panel is shown, the type panel is hidden before
    /// returning.
    /// </summary>
    public bool IsReturn()
    {
        if (m_ScenarioViewObj.activeInHierarchy)
        {
            m_ScenarioViewTypeObj.SetActive(false);
            return true;
        }
        else
        {
            return true;
        }
    }
}
