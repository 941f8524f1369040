/*
 * Shows a character detail dialog for the picture book screen. Awake stores the component in the
 * static s_instance, so the static methods can reach its scene objects through it. OpenInfoDlg is
 * a coroutine: it calls Init to reset the view, then scans the collection list for every entry
 * with the chosen card_id to light rarity markers and record a standard and an evolved entry. It
 * then loads the standing picture and fills the weapon icon and name image before showing the
 * dialog. Three toggle buttons (rarity panel, whole-body image, weapon image) share static flags,
 * and ChangeBtnState repaints the buttons from those flags after each change. The two large images
 * are loaded into cached textures that CloseInfoDlg destroys.
 */
using UnityEngine;
using Battle.Script;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Character information dialog
/// </summary>
public class CollectionPictureBookCharDlg : MonoBehaviour {


	/// <summary>
	/// data to display in the dialog
	/// </summary>
	public struct InfomatinData {
		/// <summary>
		/// Set by OpenInfoDlg to the tapped entry. The whole-body and weapon loads read its
		/// stand_img, terrain and card_id.
		/// </summary>
		public CollectionData.PictureBookUnit unit;    // collection information
		public GlobalData.UnitInfoData info;      // character information
	}

	/// <summary>
	/// Singleton class
	/// </summary>
	public static CollectionPictureBookCharDlg s_instance = null;

	/// <summary>
	/// Root of the visible dialog. Init and CloseInfoDlg hide it, and OpenInfoDlg shows it only
	/// after every load has finished.
	/// </summary>
	public GameObject m_dlgObj;

    public GameObject m_UnitRareBtn;
    public GameObject m_UnitWholeBodyBtn;
    public GameObject m_WeaponDetailBtn;


    public GameObject m_RareInfo;

    /// <summary>
    /// Every button handler clears the other two flags before it toggles its own, so at most one of
    /// these three is true. They are static, so they outlive the component and are reset only by
    /// Init and the close handlers.
    /// </summary>
    private static bool m_RareInfoFlag;
    private static bool m_UnitWholeBodyFlag;
    private static bool m_WeaponDetailFlag;

    /// <summary>
    /// Off/On sprite pairs, one pair for each toggle button. ChangeBtnState picks the resting and
    /// pressed sprites from each pair according to the matching flag.
    /// </summary>
    public UnityEngine.Sprite m_UnitRareBtnOff;
    public UnityEngine.Sprite m_UnitRareBtnOn;
    public UnityEngine.Sprite m_UnitWholeBodyBtnOff;
    public UnityEngine.Sprite m_UnitWholeBodyBtnOn;
    public UnityEngine.Sprite m_WeaponDetailBtnOff;
    public UnityEngine.Sprite m_WeaponDetailBtnOn;

    /// <summary>
    /// Character Information
    /// </summary>
    public GameObject m_CharInfo;
	public Image m_cardWeaponIconImg;
	public Image m_cardNameImg;
    
	public GameObject m_standCharacter;         // standing picture drawing
	public GameObject m_standCharParent;        // standing drawing parent object
	public Button m_EvolutionBtn;               // evolve switching button
	public Button m_StandardBtn;                // Normalize switching button
    public GameObject m_ReturnBtn;              // Return button

    /// <summary>
    /// Indices into PictureBookUnitList of the standard entry (rare 5 or lower) and the evolved
    /// entry (rare above 5) that share the dialog's card_id. If several entries match, the last
    /// match in list order wins.
    /// </summary>
    private static int m_EvolutionIndex;
    private static int m_StandardIndex;
    private static bool m_EvolutionFlag;
    private static bool m_StandardFlag;
    /// <summary>
    /// True when the recorded entry's possession_unit is 1. The switch buttons reload the picture
    /// only when the flag for their form is set.
    /// </summary>
    private static bool m_EvolutionPossessionFlag;
    private static bool m_StandardPossessionFlag;


    public Image m_UnitBodyImg;
    public Image m_UnitBodyBgImg;
    /// <summary>
    /// Indexed by terrain minus one, so terrain 1 selects the first background.
    /// </summary>
    public Sprite[] m_UnitBodyBgs;
    public GameObject m_UnitBodyObj;
    /// <summary>
    /// Cache for the whole-body picture. CreateUnitbodyImg loads it only while this is null, and
    /// CloseInfoDlg destroys it.
    /// </summary>
    private Texture2D UnitBodyTex;

    public Image m_WeaponDetailImg;
    public GameObject m_WeaponDetailObj;
    private Texture2D WeaponDetailTex;


	/// <summary>
	/// data to display in the dialog
	/// </summary>
	public InfomatinData m_infomationData;

	/// <summary>
	/// Registers the singleton. Init and OpenInfoDlg do nothing until this has run.
	/// </summary>
	private void Awake() {

		s_instance = this;

	}


	private void Start() {
        
	}

	private void Update() {

	}

	/// <summary>
	/// Initializer
	/// </summary>
	public static void Init() {

		if(s_instance == null) return;

        s_instance.m_cardNameImg.enabled = false;

        m_RareInfoFlag = false;
        m_UnitWholeBodyFlag = false;
        m_WeaponDetailFlag = false;

        s_instance.m_RareInfo.SetActive(false);

        // Runs after the three flags are cleared, so all three buttons go back to their Off
        // sprites.
        s_instance.ChangeBtnState();

        // Hides all twelve rarity markers. OpenInfoDlg then lights the _0 marker for each rarity
        // the card has in the list, and the _1 marker for each rarity whose entry has
        // possession_unit 1.
        s_instance.m_RareInfo.FindGameObject("Rare1_0").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare2_0").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare3_0").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare4_0").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare5_0").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare6_0").SetActive(false);

        s_instance.m_RareInfo.FindGameObject("Rare1_1").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare2_1").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare3_1").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare4_1").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare5_1").SetActive(false);
        s_instance.m_RareInfo.FindGameObject("Rare6_1").SetActive(false);


        // delete standing picture drawing
        s_instance.m_standCharParent.DestroyChildObject();
		// The dialog stays hidden until OpenInfoDlg reaches its end.
		s_instance.m_dlgObj.SetActive(false);
	}

	/// <summary>
	/// A static coroutine, so a MonoBehaviour must start it with StartCoroutine. The loading
	/// overlay opened at the start is closed only at the end, after every yield completes.
	/// </summary>
	public static IEnumerator OpenInfoDlg(CollectionData.PictureBookUnit data, bool friend = false) {

        if (s_instance == null)
			yield break;

		// Initialization
		Init();
        LoadWaitDlgManager.LoadStart(true, 0.5f);

		// unit info data

		s_instance.m_infomationData = new InfomatinData();

        s_instance.m_infomationData.unit = data;

        // Fill in information

        m_StandardPossessionFlag = false;
        m_EvolutionPossessionFlag = false;
        m_StandardFlag = false;
        m_EvolutionFlag = false;

        // Visits every entry, not only the first match. Example: if card_id 12 appears at rare 4
        // and at rare 6, Rare4_0 and Rare6_0 light up, m_StandardIndex points to the rare-4 entry
        // and m_EvolutionIndex to the rare-6 entry.
        for (int i = 0; i < CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList.Count; i++)
        {
            if (CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].card_id == s_instance.m_infomationData.unit.card_id)
            {
                switch (CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].rare)
                {
                    case 1:
                        s_instance.m_RareInfo.FindGameObject("Rare1_0").SetActive(true);
                        break;
                    case 2:
                        s_instance.m_RareInfo.FindGameObject("Rare2_0").SetActive(true);
                        break;
                    case 3:
                        s_instance.m_RareInfo.FindGameObject("Rare3_0").SetActive(true);
                        break;
                    case 4:
                        s_instance.m_RareInfo.FindGameObject("Rare4_0").SetActive(true);
                        break;
                    case 5:
                        s_instance.m_RareInfo.FindGameObject("Rare5_0").SetActive(true);
                        break;
                    case 6:
                        s_instance.m_RareInfo.FindGameObject("Rare6_0").SetActive(true);
                        break;
                }

                // A rarity above 5 counts as the evolved form. Rare6_1 is the only possession
                // marker this branch lights.
                if (CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].rare > 5)
                {
                    m_EvolutionFlag = true;
                    m_EvolutionIndex = i;

                    if (CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].possession_unit == 1)
                    {
                        m_EvolutionPossessionFlag = true;
                        s_instance.m_RareInfo.FindGameObject("Rare6_1").SetActive(true);
                    }
                }
                
                if(CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].rare <= 5)
                {
                    m_StandardFlag = true;
                    m_StandardIndex = i;

                    if (CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].possession_unit == 1)
                    {
                        m_StandardPossessionFlag = true;

                        switch (CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].rare)
                        {
                            case 1:
                                s_instance.m_RareInfo.FindGameObject("Rare1_1").SetActive(true);
                                break;
                            case 2:
                                s_instance.m_RareInfo.FindGameObject("Rare2_1").SetActive(true);
                                break;
                            case 3:
                                s_instance.m_RareInfo.FindGameObject("Rare3_1").SetActive(true);
                                break;
                            case 4:
                                s_instance.m_RareInfo.FindGameObject("Rare4_1").SetActive(true);
                                break;
                            case 5:
                                s_instance.m_RareInfo.FindGameObject("Rare5_1").SetActive(true);
                                break;
                        }
                    }
                }       
            }
        }
        
		// OK if standing image is loaded
        if (m_StandardFlag)
        {
            // The standard picture is preferred whenever a standard entry was found; otherwise the
            // evolved picture is loaded.
            yield return StandCharacterLoadStandard();
        }
        else
        {
            yield return StandCharacterLoadEvolution();
        }
        // The evolve switch appears only when the card has both forms, so the player can flip from
        // the standard picture shown first.
        if (m_EvolutionFlag && m_StandardFlag)
        {
            s_instance.m_EvolutionBtn.transform.gameObject.SetActive(true);
        }



        // A temporary UnitData built from the tapped entry, with weapon set to NONE. It is used to
        // refresh the card sprite before the weapon icon and name sprites are read.
        GlobalData.UnitData data_UnitData = new GlobalData.UnitData();
        data_UnitData.card_id = data.card_id;
        data_UnitData.rare    = data.rare;
        data_UnitData.weapon  = Battle.Script.Units.WEAPON_KIND.NONE;

        yield return GlobalData.UpdateUnitCardSprite(data_UnitData);


        GlobalData.GetUnitCardWeaponIconSprite(s_instance.m_infomationData.unit.weapon);

        
		s_instance.m_cardWeaponIconImg.sprite = GlobalData.GetUnitCardWeaponIconSprite(s_instance.m_infomationData.unit.weapon);
        s_instance.m_cardNameImg.sprite = GlobalData.GetUnitCardNameSprite(s_instance.m_infomationData.unit.card_id);

        s_instance.m_cardNameImg.enabled = true;

        // Shown only now, so the player never sees the dialog half filled.
        s_instance.m_dlgObj.SetActive(true);
        LoadWaitDlgManager.LoadEnd();
    }


	/// <summary>
	/// Normal image change button
	/// </summary>
	public void StandardBtnClick() {

        // Swaps which switch button is visible. The picture is reloaded only when the standard
        // form is possessed; otherwise the current picture stays on screen.
        s_instance.m_StandardBtn.transform.gameObject.SetActive(false);
        s_instance.m_EvolutionBtn.transform.gameObject.SetActive(true);

        if (m_StandardPossessionFlag)
        {
            StartCoroutine(StandCharacterLoadStandard());
        }

    }

    /// <summary>
    /// Evolution image change button
    /// </summary>
    public void EvolutionBtnClick() {

        // Mirror of StandardBtnClick, gated on possession of the evolved form.
        s_instance.m_StandardBtn.transform.gameObject.SetActive(true);
        s_instance.m_EvolutionBtn.transform.gameObject.SetActive(false);

        if (m_EvolutionPossessionFlag)
        {
            StartCoroutine(StandCharacterLoadEvolution());
        }

    }

    /// Normal image load
    public static IEnumerator StandCharacterLoadStandard() {

        // The old picture object is destroyed first, so only one standing picture exists under the
        // parent.
        s_instance.m_standCharParent.DestroyChildObject();

        GameObject standChar = (GameObject)Instantiate(s_instance.m_standCharacter);
        standChar.SetParent( s_instance.m_standCharParent, false );

		// Init runs on the new StandCharacter before StartLoadData is yielded on.
		standChar.GetComponent<StandCharacter>().Init();

        yield return standChar.GetComponent<StandCharacter>().StartLoadData(CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[m_StandardIndex].stand_img, 0, null);
    }

    public static IEnumerator StandCharacterLoadEvolution()
    {

        s_instance.m_standCharParent.DestroyChildObject();

        GameObject standChar = (GameObject)Instantiate(s_instance.m_standCharacter);
        standChar.SetParent(s_instance.m_standCharParent, false);

        standChar.GetComponent<StandCharacter>().Init();

        // Looks up the evolved entry's unit through pcard_id to see whether a costume is equipped.
        GlobalData.UnitData unit = GlobalData.GetUnitData(CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[m_EvolutionIndex].pcard_id);
        
		string stand_image = CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[m_EvolutionIndex].stand_img;

		// When equip_pcostume_id is above 0, the first costume for the card with costume_id above
		// 0 supplies the stand image. Otherwise the entry's own stand_img is used.
		if(unit.equip_pcostume_id > 0) {
			GlobalData.CostumeData[] costumes = GlobalData.GetCostumeDataS( unit.card_id );
			for( int i = 0; i < costumes.Length; ++i ) {
				if( costumes[i].costume_id > 0 ) {
					stand_image = costumes[ i ].stand_image;
					break;
				}
			}
		}

        yield return standChar.GetComponent<StandCharacter>().StartLoadData(stand_image, 0, null);
    }

    /// <summary>
    /// Close the dialog
    /// </summary>
    public void CloseInfoDlg() {
		// Destroying the cached textures makes Unity's null check see them as null, so the next
		// whole-body or weapon view reloads its image.
		m_dlgObj.SetActive(false);
        Destroy(UnitBodyTex);
        Destroy(WeaponDetailTex);
    }

    [SerializeField]
    private GameObject _BlackWindow;
    [SerializeField]
    private UnityEngine.UI.Text _BlackWin_Name;
    [SerializeField]
    private UnityEngine.UI.Text _BlackWin_Info;

    private void SetActive_BlackWindow(bool Is)
    {
        _BlackWindow.SetActive(Is);
    }




    /// <summary>
    /// For each toggle button, the resting image and the highlighted sprite show the current state,
    /// and the pressed sprite shows the other state. Example: with the flag false the button rests
    /// on Off and shows On while pressed.
    /// </summary>
    public void ChangeBtnState()
    {
        Sprite Dont_Tap;
        Sprite Tap;

        Button d = m_UnitRareBtn.GetComponent<Button>();

        if (m_RareInfoFlag)
        {
            Dont_Tap = m_UnitRareBtnOn;
            Tap = m_UnitRareBtnOff;
        }
        else
        {
            Dont_Tap = m_UnitRareBtnOff;
            Tap = m_UnitRareBtnOn;
        }

        m_UnitRareBtn.GetComponent<Image>().sprite = Dont_Tap;

        SpriteState def;

        def = new SpriteState();
        // SpriteState is a struct, so it is copied from the button, edited and assigned back at
        // the end. The new SpriteState() above is replaced at once by this copy, which keeps the
        // button's other sprites, such as the disabled one.
        def = d.spriteState;

        def.highlightedSprite = Dont_Tap;
        def.pressedSprite = Tap;

        d.spriteState = def;

        d = m_UnitWholeBodyBtn.GetComponent<Button>();

        if (m_UnitWholeBodyFlag)
        {
            Dont_Tap = m_UnitWholeBodyBtnOn;
            Tap = m_UnitWholeBodyBtnOff;
        }
        else
        {
            Dont_Tap = m_UnitWholeBodyBtnOff;
            Tap = m_UnitWholeBodyBtnOn;
        }

        m_UnitWholeBodyBtn.GetComponent<Image>().sprite = Dont_Tap;

        def = new SpriteState();
        def = d.spriteState;

        def.highlightedSprite = Dont_Tap;
        def.pressedSprite = Tap;

        d.spriteState = def;

        d = m_WeaponDetailBtn.GetComponent<Button>();

        if (m_WeaponDetailFlag)
        {
            Dont_Tap = m_WeaponDetailBtnOn;
            Tap = m_WeaponDetailBtnOff;
        }
        else
        {
            Dont_Tap = m_WeaponDetailBtnOff;
            Tap = m_WeaponDetailBtnOn;
        }

        m_WeaponDetailBtn.GetComponent<Image>().sprite = Dont_Tap;

        def = new SpriteState();
        def = d.spriteState;

        def.highlightedSprite = Dont_Tap;
        def.pressedSprite = Tap;

        d.spriteState = def;

    }


    /// <summary>
    /// Toggles the rarity panel and clears the other two flags. It does not hide the whole-body or
    /// weapon objects.
    /// </summary>
    public void UnitRareBtnClick()
    {
        m_UnitWholeBodyFlag = false;
        m_WeaponDetailFlag = false;

        m_RareInfoFlag = !m_RareInfoFlag;
        m_RareInfo.SetActive(m_RareInfoFlag);

        ChangeBtnState();
    }

    /// <summary>
    /// The flag only changes the button sprites. CreateUnitbodyImg is started on every tap and
    /// always shows the whole-body object.
    /// </summary>
    public void UnitWholeBodyBtnClick()
    {
        m_RareInfoFlag = false;
        m_WeaponDetailFlag = false;
        m_RareInfo.SetActive(false);

        m_UnitWholeBodyFlag = !m_UnitWholeBodyFlag;
        ChangeBtnState();

        StartCoroutine(CreateUnitbodyImg());
    }

    public void WeaponDetailBtnClick()
    {
        m_RareInfoFlag = false;
        m_UnitWholeBodyFlag = false;
        m_RareInfo.SetActive(false);

        m_WeaponDetailFlag = !m_WeaponDetailFlag;
        ChangeBtnState();

        StartCoroutine(CreateWeaponDetailImg());
    }

    /// <summary>
    /// Opens the whole-body view without changing any flag or button sprite.
    /// </summary>
    public void ClickCharInfoStandBtn()
    {

        StartCoroutine(CreateUnitbodyImg());

    }

    private IEnumerator CreateUnitbodyImg()
    {

        var data = s_instance.m_infomationData.unit;

        // The image is loaded only once; later calls reuse the cached texture and show it at once.
        if (UnitBodyTex == null)
        {

            LoadWaitDlgManager.LoadStart(true, 0.5f);

            ResourceManager res = new ResourceManager();

            // If the request cannot start, the overlay is closed and nothing is shown.
            if (!res.LoadResourceAsync("charainfoimg", data.stand_img, null, true, false, false, false)) {
                LoadWaitDlgManager.LoadEnd();
                yield break;
            }

            // Polls once per frame until the load finishes.
            while (res.IsLoading())
            {
                yield return null;
            }

            var bytes = res.UpdateResource();


            // When no bytes come back, the texture stays null, so the next call tries again. The
            // image is still shown with whatever sprite it already had.
            if (bytes != null)
            {
                // Starts as a 1×1 texture, which LoadImage resizes to the decoded image.
                UnitBodyTex = new Texture2D(1, 1);
                UnitBodyTex.LoadImage(bytes);

                // A pivot of Vector2.zero puts the sprite's origin at its bottom-left corner.
                m_UnitBodyImg.sprite = Sprite.Create(UnitBodyTex, new Rect(0, 0, UnitBodyTex.width, UnitBodyTex.height), Vector2.zero);
            }

            res.Finalization();
            res = null;


            LoadWaitDlgManager.LoadEnd();
        }

        m_UnitBodyImg.gameObject.SetActive(true);

        // terrain counts from 1: terrain 1 uses m_UnitBodyBgs[0], and terrain 3 uses
        // m_UnitBodyBgs[2].
        m_UnitBodyBgImg.sprite = m_UnitBodyBgs[(int)data.terrain - 1];
        m_UnitBodyBgImg.gameObject.SetActive(true);

        m_UnitBodyObj.SetActive(true);

    }

    /// <summary>
    /// Clears all three flags, so every button returns to Off, and hides the whole-body object. The
    /// cached texture is kept.
    /// </summary>
    public void UnitWholeBodyCloseClick()
    {
       m_RareInfoFlag = false;
       m_WeaponDetailFlag = false;

       m_RareInfo.SetActive(false);

       m_UnitWholeBodyFlag = false;
       ChangeBtnState();

       m_UnitBodyObj.SetActive(false);

    }

    private IEnumerator CreateWeaponDetailImg()
    {
        if (WeaponDetailTex == null)
        {

            LoadWaitDlgManager.LoadStart(true, 0.5f);
            ResourceManager res = new ResourceManager();

            var data = s_instance.m_infomationData.unit;

            // The asset name is the card_id padded to three digits, so 7 becomes "007" and 123
            // stays "123".
            if (!res.LoadResourceAsync("charaheikiimg", data.card_id.ToString("D3"), null, true, false, false, false))
            {
                LoadWaitDlgManager.LoadEnd();
                yield break;
            }

            while (res.IsLoading())
            {
                yield return null;
            }

            var bytes = res.UpdateResource();


            if (bytes != null)
            {
                // Loaded the same way as the whole-body image, but without a background.
                WeaponDetailTex = new Texture2D(1, 1);
                WeaponDetailTex.LoadImage(bytes);

                m_WeaponDetailImg.sprite = Sprite.Create(WeaponDetailTex, new Rect(0, 0, WeaponDetailTex.width, WeaponDetailTex.height), Vector2.zero);
            }

            res.Finalization();
            res = null;


            LoadWaitDlgManager.LoadEnd();
        }

        m_WeaponDetailImg.gameObject.SetActive(true);

        m_WeaponDetailObj.SetActive(true);
   
    }

    /// <summary>
    /// Same reset as UnitWholeBodyCloseClick, but it hides the weapon object instead.
    /// </summary>
    public void WeaponDetailCloseBtnClick()
    {
       m_RareInfoFlag = false;
       m_WeaponDetailFlag = false;

       m_RareInfo.SetActive(false);

       m_UnitWholeBodyFlag = false;
       ChangeBtnState();

       m_WeaponDetailObj.SetActive(false);
    
    }
    

}
