/*
 * Builds the grid of unit icons for the collection picture book and tracks the pressed and
 * selected unit. SetData resets the scroll, clears old icons and creates one
 * CollectionListUnitIcon per run of equal card_id. It keeps the first entry of each run when
 * ascending and the last when descending. Icons report back through IconPress and IconSelect,
 * which store the unit. SelectReset and Init clear that state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CollectionUnitIconList : MonoBehaviour
{

    public CollectionData m_collectionData;
    public GameObject m_unitIcon;
    public GameObject m_iconParent;

    //選択しているアイコン
    public bool m_iconSelected;
    //押しているアイコン
    public bool m_iconPressed;
    public CollectionData.PictureBookUnit m_pressUnit;
    //ユニットマスターIDだけで表示差分情報が定量取得できないのであれば、PictureBookUnitを使用する
    public CollectionData.PictureBookUnit m_selectUnit;
    //追記 フィルター変更ボタン
    public Button m_filterBtn;
    //追記　フィルタオンオフリソース
    public Sprite m_filterOnNormalSprite;
    public Sprite m_filterOnHighLightSprite;
    public Sprite m_filterOffNormalSprite;
    public Sprite m_filterOffHighLightSprite;

    public RectTransform m_contentRect;
    
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Init()
    {
        m_iconSelected = false;
        m_iconPressed = false;

        for (int i = 0; i < m_iconParent.transform.childCount; i++)
        {
            Destroy(m_iconParent.GetChild(i));
        }
        m_pressUnit = null;
        m_selectUnit = null;
    }
    public void SetData(List<CollectionData.PictureBookUnit> unit, PictureBookUnitIcon.INFO_TYPE info_type, bool isAscendingOrder)
    {
        // Setting the content's y back to 0 scrolls the list to the top for each new data set.
        Vector2 position = m_contentRect.anchoredPosition;
        position.y = 0;
        m_contentRect.anchoredPosition = position;

        //古いアイコンを全て削除
        for (int i = 0; i < m_iconParent.transform.childCount; i++)
        {
            Destroy(m_iconParent.GetChild(i));
        }

        //昇順なら始めの奴だけ
        if (isAscendingOrder)
        {
            // Runs are found only between neighbouring entries, so the list must already be
            // grouped by card_id. Example: card_ids 5, 5, 7 in ascending order give icons for
            // entries 0 and 2.
            uint cardId = 0;
            for (int i = 0; i < unit.Count; i++)
            {
                if (cardId != unit[i].card_id)
                {
                    GameObject slot = Instantiate(m_unitIcon);
                    //アイコンの中でアイコンを生成・ユニットアイコンはアイコンそのものを生成していくっぽい
                    //スクリプト破棄の原因が子のOnDestroyになるので、子があるアイコン基本弄れない
                    //子表示差分は後から付けられるようにする
                    slot.GetComponent<CollectionListUnitIcon>().Init(this);
                    slot.GetComponent<CollectionListUnitIcon>().SetData(unit[i], info_type);
                    slot.SetParent(m_iconParent, false);
                    cardId = unit[i].card_id;
                }
            }
        }
        else
        {
            //降順なら終わりの奴だけ
            for (int i = 0; i < unit.Count; i++)
            {
                // An entry gets an icon when the next entry has a different card_id or when it is
                // the last entry. With 5, 5, 7 that is entries 1 and 2.
                if (
                    (i < unit.Count - 1 && unit[i].card_id != unit[i+1].card_id)
                    || (i == unit.Count - 1)
                    )
                {
                    GameObject slot = Instantiate(m_unitIcon);
                    slot.GetComponent<CollectionListUnitIcon>().Init(this);
                    slot.GetComponent<CollectionListUnitIcon>().SetData(unit[i], info_type);
                    slot.SetParent(m_iconParent, false);
                }
            }
        }
    }
    public void SelectReset()
    {
        m_selectUnit = null;
        m_iconSelected = false;
    }
    /// <summary>
    /// Stores the unit and always returns true.
    /// </summary>
    public bool IconSelect(CollectionData.PictureBookUnit unit)
    {
        m_selectUnit = unit;
        m_iconSelected = true;
        bool result = true;
        return result;
    }
    public void IconPress(CollectionData.PictureBookUnit unit)
    {
        m_iconPressed = true;
        m_pressUnit = unit;
        
    }
    public bool IsSelectedUnit(GlobalData.UnitData unit)
    {
        return false;
    }

    //追記　フィルターオンオフのスプライト変更
    public void ChangeFilterBtnSprite(bool on)
    {
        // A new SpriteState starts with no sprites, so only highlighted and pressed are set, both
        // to the same highlight sprite. The image's own sprite supplies the normal look.
        SpriteState WhenFilterOffSpriteState = new SpriteState();
        SpriteState WhenFilterOnSpriteState = new SpriteState();
        if(on == true)
        {
            WhenFilterOnSpriteState.highlightedSprite = m_filterOnHighLightSprite;
            WhenFilterOnSpriteState.pressedSprite = m_filterOnHighLightSprite;
            m_filterBtn.GetComponent<Image>().sprite = m_filterOnNormalSprite;
            m_filterBtn.spriteState = WhenFilterOnSpriteState;
        }
        else
        {
            WhenFilterOffSpriteState.highlightedSprite = m_filterOffHighLightSprite;
            WhenFilterOffSpriteState.pressedSprite = m_filterOffHighLightSprite;
            m_filterBtn.GetComponent<Image>().sprite = m_filterOffNormalSprite;
            m_filterBtn.spriteState = WhenFilterOffSpriteState;
        }
    }
}
