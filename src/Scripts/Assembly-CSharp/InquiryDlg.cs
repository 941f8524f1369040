/*
 * Dialog for choosing an inquiry category. Its toggles call SetSelInquiryKind with an int that is
 * cast to InquiryKind, and Update enables the send button while any toggle in the group is on.
 * Sending logs a SendInquiry event with the kind's name and then opens the mailer. Init clears the
 * toggles and the kind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InquiryDlg : MonoBehaviour
{
	public enum InquiryKind
	{
		NONE,
		PROGRESS_OF_GAME,
		ACCOUTING,
		DATA_TAKEOVER,
		EVENT_CAMPAIGN,
		OTHER
	}

	public Button m_InquiryBtn;

	public ToggleGroup m_toggleGroup;

	public InquiryDlg.InquiryKind m_selInquiryKind;

	public MailManager m_mailManager;

	public InheritingDlgMng m_inheritingDlgMng;

	public void SetSelInquiryKind(int set)
	{
		// The cast is unchecked, and ints map in declaration order, 0 = NONE through 5 = OTHER.
		this.m_selInquiryKind = (InquiryDlg.InquiryKind)set;
	}

	public void ClickInquiryBtn()
	{
		// NONE means nothing was chosen, so the click is ignored.
		if (this.m_selInquiryKind != InquiryDlg.InquiryKind.NONE)
		{
			string name = "SendInquiry";
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("Kind", this.m_selInquiryKind.ToString());
			EventLog.Log(name, dictionary);
			this.m_mailManager.OpenInquiryMailer(this.m_selInquiryKind);
		}
	}

	public void Init()
	{
		this.m_toggleGroup.SetAllTogglesOff();
		this.m_InquiryBtn.enabled = false;
		this.m_selInquiryKind = InquiryDlg.InquiryKind.NONE;
		if (this.m_inheritingDlgMng != null)
		{
			this.m_inheritingDlgMng.Init();
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.m_InquiryBtn.enabled = this.m_toggleGroup.AnyTogglesOn();
	}
}
