/*
 * Shows the news items flagged as home banners in a horizontal strip that advances on its own and
 * by arrow buttons. A load starts when the server raises a news update with a new CRC, or at Init
 * if a CRC is already known. HomeBannerLoad fetches the list through ServerData.NewsLoad and
 * stores it in the shared NewsMng.NewsList. It then keeps only the home-banner entries and builds
 * three copies of them under one parent. Every move is expressed as that parent's x position,
 * derived from HomeBannerIndex and m_HomeBannerWidth, so BannerChange, the arrow handlers and
 * AutoSlideUpdate all share that index and the slide timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HomeBannerMng : SceneDataBase
{
	///////////////////////////////////////////////////////
	/// GameObject
	public NewsDlgManager			m_NewsDlgMng;							///ニュース　ダイアログ管理		Asset/Scripts/Town/NewsDlg.cs
	/// <summary>
	/// Filled from NewsMng.NewsList in HomeBannerLoad; its order is what HomeBannerIndex counts
	/// through.
	/// </summary>
	public List<NewsMng.NewsData>	HomeBannerList;							///ニュース　ホームバナーデータ
	public GameObject 				m_HomeBanner;							///ホームバナー
	public GameObject 				m_HomeBannerParent;						///ホームバナー　親

	///////////////////////////////////////////////////////
	/// 変数					
	public static int HomeBannerIndex;										///ホームバナー　現在のリストインデックス
	/// <summary>
	/// Seconds since the last manual or automatic change; reset by each arrow click and each load.
	/// </summary>
	private float HomeBannerSildeTime = 0f;									///ホームバナー　スライド経過時間
	/// <summary>
	/// Seconds of rest before the strip starts creeping left.
	/// </summary>
	private float HomeBannerSildeStartTime = 2f;							///ホームバナー　スライド開始時間
	/// <summary>
	/// One banner's width in layout units; after each change the parent's x sits on a multiple of
	/// it, and AutoSlideUpdate relies on the 4-unit step dividing it evenly (812 / 4 = 203).
	/// </summary>
	public float m_HomeBannerWidth = 812;									///ホームバナー　バナー最大横
	/// <summary>
	/// CRC of the last news list loaded; being static, a later instance can rebuild its banners at
	/// Init without waiting for another update.
	/// </summary>
	public static string NewsCrc = string.Empty;

	//////////////////////////////////////////////////////////////////////	
	/// Start
	private void Start()
	{
		Init();
	}
	
	//////////////////////////////////////////////////////////////////////	
	/// Update
	private void Update()
	{
		AutoSlideUpdate();												///オートスライド		
	}
	//---------------------------------------------------------------------
	/// <summary>初期化</summary>
	public void Init()
	{
		NewsMng.NewsList = new List<NewsMng.NewsData>();
		HomeBannerList = new List<NewsMng.NewsData>();
		// An empty CRC means no news has arrived yet, so the first build waits for OnNewsUpdated.
		if (!string.IsNullOrEmpty(NewsCrc))
		{
			SetData(true);
		}
		// Paired with the removal in OnDestroy so a destroyed instance stops receiving updates.
		ServerData.OnNewsUpdated += OnNewsUpdated;
	}

	private void OnDestroy()
	{
		ServerData.OnNewsUpdated -= OnNewsUpdated;
	}

	private void OnNewsUpdated(string newsCrc)
	{
		// The same CRC means the banners already match the server list, so nothing is reloaded.
		if (string.Equals(NewsCrc, newsCrc))
		{
			return;
		}
		NewsCrc = newsCrc;
		SetData(true);
	}

	//---------------------------------------------------------------------
	/// <summary>データ　セット</summary>
	public void SetData(bool SetNewsFlag)
	{
		// Runs as a coroutine on this behaviour, so Unity stops it if the object is destroyed.
		StartCoroutine(HomeBannerLoad(SetNewsFlag));
	}

	//---------------------------------------------------------------------
	/// <summary>ホームバナー　ロード</summary>
	public IEnumerator HomeBannerLoad(bool SetNewsFlag)
	{
		while (LoadWaitDlgManager.IsLoad()) yield return null;
		// The wait above keeps this load from starting while another loading dialog is up.
		LoadWaitDlgManager.LoadStart( true, 0.5f );
		// Clears banners from the previous load before rebuilding.
		for (int i = 0; i < m_HomeBannerParent.transform.childCount; ++i)
		{
			Object.Destroy(m_HomeBannerParent.GetChild(i)); //すでに存在する場合は、全て削除する店
		}
		HomeBannerSildeTime = 0f;
		HomeBannerIndex = 0;
		// Runs as a nested coroutine; its last yielded value, read from e.Current below, is the
		// news list.
		IEnumerator e = ServerData.NewsLoad();							//データ取得
		yield return e;

		// On an error return the loading state is stopped and no banners are built.
		if(ErrorDialogManager.IsReturn())                              //Return to Scene Data Restore
		{
			LoadStop();
			yield break ;
		}
		
		// Any other result, null included, leaves an empty list.
		if(e.Current is List<NewsMng.NewsData>)
		{
			NewsMng.NewsList = (List<NewsMng.NewsData>)e.Current;		//ニュースデータ取得
		}
		else
		{
			NewsMng.NewsList = new List<NewsMng.NewsData>();			//失敗の場合は、新しく作る
		}
		
		HomeBannerList = new List<NewsMng.NewsData>();					//Newsリストを空にする。
		for (int i = 0; i < NewsMng.NewsList.Count; ++i)					//ニュース数分ループ
		{
			if(NewsMng.NewsList[i].HomeBannerFlag)						//ホームバナーフラグが立っているニュースをセット
			{
				HomeBannerList.Add(NewsMng.NewsList[i]);				//ニュースリストに入れる
			}
		}
		HomeBannerIndex = 0;											//バナーのインデックスを初期化
		
		Vector3 pos = m_HomeBannerParent.GetComponent<RectTransform>().localPosition;		//ホームバナー親
		// Starting one full set to the left puts the middle copy's first banner at the origin; for
		// example 3 banners of width 812 give x = -2436.
		pos.x = - (float)m_HomeBannerWidth * (float)HomeBannerList.Count;					//ホームバナー親のポジションをセット
		m_HomeBannerParent.GetComponent<RectTransform>().localPosition = pos;				//移動先にポジションセット
		
		// The copies on both sides give the strip something to show while sliding past the last
		// banner, before BannerChange snaps back into the middle copy.
		for (int k = 0; k < 3; ++k)										//大きなホームバナー切り替え用　３セット分バナー生成
		{
			for (int i = 0; i < HomeBannerList.Count; ++i)
			{
				GameObject HomeBanner = (GameObject)Instantiate(m_HomeBanner);	//ホームバナー生成
				HomeBanner.GetComponent<HomeBannerButtonMng>().m_NewsDlgMng = m_NewsDlgMng;	//ホームバナー　ボタン		Asset/Scripts/Town/HomeBannerButtonManager.cs
				HomeBanner.GetComponent<Image>().sprite = HomeBannerList[i].HomeBanner;		//ホームバナー　スプライトセット
				HomeBanner.GetChildComponent<Text>("BannerNewsid").text = HomeBannerList[i].BannerNewsid.ToString();	//ホームバナー　Newsバナー番号ののテキスト　（スプライトがデフォルトの場合に、スプライト取得用に使用
				HomeBanner.SetParent(m_HomeBannerParent, false);			//ホームバナーを親に入れる
			}
		}
		
		
		HomeBannerSildeTime = 0f;										//スライド用タイムの初期化
		
		// With SetNewsFlag true and no automatic news opening pending, the news dialog is rebuilt
		// from the NewsMng.NewsList just set.
		if(SetNewsFlag && !GlobalData.AutoNewsOpen)
		{
			StartCoroutine(m_NewsDlgMng.m_NewsDlg.NewsSet());					//ニュース　データ　セット
		}
		LoadWaitDlgManager.LoadEnd();									//ローディングダイアログ　終了
		
		yield return null;
	}

	//---------------------------------------------------------------------
	/// <summary>左矢印クリック</summary>
	public void ArrowLeftClick()
	{		
		// With no banners there is nothing to move, and the slide timer is left as it is.
		if(HomeBannerList.Count <= 0) return;
		
		if(HomeBannerIndex > 0)											//現在のバナーが０番より大きい場合
		{
			HomeBannerIndex--;											//バナーを前に戻す
			BannerChange();												//バナー　切り替え
		}
		else															//０番未満の場合
		{
			// Wraps from the first banner to the last.
			HomeBannerIndex = HomeBannerList.Count - 1 ;				//バナーをループする
			BannerChange();												//バナー　切り替え
		}
		HomeBannerSildeTime = 0;										//スライド用タイムの初期化
	}

	//---------------------------------------------------------------------
	/// <summary>右矢印クリック</summary>
	public void ArrowRightClick()
	{
		if(HomeBannerList.Count <= 0) return;
		
		if(HomeBannerIndex < HomeBannerList.Count - 1)					//バナー数
		{
			HomeBannerIndex++;											//バナーを先へ
			BannerChange();												//バナー　切り替え
		}
		else															//0番バナー　より下になった場合。
		{
			HomeBannerIndex = 0;										//バナーをループする
			BannerChange();												//バナー　切り替え
		}
		HomeBannerSildeTime = 0;										//スライド用タイムの初期化
	}

	//---------------------------------------------------------------------
	/// <summary>バナー　切り替え</summary>
	public void BannerChange()
	{	
		Vector3 pos = m_HomeBannerParent.GetComponent<RectTransform> ().localPosition;	//移動先のパネル
		// Middle-copy start minus one width per index; for example 3 banners, width 812, index 2
		// gives -2436 - 1624 = -4060.
		pos.x = -(float)m_HomeBannerWidth * HomeBannerList.Count - (float)m_HomeBannerWidth * HomeBannerIndex;		//移動先のパネルにポジションセット
		m_HomeBannerParent.GetComponent<RectTransform> ().localPosition = pos;			//移動先にポジションセット
	}

	//---------------------------------------------------------------------
	/// <summary>オートスライド</summary>
	public void AutoSlideUpdate()
	{
		HomeBannerSildeTime += Time.deltaTime;							//フレーム毎の時間を加算していく
		if (HomeBannerSildeTime >= HomeBannerSildeStartTime)			//スライド用タイムが、スタートタイムより大きかったら
		{
			Vector3 HomeBannerPos = m_HomeBannerParent.GetComponent<RectTransform> ().localPosition;		//ホームバナー　位置
			// Moves 4 units per frame once the 2-second rest is over, so at width 812 it takes 203
			// frames to reach the next slot.
			HomeBannerPos.x -= 4.0f;										//移動
			m_HomeBannerParent.GetComponent<RectTransform>().localPosition = HomeBannerPos;					//移動先にポジションセット
			
			// Because each change leaves x on a width multiple and the step divides the width, x
			// lands exactly on the next multiple; ArrowRightClick then advances the index and
			// BannerChange snaps x into place, wrapping from the last banner back to the middle
			// copy's start.
			if((int)HomeBannerPos.x % (int)m_HomeBannerWidth == 0)					//実装位置がバナー幅の倍数になったら切り替え
			{
				ArrowRightClick();											//右矢印クリック。
				// ArrowRightClick returns early on an empty list without resetting the timer, so
				// it is reset here as well.
				HomeBannerSildeTime = 0f;									//計測タイムをゼロに
			}	
		}
	}
}
