/*
 * Records a click on any TuatrialButton in a static flag, which IsClick reports once and then
 * clears.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TuatrialButton : MonoBehaviour, IPointerClickHandler {

    /// <summary>
    /// Static, so it is shared by every instance: a click on one button is reported by IsClick on
    /// any of them.
    /// </summary>
    static bool m_IsTouch = false;      // タッチしたか

    /// <summary>
    /// タッチされたかを返し、タッチ状態をリセットする
    /// </summary>
    public bool IsClick() {
        if (m_IsTouch) {
            m_IsTouch = false;
            return true;
        }
        return false;
    }

    //--------------------

    /// <summary>
    /// クリック時にタッチ状態を記録する
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        m_IsTouch = true;
    }
}
