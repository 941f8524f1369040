/*
 * Runs the home-screen banner carousel. SetData stores the server banner list, creates one page
 * indicator per banner and starts loading the images one at a time; Update turns each loaded image
 * into a sprite and, once all are loaded, shows the first banner and enables the arrows.
 * Afterwards Update waits three seconds, then slides the strip left by m_bannerWidth / (movecnt *
 * 4) per frame in integer math, for a width of 400 steps of 100, 50, 33, 25 and so on, until x
 * reaches -m_bannerWidth or three more seconds pass. Child 0 and child 1 of m_bannerParent show
 * the current and the next banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerMng : MonoBehaviour {

	public int m_bannerWidth;
	public GameObject m_bannerParent = null;
	public Button m_rightScroll;
	public Button m_leftScroll;

	public GameObject m_pageIndexParent;
	public GameObject m_pageIndexPrefab;

	public Sprite m_selectPageIndex;
	public Sprite m_otherPageIndex;

	public BannerDlgManager m_dlgMng = null;

	/// <summary>
	/// Seconds to wait before a slide starts, and also the longest a slide may last.
	/// </summary>
	private const float WAIT_COUNT = 3.0f;

	//サーバーから落としておいたバナーデータを入れておくところ。
	private ServerData.BannerData[] m_bannerData = null;

	//移動フラグ
	private bool moveflg = false;
	//経過時間
	private float timecnt = 0.0f;
	//動いた時間
	private int movecnt = 0;
	//バナースプライトビュー用のspriteクラス
	private Sprite[] m_bannerSprite = null;
	//何番目のバナーか
	private int spriteCnt = 0;

	//リソース情報
	private ResourceManager m_res = null;
	//リソースを読み込むかのフラグ
	private bool m_loadFlg = false;

	// Use this for initialization
	void Start () {
		Init();
	}

	// Update is called once per frame
	void Update () {
		//リソースの読み込みフラグが有効だったら
		if( m_loadFlg )
		{
			//リソースインスタンスがnullだったら
			if( m_res == null )
			{
				//読み込みフラグをfalseに
				m_loadFlg = false;
			}
			else
			{
				//読み込み中なら待つ
				if( m_res.IsLoading() )
				{
					// While a load runs, the auto-scroll branch is skipped as well, since it sits
					// in the else of m_loadFlg.
					return;
				}

				// A fresh 1x1 texture is made for each image; with a null buffer it stays 1x1, so
				// the slot is still filled and the sequence continues.
				byte[] reqImg = m_res.UpdateResource();
				//画像ロード
				Texture2D tex = new Texture2D( 1, 1 );
				if ( reqImg != null )
				{
					tex.LoadImage( reqImg );
				}

				//バナースプライトに作った画像を張り付ける
				m_bannerSprite[ spriteCnt ] = Sprite.Create(
						tex,
						new Rect( 0,0,tex.width,tex.height ),
						new Vector2( 0,0 )
					);

				//カウントを上昇
				spriteCnt ++;
				//データ数と処理数が同じだったら、カウントの上限でカウント値リセットと、各処理を終了
				if ( spriteCnt >= m_bannerSprite.Length )
				{
					// After the last image the single ResourceManager, reused for every image, is
					// released.
					spriteCnt = 0;
					m_loadFlg = false;
					//リソースのrelease解放
					m_res.ReleaseResource();
					m_res.Finalization();
					m_res = null;
					//バナー見た目ようのスプライトオブジェクトを有効に
					m_bannerParent.GetChild( 0 ).transform.GetComponent<Image>().enabled = true;
					// Enabled only now, when every slot of m_bannerSprite holds a sprite.
					m_bannerParent.GetChild( 1 ).transform.GetComponent<Image>().enabled = true;

					//バナーの見た目情報登録
					BannerSet();

					//バナーが複数有ったら
					if( m_bannerSprite.Length > 1 )
					{
						//左右の矢印を有効に
						m_rightScroll.enabled = true;
						// Arrows work only with more than one banner; Init disables them again.
						m_leftScroll.enabled = true;
					}
				}
				else
				{
					//次のバナー画像をロードしに行く
					m_res.LoadResourceAsync( "banner", m_bannerData[spriteCnt].id.ToString( "D3" ), null, true, false, false, false );
				}

			}
		}
		//バナーがnullでないかつデータが複数ある場合 
		else if ( m_bannerSprite != null && m_bannerSprite.Length > 1 )
		{
			//移動しない状態だったら
			if ( moveflg == false )
			{
				//時間を足してく
				timecnt += Time.deltaTime;
				//waitカウントより多くなったら
				if ( timecnt >= WAIT_COUNT )
				{
					//時間を0に
					timecnt = 0;
					//移動してきた回数を0に
					movecnt = 0;
					//移動フラグをtrueに
					moveflg = true;
				}
			}
			//移動する状態だったら
			else
			{
				//移動してきた回数を足して
				movecnt ++;

				//xの値を取得
				Vector3 pos = m_bannerParent.GetComponent<RectTransform>().localPosition;

				//xの値から、バナーの幅をムーブ回数＊４で割った値を引く
				pos.x -=  m_bannerWidth / ( movecnt * 4 );
				//時間を足してく
				timecnt += Time.deltaTime;
				//バナーの描写がおかしくなる前に次の物に行く(wait値超えたかxの値がマイナスにいったら。)
				if ( timecnt >= WAIT_COUNT ||
					 pos.x <= -m_bannerWidth )
				{
					//位置を0に戻す
					pos.x = 0;
					//バナーを足して
					spriteCnt ++;
					//バナーセット
					BannerSet();
				}
				//ローカルポジションを設定
				m_bannerParent.GetComponent<RectTransform>().localPosition = pos;
			}
		}
	}

	/// <summary>
	/// バナーを初期化
	/// </summary>
	public void Init()
	{
		//各変数の初期化
		timecnt = 0;
		// Together with timecnt and moveflg, returns the carousel to its waiting state.
		movecnt = 0;
		moveflg = false;

		//ポジションを元に戻す
		Vector3 pos = m_bannerParent.GetComponent<RectTransform>().localPosition;
		pos.x = 0;
		m_bannerParent.GetComponent<RectTransform>().localPosition = pos;
		//リソースインスタンスをまだ使われていたら解放
		if( m_res != null )
		{
			// A load still in progress is abandoned and its resource released.
			m_res.ReleaseResource();
			m_res.Finalization();
			m_res = null;
		}
		m_loadFlg = false;
		//バナー見た目ようのスプライトオブジェクトを無効に
		m_bannerParent.GetChild( 0 ).transform.GetComponent<Image>().enabled = false;
		// Both banner images stay hidden until a new set of images has loaded.
		m_bannerParent.GetChild( 1 ).transform.GetComponent<Image>().enabled = false;
		//左右の矢印を無効に
		m_rightScroll.enabled = false;
		m_leftScroll.enabled = false;

		//ページインデックスの初期化
		for ( int i = 0; i < m_pageIndexParent.transform.childCount; i ++ )
		{
			// Removes the page indicators made by an earlier SetData.
			Destroy( m_pageIndexParent.GetChild( i ) );
		}

		if ( m_dlgMng != null )
		{
			// The detail dialog is reset along with the carousel.
			m_dlgMng.Init();
		}
	}

	/// <summary>
	/// バナーを設定
	/// </summary>
	/// <param name="banner">Banner.</param>
	public void SetData( ServerData.BannerData[] banner )
	{
		//nullだったら処理終了
		if ( banner == null )
		{
			// With no banner list the whole carousel object is hidden.
			gameObject.SetActive(false);
			return;
		}

		//データ取得
		m_bannerData = banner;
		//リソースを読み込むフラグオン
		m_loadFlg = true;
		//バナーカウントを0に
		spriteCnt = 0;
		//スプライト配列の初期化
		m_bannerSprite = new Sprite[m_bannerData.Length ];

		//指定のリソースマネージャ取得
		m_res = new ResourceManager();
		//リソースに渡してファイル取得
		m_res.LoadResourceAsync( "banner", m_bannerData[spriteCnt].id.ToString( "D3" ), null, true, false, false, false );
		// One indicator per banner, the first marked selected; BannerSet indexes these children by
		// banner position, so their count must match m_bannerSprite.
		for ( int i = 0; i < m_bannerSprite.Length; ++ i )
		{
			//ページインデックスの作成
			GameObject o = Instantiate( m_pageIndexPrefab );
			if ( i == 0 )
			{
				o.GetComponent<Image>().sprite = m_selectPageIndex;
			}
			else
			{
				o.GetComponent<Image>().sprite = m_otherPageIndex;
			}

			o.SetParent( m_pageIndexParent, false );
		}
	}

	/// <summary>
	/// バナーの表示
	/// </summary>
	private void BannerSet()
	{
		// Stops any slide and restarts the three-second wait, so a banner reached by a slide or by
		// an arrow gets the full wait.
		timecnt = 0;
		movecnt = 0;
		moveflg = false;

		Vector3 pos = m_bannerParent.GetComponent<RectTransform>().localPosition;
		// Child 0 shows the current banner at x = 0 and child 1 the following one, wrapping to
		// banner 0, which a slide brings into view.
		pos.x = 0;
		m_bannerParent.GetComponent<RectTransform>().localPosition = pos;

		//番目が登録されているデータの数を超えていたら
		if ( spriteCnt >= m_bannerSprite.Length )
		{
			//最初のバナーに戻す
			spriteCnt = 0;
		}
		m_bannerParent.GetChild( 0 ).transform.GetComponent<Image>().sprite = m_bannerSprite[ spriteCnt ];

		//次の番目がデータ数を超えていたら
		if ( ( spriteCnt + 1 ) >= m_bannerSprite.Length )
		{
			//1番のバナーを入れる
			m_bannerParent.GetChild( 1 ).transform.GetComponent<Image>().sprite = m_bannerSprite[ 0 ];
		}
		else
		{
			//次のスプライトを入れる
			m_bannerParent.GetChild( 1 ).transform.GetComponent<Image>().sprite = m_bannerSprite[ spriteCnt + 1 ];
		}
		//バナーインデックスのスプライトをページ数分
		for ( int i = 0; i < m_bannerSprite.Length; i ++ )
		{
			//今表示しているところと同じだったら
			if ( i == spriteCnt )
			{
				//インジケータのスプライトを選んだ先のスプライトに変える
				m_pageIndexParent.transform.GetChild( i ).GetComponent<Image>().sprite = m_selectPageIndex;
			}
			//違うインジケータのスプライトをその他用のスプライトに変える
			else
			{
				m_pageIndexParent.transform.GetChild( i ).GetComponent<Image>().sprite = m_otherPageIndex;
			}
		}
	}

	/// <summary>
	/// 右矢印押された時のスクロール
	/// </summary>
	public void RightScroll()
	{
		// Advances with wrap-around; with 3 banners index 2 goes to 0.
		spriteCnt ++;
		//データ数を超えていたら
		if ( spriteCnt >= m_bannerSprite.Length )
		{
			//最初のバナーに戻す
			spriteCnt = 0;
		}
		//バナーセット
		BannerSet();
	}

	/// <summary>
	/// 左矢印押された時のスクロール
	/// </summary>
	public void LeftScroll()
	{
		//移動しない場合は
		if ( moveflg == false )
		{
			// During a slide the index is left as is, so BannerSet snaps back to the banner that
			// was sliding out; otherwise it steps back, and index 0 with 3 banners wraps to 2.
			spriteCnt --;
		}

		//マイナスだったら
		if ( spriteCnt < 0 )
		{
			//データ数に戻す
			spriteCnt = m_bannerSprite.Length - 1;
		}
		//バナーセット
		BannerSet();
	}

	#region イベント関連
	/// <summary>
	/// 決定ボタンが押された時の処理
	/// </summary>
	public void DlgOpen()
	{
		//バナーを動かしている最中だったら処理しない
		if ( moveflg )
		{
			return;
		}
		//バナーダイアログマネージャに表示するデータと画像を渡す
		if( m_dlgMng != null )
		{
			// spriteCnt is the banner in child 0, since no slide is running at this point.
			m_dlgMng.SetData( m_bannerData[spriteCnt], m_bannerSprite[spriteCnt] );
		}
	}
	#endregion
}
