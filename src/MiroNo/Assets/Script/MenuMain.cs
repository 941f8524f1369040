/*
 * Keeps one persistent menu overlay and switches among three UI groups: the open menu, the
 * closed-menu button and the home menu. Other code sets the static flags, and Update polls them
 * each frame. The scene-change and result flags are one-shot signals that Update clears, while
 * m_isSceneHome and m_isNewPlayerBonus are read every frame. The static helpers act on the
 * surviving instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MenuMainクラス
/// </summary>
/// <remarks>
/// メニューボタン表示制御
/// </remarks>
public class MenuMain : MonoBehaviour
{
	//メニュー開くとき通知のdelegate
	public delegate void MenuButtonClickHandler();
	/// <summary>
	/// Invoked by MenuOpen before the menu is shown; null means no listener.
	/// </summary>
	public static MenuButtonClickHandler OnMenuButtonClicked = null;

	//メニューを開いたとき
	public GameObject m_openMenuUI;

	//メニューを閉じたとき
	public GameObject m_closeMenuUI;

	//ホーム時
	public GameObject m_homeMenuUI;

	static public bool m_isSceneChange;
	static public bool m_isSceneHome;
	static public bool m_isNewPlayerBonus;
	static public bool m_isSceneResult;


	/// <summary>
	/// Set by the first instance; any later instance sees it and destroys its own GameObject.
	/// </summary>
	private static bool s_IsCreated = false;
	private static MenuMain instance;

	//Start is called just before any of the Update methods is called the first time.
	/// <summary>
	/// メニュー、ホームボタン初期化処理
	/// </summary>
	void Start ()
	{
		if (s_IsCreated == false)
		{
			//起動保証用
			DontDestroyOnLoad(this);
			instance = this;

			//起動済み状態に
			s_IsCreated = true;
			m_homeMenuUI.SetActive(false);
			m_openMenuUI.SetActive(false);
			m_closeMenuUI.SetActive(true);
		}
		else
		{
			//二重起動の時は終了
			Destroy(gameObject);
		}

	}

	//Update is called every frame, if the MonoBehaviour is enabled.
	/// <summary>
	/// メニュー、ホームボタン表示
	/// </summary>
	void Update ()
	{
		//シーン変更通知
		if (m_isSceneChange)
		{
			m_isSceneChange = false;
			m_openMenuUI.SetActive(false);
			// On a scene change the closed-menu button shows only outside home, and the home menu
			// only at home.
			m_closeMenuUI.SetActive(!m_isSceneHome);
			bool bHomeSet = m_isSceneHome;

			//以前と表示状態が変わるのであればそういう処理を挟む
			if (m_homeMenuUI.activeSelf != bHomeSet)
			{
				//ボタンを押せるようにしないとアプリケーション強制終了
				SetButtonEnable();
			}

			m_homeMenuUI.SetActive(bHomeSet);
		}
		
		if (m_isSceneHome)
		{
			// While at home, the home menu visibility is reapplied every frame, staying hidden as
			// long as the new-player bonus flag is set.
			bool bDisp = !m_isNewPlayerBonus;

			//以前と表示状態が変わるのであればそういう処理を挟む
			if (m_homeMenuUI.activeSelf != bDisp)
			{
				//ボタンを押せるようにしないとアプリケーション強制終了
				SetButtonEnable();
			}

			//新規プレイヤー時表示しない
			m_homeMenuUI.SetActive( !m_isNewPlayerBonus );
		}
		// Checked last, so a result signal hides all three groups for this frame even if the
		// checks above showed them; the home check can show the home menu again on the next frame.
		if(m_isSceneResult)
		{
			m_isSceneResult = false;
			m_homeMenuUI.SetActive(false);
			m_openMenuUI.SetActive(false);
			m_closeMenuUI.SetActive(false);

		}
	}
	
	//表示を禁止させる
	public static void NoDisplay()
	{
		if (!instance)
		{
			return;
		}
		instance.m_homeMenuUI.SetActive(false);
		instance.m_openMenuUI.SetActive(false);
		instance.m_closeMenuUI.SetActive(false);
	}

	//メニューボタン押下時
	public void MenuOpen()
	{
		//メニュー押下通知
		if (OnMenuButtonClicked != null)
		{
			OnMenuButtonClicked();
		}

		m_openMenuUI.SetActive(true);
		for (int i = 0; i < m_openMenuUI.transform.childCount; i++)
		{
			//ボタンを押せるようにしてやらないとアプリケーション強制終了
			if (m_openMenuUI.transform.GetChild(i).gameObject.GetComponent<Button>() != null)
			{
				m_openMenuUI.transform.GetChild(i).gameObject.GetComponent<Button>().interactable = true;
			}
		}
		m_closeMenuUI.SetActive(false);
	}
	
	//静的超強引な閉じる方法
	public static void StaticMenuClose()
	{
		if (instance == null)
		{
			return;
		}

		instance.MenuClose();
	}

	//メニュー閉じる
	public void MenuClose()
	{
		m_openMenuUI.SetActive(false);
		m_closeMenuUI.SetActive(true);
	}
	
	//ボタンを押せるように
	private void SetButtonEnable()
	{
		// Every direct child of the home menu is expected to carry a Button, because
		// GetComponent's result is used directly.
		for (int i = 0; i < m_homeMenuUI.transform.childCount; i++)
		{
			//ボタンを押せるようにしてやらないとアプリケーション強制終了
			m_homeMenuUI.transform.GetChild(i).gameObject.GetComponent<Button>().interactable = true;
		}
	}
	
}
