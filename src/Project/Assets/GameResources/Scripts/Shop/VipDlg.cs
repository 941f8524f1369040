/*
 * Shows the player's VIP level in the shop and pages through reward descriptions for each level.
 * SetData maps the user's money_total onto a fixed table of coin thresholds, then writes the
 * level, a progress text and a scaled progress bar. At Start, if the dialog object is set,
 * GetVipLevelDescription fetches the descriptions from the server and builds one slot per entry
 * under m_DescriptionSlotParent. The left and right buttons then slide that parent to the chosen
 * page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VipDlg : SceneDataBase
{
    public ShopMain m_shopMain;
    public GameObject m_vipDlg;

    public Sprite[] m_LvSprite;                      //黄色　Lv
    public Image m_VIPPlayerLv10;              //VIP Lv10の位
    public Image m_VIPPlayerLv01;              //VIP Lv01の位
    public Text m_VIPPlayerMoney;             //使用した萌えコイン
    public Image m_VIPLvNowBar;                  //各VIP Lvで必要な萌えコイン
    public Text m_VipLvText;				//自分のレベルの現在数

    public struct VipLevelDescriptionData
    {
        public uint   VipLevel;
        public string First;
        public string FirstBonus;
        public string Daily;
    }

    public struct VipLevelDescriptionDataList
    {
        public VipLevelDescriptionData[] VipLevelDescription;
    }

    public VipLevelDescriptionDataList m_VipLevelDescriptionDataList;
    public GameObject m_DescriptionSlotParent;
    public GameObject m_DescriptionSlot;
    /// <summary>
    /// Zero-based page of the description strip. The title shows it plus one, and both paging
    /// buttons keep it within 0 to VipLevelMax - 1.
    /// </summary>
    public int DescriptionIndex = 0;

    public Text m_VIPLvRewardTitle;

    //VIPLvレベル最高値
    public static int VipLevelMax = 15 ;

   
    // Use this for initialization
    void Start()
    {
        if( m_vipDlg != null)
           StartCoroutine(GetVipLevelDescription());
    }

    // Update is called once per frame
    void Update()
    {

    }

    // ダイアログを開く
    public void OpenVipDlg()
    {
        m_vipDlg.SetActive(true);
        SetData();
    }

    // 戻るボタンを押したとき
    public void ClickReturnBtn()
    {
        m_shopMain.CloseShopDataDlg();
    }

    // 左ボタンを押したとき
    public void ClickLeftBtn()
    {
        if (DescriptionIndex > 0)
        {
            DescriptionIndex--;
        }
        else
        {
            // Wraps from the first page to the last: with VipLevelMax 15, a left press at index 0
            // goes to 14.
            DescriptionIndex = VipLevelMax - 1;
        }
        m_VIPLvRewardTitle.text = "Lv." + (DescriptionIndex + 1) + "特典";

        Vector3 v;
        v = m_DescriptionSlotParent.transform.localPosition;
        // Each page is 1190 units wide, so page 3 puts the strip at x = -3570.
        v.x = (-1190 * DescriptionIndex);
        m_DescriptionSlotParent.transform.localPosition = v;
        return;
    }

    // 右ボタンを押したとき
    public void ClickRightBtn()
    {
        if (DescriptionIndex < VipLevelMax - 1)
        {
            DescriptionIndex++;
        }
        else
        {
            // Wraps back to the first page after the last.
            DescriptionIndex =  0;
        }
        m_VIPLvRewardTitle.text = "Lv." + (DescriptionIndex + 1) + "特典";

        Vector3 v;
        v = m_DescriptionSlotParent.transform.localPosition;
        v.x = (-1190 * DescriptionIndex);
        m_DescriptionSlotParent.transform.localPosition = v;
        return;
    }

    //VIPLv初期化
    public void VipInit()
    {
        SetData();
    }

    // データを設定
    public void SetData()
    {
        // Row i holds level i and the total coins needed to reach it, in ascending order, so the
        // row index equals the level. The table needs VipLevelMax + 1 rows because the loop and
        // the next-level lookup read up to that index.
        uint[ , ] m_VIPLv_Data = new uint[ , ] {
             {  0,    0},
             {  1,  100},
             {  2,  500},
             {  3, 1000},
             {  4, 2000},
             {  5, 3500},
             {  6, 7000},
             {  7,13000},
             {  8,20000},
             {  9,30000},
             { 10,50000},
             { 11,70000},
             { 12,100000},
             { 13,150000},
             { 14,300000},
             { 15,500000},
         };



        GlobalData.UserData data;
        data = GlobalData.GetUserData();
        if (data == null)
        {
            return;
        }

        uint BuyGems = data.money_total;
        uint VIPLv = 0;
        uint VipLvText = 0;
        // Because thresholds rise, the last matching row is the highest level reached. A
        // money_total of 2500 passes rows 0 to 4 and gives level 4.
        for (int i = 0; i <= VipLevelMax; i++)
        {
          if (BuyGems >= m_VIPLv_Data[i , 1])
          {
            VIPLv = m_VIPLv_Data[i, 0];
          }
        }

        // VipLevelの設定
        m_VipLvText.text = VIPLv.ToString("D2");
        string temp ;
        temp = BuyGems.ToString();
        // Totals above 999999 are shown as +999999.
        if (BuyGems > 999999)
        {
            temp = "+999999";
        }
        if (VIPLv >= VipLevelMax)
        {
            m_VIPPlayerMoney.text = "" + temp + "/MAXレベル";
        }
        else
        {
            // Shows progress toward the next threshold, for example 2500/3500 at level 4.
            m_VIPPlayerMoney.text = "" + temp + "/" + m_VIPLv_Data[VIPLv + 1 , 1] + "";
        }



        // VIPLvの現在位置
        Vector3 lvBarPos;
        float lvBarPosX;
        float barWidthMax;

        Vector3 lvBarScale;
        float curRate;
        if (VIPLv < VipLevelMax)
        {
            // Fraction of the way from this level's threshold to the next: (2500 - 2000) / (3500 -
            // 2000) = 0.33. At the top level the bar is full.
            curRate = (float)(BuyGems - m_VIPLv_Data[VIPLv, 1]) / (float)(m_VIPLv_Data[VIPLv + 1, 1] - m_VIPLv_Data[VIPLv, 1]);
        }
        else
        {
            curRate = 1.0f;
        }

        barWidthMax = m_VIPLvNowBar.GetComponent<RectTransform>().sizeDelta.x;

        lvBarPos = m_VIPLvNowBar.GetParent().transform.localPosition;
        // The bar is scaled to curRate in x, and its x moves by half the scaled width. Rate 0
        // gives parent x - 4 - 0.5 * width, and rate 1 gives parent x - 4.
        lvBarPosX = lvBarPos.x - 4.0f - 0.5f * barWidthMax + 0.5f * curRate * barWidthMax;
        lvBarPos = m_VIPLvNowBar.transform.localPosition;
        lvBarPos.x = lvBarPosX;

        lvBarScale.x = curRate;
        lvBarScale.y = 1.0f;
        lvBarScale.z = 1.0f;

        m_VIPLvNowBar.transform.localScale = lvBarScale;
        m_VIPLvNowBar.transform.localPosition = lvBarPos;

    }

    public IEnumerator GetVipLevelDescription()
    {

        var async = ServerData.GetVipLevelDescription();
        yield return async;

        //通信エラー確認
        if (ErrorDialogManager.IsReturn() == true)
        {
            // 通信エラー処理
            LoadStop();
            yield break;
        }

        if (async.Current is VipLevelDescriptionDataList)
        {
            m_VipLevelDescriptionDataList = (VipLevelDescriptionDataList)async.Current;
        }

        // On success, the old slots under the parent are destroyed before new ones are added, and
        // the view returns to page 1.
        for (int i = 0; i < m_DescriptionSlotParent.transform.childCount; i++)
        {
            Destroy(m_DescriptionSlotParent.GetChild(i));
        }

        DescriptionIndex = 0;
        m_VIPLvRewardTitle.text = "Lv." + (DescriptionIndex+1) + "特典";

        for ( int i = 0; i < m_VipLevelDescriptionDataList.VipLevelDescription.Length; i++)
        {
            // One slot per returned entry, in server order, with its First, FirstBonus and Daily
            // child texts filled from that entry.
            GameObject obj = Instantiate(m_DescriptionSlot);
            obj.FindGameObject("First").GetComponent<Text>().text = m_VipLevelDescriptionDataList.VipLevelDescription[i].First;
            obj.FindGameObject("FirstBonus").GetComponent<Text>().text = m_VipLevelDescriptionDataList.VipLevelDescription[i].FirstBonus;
            obj.FindGameObject("Daily").GetComponent<Text>().text = m_VipLevelDescriptionDataList.VipLevelDescription[i].Daily;
            obj.SetParent(m_DescriptionSlotParent, false);
        }
    }
}
