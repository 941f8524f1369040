/*
 * Drives the equipment screen in two modes, installing items on a unit or enhancing them, by
 * coordinating a character panel and a content panel. Init hides a set of other screen objects,
 * picks the title, hands this manager to both panels and hooks the back button. A click on the
 * back button runs the last entry of a stack-like action list. BackToMainMenu sits at the bottom;
 * showing an item list pushes BackToCharacterSelect, and opening the confirmation or enhancement
 * window pushes that window's OnCancel, which is removed again when the step ends. Leaving to the
 * main menu strips the back button's listeners and shows the hidden objects again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class EquipItemManager : MonoBehaviour {

	/// <summary>
	/// Confirmation has the same value as ItemInstall, so the two compare equal, and a switch can
	/// only have one case for both.
	/// </summary>
	public enum ScreenTypes {
		ItemInstall,
		ItemEnhancement,
		Confirmation = ItemInstall,	// 装着確認(ConfirmationWindow)の画面
	}

	/// <summary>
	/// DeactivateOldStuff hides the active entries and sets the rest to null, so ReactivateOldStuff
	/// shows again only what it hid.
	/// </summary>
	[SerializeField]
	private GameObject[] m_oldStuffToDisable;

    [Space]

    [SerializeField]
	private EquipItemCharacterPanel m_characterPanel;

    [SerializeField]
    private EquipItemContentPanel m_contentPanel;

    [Space]

    [SerializeField]
    private Button m_backButton;

    [SerializeField]
    private Text m_counterText;

    [SerializeField]
    private GameObject m_goldLabel;

    [SerializeField]
    private Image m_titleImg;

    [Space]

    [SerializeField]
    private Sprite m_installTitleSprite;

    [SerializeField]
    private Sprite m_enhanchementTitleSprite;

    [Space]

    [SerializeField]
    private Color m_statColorDefault;

    [SerializeField]
    private Color m_statColorPositive;

    [SerializeField]
    private Color m_statColorNegative;

    /// <summary>
    /// Set only by Init. It decides whether selecting an item opens the confirmation window or the
    /// enhancement panel.
    /// </summary>
    public ScreenTypes CurrentScreenType { get; private set; }
    /// <summary>
    /// Both unit properties forward to the character panel; this class holds no unit of its own.
    /// </summary>
    public GlobalData.UnitData CurrentUnit { get { return m_characterPanel.CurrentUnit; } }
    public GlobalData.UnitData NewStatsUnit { get { return m_characterPanel.NewStatsUnit; } set { m_characterPanel.NewStatsUnit = value; } }
    public Color StatColorDefault { get { return m_statColorDefault; } }
    public Color StatColorPositive { get { return m_statColorPositive; } }
    public Color StatColorNegative { get { return m_statColorNegative; } }

	/// <summary>
	/// Back navigation stack whose last entry runs on a back click. Each Init creates it anew with
	/// BackToMainMenu at the bottom.
	/// </summary>
	private List<Action> m_backButtonActions;

	public void Init(ScreenTypes type){

		CurrentScreenType = type;

		DeactivateOldStuff();

		gameObject.SetActive(true);

		switch(CurrentScreenType){
		case ScreenTypes.ItemInstall:
			m_titleImg.sprite = m_installTitleSprite;
			break;
		case ScreenTypes.ItemEnhancement:
			m_titleImg.sprite = m_enhanchementTitleSprite;
			break;
		}

		// CurrentScreenType is already set when the panels receive this manager.
		m_characterPanel.Init(this);
        m_contentPanel.Init(this);

        m_goldLabel.SetActive(CurrentScreenType == ScreenTypes.ItemEnhancement);

        // BackToMainMenu clears this button's listeners, so after each return to the main menu
        // this listener is added anew.
        m_backButton.onClick.AddListener(OnBackButtonClicked);
        m_backButtonActions = new List<Action>();
        m_backButtonActions.Add(BackToMainMenu);
	}

	private void DeactivateOldStuff(){
		if (m_oldStuffToDisable != null && m_oldStuffToDisable.Length > 0) {
			for (int i = 0; i < m_oldStuffToDisable.Length; i++) {
				// Example: with three entries where the second is already inactive, the first and
				// third are hidden and the second becomes null. ReactivateOldStuff later turns on
				// only the first and third.
				if (m_oldStuffToDisable [i] != null && m_oldStuffToDisable [i].activeSelf) {
					m_oldStuffToDisable [i].SetActive (false);
				} else {
					m_oldStuffToDisable [i] = null;
				}
			}
		}
	}

	private void ReactivateOldStuff(){
		if (m_oldStuffToDisable != null && m_oldStuffToDisable.Length > 0) {
			for (int i = 0; i < m_oldStuffToDisable.Length; i++) {
				if (m_oldStuffToDisable [i] != null) {
					m_oldStuffToDisable [i].SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// Runs the last action without popping it. Pushed entries are removed by their own callbacks
	/// or by ShowContent, and BackToMainMenu stays at the bottom.
	/// </summary>
	public void OnBackButtonClicked(){
		if (m_backButtonActions != null && m_backButtonActions.Count > 0) {
			m_backButtonActions [m_backButtonActions.Count - 1] ();
		}
	}

	/// <summary>
	/// Returns to the character list, choosing the equipped or unequipped content by whether the
	/// character has items. Going through ShowContent also drops BackToCharacterSelect from the
	/// stack.
	/// </summary>
	public void BackToCharacterSelect(){
        if (m_characterPanel.HasItems())
        {
            ShowContent(EquipItemContentPanel.ContentTypes.CharactersEquipped);
        }
        else
        {
            ShowContent(EquipItemContentPanel.ContentTypes.CharactersUnequipped);
        }
	}

	public void BackToMainMenu(){
        // Keeps the click sound while dropping OnBackButtonClicked.
        RemoveListenersAudioSafe(m_backButton);
		gameObject.SetActive (false);
		ReactivateOldStuff ();
	}

	public void SetListAmount(int amount){
		m_counterText.text = amount.ToString ();
	}

    public void ShowContent(EquipItemContentPanel.ContentTypes contentType)
    {
		m_contentPanel.ShowContent (contentType);

        // Any of the four item lists marks that slot on the character panel and pushes
        // BackToCharacterSelect. Every other content clears the selection and removes that entry.
        if (contentType == EquipItemContentPanel.ContentTypes.ItemsAttack ||
           contentType == EquipItemContentPanel.ContentTypes.ItemsGuard ||
           contentType == EquipItemContentPanel.ContentTypes.ItemsSpeed ||
           contentType == EquipItemContentPanel.ContentTypes.ItemsLife)
        {
            m_characterPanel.SetItemSelection(contentType);
			// The Contains check keeps a single entry when switching between item lists.
			if (!m_backButtonActions.Contains (BackToCharacterSelect)) {
				m_backButtonActions.Add (BackToCharacterSelect);
			}
        }
        else
        {
            m_characterPanel.ClearItemSelection();
			if (m_backButtonActions.Contains (BackToCharacterSelect)) {
				m_backButtonActions.Remove (BackToCharacterSelect);
			}
        }
    }

    public void RefreshCharacterIcon()
    {
        m_characterPanel.RefreshCharacterIcon();
    }

    public void RefreshCharacterItems()
    {
        m_characterPanel.UpdateItems();
    }

    public void RefreshContentPanel()
    {
        m_contentPanel.ShowContent();
    }

    public void RefreshContentPanel(EquipItemContentPanel.ContentTypes type)
    {
        m_contentPanel.ShowContent(type);
    }

    public void OnUnitSelected(ulong pcardId)
    {
        m_characterPanel.SetCharacter(GlobalData.GetUnitData(pcardId));
    }

    public void OnItemSelected(ulong pitemId)
    {
        if (CurrentScreenType == ScreenTypes.ItemInstall)
        {
            // install item on selected character
            var newEquip = GlobalData.GetEquipData(pitemId);
            if (newEquip == null)
            {
                return;
            }

            // Stays null when no unit is selected, when the matching slot id is 0, or when the
            // type is none of the four slots.
            GlobalData.EquipItemData currEquip = null;
            switch (newEquip.type)
            {
                case GlobalData.EQUIP_TYPE.ATK:
                    if (CurrentUnit != null && CurrentUnit.pitem_id0 > 0)
                    {
                       currEquip = GlobalData.GetEquipData(CurrentUnit.pitem_id0);
                    }
                    break;
                case GlobalData.EQUIP_TYPE.GUARD:
                    if (CurrentUnit != null && CurrentUnit.pitem_id1 > 0)
                    {
                       currEquip = GlobalData.GetEquipData(CurrentUnit.pitem_id1);
                    }
                    break;
                case GlobalData.EQUIP_TYPE.BOOST:
                    if (CurrentUnit != null && CurrentUnit.pitem_id2 > 0)
                    {
                       currEquip = GlobalData.GetEquipData(CurrentUnit.pitem_id2);
                    }
                    break;
                case GlobalData.EQUIP_TYPE.LIFE:
                    if (CurrentUnit != null && CurrentUnit.pitem_id3 > 0)
                    {
                       currEquip = GlobalData.GetEquipData(CurrentUnit.pitem_id3);
                    }
                    break;
            }

			// OnCancel is pushed so that the back button cancels the window. Both the post-install
			// callback and the cancel callback remove it again.
			m_backButtonActions.Add(m_contentPanel.ConfirmationWindow.OnCancel);
            m_contentPanel.ConfirmationWindow.Show(this, currEquip, newEquip, () =>
            {
                // The item is set on the character first; only when that completes are the icon
                // refreshed and the window closed.
                m_characterPanel.SetItemForChar(pitemId, () => 
                {
                    m_characterPanel.RefreshCharacterIcon();
                    m_contentPanel.ConfirmationWindow.CloseConfirmation();
					m_backButtonActions.Remove(m_contentPanel.ConfirmationWindow.OnCancel);
                });
            }, () => {
				m_backButtonActions.Remove(m_contentPanel.ConfirmationWindow.OnCancel);
			});

        }
        else if (CurrentScreenType == ScreenTypes.ItemEnhancement)
        {
            // show enhancement of the item
			if (m_contentPanel.EnhancePanel.IsOpen) {
				// An open enhancement panel is cancelled before the new item is handled.
				m_contentPanel.EnhancePanel.OnCancel ();
			}

			// An item at limit_break_lv 5 or above opens nothing. Because this check comes after
			// the cancel, choosing such an item still closes an already open panel.
			if (GlobalData.GetEquipData (pitemId).limit_break_lv >= 5) {
				return;
			}

			// Uses the same push and remove pattern as the confirmation window.
			m_backButtonActions.Add (m_contentPanel.EnhancePanel.OnCancel);
			m_contentPanel.EnhancePanel.Show (this, pitemId, () => {
				m_contentPanel.EnhancePanel.CloseEnhancement ();
				m_backButtonActions.Remove (m_contentPanel.EnhancePanel.OnCancel);
			}, () => {
				m_backButtonActions.Remove (m_contentPanel.EnhancePanel.OnCancel);
			});
        }
    }

    public void OnUnitDetail(GlobalData.UnitData unitData, UnitIcon icon, Action callback = null)
    {
        CharInformationDlgManager.OpenCharInformationDlg(unitData, icon, false, callback);
    }

    public void OnItemDetail(GlobalData.EquipItemData itemData, EquipListIcon icon, Action callback = null)
    {
        EquipInfoDlg.OpenEquipDlg(itemData, icon, callback);
    }

    /// <summary>
    /// Example: GetColor(10, 12) gives the positive color, GetColor(10, 8) the negative color, and
    /// GetColor(10, 10) the default color.
    /// </summary>
    public Color GetColor(int oldValue, int newValue)
    {
        if (newValue > oldValue)
        {
            return StatColorPositive;
        }
        else if (newValue < oldValue)
        {
            return StatColorNegative;
        }
        else
        {
            return StatColorDefault;
        }
    }

    /// <summary>
    /// Clears every listener, then adds ButtonClickSE.Se back when the button carries that
    /// component, so the click sound stays.
    /// </summary>
    public static void RemoveListenersAudioSafe(Button button)
    {
        button.onClick.RemoveAllListeners();

        if(button.gameObject.GetComponent<ButtonClickSE>() != null)
        {
            button.onClick.AddListener(button.GetComponent<ButtonClickSE>().Se);
        }
    }
}
