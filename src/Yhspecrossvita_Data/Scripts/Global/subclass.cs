using UnityEngine;
using System.Collections;

public class subclass : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
		// Frees assets no longer referenced when this object starts.
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(5);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
