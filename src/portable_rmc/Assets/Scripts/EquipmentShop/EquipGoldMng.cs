/*
 * Shows the user's gold, capped for display, and switches to the shop scene when the gold button
 * is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipGoldMng : MonoBehaviour {
	public Text m_goldText;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

  public void Init()
  {
    m_goldText.text = string.Empty;
  }

  public void SetData()
  {
    if (GlobalData.GetUserData() != null)
    {
      uint gold = GlobalData.GetUserData().gold;
      // Amounts above 9999999 are shown as 9999999 followed by a plus sign.
      if (gold <= 9999999)
      {
        m_goldText.text = gold.ToString();
      }
      else
      {
        m_goldText.text = 9999999.ToString() + "+";
      }
    }
  }

  public void ClickGoldBtn()
  {
    // Ignored while a server request is running or before the scene manager instance exists.
    if (ServerData.ServerAccess)
      return;

    if( SceneManager.IsCreateInstance() == false ){
      return;
    }

    AudioMain.CheckFadeOutBgm( SceneManager.GAME_SCENE.SHOP );
    SceneManager.SetScene(SceneManager.GAME_SCENE.SHOP, SceneManager.TRANS_EFFECT.LOADING);
  }
}
