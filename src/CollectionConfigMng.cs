/*
 * Backs a user settings screen that shows the player's name and id and loads icon sprites for the
 * home character. UserRename opens the on-screen keyboard and raises a flag. Update polls that
 * flag until the keyboard is done, then passes the text through NgWord.CensorString, shows it, and
 * sends it with SendUserName. The load-wait dialog stays up for the length of both coroutines.
 */
using UnityEngine;
using System.Collections;

public class CollectionConfigMng : MonoBehaviour
{
	public CollectionData m_collectionData;
	public CollectionMain m_collectionMain;
    public UnityEngine.UI.Text m_useName;
    public UnityEngine.UI.Text m_userId;
    private TouchScreenKeyboard m_keyboard;
    private bool m_isOpenKeyBoard;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
		// The flag is cleared before the send starts, so one finished edit sends exactly once,
		// even though the keyboard object stays assigned.
		if( m_isOpenKeyBoard && m_keyboard != null ) {
			if( m_keyboard.done ) {
                m_useName.text = NgWord.CensorString(m_keyboard.text);
				m_isOpenKeyBoard = false;
                StartCoroutine(SendUserName(m_useName.text));
			}
		}

    }

    public void Init()
    {
        m_useName.text = string.Empty;
        m_userId.text = string.Empty;
        m_isOpenKeyBoard = false;
    }

	public void OpenConfigMenu()
	{
        GlobalData.UserData userData = GlobalData.GetUserData();
        GlobalData.UnitData unit = GlobalData.GetUnitData(userData.home_char);

        m_useName.text = userData.name;
        m_userId.text = userData.id.ToString();

        StartCoroutine(UpdateCardIcon(unit));
	}

    public void CloseConfigMenu()
    {

    }

    public IEnumerator UpdateCardIcon(GlobalData.UnitData unit)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        // The sprite getters run before the two update coroutines. The parts sprites are awaited
        // before the icon sprite, and the wait dialog closes only after both finish.
        GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id, 0);
        GlobalData.GetUnitIconBgSprite(unit.rare);
        GlobalData.GetUnitIconFrameSprite(unit.rare);
        GlobalData.GetUnitCardWeaponIconSprite(unit.weapon);

        yield return GlobalData.UpdateUnitIconPartsSprite();
        yield return GlobalData.UpdateUnitIconSprite();

        LoadWaitDlgManager.LoadEnd();
    }

    public void UserRename()
    {
        m_keyboard = TouchScreenKeyboard.Open(m_useName.text, TouchScreenKeyboardType.Default);
        m_isOpenKeyBoard = true;
    }

    /// <summary>
    /// 名前を送る
    /// </summary>
    public IEnumerator SendUserName(string name)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        yield return ServerData.SendPlayerName(name);

        // The local name changes only after the server send coroutine has finished yielding; the
        // censored text shown on screen is what gets stored.
        GlobalData.UpdateUserName(name);

        LoadWaitDlgManager.LoadEnd();
    }

    /// <summary>
    /// 配信データダウンロード
    /// </summary>
    public void StartDataDownLoad()
    {

    }
    
#region 引継ぎ関係

    /// <summary>
    /// 引継ぎ
    /// </summary>
    public void Inheriting()
    {

    }
    
    /// <summary>
    /// 引継ぎ情報送信
    /// </summary>
    public IEnumerator SendInheritingCode(ulong code)
    {
        yield return null;
    }

    /// <summary>
    /// 引継ぎダイアログを閉じる
    /// </summary>
    public void CloseInheritingDlg()
    {

    }

#endregion
    
}
