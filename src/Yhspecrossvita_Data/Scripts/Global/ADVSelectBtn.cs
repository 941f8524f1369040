/*
 * Acts as one choice button: it hides itself in Start, shows itself on its first Update, and on
 * pointer down reports its stored offset to ADVSelect.SetSelectedOfs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ADVSelectBtn : MonoBehaviour, IPointerDownHandler
{
    public ADVSelect m_selectMain;

    bool m_isInit;

    /// <summary>
    /// Holds this sentinel until SetSelNo assigns the choice offset.
    /// </summary>
    System.UInt32 m_selNo = 0x0FFFFFFF;

    public void SetSelNo(System.UInt32 no)
    {
        m_selNo = no;
    }

    void Start()
    {
        this.gameObject.SetActive(false);
        m_isInit = false;
    }
    void Update()
    {
        if (!m_isInit)
        {
            this.gameObject.SetActive(true);
            m_isInit = true;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_selectMain.SetSelectedOfs((int)m_selNo);
    }

    public void SetSentence(string str)
    {
        // The label is the Text on the first child.
        Transform tran = this.transform.GetChild(0);
        tran.GetComponent<Text>().text = str;
    }
}
