/*
 * Runs the news dialog: a carousel of banner news with a large image and paged detail text for the
 * selected item, plus two identical title lists of text news that open their own detail panels.
 * NewsLoad fetches the list through ServerData.NewsLoad into the static NewsList. NewsSet, which
 * HomeBannerMng can also start directly, splits that list into banner and text news and rebuilds
 * every slot. BannerSmallIndex, the small-banner parent's x position and NewsSildeTime are shared
 * by BannerChange, the arrow handlers and AutoSlideUpdate. Article text is laid out by padding
 * each "<br>" to the next 32-character boundary and then cutting the text into 32-character lines
 * with SubstringAtCount.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class NewsMng : SceneDataBase
{
	/////////////////////////////////////////////////////
	// 内部クラス
	public class NewsData
	{
		public int				id;					//　見出し　ID
		/// <summary>
		/// Sequential number among non-text news that have a big banner file, counting from 0, set
		/// in NewsCache.Load.
		/// </summary>
		public int				BannerNewsid;		//　バナーニュースid
		public string			BannerBigFilename;	//　見出し　大きいバナー 　ファイル名
		public string			BannerSmallFilename;//　見出し　小さいバナー 　ファイル名
		public Sprite			BannerBig;			//  見出し    大きいバナー      スプライト
		public Sprite			BannerSmall;		//  見出し    小さいバナー　     スプライト
		/// <summary>
		/// True puts the item in NewsListText and false in NewsListBanner.
		/// </summary>
		public bool				TextNewsFlag;		//  ニュース　テキストフラグ
		public string			Title;				//  記事　　　見出し
		public string			Text;				//  記事　　　テキスト
		/// <summary>
		/// Set only for non-text news whose big banner file is not "top_banner_0000.png";
		/// HomeBannerMng shows only these items.
		/// </summary>
		public bool				HomeBannerFlag;		//	ホームバナーフラグ
		public Sprite 			HomeBanner;			//	ホームバナーデータ
	}
	
	///////////////////////////////////////////////////
	/// 静的変数
	public static List<NewsData>	NewsList = null;					//　ニュースのリスト

	
	/////////////////////////////////////////////////
	/// GameObject
	public static List<NewsData>	NewsListBanner;						//ニュース　　　　バナー
	/// <summary>
	/// Rebuilt by NewsSet; the id passed to NewsTitleClick is an index into this list.
	/// </summary>
	public List<NewsData>			NewsListText;						//ニュース　　　　テキスト
	
	public GameObject 				m_BannerBig;						//今回のお知らせ　バナー大
	public GameObject 				m_BannerSmall;						//今回のお知らせ　バナー小
	/// <summary>
	/// Holds three copies of the small banners; its x position encodes which banner is selected.
	/// </summary>
	public GameObject 				m_BannerSmallParent;				//今回のお知らせ　バナー小　親
	public GameObject 				m_NewsDetail;						//詳細表示
	public GameObject 				m_NewsDetailTextParent;				//詳細表示　パネル　（ページ送り）
	public GameObject 				m_NewsDetailText;					//詳細表示　テキスト

	/// <summary>
	/// NewsLoad shows exactly one of the two list panels, chosen by GlobalData.AutoNewsOpen.
	/// </summary>
	public GameObject 				m_TextTitleList1;					//ニュース　リストバックパネル
	public GameObject 				m_TextTitleList2;					//ニュース　リストバックパネル
	public GameObject 				m_TextTitleParent1;					//ニュース　タイトル　親
	/// <summary>
	/// Receives the same title slots as m_TextTitleParent1 in NewsSet.
	/// </summary>
	public GameObject 				m_TextTitleParent2;
	public GameObject 				m_TextTitle;						//ニュース　タイトル　スロット
	
	public GameObject 				m_TextBannerBig;					//テキスト　記事バナー
	public GameObject 				m_TextBannerDetail;					//詳細表示　記事バナー
	public GameObject 				m_TextBannerDetailTextParent;		//詳細表示　記事　パネル　（ページ送り）
	public GameObject 				m_TextBannerDetailText;				//詳細表示　記事　テキスト
	public GameObject 				m_TextDetail;						//詳細表示　リスト
	public GameObject 				m_TextDetailTextParent;				//詳細表示　リスト　パネル　（ページ送り）
	public GameObject 				m_TextDetailText;					//詳細表示　リスト　テキスト

	////////////////////////////////////////////////
	/// 変数				
	public static int BannerSmallIndex;									//バナー小のリストインデックス
	/// <summary>
	/// Seconds since the last change or load; reset by arrow clicks and loads.
	/// </summary>
	private float NewsSildeTime = 0f;									//ニュース　スライド経過時間
	/// <summary>
	/// Rest before the small banners start creeping left.
	/// </summary>
	private float NewsSildeStartTime = 5f;								//ニュース　スライド開始時間
	
	/// <summary>
	/// Small banner width; the 4-unit step in AutoSlideUpdate divides it evenly (300 / 4 = 75).
	/// </summary>
	public float m_bannerSmallWidth = 300; 								//ホームバナー　バナー最大横
 	/// <summary>
 	/// Line length in characters for detail text; "&lt;br&gt;" tags are padded out to multiples of
 	/// it.
 	/// </summary>
 	private const int WordCount = 32;									//バナー文章が途中で切れないようにカウントする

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
		AutoSlideUpdate();												//オートスライド
	}
	//---------------------------------------------------------------------
	/// <summary>初期化</summary>
	public void Init()
	{
		// Resets the shared list, which HomeBannerMng.Init also replaces.
		NewsList = new List<NewsData>();
	}
	
	//---------------------------------------------------------------------
	/// <summary>データ　セット</summary>
	public void SetData()
	{
		StartCoroutine(NewsLoad());
	}
	//---------------------------------------------------------------------
	/// <summary>ニュース　ロード</summary>
	public IEnumerator NewsLoad()
	{
		LoadWaitDlgManager.LoadStart( true, 0.5f );
		m_NewsDetail.SetActive(false);									//バナー　詳細　非表示
		// Transparent until NewsSet assigns a sprite and restores full opacity.
		m_BannerBig.GetComponent<Image>().color = new Color(0, 0, 0, 0);//大きなバナー　表示
		
		for (int i = 0; i < m_BannerSmallParent.transform.childCount; ++i)
		{
			Destroy(m_BannerSmallParent.GetChild(i)); 					//すでに存在する場合は、全て削除する店
		}
		for (int i = 0; i < m_TextTitleParent1.transform.childCount; ++i)
		{
			Destroy(m_TextTitleParent1.GetChild(i)); 					//すでに存在する場合は、全て削除する店
		}
		for (int i = 0; i < m_TextTitleParent2.transform.childCount; ++i)
		{
			Destroy(m_TextTitleParent2.GetChild(i)); 					//すでに存在する場合は、全て削除する店
		}

		// The flag is cleared at the end of NewsSet, so only loads made while it is set show the
		// first list panel.
		if(GlobalData.AutoNewsOpen)
		{
			m_TextTitleList1.SetActive(true);
			m_TextTitleList2.SetActive(false);
		}
		else
		{
			m_TextTitleList1.SetActive(false);
			m_TextTitleList2.SetActive(true);
		}

		NewsSildeTime = 0;
		BannerSmallIndex = 0;
		// Runs as a nested coroutine; its last yielded value, read from e.Current, is the news
		// list.
		IEnumerator e = ServerData.NewsLoad();							//データ取得
		yield return e;

		// On an error return, loading stops before NewsSet, so the big banner stays transparent.
		if(ErrorDialogManager.IsReturn())                              //Return to Scene Data Restore
		{
			LoadStop();
			yield break ;
		}
		
		// This ends the loading dialog; NewsSet starts its own.
		LoadWaitDlgManager.LoadEnd();
		// Any non-list result, null included, becomes an empty list, so NewsSet always has a list
		// to split.
		NewsMng.NewsList = e.Current as List<NewsMng.NewsData> ?? new List<NewsMng.NewsData>();			//ニュースデータ取得失敗の場合 新しくつくる

		StartCoroutine(NewsSet());										//ニュース　セット
		yield return null;
	}
	//---------------------------------------------------------------------
	/// <summary>ニュース　セット</summary>
	public IEnumerator NewsSet()
	{
		LoadWaitDlgManager.LoadStart( true, 0.5f );
		NewsListBanner = new List<NewsData>();
		NewsListText = new List<NewsData>();
		
		// NewsList must already be set, by NewsLoad, Init or HomeBannerMng, before this runs.
		for (int i = 0; i < NewsList.Count; ++i)						//ニュース数分ループ
		{
			if(NewsList[i].TextNewsFlag == false)						//バナーニュース
			{
				NewsListBanner.Add(NewsList[i]);						//バナーニュースリストに入れる
			}
			else if(NewsList[i].TextNewsFlag == true)					//テキストニュース
			{
				NewsListText.Add(NewsList[i]);							//テキストニュース
			}
		}
		
		BannerSmallIndex = 0;
		
		Vector3 BannerSmallPos = m_BannerSmallParent.GetComponent<RectTransform> ().localPosition;		//バナー小親
		// The middle copy starts at minus Count widths, and adding two widths shifts it so the
		// selected banner sits two slots right of the parent's origin; for example 5 banners of
		// 300 give -1500 + 600 = -900.
		BannerSmallPos.x = - (float)m_bannerSmallWidth * NewsListBanner.Count + (float)m_bannerSmallWidth * 2;	//移動量
		m_BannerSmallParent.GetComponent<RectTransform> ().localPosition = BannerSmallPos;				//移動先にポジションセット
		
		for (int k = 0; k < 3; ++k)										//バナー小　３セット分バナー生成
		{
			for (int i = 0; i < NewsListBanner.Count; ++i)
			{
				GameObject BannerSmallSlot = (GameObject)Instantiate(m_BannerSmall);	//バナー小生成
				BannerSmallSlot.GetComponent<Image>().sprite = NewsListBanner[i].BannerSmall;	//バナー小にスプライトセット
				BannerSmallSlot.SetParent(m_BannerSmallParent, false);									//入れる
			}
		}
		
		// Guards an empty banner list, where index 0 has no item.
		if(BannerSmallIndex < NewsListBanner.Count)						//バナー大にスプライトセットを行う。
		{
			m_BannerBig.GetComponent<Image>().sprite = NewsListBanner[BannerSmallIndex].BannerBig;	//バナー大にスプライトセット
		}
		
		m_BannerBig.GetComponent<Image>().color = new Color(1, 1, 1, 1);	

		// Also builds the detail text pages for the first banner.
		BannerChange(BannerSmallIndex);									//バナー選択
		
		for (int i = 0; i < NewsListText.Count; ++i)					//ニュース記事数
		{
			GameObject TextTitleSlot = (GameObject)Instantiate(m_TextTitle);						//ニュースタイトルスロット　生成
			TextTitleSlot.FindGameObject("Text").GetComponent<Text>().text = NewsListText[i].Title;	//テキストにニュースの記事タイトル行テキストを入れる
			// Index into NewsListText; NewsTextSlotMng parses it back and passes it to
			// NewsTitleClick.
			TextTitleSlot.FindGameObject("id").GetComponent<Text>().text = i.ToString();			//記事　ＩＤ
			if(NewsListText[i].BannerBig != null)
            {
                TextTitleSlot.FindGameObject ("Banner").GetComponent<Image> ().sprite = NewsListText[i].BannerBig;
			}
			TextTitleSlot.SetParent(m_TextTitleParent1, false);										//ニュース記事スロットの親のリストに入れる					
		}
		
		// The same slots again for the second list panel, so either panel can be shown without a
		// rebuild.
		for (int i = 0; i < NewsListText.Count; ++i)					//ニュース記事数
		{
			GameObject TextTitleSlot = (GameObject)Instantiate(m_TextTitle);						//ニュースタイトルスロット　生成
			TextTitleSlot.FindGameObject("Text").GetComponent<Text>().text = NewsListText[i].Title;	//テキストにニュースの記事タイトル行テキストを入れる
			TextTitleSlot.FindGameObject("id").GetComponent<Text>().text = i.ToString();			//記事　ＩＤ
			if(NewsListText[i].BannerBig != null)
            {
                TextTitleSlot.FindGameObject ("Banner").GetComponent<Image> ().sprite = NewsListText[i].BannerBig;
			}
			TextTitleSlot.SetParent(m_TextTitleParent2, false);										//ニュース記事スロットの親のリストに入れる					
		}
		
		// Later NewsLoad calls will show m_TextTitleList2.
		GlobalData.AutoNewsOpen = false;								//自動ニュースのオート起動をＯＦＦ
		NewsSildeTime = 0f;												//スライド用タイムの初期化
		LoadWaitDlgManager.LoadEnd();
		
		yield return null;
	}

	//---------------------------------------------------------------------
	/// <summary>左矢印クリック</summary>
	public void ArrowLeftClick()
	{
		// The list is null until the first NewsSet.
		if(NewsListBanner == null || NewsListBanner.Count <= 0) return;

		if(BannerSmallIndex > 0)										//現在のバナーが０番より大きい場合
		{
			BannerSmallIndex--;											//バナーを前に戻す
			BannerChange(BannerSmallIndex);												//バナー　切り替え
		}
		else															//０番未満の場合
		{
			BannerSmallIndex = NewsListBanner.Count - 1 ;				//バナーをループする
			BannerChange(BannerSmallIndex);												//バナー　切り替え
		}
		NewsSildeTime = 0;												//スライド用タイムの初期化
	}

	//---------------------------------------------------------------------
	/// <summary>右矢印クリック</summary>
	public void ArrowRightClick()
	{
		if(NewsListBanner == null || NewsListBanner.Count <= 0) return;

		if(BannerSmallIndex < NewsListBanner.Count - 1)					//バナー数
		{
			BannerSmallIndex++;											//バナーを先へ
			BannerChange(BannerSmallIndex);												//バナー　切り替え
		}
		else															//0番バナー　より下になった場合。
		{
			BannerSmallIndex = 0;										//バナーをループする
			BannerChange(BannerSmallIndex);												//バナー　切り替え
		}
		NewsSildeTime = 0;												//スライド用タイムの初期化
	}

	//---------------------------------------------------------------------
	/// <summary>バナー　切り替え</summary>
	public void BannerChange(int BannerIndex)
	{
		// Keeps the shared index in step when the method is called directly with an index.
		BannerSmallIndex = BannerIndex;
		Vector3 pos = m_BannerSmallParent.GetComponent<RectTransform> ().localPosition;					//移動先のパネル
		// For example 5 banners of width 300 at index 3: -1500 + 600 - 900 = -1800.
		pos.x = -(float)m_bannerSmallWidth * NewsListBanner.Count + (float)m_bannerSmallWidth * 2 - (float)m_bannerSmallWidth * BannerIndex;		//移動先のパネルにポジションセット
		m_BannerSmallParent.GetComponent<RectTransform> ().localPosition = pos;							//移動先にポジションセット
		
		// An index past the end, as with an empty list, leaves the big sprite unchanged and uses
		// empty text below.
		if(BannerIndex < NewsListBanner.Count)
		{
			m_BannerBig.GetComponent<Image>().sprite = NewsListBanner[BannerIndex].BannerBig;
		}

		for (int i = 0; i < m_NewsDetailTextParent.transform.childCount; ++i)
		{
			Destroy(m_NewsDetailTextParent.GetChild(i)); 					//すでに存在する場合は、全て削除する店
		}

		string text;
		if(BannerIndex < NewsListBanner.Count)
		{
			text = NewsListBanner [BannerIndex].Text;
		}
		else
		{
			text = string.Empty;
		}
		int index = 0;
		// A null Text leaves the detail panel with its old lines cleared and none added.
		if(text != null)
		{
			index = text.IndexOf("<br>",index);
			// Each "<br>" not on a 32-character boundary gets a full-width space inserted before
			// it, which pushes it one place right. The search restarts from 0 until the tag sits
			// on a multiple of 32, where it is removed. For example a tag at index 10 gets 22
			// spaces, reaches 32 and is dropped, so the following text starts the next
			// 32-character line; a tag at index 0 is removed at once.
			while(index != -1){
				if(index != -1){												//<br>がある場合
					if(index % WordCount != 0){									//インデックスが文章数で割れない、改行数と考える
						text = text.Insert(index, "　");					//文章途中で切れない対策
	            		index = 0;
	            		index = text.IndexOf("<br>",index);
					}
					else{														//開業が入らない場合は、開業分のインデックスを除く。
						text = text.Remove(index,4);						//改行分除く
	                    index = 0;
	            		index = text.IndexOf("<br>",index);
					}
				}
			}

			//detail Text
			pos = m_NewsDetailTextParent.GetComponent<RectTransform>().localPosition;
			// Scrolls the detail pages back to the top.
			pos.y = 0f;
			m_NewsDetailTextParent.GetComponent<RectTransform> ().localPosition = pos;
			// Each 32-character piece becomes one text line slot.
			foreach (string t in SubstringAtCount(text, WordCount)) 
			{
				GameObject BannerDetailTextSlot = (GameObject)Instantiate(m_NewsDetailText);			//ニュースタイトルスロット　生成
				BannerDetailTextSlot.GetComponent<Text>().text = t;										//テキストにニュースの記事タイトル行テキストを入れる
				BannerDetailTextSlot.SetParent(m_NewsDetailTextParent, false);							//ニュース記事スロットの親のリストに入れる
			}
		}
	}

	//---------------------------------------------------------------------
	/// <summary>Newsボタンクリック</summary>
	public void NewsDetailClick()
	{
		m_NewsDetail.SetActive(true);
	}

	//---------------------------------------------------------------------
	/// <summary>Newsボタンクリック</summary>
	public void NewsDetailCloseClick()
	{
		m_NewsDetail.SetActive(false);
	}

	//---------------------------------------------------------------------
	/// <summary>文字列分割</summary>
	public string[] SubstringAtCount(string self, int count)
	{
		List<string> list = new List<string>();
		// For example 70 characters with count 32 give ceil(2.19) = 3 chunks: 0–31, 32–63 and
		// 64–69; an empty string gives none.
		int chunkCount = (int)Math.Ceiling((double)self.Length / (double)count);
		for (int i = 0; i < chunkCount; i++)
		{
			int start = count * i;
			if (self.Length <= start)
			{
				break;
			}
			// The last chunk may be shorter than count.
			if (self.Length < start + count)
			{
				list.Add(self.Substring(start));
			}
			else
			{
				list.Add(self.Substring(start, count));
			}
		}
		return list.ToArray();
	}

	//---------------------------------------------------------------------
	/// <summary>オートスライド</summary>
	public void AutoSlideUpdate()
	{
		// Sliding pauses while the banner detail panel is open.
		if(m_NewsDetail.activeSelf) return;

		NewsSildeTime += Time.deltaTime;								//フレーム毎の時間を加算していく
		if (NewsSildeTime >= NewsSildeStartTime)						//スライド用タイムが、スタートタイムより大きかったら
		{
			Vector3 BannerSmallPos = m_BannerSmallParent.GetComponent<RectTransform> ().localPosition;		//バナー小　位置
			// At 4 units per frame, a 300-wide banner takes 75 frames.
			BannerSmallPos.x -= 4.0f;										//移動
			m_BannerSmallParent.GetComponent<RectTransform>().localPosition = BannerSmallPos;				//移動先にポジションセット
			
			// Each change leaves x on a multiple of 300, so x lands exactly on the next one. For
			// example, with one banner x starts at 300 and slides to 0, where 0 % 300 == 0; the
			// index wraps back to 0 and BannerChange snaps x back to 300.
			if((int)BannerSmallPos.x % (int)m_bannerSmallWidth == 0)					//実装位置が300の倍数になったら切り替え
			{
				ArrowRightClick();											//右矢印クリック。
				// ArrowRightClick returns early on an empty list without resetting the timer, so
				// it is reset here as well.
				NewsSildeTime = 0f;											//計測タイムをゼロに
			}	
		}
	}

	public void NewsTitleClick(int id)
	{
		// Items with a big banner open the banner-detail panel with that image; the rest open the
		// plain text-detail panel. Both lay out the text the same way as BannerChange.
		if(NewsListText[id].BannerBig != null)
		{
			m_TextBannerBig.GetComponent<Image>().sprite = NewsListText[id].BannerBig;
            for (int i = 0; i < m_TextBannerDetailTextParent.transform.childCount; ++i)
            {
                Destroy(m_TextBannerDetailTextParent.GetChild(i)); //すでに存在する場合は、全て削除する店
            }
            string text = NewsListText[id].Text;
            int index = 0;
            index = text.IndexOf("<br>",index);
            // Same "<br>" padding to 32-character boundaries as in BannerChange.
            while(index != -1){
                if(index != -1){                                                //<br>がある場合
                    if(index % WordCount != 0){                                 //インデックスが文章数で割れない、改行数と考える
                        text = text.Insert(index, "　");                   //文章途中で切れない対策
                        index = 0;
                        index = text.IndexOf("<br>",index);
                    }
                    else{                                                       //開業が入らない場合は、開業分のインデックスを除く。
                        text = text.Remove(index,4);                        //改行分除く
                        index = 0;
                        index = text.IndexOf("<br>",index);
                    }
                }
            }
            
            //detail Text
            Vector3 pos = m_TextBannerDetailTextParent.GetComponent<RectTransform>().localPosition;
            pos.y = 0f;
            m_TextBannerDetailTextParent.GetComponent<RectTransform> ().localPosition = pos;
            foreach (string t in SubstringAtCount(text, WordCount)) 
            {
                GameObject BannerDetailTextSlot = (GameObject)Instantiate(m_TextBannerDetailText);          //ニュースタイトルスロット　生成
                BannerDetailTextSlot.GetComponent<Text>().text = t;                                         //テキストにニュースの記事タイトル行テキストを入れる
                BannerDetailTextSlot.SetParent(m_TextBannerDetailTextParent, false);                        //ニュース記事スロットの親のリストに入れる
            }
            
            // Shown only after its lines are built.
            m_TextBannerDetail.SetActive(true);
		}
		else
		{
            for (int i = 0; i < m_TextDetailTextParent.transform.childCount; ++i)
            {
                Destroy(m_TextDetailTextParent.GetChild(i)); //すでに存在する場合は、全て削除する店
            }
            string text = NewsListText[id].Text;
            int index = 0;
            index = text.IndexOf("<br>",index);
            while(index != -1){
                if(index != -1){                                                //<br>がある場合
                    if(index % WordCount != 0){                                 //インデックスが文章数で割れない、改行数と考える
                        text = text.Insert(index, "　");                   //文章途中で切れない対策
                        index = 0;
                        index = text.IndexOf("<br>",index);
                    }
                    else{                                                       //開業が入らない場合は、開業分のインデックスを除く。
                        text = text.Remove(index,4);						//改行分除く
                        index = 0;
                        index = text.IndexOf("<br>",index);
                    }
                }
            }
            
            //detail Text
            Vector3 pos = m_TextDetailTextParent.GetComponent<RectTransform>().localPosition;
            pos.y = 0f;
            m_TextDetailTextParent.GetComponent<RectTransform> ().localPosition = pos;
            foreach (string t in SubstringAtCount(text, WordCount)) 
            {
                GameObject BannerDetailTextSlot = (GameObject)Instantiate(m_TextDetailText);				//ニュースタイトルスロット　生成
                BannerDetailTextSlot.GetComponent<Text>().text = t;											//テキストにニュースの記事タイトル行テキストを入れる
                BannerDetailTextSlot.SetParent(m_TextDetailTextParent, false);							//ニュース記事スロットの親のリストに入れる
            }
            
            m_TextDetail.SetActive(true);
		}
	}

	//---------------------------------------------------------------------
	/// <summary>詳細画面 　終了　ボタンクリック</summary>
	public void TextBannerDetailCloseClick()
	{
		m_TextBannerDetail.SetActive(false);
	}

	//---------------------------------------------------------------------
	/// <summary>詳細画面　終了　ボタンクリック</summary>
	public void TextDetailCloseClick()
	{
		m_TextDetail.SetActive(false);
	}
}
