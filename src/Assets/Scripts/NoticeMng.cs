/*
 * Shows a scrolling ticker of server notices plus a detail panel that lists them. NoticeMng.Start
 * launches two endless coroutines. LoadNotice refetches the list every 10 seconds into the static
 * s_noticeDataList. AnimateNoticeField waits for that list, then repeatedly fills three Text
 * fields, pauses, and slides them left by one field width. NoticeDetailOpen toggles a panel of
 * NoticeDetailSlot rows built from the same list and reuses row objects between openings. Both the
 * ticker and the rows pick their sentence by Type and Rare, and notices matching no case become
 * empty text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class NoticeDetailSlot : MonoBehaviour
{

	// ================================================================ メンバ変数
	[SerializeField]
	private Text m_detail;

	[SerializeField]
	private Text m_date;

	// ================================================================ メンバ関数


	/// <summary>
	/// データセット
	/// </summary>
	/// <param name="data">データ</param>
	public NoticeDetailSlot SetData(NoticeMng.NoticeData data, Transform parent = null)
	{
		// Type 1, and Type 2 with Rare 5 or above, get a sentence and an M/d HH:mm:ss timestamp.
		// Any other notice clears both texts.
		if( data.Type == 1 )
		{
			m_detail.text = string.Format( "<color=#00FFAAFF>{0}</color>さんがガチャで<color=#FF0000FF>SSR</color>の<color=#FFAA00FF>{1}</color>をGET！",
                                           data.PlayerName, data.UnitName );
			m_date.text = data.Ins.ToString( "M/d HH:mm:ss" );
		}
		else if( data.Type == 2 && data.Rare == 5 )
		{
			m_detail.text = string.Format( "<color=#00FFAAFF>{0}</color>さんが<color=#FFAA00FF>{1}</color>を<color=#FF0000FF>SSR</color>に進化させました！",
                                           data.PlayerName, data.UnitName );
			m_date.text = data.Ins.ToString( "M/d HH:mm:ss" );
		}
		else if( data.Type == 2 && data.Rare > 5 )
		{
			m_detail.text = string.Format( "<color=#00FFAAFF>{0}</color>さんが<color=#FF0000FF>SSR</color>の<color=#FFAA00FF>{1}</color>を超進化させました！",
			                               data.PlayerName, data.UnitName );
			m_date.text = data.Ins.ToString( "M/d HH:mm:ss" );
		}
		else
		{
			m_detail.text = string.Empty;
			m_date.text = string.Empty;
		}

		// 親オブジェクトを指定しておく
		if( parent != null )
		{
			// The row is reparented only when a parent is given, so reused rows keep their place.
			transform.SetParent( parent, false );
		}

		// Returns itself so creation can chain Instantiate, GetComponent and SetData.
		return this;
	}

}

public class NoticeMng : MonoBehaviour
{
	// ================================================================ 定数
	private const int		NOTICE_TEXT_AMOUNT			= 3;
	/// <summary>
	/// Seconds between notice downloads.
	/// </summary>
	private const float		NOTICE_DOWNLOAD_TIMER		= 10.0f;
	/// <summary>
	/// Seconds the fields rest before each slide.
	/// </summary>
	private const float		NOTICE_SLIDE_DELAY			= 3.0f;

	// お知らせタイプごとのテキスト
	public const string		NOTICE_TEXT_TYPE_1			= "<color=#00FFAAFF>{0}</color>さんがガチャで<color=#FF0000FF>SSR</color>の<color=#FFAA00FF>{1}</color>をGET！";
	public const string		NOTICE_TEXT_TYPE_2_SSR		= "<color=#00FFAAFF>{0}</color>さんが<color=#FFAA00FF>{1}</color>を<color=#FF0000FF>SSR</color>に進化させました！";
	public const string		NOTICE_TEXT_TYPE_2_EVO		= "<color=#00FFAAFF>{0}</color>さんが<color=#FF0000FF>SSR</color>の<color=#FFAA00FF>{1}</color>を超進化させました！";


	// ================================================================ メンバ変数

	[SerializeField]
	private float			m_textScrollSpeed;

	[SerializeField]
	private GameObject		m_NoticeTextSlot		= null;

	[SerializeField]
	private GameObject		m_NoticeContent			= null;

	[SerializeField]
	private GameObject		m_NoticeDetail			= null;

	/// <summary>
	/// Static, so every NoticeMng instance shares the latest download. It stays null until the
	/// first successful load.
	/// </summary>
	private static List<NoticeData>		s_noticeDataList	= null;

	/// <summary>
	/// Ticker fields, created on demand by PopulateFields up to NOTICE_TEXT_AMOUNT.
	/// </summary>
	private List<Text>		m_noticeTextList;

	/****************************************
	 * お知らせ詳細
	 ****************************************/
	[Header( "Notice Panel" )]
	[SerializeField]
	private GameObject		m_NoticeDetailSlot		= null;

	[SerializeField]
	private Transform		m_NoticeDetailContent	= null;

	private bool			m_noticeDetailOpen		= false;

	private List<NoticeDetailSlot>	m_noticeDetailSlotList;

	/// <summary>
	/// realtimeSinceStartup at opening, used to log how long the panel stayed open.
	/// </summary>
	private float			m_noticeDetailOpenTime	= 0.0f;

	// ================================================================ プロパティ

	// ================================================================ パブリック関数

	/// <summary>
	/// 通知文のデータ
	/// </summary>
	public class NoticeData
	{
		// Typeによって表示するデータを変える
		public ushort		Type		= 0;
		public string 		PlayerName	= null;
		public string		UnitName	= null;
		public ushort		Rare		= 0;
		public DateTime		Ins;

	}
	// ================================================================ アクセス関数

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		// サーバーから取得する
		StartCoroutine( LoadNotice() );

		StartCoroutine( AnimateNoticeField() );
	}


	/// <summary>
	/// 通知リストをダウンロードする
	/// </summary>
	/// <returns>コルーチン用</returns>
	public IEnumerator LoadNotice()
	{
		while( true )
		{
			IEnumerator			async;

			async		= ServerData.LoadNotice();
			// A result that is not a List<NoticeData> keeps the previous list.
			yield return async;

			// データダウンロード終了
			if( async.Current is List<NoticeData> )
			{
				s_noticeDataList	= (List<NoticeData>)async.Current;
			}

			// 指定秒待機してから再ダウンロードする
			yield return new WaitForSeconds( NOTICE_DOWNLOAD_TIMER );
		}
	}


	private IEnumerator AnimateNoticeField()
	{

		// The layout components are turned off so they do not override the positions set by hand
		// below.
		m_NoticeContent.GetComponent<HorizontalLayoutGroup>().enabled = false;
		m_NoticeContent.GetComponent<ContentSizeFitter>().enabled = false;

		int			currentIndex	= 0;
		float		scrollTimer		= 0.0f;

		Vector3[]	startPos		= null;
		Vector3[]	endPos			= null;

		// お知らせデータが取得できるまで待機
		while( s_noticeDataList == null )
		{
			yield return null;
		}


		while( true )
		{

			// フィールド文字の再生成
			yield return PopulateFields( currentIndex );


			yield return new WaitForSeconds( NOTICE_SLIDE_DELAY );


			// Each field moves into the spot of the one before it, and the first moves left by its
			// own width. For example, widths 200, 300 and 250 give starts 0, 200, 500 and ends
			// -200, 0, 200.
			startPos		= new Vector3[ m_noticeTextList.Count ];
			endPos			= new Vector3[ m_noticeTextList.Count ];

			for( int i = 0; i < m_noticeTextList.Count; i++ )
			{
				if( i == 0 )
				{
					startPos[ i ]	= Vector3.zero;

					endPos[ i ]		= Vector3.left * m_noticeTextList[ i ].GetComponent<RectTransform>().sizeDelta.x;
				}
				else
				{
					startPos[ i ]	= startPos[ i - 1 ] + Vector3.right * m_noticeTextList[ i - 1 ].GetComponent<RectTransform>().sizeDelta.x;

					endPos[ i ]		= startPos[ i - 1 ];
				}
			}

			// 文字列スクロール
			scrollTimer = 0.0f;
			while( scrollTimer < 1.0f )
			{
				// Progress runs from 0 to 1 at m_textScrollSpeed per second and is clamped to 1,
				// so a speed of 0.5 makes a two-second slide.
				scrollTimer	+= m_textScrollSpeed * Time.deltaTime;

				if( scrollTimer > 1.0f )
				{
					scrollTimer	= 1.0f;
				}

				// 文字列をスクロールさせる
				for( int i = 0; i < m_noticeTextList.Count; i++ )
				{
					m_noticeTextList[ i ].GetComponent<RectTransform>().localPosition = Vector3.Lerp( startPos[ i ], endPos[ i ], scrollTimer );
				}

				yield return null;
			}

			// 現在参照しているデータの更新
			currentIndex++;
			// The offset cycles through 0, 1, 2, so the next refill starts one notice later. The
			// field that slid out is refilled and placed back at the right end.
			if( currentIndex == NOTICE_TEXT_AMOUNT )
			{
				currentIndex	= 0;
			}


		}	// end while( true )
	}


	private IEnumerator PopulateFields( int indexOffset )
	{
		// Fields are kept between cycles and created only on the first pass.
		if( m_noticeTextList == null )
		{
			m_noticeTextList			= new List<Text>();
		}

		// Notices are taken cyclically from the offset. For example, with 5 notices and offset 2
		// the fields show entries 2, 3 and 4; with fewer notices than fields, entries repeat.
		for( int i = 0; i < NOTICE_TEXT_AMOUNT; i++ )
		{
			Text		text;

			// Textの数が足りなければ新規生成する
			if( i == m_noticeTextList.Count )
			{
				text			= Instantiate( m_NoticeTextSlot ).GetComponent<Text>();
				text.transform.SetParent( m_NoticeContent.transform, false );
				m_noticeTextList.Add( text );
			}
			else
			{
				text			= m_noticeTextList[ i ];
			}

			// 文字列設定
			text.text			= GetNoticeText( s_noticeDataList[ ( i + indexOffset ) % s_noticeDataList.Count ] );

		}

		// リサイズをさせるため１フレーム待機
		yield return new WaitForEndOfFrame();

		// 位置を再設定
		Vector3	pos			= Vector3.zero;

		// Once the frame has sized each field, they are placed edge to edge from x = 0 and the
		// container is reset, undoing the previous slide.
		for( int i = 0; i < m_noticeTextList.Count; i++ )
		{
			if( i > 0 )
			{
				pos += Vector3.right * m_noticeTextList[ i - 1 ].GetComponent<RectTransform>().sizeDelta.x;
			}

			m_noticeTextList[ i ].GetComponent<RectTransform>().localPosition = pos;
		}

		m_NoticeContent.GetComponent<RectTransform>().localPosition	= Vector3.zero;
	}
	

	/// <summary>
	/// お知らせデータから文字列にセット
	/// </summary>
	/// <returns>文字列</returns>
	/// <param name="data">データ</param>
	private string GetNoticeText( NoticeData data )
	{
		if( data.Type == 1 )
		{
			// Appends a space, the HH:mm:ss time and a trailing space that keeps neighbouring
			// fields apart.
			return string.Format( NOTICE_TEXT_TYPE_1, data.PlayerName, data.UnitName ) + " " + data.Ins.ToString( "HH:mm:ss" ) + " ";
		}
		else if( data.Type == 2 && data.Rare == 5 )
		{
			return string.Format( NOTICE_TEXT_TYPE_2_SSR, data.PlayerName, data.UnitName ) + " " + data.Ins.ToString( "HH:mm:ss" ) + " ";
		}
		else if( data.Type == 2 && data.Rare > 5 )
		{
			return string.Format( NOTICE_TEXT_TYPE_2_EVO, data.PlayerName, data.UnitName ) + " " + data.Ins.ToString( "HH:mm:ss" ) + " ";
		}

		return string.Empty;
	}

	public void NoticeDetailOpen()
	{
		if( m_noticeDetailSlotList == null )
		{
			m_noticeDetailSlotList			= new List<NoticeDetailSlot>();
		}

		// A second call while the panel is open closes it instead, so the same button toggles it.
		if( m_noticeDetailOpen == true )
		{
			NoticeDetailClose();
			return;
		}

		m_noticeDetailOpenTime = Time.realtimeSinceStartup;
		EventLog.Log( "NoticeDetailOpen" );

		// Shows at most 50 rows. Existing rows are re-enabled and refilled, and extra ones are
		// created under m_NoticeDetailContent. Rows past the current count stay hidden from the
		// last close.
		for( int i = 0; s_noticeDataList != null && i < Mathf.Min( s_noticeDataList.Count, 50 ); i++ )
		{
			if( i < m_noticeDetailSlotList.Count )
			{
				m_noticeDetailSlotList[ i ].gameObject.SetActive( true );
				m_noticeDetailSlotList[ i ].SetData( s_noticeDataList[ i ] );
			}
			else
			{
				m_noticeDetailSlotList.Add(
					Instantiate( m_NoticeDetailSlot )
						.GetComponent<NoticeDetailSlot>()
							.SetData( s_noticeDataList[ i ], m_NoticeDetailContent ) );
				
			}
		}

		m_NoticeDetail.SetActive( true );
		m_noticeDetailOpen				= true;
	}

	public void NoticeDetailClose()
	{
		// OpenTime is the number of seconds since NoticeDetailOpen stored m_noticeDetailOpenTime.
		EventLog.Log( "NoticeDetailClose", new Dictionary<string, object>()
							{
								{ "OpenTime", Time.realtimeSinceStartup - m_noticeDetailOpenTime },
							} );

		// Rows are only deactivated, so they can be reused on the next open.
		for( int i = 0; i < m_noticeDetailSlotList.Count; i++ )
		{
			m_noticeDetailSlotList[ i ].gameObject.SetActive( false );
		}

		m_noticeDetailOpen				= false;
		m_NoticeDetail.SetActive( false );
	}

}
