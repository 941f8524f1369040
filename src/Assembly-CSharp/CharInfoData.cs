/*
 * Fills one character page of the encyclopedia dialog from the parent dialog's m_infomationData.
 * It sets the text fields, builds an SD model with a UnitAnimation, and on request loads a weapon
 * image or a standing picture as bytes through ResourceManager. Init clears the page and SetData
 * builds it, while ChangeSD rebuilds only the model. The motion buttons write a request into
 * m_NextMotion, and the MotionLoop coroutine picks it up, updates the button sprites and replays
 * that motion again and again. While an image is loading or shown, the SD model sits on the "3D"
 * layer, and it goes back to "Default" when the image is closed or fails to load.
 */
using System.Collections;
using Battle.Script.Skills;
using Battle.Script.Units;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクター図鑑データ管理
/// </summary>
public class CharInfoData : MonoBehaviour
{
	/// <summary>
	/// 親
	/// </summary>
	public CharInformationDlg m_charInformationDlg;
	/// <summary>
	/// 名前
	/// </summary>
	public Text m_name;
	/// <summary>
	/// 国
	/// </summary>
	public Text m_country;
	/// <summary>
	/// CV
	/// </summary>
	public Text m_cv;
	/// <summary>
	/// イラスト
	/// </summary>
	public Text m_illust;
	/// <summary>
	/// 情報
	/// </summary>
	public Text m_info;
	/// <summary>
	/// SD親
	/// </summary>
	public GameObject m_sdParent;
	/// <summary>
	/// 兵器画像
	/// </summary>
	public Image m_HeikiImg;
	/// <summary>
	/// 兵器背景画像
	/// </summary>
	public Image m_HeikiBg;
	/// <summary>
	/// 立ち絵の画像
	/// </summary>
	public Image m_UnitBodyImg;
	/// <summary>
	/// 立ち絵の背景画像
	/// </summary>
	public Image m_UnitBodyBgImg;
	/// <summary>
	/// 立ち絵の画像リスト
	/// </summary>
	public Sprite[] m_UnitBodyBgs;
	/// <summary>
	/// 小背景
	/// </summary>
	public GameObject m_SubBg;
	/// <summary>
	/// キャラの枠画像
	/// </summary>
	public Image m_Charaflame;
	/// <summary>
	/// キャラ枠リスト
	/// </summary>
	public Sprite[] m_CharaFlames;
	/// <summary>
	/// SDモデル
	/// </summary>
	GameObject m_sdModel;
	/// <summary>
	/// モーションの待機中か
	/// </summary>
	bool m_isMotionWait;
	/// <summary>
	/// ユニットアニメーション
	/// </summary>
	UnitAnimation m_UnitAnim;



	/// <summary>
	/// モーションの種類
	/// </summary>
	private enum MOTION_TYPE
	{
		/// <summary>
		/// Values are used as indexes into _MotionButtons, _MotionSpriteOff and _MotionSpriteOn, so
		/// those arrays must follow this order; NUM means no motion is pending.
		/// </summary>
		WAIT = 0,
		VICTORY,
		LOSE,
		PUSTUREATK,
		ATTACK,
		MOVE,
		NUM,
	}

	/// <summary>
	/// 現在のモーション
	/// </summary>
	private MOTION_TYPE m_NowMotion = MOTION_TYPE.NUM;

	/// <summary>
	/// モーションボタン
	/// </summary>
	[SerializeField]
	private Button[] _MotionButtons;

	/// <summary>
	/// モーションボタンのスプライト
	/// </summary>
	[SerializeField]
	private Sprite[] _MotionSpriteOff;

	/// <summary>
	/// モーションボタンのスプライト
	/// </summary>
	[SerializeField]
	private Sprite[] _MotionSpriteOn;

	/// <summary>
	/// 次のモーション
	/// </summary>
	MOTION_TYPE m_NextMotion;

	/// <summary>
	/// 更新前処理
	/// </summary>
	private void Start()
	{
		// ボタンアクションの紐付け
		ButtonProcessBind();
	}

	/// <summary>
	/// 利用開始処理
	/// </summary>
	void OnEnable()
	{
		// The loop needs the animation component built by SetData or ChangeSD. Deactivating the
		// GameObject stops its coroutines, so each later activation starts the loop again here.
		if (m_UnitAnim != null)
		{
			StartCoroutine(MotionLoop());
		}
	}

	/// <summary>
	/// 初期設定
	/// </summary>
	public void Init()
	{
		// Empties every text so nothing from the previously shown character remains.
		m_name.text = string.Empty;
		m_country.text = string.Empty;
		m_cv.text = string.Empty;
		m_illust.text = string.Empty;
		m_info.text = string.Empty;

		// Destroys the model instances under m_sdParent; m_UnitAnim is left as it is and is only
		// replaced when a new model is built.
		GameObjectEx.DestroyChildObject(m_sdParent);
		m_sdModel = null;
	}

	/// <summary>
	/// データの登録
	/// </summary>
	public void SetData()
	{
		m_name.text = m_charInformationDlg.m_infomationData.unit.name;

		// The model is looked up by card id, rarity and equipped costume id, and the check uses
		// Unity's object-to-bool conversion. When nothing is found, no model is built and
		// m_UnitAnim keeps its previous value.
		if (GlobalData.GetSDModel(m_charInformationDlg.m_infomationData.unit.card_id, m_charInformationDlg.m_infomationData.unit.rare, m_charInformationDlg.m_infomationData.unit.equip_pcostume_id) == true)
		{
			m_sdModel = Instantiate(GlobalData.GetSDModel(m_charInformationDlg.m_infomationData.unit.card_id, m_charInformationDlg.m_infomationData.unit.rare, m_charInformationDlg.m_infomationData.unit.equip_pcostume_id));

			var renderers = m_sdModel.GetComponentsInChildren<Renderer>();
			if (renderers != null)
			{
				// Only the first renderer found gets the unlit texture shader, and it is set on
				// that renderer's shared material.
				renderers[0].sharedMaterial.shader = Shader.Find("Unlit/Texture");
			}

			GameObjectEx.SetParent(m_sdModel, m_sdParent, false);

			// A new UnitAnimation is attached to the instance and initialised with it; MotionStart
			// drives the model through this field.
			m_UnitAnim = m_sdModel.AddComponent<UnitAnimation>();
			m_UnitAnim.Initialize(m_sdModel, 0);
		}

		// These texts are set whether or not a model was found.
		m_info.text = m_charInformationDlg.m_infomationData.info.Info_txt;
		m_cv.text = m_charInformationDlg.m_infomationData.info.cv;
		m_illust.text = m_charInformationDlg.m_infomationData.info.ill;
		// The country text is the company name looked up by company_id.
		m_country.text = GlobalData.GetCompanyName(m_charInformationDlg.m_infomationData.unit.company_id);
	}

	/// <summary>
	/// タブを開いた
	/// </summary>
	public void OpenTab()
	{
		m_isMotionWait = false;
	}

	public void ChangeSD()
	{
		// SDモデルの削除
		GameObjectEx.DestroyChildObject(m_sdParent);

		// Builds the model the same way as SetData after the old one is destroyed; the text fields
		// are left unchanged.
		if(GlobalData.GetSDModel(m_charInformationDlg.m_infomationData.unit.card_id, m_charInformationDlg.m_infomationData.unit.rare, m_charInformationDlg.m_infomationData.unit.equip_pcostume_id) == true)
		{
			m_sdModel = Instantiate(GlobalData.GetSDModel(m_charInformationDlg.m_infomationData.unit.card_id, m_charInformationDlg.m_infomationData.unit.rare, m_charInformationDlg.m_infomationData.unit.equip_pcostume_id));

			var renderers = m_sdModel.GetComponentsInChildren<Renderer>();
			if (renderers != null)
			{
				renderers[0].sharedMaterial.shader = Shader.Find("Unlit/Texture");
			}

			GameObjectEx.SetParent(m_sdModel, m_sdParent, false);

			m_UnitAnim = m_sdModel.AddComponent<UnitAnimation>();
			m_UnitAnim.Initialize(m_sdModel, 0);
		}
	}

	/// <summary>
	/// ボタンアクションの紐付け
	/// </summary>
	void ButtonProcessBind()
	{
		// Button i is bound to motion type i. The copy into type gives each listener its own value
		// instead of the shared loop variable.
		for (int i = 0; i < _MotionButtons.Length; ++i)
		{
			MOTION_TYPE type = (MOTION_TYPE)i;
			_MotionButtons[i].onClick.AddListener( () => { MotionSet(type); });
		}
	}

	/// <summary>
	/// モーションの準備(ボタンの表示非表示制御
	/// </summary>
	void MotionPreparete(MOTION_TYPE type)
	{
		// ボタン非表示
		for (int i = 0; i < _MotionButtons.Length; i++)
		{
			_MotionButtons[i].enabled = false;
		}

		StartCoroutine(MotionStart(type));

		// ボタン表示
		for (int i = 0; i < _MotionButtons.Length; i++)
		{
			_MotionButtons[i].enabled = true;
		}
	}

	/// <summary>
	/// 次のモーションを設定
	/// </summary>
	void MotionSet(MOTION_TYPE type)
	{
		// A request is taken only when none is pending. m_NextMotion starts at WAIT, the enum's
		// zero value, so clicks are ignored until MotionLoop has consumed that value and set NUM.
		if (m_NextMotion == MOTION_TYPE.NUM)
		{
			m_NextMotion = type;

			// モーション開始後はボタンを無効化
			for (int i = 0; i < _MotionButtons.Length; i++)
			{
				// The buttons stay non-interactable until MotionLoop takes the request.
				_MotionButtons[i].interactable = false;
			}
		}
	}

	/// <summary>
	/// モーションのループ再生
	/// </summary>
	IEnumerator MotionLoop()
	{
		// Runs until the coroutine is stopped. Each pass plays the current motion once, so the
		// chosen motion repeats until another button is pressed.
		while (true)
		{
			// Example: pressing button 4 sets m_NextMotion to ATTACK. The next pass makes ATTACK
			// current, resets the request to NUM, turns every button back on with its off sprite
			// and gives button 4 its on sprite.
			if (m_NextMotion != MOTION_TYPE.NUM)
			{
				m_NowMotion = m_NextMotion;
				m_NextMotion = MOTION_TYPE.NUM;

				// ボタン有効化
				for (int i = 0; i < _MotionButtons.Length; ++i)
				{
					_MotionButtons[i].interactable = true;
					_MotionButtons[i].image.sprite = _MotionSpriteOff[i];
				}

				_MotionButtons[(int)m_NowMotion].image.sprite = _MotionSpriteOn[(int)m_NowMotion];
			}

			// Yielding the nested enumerator makes this pass wait until the whole motion sequence
			// has finished before it checks for a new request.
			yield return MotionStart(m_NowMotion);
		}
	}

	IEnumerator MotionStart(MOTION_TYPE type)
	{
		// Each type runs its own sequence; a value with no branch, such as NUM, ends at once.
		if (type == MOTION_TYPE.PUSTUREATK)
		{
			yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.POSTUREATK);
		}

		if (type == MOTION_TYPE.WAIT)
		{
			yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.IDLE);
		}

		// Victory and defeat both go idle, wait 0.5 s, play the result motion, wait 0.1 s and
		// return to idle.
		if (type == MOTION_TYPE.VICTORY)
		{
			// 待機状態
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.IDLE, false);

			// 戦闘前時間待ち
			yield return new WaitForSeconds(0.5f);

			// 勝利
			yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.WIN);

			yield return new WaitForSeconds(0.1f);

			// 待機状態
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.IDLE, false);
		}

		if (type == MOTION_TYPE.LOSE)
		{
			// 待機状態
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.IDLE, false);

			// 戦闘前時間待ち
			yield return new WaitForSeconds(0.5f);

			// 敗北
			yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.DEATH);

			yield return new WaitForSeconds(0.1f);

			// 待機状態
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.IDLE, false);
		}

		// Attack plays the posture, pauses 0.5 s and charges. A moving attack follows only for
		// short-range units, then the attack itself plays and the unit returns to the posture.
		if (type == MOTION_TYPE.ATTACK)
		{
			// モーションフレーム
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.POSTUREATK, false);

			// 戦闘前時間待ち
			yield return new WaitForSeconds(0.5f);

			// 突進モーション
			yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.CHARGE_ATK);

			// 移動攻撃(近距離
			if (m_charInformationDlg.m_infomationData.unit.range_type == RANGE_TYPE.SHORT)
			{
				// 移動攻撃モーション
				yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.MOVE_ATK);
			}

			// 攻撃
			yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.ATTACK);

			// モーションフレーム
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.POSTUREATK, false);
		}

		// Move plays the posture, pauses 0.5 s, plays the move motion, pauses 1 s and returns to
		// the posture.
		if (type == MOTION_TYPE.MOVE)
		{
			// モーションフレーム
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.POSTUREATK, false);

			// 戦闘前時間待ち
			yield return new WaitForSeconds(0.5f);

			// 移動
			yield return m_UnitAnim.ChangeAnimWait(MOTION_STATE.MOVEWAVE);

			// 戦闘前時間待ち
			yield return new WaitForSeconds(1.0f);

			// モーションフレーム
			yield return m_UnitAnim.ChangeAnim(MOTION_STATE.POSTUREATK, false);
		}
	}

	/// <summary>
	/// 兵器画像ボタンが押されたとき
	/// </summary>
	public void ClickCharInfoWeaponBtn()
	{
		// Loading runs as a coroutine, so the frame is not blocked while the resource loads.
		StartCoroutine(CreateHeikiImg());
	}

	public void ClickCharInfoWeaponBtnOff()
	{
		m_HeikiImg.gameObject.SetActive(false);
		m_HeikiBg.gameObject.SetActive(false);
		// Puts the model back on the Default layer that CreateHeikiImg changed to "3D".
		GameObjectEx.SetLayerRecursively(m_sdParent, "Default");
	}

	/// <summary>
	/// 兵器画像ボタンクリック時動作の作成
	/// </summary>
	private IEnumerator CreateHeikiImg()
	{
		// The model stays on the "3D" layer while the image is shown. The failure path restores
		// Default itself; after success, ClickCharInfoWeaponBtnOff restores it.
		GameObjectEx.SetLayerRecursively(m_sdParent, "3D");
		LoadWaitDlgManager.LoadStart(true);
		ResourceManager _res = new ResourceManager();

		var data = m_charInformationDlg.m_infomationData.unit;

		// The asset name is card_id padded to three digits, e.g. 7 becomes "007". On failure the
		// loader, the layer and the wait dialog are all undone before the coroutine leaves.
		if (_res.LoadResourceAsync("charaheikiimg", data.card_id.ToString("D3")) == false)
		{
			_res.Finalization();
			GameObjectEx.SetLayerRecursively(m_sdParent, "Default");
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}

		// Polls once per frame until loading ends.
		while (_res.IsLoading())
		{
			yield return null;
		}

		byte[] file = _res.UpdateResource();

		if (file != null)
		{
			// The 1x1 size is only a starting size, because LoadImage resizes the texture to the
			// image. A null result keeps the previous sprite, but the image is still shown.
			Texture2D thumb = new Texture2D(1, 1);
			thumb.LoadImage(file);
			// The sprite covers the whole texture with its pivot at the bottom-left corner.
			m_HeikiImg.sprite = Sprite.Create(thumb, new Rect(0, 0, thumb.width, thumb.height), Vector2.zero);
		}

		_res.Finalization();
		_res = null;

		m_HeikiImg.gameObject.SetActive(true);
		m_HeikiBg.gameObject.SetActive(true);

		LoadWaitDlgManager.LoadEnd();
	}

	/// <summary>
	/// 立ち絵画像ボタンが押されたとき
	/// </summary>
	public void ClickCharInfoStandBtn()
	{
		StartCoroutine(CreateUnitbodyImg());
	}

	public void ClickCharInfoStandBtnOff()
	{
		m_UnitBodyImg.gameObject.SetActive(false);
		m_UnitBodyBgImg.gameObject.SetActive(false);
		// Shows again the small background that CreateUnitbodyImg hid.
		m_SubBg.gameObject.SetActive(true);
		GameObjectEx.SetLayerRecursively(m_sdParent, "Default");
	}

	/// <summary>
	/// 立ち絵画像ボタンクリック時動作の作成
	/// </summary>
	private IEnumerator CreateUnitbodyImg()
	{
		GameObjectEx.SetLayerRecursively(m_sdParent, "3D");
		LoadWaitDlgManager.LoadStart(true);
		ResourceManager _res = new ResourceManager();

		var data = m_charInformationDlg.m_infomationData.unit;

		// The standing picture is loaded by the unit's stand_img name, with the same undo steps on
		// failure as the weapon image.
		if (_res.LoadResourceAsync("charainfoimg", data.stand_img) == false)
		{
			_res.Finalization();
			GameObjectEx.SetLayerRecursively(m_sdParent, "Default");
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}

		while (_res.IsLoading())
		{
			yield return null;
		}

		byte[] file = _res.UpdateResource();

		if (file != null)
		{
			Texture2D thumb = new Texture2D(1, 1);
			thumb.LoadImage(file);
			m_UnitBodyImg.sprite = Sprite.Create(thumb, new Rect(0, 0, thumb.width, thumb.height), Vector2.zero);
		}

		_res.Finalization();
		_res = null;

		m_UnitBodyImg.gameObject.SetActive(true);
		// The background is picked by terrain minus one, so a terrain value of 1 selects element
		// 0. m_UnitBodyBgs must follow the terrain values from 1 upward.
		m_UnitBodyBgImg.sprite = m_UnitBodyBgs[(int)data.terrain - 1];
		m_UnitBodyBgImg.gameObject.SetActive(true);
		// The small background is hidden while the standing picture is shown.
		m_SubBg.gameObject.SetActive(false);
		LoadWaitDlgManager.LoadEnd();
	}


	/// <summary>
	/// The frame sprites are used by index: 0 when nothing is hovered, 1 over the weapon button and
	/// 2 over the standing picture button.
	/// </summary>
	public void OnPointerNormal()
	{
		m_Charaflame.sprite = m_CharaFlames[0];
	}

	public void OnPointerHeikiOn()
	{
		m_Charaflame.sprite = m_CharaFlames[1];
	}

	public void OnPointerBodyOn()
	{
		m_Charaflame.sprite = m_CharaFlames[2];
	}
}
