/*
 * Lets the player rename the formation through the on-screen keyboard. ClickNameBtn opens it with
 * the current name, and Update polls each frame until input is done. InputName ignores empty
 * input, shows a caution dialog above 10 characters, censors the rest and passes it to
 * FormationData.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormationInputName : MonoBehaviour
{
    public FormationData m_data;
    public Text m_name;
    public GameObject m_cautionDlg;

    private TouchScreenKeyboard m_keyboard;
    private bool m_isOpenKeyBoard;

    private void Update()
    {
        if (m_isOpenKeyBoard && m_keyboard != null)
        {
            if (m_keyboard.done == true)
            {
                InputName(m_keyboard.text);
                m_isOpenKeyBoard = false;
            }
        }
    }

    public void ClickNameBtn()
    {
        m_keyboard = TouchScreenKeyboard.Open(m_name.text);
        m_isOpenKeyBoard = true;
    }

    public void InputName(string name)
    {
        if (string.IsNullOrEmpty(name)) return;
        if (name.Length > 10)
        {
            m_cautionDlg.SetActive(true);
            return;
        }

        m_name.text = NgWord.CensorString(name);

        m_data.UpdateFormationName(m_name.text);
    }
}
