/*
 * Spawns a copy of a touch-effect template each time the primary mouse button or touch goes down.
 * It keeps their Animators in a first-in, first-out list and destroys the oldest one once its
 * animation nears its end, or when ten are alive.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainTouchEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject m_iTouchEffects;

    private const int MAX_COUNT = 10;
    List<Animator> m_Effects = new List<Animator>();

    private void Awake()
    {
        // ここでタッチされないようにしている。
        var images = m_iTouchEffects.GetComponentsInChildrenWithoutSelf<Image>();
        for (int i = 0; i < images.Length; ++i )
        {
            // Turning off raycast targeting on the template's Images keeps spawned effects from
            // swallowing taps meant for the UI beneath.
            images[i].raycastTarget = false;
        }
    }

    public void Update()
    {
        // 再生が終わったものを消す
        if(m_Effects.Count > 0)
        {
            // Only the oldest effect is checked, so at most one is removed per frame; 0.9 of layer
            // 0's normalized time counts as finished.
            if (m_Effects[0].GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                Destroy(m_Effects[0].gameObject);
                m_Effects.RemoveAt(0);
            }
        }


        if ( Input.GetMouseButtonDown(0) )
        {
            // 溜まっていたら消す
            if (m_Effects.Count == MAX_COUNT)
            {
                // At ten live effects the oldest is destroyed before the new one is added, so the
                // count never exceeds MAX_COUNT.
                Animator animComponent = m_Effects[0];
                Destroy(animComponent.gameObject);
                m_Effects.RemoveAt(0);
            }

            var mousePosition = Input.mousePosition();

            var iTouch = GameObject.Instantiate(m_iTouchEffects);
            // Shifts screen coordinates so the screen centre becomes the origin; if the width were
            // 1280 and the height 720, a tap at (640, 360) would land at (0, 0).
            iTouch.transform.position = mousePosition - new Vector3(DataManager.SCREEN_WIDTH / 2, DataManager.SCREEN_HEIGHT / 2, 0);
            iTouch.SetParent(gameObject, false);

            var iTouchAnimator = iTouch.GetComponent<Animator>();
            m_Effects.Add(iTouchAnimator);
        }
    }

}
