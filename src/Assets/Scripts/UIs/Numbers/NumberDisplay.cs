/*
 * Draws a number as a row of digit images and reports when its animation is nearly done. Init must
 * run first to fetch the Animator that IsAnimEnd reads. Render maps each digit to a sprite in
 * m_iMultiple, and SetColor tints every image.
 */
using UnityEngine;
using UnityEngine.UI;
using Battle.Script.Units;
using Battle.Script.GameManager;

namespace Battle.Script.UIs.Numbers
{
	/// <summary>
	/// コスト表示QのView
	/// </summary>
	public class NumberDisplay : MonoBehaviour
	{
		[SerializeField]
		private Sprite[] m_iMultiple;
		[SerializeField]
		private Image[] m_iImgs;

		private Animator m_Anim;

		public void Init()
		{
			m_Anim = this.gameObject.GetComponent<Animator>();
		}
		/// <summary>
		/// アニメーションが終了したかどうか
		/// </summary>
		public bool IsAnimEnd
		{
			get
			{
                // Counts the current state on layer 0 as finished once it is 90% through.
                if (m_Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                {
                    return true;
                }
                return false;
			}
		}

        /// <summary>
        /// 表示の描画
        /// </summary>
        /// <param name="num"></param>
        public void Render( string num )
        {
            // 小数点を消す
            num = num.Replace(".", string.Empty);

            // Digits beyond the image count are dropped and spare images are hidden. For example,
            // "12.5" becomes "125", so with four images the first three show 1, 2 and 5 and the
            // fourth is disabled.
            int i = 0;
            for( ;i < num.Length;i++)
            {
                if( i >= m_iImgs.Length)
                {
                    break;   
                }
                m_iImgs[i].enabled = true;
                // Each character is parsed as a digit and used as the sprite index; any other
                // character, such as a minus sign, makes int.Parse throw.
                m_iImgs[i].sprite = m_iMultiple[int.Parse(num[i].ToString())];
            }

            for(;i < m_iImgs.Length;i++)
            {
                m_iImgs[i].enabled = false;
            }
        }

		public void SetColor( Color col )
		{
			for(int i=0;i<m_iImgs.Length;i++)
			{
				m_iImgs[i].color = col;
			}
		}
	}
}
