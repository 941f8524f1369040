/*
 * Shows a menu standing portrait built from a base image plus face, eye and mouth layers whose
 * data GlobalData loads by name. StartLoadData is a coroutine that loads the data when it isn't
 * cached yet and then sizes, places and shows every layer from the portrait's image definition.
 * m_fileName holds the latest request, so a load that finishes after another name was asked for is
 * dropped. MouthTalk fires the talk animation, and eye and mouth layers show only when the
 * portrait has sprites for them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// メニュー画面の立ち絵(ホームキャラクター等)
/// 立ち絵データは GlobalData.LoadStandCharacterData で読み込む
/// </summary>
public class StandCharacter : MonoBehaviour
{
	public Image	m_charaBase;	// ベース画像
	public Image	m_charaFace;	// 表情
	public Image	m_eye01;		// 目(開け)
	public Image	m_eye02;		// 目(閉じ)
	public Image	m_mouth01;		// 口
	public Image	m_mouth02;		// 口パク
	public Animator	m_charaAnim;	// 口パク・まばたきのアニメーション

	// 読み込み中(読み込み済み)の立ち絵名
	private string	m_fileName;

	/// <summary>
	/// 初期化、立ち絵を消す
	/// </summary>
	public void Init()
	{
		m_fileName = null;
		ChangeImageOnOff(false);
	}

	/// <summary>
	/// 立ち絵を読み込んで表示する
	/// </summary>
	/// <param name="standImg">立ち絵名</param>
	/// <param name="patNo">表情番号</param>
	/// <param name="costumeImg">コスチュームの立ち絵名(無ければnullか空)</param>
	public IEnumerator StartLoadData(string standImg, int patNo, string costumeImg)
	{
		// A costume portrait replaces the base one whenever its name is not null or empty.
		string fileName = string.IsNullOrEmpty(costumeImg) ? standImg : costumeImg;
		// Asking again for the portrait already shown keeps it on screen while it reloads.
		if (m_fileName != fileName) {
			ChangeImageOnOff(false);
		}
		// Set before the yield so that a later call overwrites it and this call sees that after
		// loading.
		m_fileName = fileName;

		GlobalData.StandCharacterData data = GlobalData.GetStandCharacterData(fileName);
		if (data == null) {
			yield return GlobalData.LoadStandCharacterData(fileName);
			data = GlobalData.GetStandCharacterData(fileName);
		}
		// 読み込み中に別の立ち絵が指定された
		if (data == null || m_fileName != fileName) {
			// Either loading gave no data or a newer call changed m_fileName, which then draws
			// instead.
			yield break;
		}

		ADVCharaControl.CHARA_IMAGE_DEF def = data.chara_data;
		m_charaBase.sprite = data.character_base;
		m_charaBase.GetComponent<RectTransform>().sizeDelta = new Vector2(def.width, def.height);

		// 表情差分
		ADVCharaControl.CHARA_IMAGE_DEF.stPartsDraw face = def.parts_draw[(int)ADVCharaControl.PARTS.BASE];
		m_charaFace.sprite = data.character_pat[patNo];
		SetPartsPosition(m_charaFace, face);

		m_eye01.sprite = data.character_eye_a;
		m_eye02.sprite = data.character_eye_b;
		SetPartsPosition(m_eye01, def.parts_draw[(int)ADVCharaControl.PARTS.EYE]);
		SetPartsPosition(m_eye02, def.parts_draw[(int)ADVCharaControl.PARTS.EYE]);

		m_mouth01.sprite = data.character_mouth_a;
		m_mouth02.sprite = data.character_mouth_b;
		SetPartsPosition(m_mouth01, def.parts_draw[(int)ADVCharaControl.PARTS.MOUTH]);
		SetPartsPosition(m_mouth02, def.parts_draw[(int)ADVCharaControl.PARTS.MOUTH]);

		ChangeImageOnOff(true);
	}

	/// <summary>
	/// 口パクさせる
	/// </summary>
	public void MouthTalk()
	{
		// Portraits without mouth sprites never get the trigger.
		if (m_charaAnim != null && m_mouth01.sprite != null) {
			m_charaAnim.SetTrigger("Talk");
		}
	}

	//--------------------

	private void SetPartsPosition(Image image, ADVCharaControl.CHARA_IMAGE_DEF.stPartsDraw parts)
	{
		RectTransform rect = image.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(parts.width, parts.height);
		// drawy is negated, so the definition's y is measured downward from the parent.
		rect.localPosition = new Vector3(parts.drawx, -parts.drawy, 0);
	}

	private void ChangeImageOnOff(bool on)
	{
		m_charaBase.enabled = on;
		m_charaFace.enabled = on;
		// 目・口は差分がある立ち絵だけ
		m_eye01.enabled = on && m_eye01.sprite != null;
		m_eye02.enabled = on && m_eye02.sprite != null;
		m_mouth01.enabled = on && m_mouth01.sprite != null;
		m_mouth02.enabled = on && m_mouth02.sprite != null;
	}
}
