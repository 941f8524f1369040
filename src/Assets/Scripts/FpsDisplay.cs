using UnityEngine;
using UnityEngine.UI;

public class FpsDisplay : MonoBehaviour {

	public Text m_fpsText;


	// Update is called once per frame
	void Update () {
	}

	public void FPSOnBoard(){
		 // This uses only the last frame, so a 0.02 s frame shows 50.00.
		 float fps = 1.0f/Time.deltaTime;
		 m_fpsText.text = fps.ToString("f2");
		 
	}
}
