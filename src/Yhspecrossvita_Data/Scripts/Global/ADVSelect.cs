/*
 * Builds the choice buttons for an ADV scene. Choices can be queued one at a time with
 * AddSelMessage, and they are placed ahead of the list passed to SetSelMessage. SetSelMessage
 * creates up to six buttons stacked downward, gives each its offset and text, and switches the
 * main ADV state to selection. A button press calls SetSelectedOfs, which stores the chosen
 * offset, destroys all buttons and ends the selection state. GetSelMessage then returns that
 * offset, or 0 before any choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ADVSelect : MonoBehaviour 
{
	/// <summary>
	/// Choices beyond this count get no button.
	/// </summary>
	public const byte SELECT_MAX = 6;

    public ADVMain m_main;
    public ADVBtn m_btn;

    public GameObject m_selectType01;
    public GameObject m_selectType02;
    public GameObject m_selectType03;

    private bool m_isInit;

    /// <summary>
    /// Reset to 0 each time choices are shown.
    /// </summary>
    private UInt64 m_selectedOfs;

    List<script.SCRIPT_SELECT> m_selectOrder;
    GameObject[] m_selects;

    public bool AddSelMessage(script.SCRIPT_SELECT pSelData)
    {
        Init();
        m_selectOrder.Add(pSelData);
        return true;
    }

    public bool SetSelMessage(List<script.SCRIPT_SELECT> pSelData)
    {
        // Init is also called here because this may run before Start, when the queue would not yet
        // exist.
        Init();
        if(pSelData != null)
        {
            // Queued choices go first and the queue is emptied; the caller's list itself is
            // modified.
            pSelData.InsertRange(0, m_selectOrder);
            m_selectOrder.Clear();
            if (pSelData.Count == 0)
            {
                return false;
            }
            int max = pSelData.Count;

            if (max < 1)
            {
                max = 1;
            }
            // Clamps the button count, e.g. 8 choices give 6 buttons.
            if (max > SELECT_MAX)
            {
                max = SELECT_MAX;
            }

            m_selects = new GameObject[max];

            for (int i = 0; i < max; i++)
            {

                // The first button uses type 01, the last type 03 and the middle ones type 02;
                // with a single choice only type 01 is used.
                if (i == 0)
                {
                    m_selects[i] = Instantiate(m_selectType01) as GameObject;
                }
                else if (i == max - 1)
                {
                    m_selects[i] = Instantiate(m_selectType03) as GameObject;
                }
                else
                {
                    m_selects[i] = Instantiate(m_selectType02) as GameObject;
                }

                m_selects[i].transform.SetParent(this.transform, false);

                RectTransform rect = m_selects[i].GetComponent<RectTransform>();
                // Each row sits type 02's height plus 12 below the previous one: with a height of
                // 60, rows are at y -300, -372, -444.
                rect.anchoredPosition = new Vector3(194f, -300f - ((m_selectType02.GetComponent<RectTransform>().sizeDelta.y + 12f) * i), 100f);
            }

            for (int i = 0; i < max; i++)
            {
                if (m_selects[i] != null)
                {
                    m_selects[i].GetComponent<ADVSelectBtn>().m_selectMain = this;
                    m_selects[i].GetComponent<ADVSelectBtn>().SetSelNo(pSelData[i].ofs);
                    m_selects[i].GetComponent<ADVSelectBtn>().SetSentence(pSelData[i].selectWord.ToString());
                }
            }

            m_selectedOfs = 0UL;

            m_main.SetADVState(ADVMain.ADV_STATE.STATE_SELECT_RUN, true);
            m_btn.Setdata_Btn();
            return true;
        }
        return false;
    }

    public int GetSelMessage()
    {
        return (int)m_selectedOfs;
    }

    public void SetSelectedOfs(int ofs)
    {
        // Stored as an unsigned value, so GetSelMessage returns it cast back to int.
        m_selectedOfs = (UInt32)ofs;

        SelectInit();

        m_main.SetADVState(ADVMain.ADV_STATE.STATE_SELECT_RUN, false);
    }

    public void Reset()
    {
        SelectInit();
    }

    void Start () 
	{
        Init();
    }
	
	// Update is called once per frame
	void Update () 
	{
        // Activates each live button every frame, on top of the hide and show each ADVSelectBtn
        // does itself.
        if (m_selects != null)
        {
            for (int i = 0; i < m_selects.Length; i++)
            {
                if (m_selects[i] != null)
                    m_selects[i].SetActive(true);
            }
        }
	}

    void Init()
    {
        // Guards the queue so it is created once, whichever of Start or the public methods runs
        // first.
        if (m_isInit == true)
        {
            return;
        }
        m_isInit = true;

        m_selectOrder = new List<script.SCRIPT_SELECT>();
    }

    void SelectInit()
    {
        // Destroys every child of this object, not only those in m_selects.
        int max = this.transform.childCount;
        for (int i = 0; i < max; i++)
        {
            Destroy(this.transform.GetChild(i).gameObject);
        }
    }
}
