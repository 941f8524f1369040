/*
 * Fills one login-bonus card cell with its reward icon and count, and plays its stamp animation
 * through the attached Animator. SetData picks the sprite by the first nonzero of money, gold and
 * iron, falling back to the item's own icon, and marks days already stamped. SetCheck is a
 * coroutine that plays the stamp and ends once the animation has finished.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoginBonusIconMng : MonoBehaviour
{
	// アイテムアイコン
	public Image m_itemIcon;
	// チェックアイコン
	[SerializeField] GameObject m_checkIcon;
	// プラスアイコン
	public Image m_addIcon;
	// アイテムの数
	public DisplayNumbers2D m_itemNum;

    // アイコンスプライト
    public Sprite m_moneyIconSprite;
    public Sprite m_goldIconSprite;
    public Sprite m_ironIconSprite;

	Animator m_animator;

	// プロパティ
	// チェックアイコンプロパティ
	public GameObject CheckIcon
	{
		get{ return m_checkIcon; }
	}

	// アニメーター
	Animator Animator
	{
		get
		{
			// Looked up on first use, so SetData or SetCheck work even before anything else has
			// filled the field.
			if( m_animator == null )
			{
				m_animator = GetComponent<Animator>();
			}
			return m_animator;
		}
	}

	// データ更新
	public void SetData( ServerData.LoginItem item, bool isCheck )
	{
		// アイテムのアイコンの設定
		if ( item.money > 0 )
		{
            m_itemIcon.sprite = m_moneyIconSprite;
            m_itemNum.EnterNumbers( item.money );
		}
		else if ( item.gold > 0 )
		{
            m_itemIcon.sprite = m_goldIconSprite;
            m_itemNum.EnterNumbers( item.gold );
		}
        else if ( item.iron > 0 )
        {
            m_itemIcon.sprite = m_ironIconSprite;
            m_itemNum.EnterNumbers( item.iron );
        }
        else
		{
			m_itemIcon.sprite = GlobalData.GetItemIconSprite( item.item_id, true );
            m_itemNum.EnterNumbers( item.item_num );
        }

		// チェック有りならスタンプ済み表示
		if( isCheck == true )
		{
			Animator.SetTrigger("stampedTrg");
        }
		m_addIcon.gameObject.SetActive( false );
    }

    // ログインカードスタンプ演出
    public IEnumerator SetCheck()
    {
        // The trigger does not switch state at once, so the first loop waits for the Stamp state
        // before the second reads its normalizedTime.
        Animator.SetTrigger( "stampTrg" );

        // 判が表示されるまで待機
        while ( !Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "Stamp" ))
        {
            yield return null;
        }

        // 判のアニメーションが終了するまで待機
        while ( Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f )
        {
            yield return null;
        }
    }

    // プラスアイコンの表示非表示
	public void SetAddIcon( bool isok )
	{
        m_addIcon.gameObject.SetActive( isok ); 
   }
}
