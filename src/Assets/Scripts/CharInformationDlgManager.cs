/*
 * Keeps one host object for the character dialog and opens and closes it through static calls.
 * Opening destroys the host's children and creates a fresh dialog prefab as its child. The
 * dialog's loading coroutine then runs on the host. Closing destroys the dialog, releases the
 * stand art, refreshes unit icon sprites and unloads unused assets. It then calls the callback
 * given at open.
 */
using UnityEngine;
using System.Collections;

public class CharInformationDlgManager : MonoBehaviour 
{
	public static CharInformationDlgManager s_instance = null;
	
	public GameObject m_charInformationDlg = null;

    //通信が終わったときに呼ぶコールバック
    System.Action m_callback;
	
	// Use this for initialization
	void Start () 
    {
        // The first instance to run Start becomes s_instance; later instances do not replace it.
        if (s_instance == null)
        {
			s_instance = this;
		}
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

	
	public static void OpenCharInformationDlg(GlobalData.UnitData data, UnitIcon icon, bool friend = false, System.Action callback = null)
    {
		// Null data or card_id 0 opens nothing and leaves the previous callback stored.
		if (data == null || data.card_id == 0)
            return;

        if (s_instance == null){
            return;
		}

        s_instance.m_callback = callback;

        GameObjectEx.DestroyChildObject(s_instance.gameObject);

		GameObject obj = GameObject.Instantiate( s_instance.m_charInformationDlg ) as GameObject;
        GameObjectEx.SetParent(obj, s_instance.gameObject, false);

        CharInformationDlg infoDlg = obj.GetComponent<CharInformationDlg>();
        infoDlg.Init();
        s_instance.StartCoroutine( infoDlg.OpenInfoDlg(data, icon, friend) );
	}
	
	public static void CloseCharInformationDlg()
    {
        if (s_instance == null){
            return;
		}

        // StartCoroutine runs Close up to its first yield at once, so the dialog is destroyed
        // before the callback runs. The callback does not wait for the icon refresh.
        s_instance.StartCoroutine( s_instance.Close() );
        if (s_instance.m_callback != null) {
            s_instance.m_callback();
        }
	}

    IEnumerator Close()
    {
        if (s_instance == null){
            yield break;
        }

        GameObjectEx.DestroyChildObject(s_instance.gameObject);
        GlobalData.ReleaseStandChar();

        yield return GlobalData.UpdateUnitIconSprite();

        // The forced collection runs first so that assets only the destroyed dialog referenced can
        // be freed by UnloadUnusedAssets.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
