/*
 * Shows the player's gold and keeps it current through a listener registered with the user data
 * while enabled. Its button switches to the shop scene.
 */
using UnityEngine;
using UnityEngine.UI;


public class GoldLabel : MonoBehaviour
{
    [SerializeField]
    private Text    m_goldText  = null;


    /// <summary>
    /// Records whether UpdateGoldLabel is registered, so each unregistration in OnDisable matches
    /// an earlier registration.
    /// </summary>
    private bool    m_isListening   = false;


    #region Mono

    private void OnEnable()
    {
        // リスナー登録
        if (GlobalData.GetUserData() == null || m_isListening)
        {
            m_goldText.text = string.Empty;
            return;
        }

        // Registration returns the current gold, so the text is filled at once instead of waiting
        // for the next change.
        uint gold = GlobalData.GetUserData().RegisterGoldListener(UpdateGoldLabel);
        m_goldText.text = GoldToString(gold);
        m_isListening   = true;
    }

    private void OnDisable()
    {
        if (GlobalData.GetUserData() == null || m_isListening == false)
            return;

        GlobalData.GetUserData().UnregisterGoldListener(UpdateGoldLabel);
        m_isListening = false;
    }

    #endregion


    /// <summary>
    /// Caps the displayed value. For example, 12000000 shows as "9999999+", while 9999999 itself
    /// shows without the plus.
    /// </summary>
    private string GoldToString(uint gold)
    {
        // 上限を超えている場合は「+」を付ける
        if (gold > 9999999)
            return 9999999 + "+";

        return gold.ToString();
    }

    private void UpdateGoldLabel(uint gold)
    {
        m_goldText.text = GoldToString(gold);
    }

    public void OnGoldButtonClick()
    {
        // Clicks are ignored during server access or before the scene manager instance exists.
        if (ServerData.ServerAccess)
            return;
        if (!SceneManager.IsCreateInstance())
            return;

		AudioMain.CheckFadeOutBgm (SceneManager.GAME_SCENE.SHOP);
        // シーン切り替え
        SceneManager.SetScene(SceneManager.GAME_SCENE.SHOP, SceneManager.TRANS_EFFECT.LOADING);
    }
}
