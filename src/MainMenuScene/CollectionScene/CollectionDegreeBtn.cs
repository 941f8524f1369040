/*
 * A button for one selectable degree: Init sets its number, sprite and the window to close, and
 * pressing it stores that number locally, sends it to the server behind a wait dialog, then hides
 * the window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class CollectionDegreeBtn : MonoBehaviour
{


	[SerializeField]
	private Image _DegreeImg;

	[SerializeField]
	private Image _SelectImg;

	private GameObject _Window;

	private int m_MyNumber;

	public int MyNumber
	{
		get
		{
			return this.m_MyNumber;
		}
	}

	/// <summary>
	/// Must run before OnPush, since SendPlayer uses the stored number and window.
	/// </summary>
	public void Init(int num, Sprite degree, GameObject win)
	{
		this._DegreeImg.sprite = degree;
		this.m_MyNumber = num;
		this._Window = win;
	}

	public void Select(bool Is)
	{
		this._SelectImg.gameObject.SetActive(Is);
	}

	public void OnPush()
	{
		base.StartCoroutine(this.SendPlayer());
	}

	private IEnumerator SendPlayer()
	{
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		GlobalData.UpdateUserDegree((uint)this.m_MyNumber);
		yield return ServerData.SendPlayerDegree((uint)this.m_MyNumber);
		LoadWaitDlgManager.LoadEnd();
		this._Window.SetActive(false);
		yield break;
	}
}
