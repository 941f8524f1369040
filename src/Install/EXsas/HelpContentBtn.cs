/*
 * Title button of the help menu: it holds one TitleContentData entry, shows its title, and on each
 * click logs an event and then flips the inherited IsPush value that HelpBtnMg listens to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HELP
{
	public class HelpContentBtn : BtnBase
	{
		private HelpData.TitleContentData m_Data;

		#region public
		public HelpData.TitleContentData Data
		{
			get { return m_Data; }
		}

		/// <summary>
		/// データを設定する
		/// </summary>
		/// <param name="data"></param>
		public void SetData(HelpData.TitleContentData data)
		{
			m_Data = data;
			m_iBtnText.text = data.title_name;
			m_iBtn.onClick.AddListener(OnClick);
		}
		#endregion

		#region Override
		protected override void OnClick()
		{
			// Logged on every click, including clicks that turn the push state back to false.
			string evName = "HelpSelectContent";
			var param = new Dictionary<string, object>() {
				{ "CategoryId", Data.category_id },
				{ "Title", Data.title_name },
			};
			EventLog.Log(evName, param);
			m_IsPush.Value = !m_IsPush.Value;
		}
		#endregion
	}
}
