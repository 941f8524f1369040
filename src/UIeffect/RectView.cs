/*
 * Writes a button's position, offset by fixed constants, and its size into float properties of the
 * material on this object's Image. Start does this for the serialized button. SetRect later shows
 * or hides the image and points the same properties at another button.
 */
using UnityEngine;
using UnityEngine.UI;


public class RectView : MonoBehaviour {

	[SerializeField]
	private Button _Button;

	// Use this for initialization
	void Start() {
		Image image = GetComponent<Image> ();
		image.material.SetFloat ("_RectX", 960f + _Button.transform.position.x);
		image.material.SetFloat ("_RectY", 540f + _Button.transform.position.y);
		// A zero rect width falls back to the image's preferred size. Screen size is sent only in
		// the other branch and only from Start.
		if (_Button.image.rectTransform.rect.width == 0f) {
			image.material.SetFloat ("_Width", _Button.image.preferredWidth); 
			image.material.SetFloat ("_Height", _Button.image.preferredHeight); 
		} else {
			image.material.SetFloat ("_Width", _Button.image.rectTransform.rect.width); 
			image.material.SetFloat ("_Height", _Button.image.rectTransform.rect.height);
			image.material.SetFloat ("_ScreenW", Screen.width);
			image.material.SetFloat ("_ScreenH", Screen.height);
		}
	}

	public void SetRect(bool Is, Button target){
		Image image = GetComponent<Image> ();
		// When Is is false, the image is hidden and the material keeps its last values.
		image.enabled = Is;
		if (Is) {
			image.material.SetFloat ("_RectX", 960f + target.transform.position.x);
			image.material.SetFloat ("_RectY", 540f + target.transform.position.y);
			if (target.image.rectTransform.rect.width == 0f) {
				image.material.SetFloat ("_Width", target.image.preferredWidth);
				image.material.SetFloat ("_Height", target.image.preferredHeight);
			} else {
				image.material.SetFloat ("_Width", target.image.rectTransform.rect.width);
				image.material.SetFloat ("_Height", target.image.rectTransform.rect.height);
			}
		}
	}
}
