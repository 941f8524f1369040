/*
 * Builds and refreshes a vertical list of costume slots for one unit: first a slot standing for no
 * costume, then one slot per costume of the unit's card. SetData with isInit true creates the
 * slots, sizes their parent and starts loading background sprites. Later calls only recompute each
 * slot's state, the effect text and the selection frame from m_pcostumeID. Clicking a slot stores
 * its ID, refreshes the list and asks the character info dialog to switch costume, while the equip
 * button writes the ID to the unit and asks the dialog to apply it. Init clears the list before
 * reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CharInfoCostume : MonoBehaviour 
{
	public CharInformationDlg m_charInfoDlg;	// キャラ情報UIへの参照

	public GameObject m_slotObj;	// スロットオブジェクト
	public GameObject m_slotParent;	// スロットオブジェクトの一括親
	public GameObject m_selSlotObj;	// 選択中オブジェクト

	public Text	m_costumeEffectText;	// 衣装補正テキスト

	public Button m_runBtn;	// 装備実行ボタン

	private const int SLOT_INTERVAL_Y		= 30;	// スロット間の距離
	private const string EFFECT_STR_EXP				= "EXP獲得量+";
	private const string EFFECT_STR_GOLD			= "ゴールド獲得量+";
	private const string EFFECT_STR_POINT			= "萌えポイント獲得量+";
	private const string EFFECT_STR_INTERPERSONAL_POINT	= "対人ポイント獲得量+";

	/// <summary>
	/// Only the first nine slots (the no-costume slot plus eight costumes) get image references and
	/// asset keys, so any later slots are built but receive no background sprite.
	/// </summary>
	private const int COSTUME_MAX = 9;	// 表示枠最大数

	private Image[]		m_bgImages		= null;	// 表示用衣装背景オブジェクトへの参照配列(スプライト変更用)
	private Image[]		m_cosNameImages	= null;	// 表示用衣装名オブジェクトへの参照配列(スプライト変更用)
	private Image[]		m_charNameImages	= null;	// 表示用キャラ名オブジェクトへの参照配列(スプライト変更用)
	/// <summary>
	/// Filled from index 0 without gaps; SetSpriteBG stops at the first empty entry.
	/// </summary>
	private string[]	m_assetStrings	= null;	// 表示用アセット参照用文字列(staticからロードするcardIDとコスチュームID入り)

	private CharInfoCostumeSlot m_slotFirst	= null;		// 最初から存在するスロット参照
	private CharInfoCostumeSlot[] m_slots	= null;		// 追加される方スロットの参照

	private GameObject m_selSlotFirst = null;	// 選択中コスチュームの枠表示オブジェクトへの参照

	private GlobalData.CostumeData[]	m_costumeData	= null;	// コスチューム情報
	private GlobalData.UnitData			m_unitData		= null;	// ユニット情報
	/// <summary>
	/// 0 selects the no-costume slot; ClickSlot stores the clicked slot's ID here.
	/// </summary>
	private ulong						m_pcostumeID	= 0;	// 装備中コスチュームのユニークID

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// Destroy takes effect at the end of the frame, so childCount stays stable during this
		// loop.
		for(int i = 0; i < m_slotParent.transform.childCount; i++)
		{
			Destroy(m_slotParent.transform.GetChild(i).gameObject);
		}

		m_costumeEffectText.text	= string.Empty;

		m_slotParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// パラメータ設定
	/// </summary>
	/// <param name="unit">Unit.</param>
	public void SetData(GlobalData.UnitData unit, bool isInit = false)
	{
		// 一回目の初期化時
		if(isInit)
		{
			m_bgImages		= new Image[COSTUME_MAX];
			m_cosNameImages	= new Image[COSTUME_MAX];
			m_charNameImages	= new Image[COSTUME_MAX];
			m_assetStrings	= new string[COSTUME_MAX];

			for(int i = 0; i < COSTUME_MAX; i++)
			{
				m_bgImages[i]	= null;
				m_cosNameImages[i]	= null;
				m_charNameImages[i]	= null;
				m_assetStrings[i]	= string.Empty;
			}
		}

		int slotCount			= 0;	// 算出用スロットカウント
		float currentSlotY		= 0f;	// スロットオブジェクトが現在算出しているY軸
		m_costumeEffectText.text	= string.Empty;

		Vector2 tmpVec2	= Vector2.zero;	// 計算用ベクトル

		if(isInit)
		{
			// 常にセットしている仮スロットを生成
			m_slotFirst	= UnityEngine.Object.Instantiate(m_slotObj, m_slotParent.transform, false).GetComponent<CharInfoCostumeSlot>();
			// The no-costume slot sits at y 0 with ID 0, matching m_pcostumeID 0; its asset key is
			// the card ID padded to three digits, e.g. 7 becomes 007.
			RectTransform rect = m_slotFirst.GetComponent<RectTransform>();

			rect.anchoredPosition = Vector2.zero;

			slotCount++;
			currentSlotY	+= rect.sizeDelta.y;
			m_slotFirst.Init(0, this);

			m_bgImages[0]		= m_slotFirst.CharImage;
			m_cosNameImages[0]	= m_slotFirst.CostumeImage;
			m_charNameImages[0]	= m_slotFirst.CharNameImage;
			m_assetStrings[0]	= unit.card_id.ToString("D3");
		}

		// 衣装未選択であれば、仮スロットを選択位置にしておく
		if(m_pcostumeID == 0)
		{
			tmpVec2	= m_slotFirst.GetComponent<RectTransform>().anchoredPosition;
		}

		bool fnd_flg	= false;	// 装備中コスチュームが存在するかどうかのフラグ
		uint chara_id	= unit.card_id;

		m_costumeData	= GlobalData.GetCostumeDataS(chara_id);

		// 一回目の初期化時
		if(isInit)
		{
			// 可変スロット数毎に配列確保
			m_slots	= new CharInfoCostumeSlot[m_costumeData.Length];
		}

		for(int i = 0; i < m_costumeData.Length; i++)
		{
			ulong pCosID = GlobalData.GetPCostumeID(m_costumeData[i].costume_id);

			// 一回目の初期化時
			if(isInit)
			{
				// スロットオブジェクトを生成
				currentSlotY	+= SLOT_INTERVAL_Y;
				
				// Each slot is placed SLOT_INTERVAL_Y below the previous one. Example with slots
				// 100 high: the first slot ends at 100, costume 0 goes to y -130 and the running
				// total becomes 230, then costume 1 goes to -260; the final total becomes the
				// parent's height.
				CharInfoCostumeSlot slot	= UnityEngine.Object.Instantiate(m_slotObj, m_slotParent.transform, false).GetComponent<CharInfoCostumeSlot>();
				Vector2 pos	= slot.GetComponent<RectTransform>().anchoredPosition;
				pos.y		= -currentSlotY;
				slot.GetComponent<RectTransform>().anchoredPosition	= pos;
				slotCount++;
				currentSlotY	+= slot.GetComponent<RectTransform>().sizeDelta.y;
				// The slot keeps the unique owned-costume ID, which its click passes back to
				// ClickSlot.
				slot.Init(pCosID, this);
				
				if(i + 1 < COSTUME_MAX)
				{
					m_bgImages[i+1]			= slot.CharImage;
					m_cosNameImages[i+1]	= slot.CostumeImage;
					m_charNameImages[i+1]	= slot.CharNameImage;
					m_assetStrings[i+1]		= m_costumeData[i].costume_id.ToString();
				}
				m_slots[i]				= slot;
			}

			CharInfoCostumeSlot.CharCostumeSlotStatus status	= CharInfoCostumeSlot.CharCostumeSlotStatus.NotOwned;

			// A costume counts as owned only if it is held and its terms are met for this unit;
			// otherwise the slot stays NotOwned and its button is disabled.
			if(GlobalData.IsHaveCostume(m_costumeData[i].costume_id) && GlobalData.IsCostumeSatisfyTerms(m_costumeData[i].costume_id, unit.pcard_id))
			{
				// The worn slot supplies the selection-frame position and the effect text.
				if(GlobalData.IsWearingCostume(m_costumeData[i].costume_id, m_pcostumeID))
				{
					status	= CharInfoCostumeSlot.CharCostumeSlotStatus.Wearing;
					tmpVec2	= m_slots[i].GetComponent<RectTransform>().anchoredPosition;
					
					SetEffectText(m_costumeData[i]);

					fnd_flg	= true;
				}
				else
				{
					status	= CharInfoCostumeSlot.CharCostumeSlotStatus.Owned;
				}
			}

			m_slots[i].SetCostumeSlotStatus(status);

			// Set only inside this loop, so a card with no costumes keeps the previous value (null
			// on first use), and ClickSlot and ClickEquipBtn then return early.
			m_unitData = unit;
		}


		// With no worn costume found, the no-costume slot is shown as worn.
		if(!fnd_flg)
		{
			m_slotFirst.SetCostumeSlotStatus(CharInfoCostumeSlot.CharCostumeSlotStatus.Wearing);
		}
		else
		{
			m_slotFirst.SetCostumeSlotStatus(CharInfoCostumeSlot.CharCostumeSlotStatus.Owned);
		}

		// 切り替えボタンが押下されたときだけ選択枠を移動させる
		if(!isInit)
		{
			// tmpVec2 is the worn slot's position, or zero for the no-costume slot.
			SelImage(tmpVec2);				
		}

		// 一回目の初期化時
		if(isInit)
		{
			// スロットの親の長さを設定
			RectTransform spRect	= m_slotParent.GetComponent<RectTransform>();
			Vector2 vec	= spRect.sizeDelta;
			vec.y = currentSlotY;
			spRect.sizeDelta	= vec;
		}

		// 一回目の初期化時
		if(isInit)
		{
			StartCoroutine(SetSpriteBG());
		}

		// リソース置き換え中だけ表示するので非表示にしておく
		for(int i = 0; i < m_cosNameImages.Length; i++)
		{
			// while時に次のシーン用リソース読み込み時にNullReferenceが発生するので、すでにNULLであればスキップ
			if(m_cosNameImages[i] != null)
			{
				m_cosNameImages[i].gameObject.SetActive(false);
			}

			if(m_charNameImages[i] != null)
			{
				m_charNameImages[i].gameObject.SetActive(false);
			}
		}

	}

	public void SetPCostumeID(ulong pcostume_id)
	{
		m_pcostumeID	= pcostume_id;
	}

	/// <summary>
	/// スロットがクリックされた
	/// </summary>
	/// <param name="pcostume_id">選択されたスロットオブジェクトが持つ衣装IDユニークID</param>
	public void ClickSlot(ulong pcostume_id)
	{
		// EditBoxは除外
		if(pcostume_id == ulong.MaxValue || m_unitData == null)
		{
			return;
		}

		// 装備中の衣装はスキップ
		if(m_pcostumeID == pcostume_id)
		{
			return;
		}

		// SetData reads m_pcostumeID, so the ID must be stored before the refresh.
		SetPCostumeID(pcostume_id);
		SetData(m_unitData, false);

		// スロットの変更と、衣装変更を同時実行
		StartCoroutine(m_charInfoDlg.ChangeCostumeATime(pcostume_id));
	}

	/// <summary>
	/// 装備ボタンが押された
	/// </summary>
	public void ClickEquipBtn()
	{
		// 装備を外す(EditBox)の場合はスキップ
		if(m_pcostumeID == ulong.MaxValue || m_unitData == null)
		{
			return;
		}

		// すでに装備中のコスチュームを押した場合はスキップ
		if(m_unitData.equip_pcostume_id == m_pcostumeID)
		{
			return;
		}

		// The unit record is changed before the dialog coroutine applies the change.
		m_unitData.equip_pcostume_id	= m_pcostumeID;

		// UIコールバック経由で装備変更を実行
		StartCoroutine(m_charInfoDlg.ChangeCostumeRun(true));
	}

	private void SetEffectText(GlobalData.CostumeData cosData)
	{
		// Joins each nonzero bonus in the order EXP, gold, point, interpersonal, separated by a
		// slash; e.g. EXP 10 and gold 5 give two phrases joined by one slash, and all zeros give
		// an empty text.
		string effectText	= string.Empty;;

		if(cosData.status_exp_per > 0)
		{
			effectText += EFFECT_STR_EXP + cosData.status_exp_per + "%増加";
		}

		if(cosData.status_gold_per > 0)
		{
			if(effectText != string.Empty)
			{
				effectText	+= "/";
			}
			
			effectText += EFFECT_STR_GOLD + cosData.status_gold_per + "%増加";
		}

		if(cosData.status_point_per > 0)
		{
			if(effectText != string.Empty)
			{
				effectText	+= "/";
			}
			
			effectText += EFFECT_STR_POINT + cosData.status_point_per + "%増加";
		}

		if(cosData.status_interpersonal_point_per > 0)
		{
			if(effectText != string.Empty)
			{
				effectText	+= "/";
			}
			
			effectText += EFFECT_STR_INTERPERSONAL_POINT + cosData.status_interpersonal_point_per + "%増加";
		}

		m_costumeEffectText.text	= effectText;
	}
	
	private void SelImage(Vector2 pos)
	{
		// The selection frame is created once and reused; as last sibling it draws over the slots.
		if(m_selSlotFirst == null)
		{
			GameObject slotObj	= UnityEngine.Object.Instantiate(m_selSlotObj);
			slotObj.SetParent(m_slotParent, false);
			slotObj.transform.SetAsLastSibling();

			m_selSlotFirst	= slotObj;
		}

		m_selSlotFirst.GetComponent<RectTransform>().anchoredPosition	= pos;
	}

	private IEnumerator SetSpriteCosName()
	{
		yield break;
	}

	private IEnumerator SetSpriteCharName()
	{
		yield break;
	}

	private IEnumerator SetSpriteBG()
	{

		// 表示操作できないようにする
		LoadWaitDlgManager.LoadStart(true);

		// Waits one frame before loading starts.
		yield return null;

		for(int i = 0; i < COSTUME_MAX; i++)
		{
			// Keys are contiguous, so the first empty key ends the loop.
			if(m_assetStrings[i] == string.Empty)
			{
				break;
			}

			ResourceManager res = null;
			// ResourceManager の生成
			res = new ResourceManager();
			
			if(!res.LoadResourceAsync("costume_bg", m_assetStrings[i]))
			{
				// A resource whose load cannot start is skipped.
				continue;
			}

			// Polls once per frame until the asynchronous load finishes.
			while (res.IsLoading())
			{
				yield return null;
			}
			
			// リソースをロードして画像データをもらう
			byte[] data = res.UpdateResource();
			
			// Sprite をセットする
			if ( data != null )
			{
				// LoadImage replaces the 1x1 size with the decoded image's size, so the sprite
				// rect covers the whole image.
				Texture2D texture = new Texture2D(1, 1);
				texture.LoadImage(data);

				m_bgImages[i].sprite	= Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
				m_bgImages[i].SetNativeSize();

				m_bgImages[i].color		= Color.white;	// 変更した色を戻す
			}
			// 画像コンポーネントの破棄
			res.Finalization();
			// ResourceManager の破棄
			res = null;
			// The resources are released and a collection forced after each image, so images load
			// one at a time.
			System.GC.Collect();
		}

		// Ends the input block started at the top.
		LoadWaitDlgManager.LoadEnd();
	}
}
