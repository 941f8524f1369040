/*
 * Makes a ScrollRect snap by whole pages across six grid cells, wrapping between the last and
 * first page. The current page is kept as prevPageIndex, from 0 down to -5, and the content's x
 * position is that index times the page width. SetIndex, ChangeLeftPage, ChangeRightPage and Init
 * move the content directly. OnEndDrag rounds the drag to a page and nudges one page on a short
 * swipe.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PageScrollRect : ScrollRect
{
    public float pageWidth;         //ページの横幅
    private int prevPageIndex;      //0以下の値。値が小さいほど右にページ送りされている
    private const int CONTENT_NUM = 6;  //コンテンツに入ってるコマンドの数

    public int GetPageIndex
    {
        get { return -prevPageIndex; }
    }

    protected override void Awake()
    {
        base.Awake();
        var gridLayout = content.GetComponent<GridLayoutGroup>();
        // A page is one grid cell plus horizontal spacing; 300-wide cells with 20 spacing give
        // 320.
        pageWidth = gridLayout.cellSize.x + gridLayout.spacing.x;
    }

    /// <summary>
    /// スクロールするページを指定する
    /// </summary>
    /// <param name="index"> 指定するページ indexは左から順に0,1,2.....</param>
    public void SetIndex(int index)
    {
        // Takes a non-negative page number and stores its negation, so page 3 puts the content at
        // -3 page widths.
        float posX = -index * pageWidth;
        content.anchoredPosition = new Vector2(posX, content.anchoredPosition.y);
        prevPageIndex = -index;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        StopMovement();
        // A content x of -2.4 page widths rounds to index -2; any result outside -5 to 0 falls
        // back to the previous page.
        int pageIndex = Mathf.RoundToInt(content.anchoredPosition.x / pageWidth);

        //通常はドラッグ操作で移動できるのだが、スクロールし過ぎた対策として左右のページまで移動したら
        //前回のページにページに飛ばす
        if (pageIndex >= 1 - CONTENT_NUM
            && pageIndex <= 0)
        {
        }
        else
        {
            pageIndex = prevPageIndex;
        }

        //前回と同じページならドラッグの方向を見てスクロール距離が足りない場合も多少スクロールするようにする。
        if (pageIndex == prevPageIndex)
        {
            //微妙にスワイプした程度で判定されないためのスワイプ量
            var swipeDoals = 5;

            // A release delta of at least 5 units moves one page even when rounding kept the same
            // page: positive delta turns -2 into -1, and passing either end wraps, so 0 plus 1
            // becomes -5.
            if (Mathf.Abs(eventData.delta.x) >= swipeDoals)
            {
                pageIndex += (int)Mathf.Sign(eventData.delta.x);

                //移動し過ぎた場合の矯正処理
                if (pageIndex > 0) pageIndex = -(CONTENT_NUM - 1);
                if (pageIndex < -(CONTENT_NUM - 1)) pageIndex = 0;
            }
        }

        float posX = pageIndex * pageWidth;
        content.anchoredPosition = new Vector2(posX, content.anchoredPosition.y);
        prevPageIndex = pageIndex;
    }


    public void ChangeLeftPage()
    {
        // From page 0 the index is set to -6 so SetIndex lands on page 5; otherwise it steps one
        // page lower, e.g. from -2 to page 1.
        if(prevPageIndex == 0)
        {
            prevPageIndex = -(CONTENT_NUM);
        }
        SetIndex(-(prevPageIndex + 1));
    }

    public void ChangeRightPage()
    {
        // From the last page the index is set to 1 so SetIndex lands on page 0; otherwise it steps
        // one page higher, e.g. from -2 to page 3.
        if (prevPageIndex <= 0 - CONTENT_NUM + 1)
        {
            prevPageIndex = 1;
        }
        SetIndex(-(prevPageIndex - 1));
    }

    public void Init()
    {
        //1ページ目に飛ばす
        prevPageIndex = 0;
        float posX = 0 * pageWidth;
        content.anchoredPosition = new Vector2(posX, content.anchoredPosition.y);
    }
}
