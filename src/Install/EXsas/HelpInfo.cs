using UnityEngine;
using UnityEngine.UI;

namespace HELP
{
	/// <summary>
	/// Each setter sets visibility and text together; leaving out the text argument clears it.
	/// </summary>
	public class HelpInfo : MonoBehaviour
	{
		[SerializeField]
		private Text i_CategoryText;		// カテゴリー用テキスト
		[SerializeField]
		private Text i_TitleText;			// タイトル用テキスト
		[SerializeField]
		private Text i_ContentText;			// コンテンツ用テキスト

		void Awake()
		{
    	}

		/// <summary>
		/// カテゴリーテキストセット
		/// </summary>
		/// <param name="Is">表示するか</param>
		/// <param name="text">表示するテキスト</param>
		public void SetIsCategory(bool Is, string text = "")
		{
			i_CategoryText.gameObject.SetActive(Is);
			i_CategoryText.text = text;
		}

		/// <summary>
		/// タイトルコンテンツをセット
		/// </summary>
		/// <param name="Is">表示するか</param>
		/// <param name="text">表示するテキスト</param>
		public void SetTitle(bool Is, string text = "")
		{
			i_TitleText.gameObject.SetActive(Is);
			i_TitleText.text = text;
		}

		/// <summary>
		/// 本文テキストセット
		/// </summary>
		/// <param name="Is">表示するか</param>
		/// <param name="text">表示するテキスト</param>
		public void SetContent(bool Is, string text = "")
		{
			i_ContentText.gameObject.SetActive(Is);
			i_ContentText.text = text;
		}
	}
}
