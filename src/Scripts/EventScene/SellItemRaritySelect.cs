/*
 * Turns three rarity toggles (N, HN, R) in one ToggleGroup into a single callback,
 * OnRaritySelectionChanged. The callback receives the chosen rarity, or 0 once every toggle is
 * off. ResetToggles switches them all off and drops the callback that this raises.
 */
using UnityEngine;
using UnityEngine.UI;

public class SellItemRaritySelect : MonoBehaviour
{
    public delegate void SelectionHandler(int value);
    public SelectionHandler OnRaritySelectionChanged;


    [SerializeField]
    private ToggleGroup m_toggleGroup;
    [SerializeField]
    private Toggle m_toggleN;
    [SerializeField]
    private Toggle m_toggleHN;
    [SerializeField]
    private Toggle m_toggleR;

    /// <summary>
    /// Set by ResetToggles and consumed by the next OnValueChange call, which then returns without
    /// notifying.
    /// </summary>
    private bool m_ignoreValueChange = false;

    public void ResetToggles()
    {
        // The flag is set only when some toggle is on. Otherwise nothing would fire, and the flag
        // would wrongly swallow a later real choice.
        if (m_toggleGroup.AnyTogglesOn())
        {
            m_ignoreValueChange = true;
            m_toggleGroup.SetAllTogglesOff();
        }
    }

    private void OnValueChange(int value)
    {
        if (m_ignoreValueChange)
        {
            m_ignoreValueChange = false;
            return;
        }

        if (OnRaritySelectionChanged != null)
        {
            OnRaritySelectionChanged(value);
        }
    }

    /// <summary>
    /// When the group moves from one toggle to another, the one switching off sees another toggle
    /// still on and reports nothing, so only the newly selected rarity is sent. The HN and R
    /// handlers below work the same way.
    /// </summary>
    public void OnValueChangeN()
    {
        if (m_toggleN.isOn)
        {
            OnValueChange((int)EquipDefine.RARE_N);
        }
        else if (!m_toggleGroup.AnyTogglesOn())
        {
            OnValueChange(0);
        }
    }

    public void OnValueChangeHN()
    {
        if (m_toggleHN.isOn)
        {
            OnValueChange((int)EquipDefine.RARE_HN);
        }
        else if (!m_toggleGroup.AnyTogglesOn())
        {
            OnValueChange(0);
        }
    }

    public void OnValueChangeR()
    {
        if (m_toggleR.isOn)
        {
            OnValueChange((int)EquipDefine.RARE_R);
        }
        else if (!m_toggleGroup.AnyTogglesOn())
        {
            OnValueChange(0);
        }
    }
}
