/*
 * Drives a three-step reminiscence browser in the collection screen: a type panel, a group panel
 * and a scenario panel, with only one of them shown at a time. Init clears the slots, then SetData
 * builds one group slot per entry of m_collectionData.m_collectionDataGroup.reminiscence. Choosing
 * a type filters those group slots. Choosing a group rebuilds the scenario slots and waits for the
 * stand character to load. IsReturn steps back one panel per call and lets the caller leave only
 * from the type panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CollectionReminiscenceMng : MonoBehaviour
{
    public CollectionData m_collectionData;
    public CollectionMain m_collectionMain;
    public GameObject m_reminiscenceTypeObj;
    public GameObject m_reminiscenceGroupObj;
    public GameObject m_reminiscenceGroupSlotParent;
    public GameObject m_reminiscenceGroupSlot;
    public GameObject m_scenarioObj;
    public GameObject m_scenarioSlotParent;
    public GameObject m_scenarioSlot;
    public StandCharacter m_standCharMng;
    public GameObject m_standLoadingObj;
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
        // Unity's Destroy takes effect at the end of the frame, so childCount stays fixed while
        // this loop runs.
        for (int i = 0; i < m_reminiscenceGroupSlotParent.transform.childCount; i++)
        {
            Destroy(m_reminiscenceGroupSlotParent.GetChild(i));
        }
        for (int i = 0; i < m_scenarioSlotParent.transform.childCount; i++)
        {
            Destroy(m_scenarioSlotParent.GetChild(i));
        }
    }
    /// <summary>
    /// Only appends slots, so calling it again without Init or UpdateData first would leave
    /// duplicate group slots.
    /// </summary>
    public void SetData() {
        if (m_collectionData.m_collectionDataGroup.reminiscence == null){
            return;
        }
        for (int i = 0; i < m_collectionData.m_collectionDataGroup.reminiscence.Length; ++i)
        {
            GameObject slot = Instantiate(m_reminiscenceGroupSlot);
            slot.GetComponent<CollectionReminiscenceGroupSlot>()
                .SetData(this, m_collectionData.m_collectionDataGroup.reminiscence[i]);
            slot.SetParent(m_reminiscenceGroupSlotParent, false);
        }
    }
    /// <summary>
    /// Builds the same slots as SetData but clears the old group slots first, so it can be called
    /// repeatedly; scenario slots are left alone.
    /// </summary>
    public void UpdateData()
    {
        for (int i = 0; i < m_reminiscenceGroupSlotParent.transform.childCount; i++)
        {
            Destroy(m_reminiscenceGroupSlotParent.GetChild(i));
        }
        if (m_collectionData.m_collectionDataGroup.reminiscence == null)
        {
            return;
        }
        
        for (int i = 0; i < m_collectionData.m_collectionDataGroup.reminiscence.Length; ++i)
        {
            GameObject slot = Instantiate(m_reminiscenceGroupSlot);
            slot.GetComponent<CollectionReminiscenceGroupSlot>()
                .SetData(this, m_collectionData.m_collectionDataGroup.reminiscence[i]);
            slot.SetParent(m_reminiscenceGroupSlotParent, false);
        }
    }
    public void OpenUI() {
        m_standLoadingObj.SetActive(false);
        m_reminiscenceTypeObj.SetActive(true);
        m_reminiscenceGroupObj.SetActive(false);
        m_scenarioObj.SetActive(false);
    }
    //カテゴリー選択
    public void SelectReminiscenceType(CollectionData.REMINISCENCE_TYPE type) {
        m_reminiscenceTypeObj.SetActive(false);
        m_reminiscenceGroupObj.SetActive(true);
        m_scenarioObj.SetActive(false);
        // Group slots are not rebuilt here: each one is shown only when its group's
        // reminiscence_type equals the chosen type, and the rest stay hidden until another type is
        // chosen.
        for (int i = 0; i < m_reminiscenceGroupSlotParent.transform.childCount; ++i)
        {
            m_reminiscenceGroupSlotParent.GetChild(i).SetActive(
                (
                m_reminiscenceGroupSlotParent.GetChild(i).GetComponent<CollectionReminiscenceGroupSlot>().m_dataGroup.reminiscence_type == type
                )
                );
        }
    }

    public void SelectReminiscenceGroup(CollectionData.ReminiscenceDataGroup data) {
        m_reminiscenceTypeObj.SetActive(false);
        m_reminiscenceGroupObj.SetActive(false);
        m_scenarioObj.SetActive(true);
        //追記　初期化
        for (int i = 0; i < m_scenarioSlotParent.transform.childCount; i++)
        {
            Destroy(m_scenarioSlotParent.GetChild(i));
        }
        // A group with no reminiscence_data gets an empty scenario panel and no loading indicator.
        if (data.reminiscence_data != null)
        {
            StartCoroutine(LoadScenarioCharWait(data));
        }
    }
    /// <summary>
    /// Builds one scenario slot per reminiscence_data entry in order, then waits on the stand
    /// character load; the loading indicator is hidden only after that load finishes.
    /// </summary>
    public IEnumerator LoadScenarioCharWait(CollectionData.ReminiscenceDataGroup data) {
        m_standLoadingObj.SetActive(true);
        for (int i = 0; i < data.reminiscence_data.Length; ++i)
        {
            GameObject slot = Instantiate(m_scenarioSlot);
            slot.GetComponent<CollectionReminiscenceScenarioSlot>()
                .SetData(this, data.reminiscence_data[i]);
            slot.SetParent(m_scenarioSlotParent, true);
        }
        
        yield return m_standCharMng.StartLoadData(data.stand_char, 1, null);
        m_standLoadingObj.SetActive(false);

    }
    public IEnumerator ReadScenario(ushort reminiscenceId) {
        // 処理を非表示にしているのでロード画面表示
        LoadWaitDlgManager.LoadStart();
        // Yielding the enumerator makes Unity run the read as a nested coroutine, so LoadEnd runs
        // only after it completes.
        var itr = m_collectionData.ReadScenario(reminiscenceId);
        yield return itr;
        // ロード画面非表示
        LoadWaitDlgManager.LoadEnd();
    }
    /// <summary>
    /// The scenario panel goes back to the group panel and the group panel goes back to the type
    /// panel, and both of these steps return false. Any other state returns true so the caller can
    /// close the screen. A panel whose parent is inactive also counts as not shown here.
    /// </summary>
    public bool IsReturn()
    {
        if (m_scenarioObj.activeInHierarchy)
        {
            m_reminiscenceTypeObj.SetActive(false);
            m_reminiscenceGroupObj.SetActive(true);
            m_scenarioObj.SetActive(false);
            return false;
        }
        else if (m_reminiscenceGroupObj.activeInHierarchy)
        {
            m_reminiscenceTypeObj.SetActive(true);
            m_reminiscenceGroupObj.SetActive(false);
            m_scenarioObj.SetActive(false);
            return false;
        }
        else
        {
            return true;
        }
    }
}
