/*
 * Shows a unit's skill turn count as a single digit sprite from _Numbers. The display is hidden in
 * Start until SetActive(true) is called.
 */
namespace Battle.Script.UIs.SkillTurn
{
    using UnityEngine;

    public class UnitSkillTurn : MonoBehaviour
    {
        [SerializeField]
        Sprite[] _Numbers;
        [SerializeField]
        SpriteRenderer _SkillTurn;

        /// <summary>
        /// ターン数表示ゲームオブジェクト有効切替
        /// </summary>
        void Start()
        {
            SetActive(false);
        }

        /// <summary>
        /// ターン数の表示切替
        /// </summary>
        /// <param name="Is"></param>
        public void SetActive(bool Is)
        {
            _SkillTurn.gameObject.SetActive(Is);
        }

        /// <summary>
        /// スキルターンの設定
        /// </summary>
        /// <param name="no"></param>
        public void SetTurn(int no)
        {
            // Values above 9 leave the current sprite unchanged; _Numbers[i] must show digit i.
            if (no > 9)
            {
                return;
            }
            _SkillTurn.sprite = _Numbers[no];
        }
    }
}
