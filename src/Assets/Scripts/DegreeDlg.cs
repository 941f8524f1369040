/*
 * Shows a title dialog with a degree name and icon. OpenDlg fills both and starts
 * GlobalData.LoadDegreeSpriteIcon. While the icon is still missing, Update retries GetDegreeImg
 * each frame until a sprite comes back.
 */
using UnityEngine;
using UnityEngine.UI;

//タイトルとアイコン表示に変更
public class DegreeDlg : MonoBehaviour 
{
	public static DegreeDlg s_instance;
	public GameObject m_dlgObj;
	
	/// <summary>
	/// Static, so any code can check whether the dialog is open; set by OpenDlg and cleared by
	/// CloseDlg and every Start.
	/// </summary>
	public static bool IsActive = false;
	
	public Text m_degreeName;
	public Image m_degreeIcon;

    int  m_degreeID;

	// Use this for initialization
	void Start () 
    {
		// Only the first instance registers itself and hides its panel.
		if(s_instance == null){
			s_instance = this;
			m_dlgObj.SetActive(false);
		}
		IsActive = false;
        m_degreeID = 0;
	}

    void Update()
    {
        // Degree id 0, set in Start, means nothing to load. Retries stop once a sprite is assigned
        // or the dialog closes.
        if (IsActive && m_degreeIcon.sprite == null && m_degreeID != 0)
        {
            m_degreeIcon.sprite = GlobalData.GetDegreeImg(m_degreeID);
            m_degreeIcon.enabled = s_instance.m_degreeIcon.sprite != null;
        }
    }

	public static void OpenDlg(int degreeId, string name)
    {
		if( s_instance == null ){
			return;
		}

        Sprite degreeSp = GlobalData.GetDegreeImg(degreeId);
        s_instance.m_degreeID = degreeId;

        s_instance.m_dlgObj.SetActive(true);
        s_instance.m_degreeName.text = name;
        s_instance.m_degreeIcon.sprite = degreeSp;
        // The icon image is disabled while no sprite is available, so no blank image is drawn.
        s_instance.m_degreeIcon.enabled = s_instance.m_degreeIcon.sprite != null;

        s_instance.StartCoroutine(GlobalData.LoadDegreeSpriteIcon());

		IsActive = true;
	}

    public void CloseDlg(){
        m_dlgObj.SetActive(false);
		IsActive = false;
	}
	
}
