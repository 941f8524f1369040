/*
 * While enabled, this raises the main camera's depth to 60, then restores the saved depth when
 * disabled.
 */
using UnityEngine;

public class ColllectionAlbumCamCnt : MonoBehaviour {

	public Camera m_MainCamera;
	private float m_CameraDepth;

	void OnEnable(){
		m_CameraDepth = m_MainCamera.depth;
		m_MainCamera.depth = 60;
	}

	void OnDisable(){
		m_MainCamera.depth = m_CameraDepth;
	}
}
