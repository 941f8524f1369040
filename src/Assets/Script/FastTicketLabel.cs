/*
 * Shows the held count of item 7 and keeps it current by handling
 * EquipAnalyzeMng.OnFastTicketUpdate while enabled. Its button switches to the shop scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class FastTicketLabel : MonoBehaviour
{
    [SerializeField]
    private Text m_fastTicketText = null;


    #region Mono

    private void OnEnable()
    {
        // The label is refreshed right after subscribing so it is correct after being hidden.
        // OnDisable removes the handler from the static event.
        EquipAnalyzeMng.OnFastTicketUpdate += UpdateLabel;
        UpdateLabel();
    }

    private void OnDisable()
    {
        EquipAnalyzeMng.OnFastTicketUpdate -= UpdateLabel;
    }

    #endregion


    private void UpdateLabel()
    {
        uint	itemID = 7;

        m_fastTicketText.text = GlobalData.GetItemCount(itemID).ToString();
    }

    public void OnFastTicketButtonClick()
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
