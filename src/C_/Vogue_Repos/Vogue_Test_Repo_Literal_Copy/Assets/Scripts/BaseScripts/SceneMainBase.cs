/*
 * Sets the ResourceManager enable flag when this scene object awakes.
 */
using UnityEngine;

/// <summary>
/// このシーンで必要な初期化処理があれば追加していく
/// </summary>
public class SceneMainBase : MonoBehaviour {

    public void Awake()
    {
        ResourceManager.isResourceManagerEnable = true;            
    }
}
