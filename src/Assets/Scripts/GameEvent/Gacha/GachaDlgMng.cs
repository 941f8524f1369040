/*
 * Owns the single gacha confirmation dialog under this object. OpenDlg and OpenKeepDlg destroy any
 * existing child, instantiate either the coin dialog or the standard one, and pass it the data.
 * CloseDlg re-enables GachaMng's draw buttons, copies the dialog's IsGacha and removes the dialog.
 * IsDlgCtlWait stays true from opening until one frame after the destroy call, so callers can poll
 * it to learn when the player has answered.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GachaDlgMng : MonoBehaviour {

	public	GachaMng		m_gachaMng;			// マネージャー
	public	GameObject		m_gachaDlg;			// おーサモ以外
	public	GameObject		m_gachaDlgMoney;	// おーサモのダイアログ
	public	bool			IsDlgCtlWait;		// ダイアログ表示完了待ちフラグ
	public	bool			IsGacha;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="gachaMng"></param>
	public void Init(GachaMng gachaMng)
	{
		m_gachaMng = gachaMng;
		gameObject.DestroyChildObject();
		IsDlgCtlWait = false;
		IsGacha = false;
	}

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	/// <param name="data"></param>
	public void OpenDlg(GachaData.GachaDataCell data, byte box, byte daily)
	{
		IsDlgCtlWait = true;
		// Gacha_Dlgが出ているなら、消す
		gameObject.DestroyChildObject();
		// Types 10–19 and 30–99 use the coin dialog; every other type, including 20–29 and the
		// ticket ranges, uses GachaDlg.
		if ((data.gacha_type >= 10 && data.gacha_type < 20) || (data.gacha_type >= 30 && data.gacha_type < 100))
		{
			  GameObject obj = (GameObject) Instantiate(m_gachaDlgMoney);
			  obj.gameObject.SetParent( this.gameObject );
			  obj.GetComponent<GachaDlgMoney>().SetData(this, data, box,daily);
		}
		else 
		{
			  GameObject obj = (GameObject) Instantiate(m_gachaDlg);
			  obj.gameObject.SetParent( this.gameObject );

			  obj.GetComponent<GachaDlg>().SetData(this, data, box,daily);
		}
	}

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	/// <param name="credit"></param>
	public void OpenKeepDlg(uint credit)
	{
		IsDlgCtlWait = true;
		// Gacha_Dlgが出ているなら、消す
		gameObject.DestroyChildObject();
		GameObject obj = (GameObject) Instantiate(m_gachaDlgMoney);
		obj.gameObject.SetParent( this.gameObject );
		obj.GetComponent<GachaDlgMoney>().SetKeepData(this, credit);
	}


	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public void CloseDlg()
	{
		// ガチャを引けるようにする
		m_gachaMng.m_boxBtn.interactable = true;
		m_gachaMng.m_normalBtn.interactable = true;
		// The daily button stays disabled when daily_end is 1 for type 20 or 30.
		if (!(m_gachaMng.m_gachaDataCell.daily_end == 1 && 
		     (m_gachaMng.m_gachaDataCell.gacha_type == 20 || m_gachaMng.m_gachaDataCell.gacha_type == 30))) 
		{
			m_gachaMng.m_dairyBtn.interactable = true;		
		}
		// GetComponent<GachaDlg> also finds a GachaDlgMoney, since that class derives from
		// GachaDlg; with no child, IsGacha keeps its previous value.
		if(transform.childCount > 0)
		IsGacha = this.transform.GetChild(0).GetComponent<GachaDlg>().IsGacha;
		// 子以下を削除
		StartCoroutine(ReleaseResource());
	}
	
	/// <summary>
	/// リソースの破棄
	/// </summary>
	/// <returns></returns>
	public IEnumerator ReleaseResource()
	{
		
		gameObject.DestroyChildObject();
		
		// IsDlgCtlWait is cleared one frame after the destroy call, not in the same frame.
		yield return null;
		IsDlgCtlWait = false;
	}
}
