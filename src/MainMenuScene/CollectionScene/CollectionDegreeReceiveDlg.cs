/*
 * Shows a received degree's sprite and name through SetData, and is shown or hidden through
 * IsActive.
 */
using UnityEngine;
using UnityEngine.UI;


public class CollectionDegreeReceiveDlg : MonoBehaviour
{
	[SerializeField]
	private Image _DegreeImg;

	[SerializeField]
	private Text _DegreeText;

	public void SetData(Sprite degree, string name)
	{
		this._DegreeImg.sprite = degree;
		this._DegreeText.text = name;
	}

    public void IsActive(bool Is)
    {
        this.gameObject.SetActive(Is);
    }
}
