/*
 * Tracks preload progress for a scene. Each frame, entries in m_DataList are removed once they
 * report loaded. When the list is empty while the state is LOADING, the state becomes LOADED, and
 * IsFinish then reports true. LoadStop freezes this per-frame work.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneDataBase : MonoBehaviour
{
    protected enum STATE
    {
        NONE,
        LOADING,
        LOADED
    };

    protected List<PreLoadBase> m_DataList = new List<PreLoadBase>();

    // プリロードを止めるためのフラグ
    protected bool m_IsLoadStop = false;

    private STATE m_State = STATE.NONE;

    public virtual IEnumerator LoadDataUpdate()
    {
        yield break;
    }

    // ロードが完了しているか
    public bool IsFinish()
    {
        return m_State == STATE.LOADED;
    }

    // ロード中断
    public void LoadStop()
    {
        m_IsLoadStop = true;
    }

    // ロード状態の設定
    protected void SetState(STATE state)
    {
        // Once the state is LOADING, later calls are ignored; only Update can move it on to
        // LOADED.
        if (m_State == STATE.LOADING)
        {
            return;
        }
        m_State = state;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_IsLoadStop == true)
        {
            return;
        }

        if (m_DataList.Count == 0)
        {
            if (m_State == STATE.LOADING)
            {
                m_State = STATE.LOADED;
            }
            return;
        }

        for (int i = 0; i < m_DataList.Count; i++)
        {
            if (m_DataList[i].Is_Loaded())
            {
                m_DataList.RemoveAt(i);
                // Step back so the element that shifts into slot i is not skipped.
                i--;
            }
        }
    }
}
