/*
 * Builds and drives a two-level help menu: one toggle button per category, under which title
 * buttons are created on first open, and a pager that shows the pages of the chosen title in the
 * HelpInfo panel. Initialization must run first with loaded HelpData; it clears the button parent
 * and builds the category buttons. Presses reach this class through UniRx subscriptions on each
 * button's IsPush stream. The selected category, selected title and current page live in fields
 * shared by all handlers, and pages are zero-based internally but shown one-based with two digits.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace HELP
{
	/// <summary>
	/// HelpボタンMG
	/// </summary>
	public class HelpBtnMg : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private GameObject i_BtnParent;			// ボタン親

		[SerializeField]
		private HelpInfo i_HelpInfo;				// Helpコンテンツ

		[SerializeField]
		private Text m_nowPageNo;

		[SerializeField]
		private Text m_maxPageNo;
		#endregion
		private List<HelpCategoryBtn> m_CategoryList;	// カテゴリーボタンリスト
		private List<HelpContentBtn> m_ContentList;		// コンテンツボタンリスト
		private HelpData m_HelpData;					// Helpデータ

		private HelpCategoryBtn m_SelCategoryBtn;
		private HelpContentBtn m_SelContentBtn;

		/// <summary>
		/// Zero-based page of the selected title; the display shows m_pageNo + 1.
		/// </summary>
		private ushort m_pageNo;

		public void Initialization(HelpData helpData)
		{
			m_HelpData = helpData;
			// Removes buttons left from an earlier call before the lists are recreated.
			i_BtnParent.DestroyChildObject();
			m_CategoryList = new List<HelpCategoryBtn>();
			m_ContentList = new List<HelpContentBtn>();
			InitCreateHelpCategoryBtn();
		}

		#region カテゴリー

		private void InitCreateHelpCategoryBtn()
		{
			for (int i = 0; i < m_HelpData.Categorys.Length; i++)
			{
				HelpCategoryBtn categorybtn = HelpBtnFactory.CreateHelpCategoryBtn(m_HelpData.Categorys[i]);
				m_CategoryList.Add(categorybtn);
				Category_SetEvent(categorybtn);
				categorybtn.gameObject.SetParent(i_BtnParent, true);
			}
		}

		/// <summary>
		/// カテゴリーイベント設定
		/// </summary>
		/// <param name="categorybtn">The categorybtn.</param>
		public void Category_SetEvent(HelpCategoryBtn categorybtn)
		{
			// A true value opens the category and false closes it, so each toggle of the category
			// button alternates between the two handlers.
			categorybtn.IsPush.Subscribe(Is =>
			{
				if (Is)
					On_Category(categorybtn);
				else
					Off_Category(categorybtn);
			});
		}

		/// <summary>
		/// カテゴリーON時の処理
		/// </summary>
		/// <param name="categorybtn">The categorybtn.</param>
		private void On_Category(HelpCategoryBtn categorybtn)
		{
			// Clears the highlight only when the previously selected category has this same id; a
			// different open category keeps its highlight and its titles.
			if (m_SelCategoryBtn != null)
				if (m_SelCategoryBtn.Data.category_id == categorybtn.Data.category_id)
					m_SelCategoryBtn.IsSelect(false);

			// Title buttons are created once per category; later opens only reactivate the entries
			// of m_ContentList with this category id.
			if (categorybtn.IsTitleBtnCreated == true)
			{
				for (int titleCnt = 0; titleCnt < m_ContentList.Count; titleCnt++)
					if (categorybtn.Data.category_id == m_ContentList[titleCnt].Data.category_id)
						m_ContentList[titleCnt].IsActive(true);
			}
			else
			{
				// Only page-0 entries get a button. The array is walked backwards and each new
				// button is placed right after the category button, so entries A, B, C are
				// inserted as C, then B above C, then A above B, ending in array order A, B, C.
				for (int titleCnt = m_HelpData.Contents.Length - 1; titleCnt >= 0; titleCnt--)
					if ((categorybtn.Data.category_id == m_HelpData.Contents[titleCnt].category_id) && (m_HelpData.Contents[titleCnt].page == 0))
					{
						HelpContentBtn contentBtn = HelpBtnFactory.CreateHelpContentBtn(m_HelpData.Contents[titleCnt]);
						m_ContentList.Add(contentBtn);
						contentBtn.gameObject.SetParent(i_BtnParent, true);
						TitleConent_SetEvent(contentBtn);
						int sibIndex = ((Component)categorybtn).gameObject.transform.GetSiblingIndex();
						contentBtn.gameObject.transform.SetSiblingIndex(sibIndex + 1);
					}
				categorybtn.IsTitleBtnCreated = true;
			}
			categorybtn.IsSelect(true);
			m_SelCategoryBtn = categorybtn;
		}

		/// <summary>
		/// カテゴリーOFF時の処理
		/// </summary>
		/// <param name="categorybtn">The categorybtn.</param>
		private void Off_Category(HelpCategoryBtn categorybtn)
		{
			for (int titleCnt = 0; titleCnt < m_ContentList.Count; titleCnt++)
				if (categorybtn.Data.category_id == m_ContentList[titleCnt].Data.category_id)
				{
					m_ContentList[titleCnt].IsActive(false);
					// Hidden title buttons also have their push state reset; the title
					// subscription ignores false values, so this does not open a page.
					m_ContentList[titleCnt].SetIsPush(false);
				}
			categorybtn.IsSelect(false);
		}
		#endregion

		#region コンテンツ

		/// <summary>
		/// コンテンツイベント設定
		/// </summary>
		/// <param name="contentBtn">The content BTN.</param>
		public void TitleConent_SetEvent(HelpContentBtn contentBtn)
		{
			// Only true pushes are handled; a push state turning false triggers nothing.
			contentBtn.IsPush.Where(Is => true == Is).Subscribe(
				Is => { Push_TitleCotent(contentBtn); }
				);
		}

		/// <summary>
		/// コンテンツボタンが押されたときの処理
		/// </summary>
		/// <param name="contentBtn">The content BTN.</param>
		private void Push_TitleCotent(HelpContentBtn contentBtn)
		{
			// The previously chosen title is unhighlighted and reset before the new one is shown.
			if (m_SelContentBtn != null)
			{
				m_SelContentBtn.IsSelect(false);
				m_SelContentBtn.SetIsPush(false);
			}

			// The button holds the page-0 entry, so its own title and text are shown as the first
			// page.
			i_HelpInfo.SetTitle(true, contentBtn.Data.title_name);
			i_HelpInfo.SetContent(true, contentBtn.Data.title_content);
			contentBtn.IsSelect(true);
			m_pageNo = 0;
			SetPageNo();

			// Finds the highest page among entries with this category and title; pages 0, 1 and 2
			// give maxPage 2, displayed as "03".
			ushort maxPage = 0;
			for (int i = 0; i < m_HelpData.Contents.Length; i++)
			{
				// 条件満たしていて、ページ数が大きいものを入れる。
				if ((m_HelpData.Contents[i].category_id == contentBtn.Data.category_id) && 
					(m_HelpData.Contents[i].title_id == contentBtn.Data.title_id) && (maxPage < m_HelpData.Contents[i].page))
					maxPage = m_HelpData.Contents[i].page;
			}
			m_maxPageNo.text = (maxPage + 1).ToString("D2");

			m_SelContentBtn = contentBtn;
			// 押されたタイトルのカテゴリーを調べて表示を変更
			for (int catCnt = 0; catCnt < m_CategoryList.Count; catCnt++)
			{
				// If several categories share the id, the last match sets the category label.
				if (contentBtn.Data.category_id == m_CategoryList[catCnt].Data.category_id)
					i_HelpInfo.SetIsCategory(true, m_CategoryList[catCnt].Data.category_name);
			}
		}

		public void ClickNextPageBtn()
		{
			ushort nextpageNo = (ushort)(m_pageNo + 1);
			ChangePage(nextpageNo);
		}

		public void ClickPrevPageBtn()
		{
			// Stops at the first page; subtracting from 0 would wrap the ushort to 65535.
			if (m_pageNo == 0)
				return;

			ushort nextpageNo = (ushort)(m_pageNo - 1);
			ChangePage(nextpageNo);
		}

		private void ChangePage(ushort next_page_no)
		{
			// Does nothing until a title has been chosen.
			if (m_SelContentBtn == null)
				return;
			ushort category_id = m_SelContentBtn.Data.category_id;
			ushort title_id = m_SelContentBtn.Data.title_id;

			// Looks for the entry with the requested page of the selected title; if none exists,
			// as when Next is pressed on the last page, the page number and the display stay
			// unchanged.
			for (int i = 0; i < m_HelpData.Contents.Length; i++)
			{
				if
				(
					(m_HelpData.Contents[i].category_id == category_id) &&
					(m_HelpData.Contents[i].title_id == title_id) &&
					(m_HelpData.Contents[i].page == next_page_no)
				)
				{
					i_HelpInfo.SetTitle(true, m_HelpData.Contents[i].title_name);
					i_HelpInfo.SetContent(true, m_HelpData.Contents[i].title_content);
					m_pageNo = next_page_no;
					SetPageNo();
					break;
				}
			}
		}

		private void SetPageNo()
		{
			// Formats one-based with at least two digits, so page 0 shows as "01".
			m_nowPageNo.text = (m_pageNo + 1).ToString("D2");
		}
		#endregion
	}
}
