using UnityEngine;

/// <summary>
/// Builds one select button per entry in GachaData's gacha list.
/// </summary>
public class GachaMenuMng : MonoBehaviour
{
	// ガチャボタンプレファブ
	public GameObject m_gachaSelectBtnPrefab;
	// ガチャボタンプレファブを追加する親
	public GameObject m_gachaSelectBtnParent;

	// ガチャデータ
	public GachaData m_gachaData;
	// ガチャメイン
	public GachaMain m_gachaMain;

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：Start()
	///概要	：開始処理
	///引数	：無し
	///戻り値	：無し
	///説明	：開始処理を行う
	///////////////////////////////////////////////////////////////////////////////////
	private void Start()
	{
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：Update()
	///概要	：更新
	///引数	：無し
	///戻り値	：無し
	///説明	：更新
	///////////////////////////////////////////////////////////////////////////////////
	private void Update()
	{

	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：Init()
	///概要	：初期化
	///引数	：無し
	///戻り値	：無し
	///説明	：初期化
	///////////////////////////////////////////////////////////////////////////////////
	public void Init()
	{
	}
	///////////////////////////////////////////////////////////////////////////////////
	///名前	：SetData()
	///概要	：ガチャのデータをセットする
	///引数	：無し
	///戻り値	：無し
	///説明	：ガチャのデータをセットする
	///////////////////////////////////////////////////////////////////////////////////
	public void SetData()
	{
		
		// ガチャボタンを破棄
		for( int i = 0; i < m_gachaSelectBtnParent.transform.childCount; ++i )
		{
			// Destroy takes effect at frame end, so childCount does not shrink during the loop and
			// every old child is reached. The old buttons still exist alongside the new ones until
			// then.
			Destroy( GameObjectEx.GetChild( m_gachaSelectBtnParent, i ) );
		}


		// gacha_data must be non-null here. An empty array leaves the parent with no buttons.
		for(int i = 0; i < m_gachaData.m_gachaDataGroup.gacha_data.Length; i++)
		{
				// キャラ選択ボタンを生成し、親にセットする
				GameObject gachaSelectBtn = Instantiate( m_gachaSelectBtnPrefab ) as GameObject;
				// データ
				gachaSelectBtn.GetComponent<GachaSelectPrefab>().SetData( this, m_gachaData.m_gachaDataGroup.gacha_data[i] );
				GameObjectEx.SetParent( gachaSelectBtn, m_gachaSelectBtnParent, false );
		}
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：SelectGacha()
	///概要	：ガチャを選択する
	///引数	：data	選択されたガチャのデータ
	///戻り値	：無し
	///説明	：選択されたガチャを受け取る
	///////////////////////////////////////////////////////////////////////////////////
	public void SelectGacha(GachaData.GachaDataCell data )
	{
	}
}
