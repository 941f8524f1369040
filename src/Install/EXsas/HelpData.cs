/*
 * Holds the help categories and title pages fetched from ServerData. A coroutine requests the
 * categories, then the title pages, stores each result only when it has the expected array type,
 * and finally sets the state to LOADED.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HELP
{
	public class HelpData : SceneDataBase
	{
		public struct CategoryData
		{
			public ushort category_id;		// カテゴリーのID
			public string category_name;	// カテゴリー名
		}

		public struct TitleContentData
		{
			public ushort category_id;		// カテゴリーのID
			public ushort title_id;			// タイトルのID
			/// <summary>
			/// Zero-based; page 0 is the entry a title button is created from.
			/// </summary>
			public ushort page;				// ページ
			public string title_name;       // タイトル名
			public string title_content;	// 本文
		}

		#region プロパティ
		private CategoryData[] m_Categorys;
		private TitleContentData[] m_Contents;

		public CategoryData[] Categorys { get { return m_Categorys; } }
		public TitleContentData[] Contents { get { return m_Contents; } }
		#endregion
		void Awake()
		{
			if (!SceneManager.IsCreateInstance())
				StartCoroutine(LoadDataUpdate());
		}

		#region private

		#region 非同期処理
		public override IEnumerator LoadDataUpdate()
		{
			// The state becomes LOADED after both requests finish, whatever they returned.
			yield return DataLoading();
			SetState(STATE.LOADED);
		}

		private IEnumerator DataLoading()
		{
			IEnumerator async;

			// カテゴリー
			async = ServerData.GetHelpCategoryData();
			yield return async;
			// Kept only when the result is a CategoryData array; otherwise m_Categorys keeps its
			// previous value, null before any load.
			if (async.Current is CategoryData[])
				m_Categorys = (CategoryData[])async.Current;

			// タイトル
			async = ServerData.GetHelpContentData();
			yield return async;
			// Same type check for the title pages; a mismatch leaves m_Contents unchanged.
			if (async.Current is TitleContentData[])
				m_Contents = (TitleContentData[])async.Current;
		}

		#endregion 非同期処理
		#endregion private
	}
}
