/*
 * Category button of the help menu: it holds one CategoryData, shows its name, and flips the
 * inherited IsPush value on each click, which HelpBtnMg observes to open or close the category.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HELP
{
	public class HelpCategoryBtn : BtnBase
	{
		private HelpData.CategoryData m_Data;			// カテゴリーデータ
		/// <summary>
		/// Set by HelpBtnMg after it creates this category's title buttons, so they are built only
		/// once.
		/// </summary>
		private bool m_IsTitleBtnCreated = false;		// タイトルボタン生成済みか

		#region public
		public HelpData.CategoryData Data
		{
			get { return m_Data; }
		}

		public bool IsTitleBtnCreated
		{
			get
			{
				return m_IsTitleBtnCreated;
			}
			set
			{
				m_IsTitleBtnCreated = value;
			}
		}

		/// <summary>
		/// データを設定する
		/// </summary>
		/// <param name="data">カテゴリーのデータ</param>
		public void SetData(HelpData.CategoryData data)
		{
			m_Data = data;
			m_iBtnText.text = data.category_name;
			m_iBtn.onClick.AddListener(OnClick);
		}
		#endregion

		#region Override
		protected override void OnClick()
		{
			m_IsPush.Value = !m_IsPush.Value;
		}
		#endregion
	}
}
