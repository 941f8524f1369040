/*
 * Shows the player's versus record: the home unit's standing image and one record row built from
 * server data. Start runs Init, which shows the loading overlay, clears old rows and starts
 * GetInterpersonalRecord. That coroutine fetches the versus data, maps the win points to an emblem
 * tier and passes an InterpersonalRecord to SetData. SetData instantiates the row prefab, fills
 * its named image and text children, and parents the row under the container. The two buttons hide
 * this panel, and one of them also shows the military history panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HomeCompetitionRecord : BaseMain
{
    public HomeData m_HomeData;

    /// <summary>陸戦履歴</summary>
    public GameObject m_MilitaryHistory;

    [SerializeField]
    public StandCharacter m_standCharMng = null;

    ///EMBLEM  詳細データ
    public List<string> EM_EMBLEM_LIST = new List<string>
        {
            "null",// 0
            "新兵",// 1
            "二等兵",// 2
            "一等兵",// 3
            "上等兵",// 4
            "伍長",// 5
            "軍曹",// 6
            "曹長",// 7
            "少尉",// 8
            "中尉",// 9
            "大尉",// 10
            "少佐",// 11
            "中佐",// 12
            "大佐",// 13
            "少将",// 14
            "中将",// 15
            "大将"// 16
        };

    /// <summary>
    /// Row prefab: SetData looks up children named EmblemIcon, Emblem, Rank, WinPoint, WinRate and
    /// WinConsecutive, so each of them must exist.
    /// </summary>
    public GameObject m_InterpersonalRecord;

    /// <summary>
    /// Container that receives each new row and that ClearRecordData empties.
    /// </summary>
    public GameObject m_InterpersonalRecordParent;

    // Use this for initialization
    void Start()
    {
        Init();
        OpenCompetitionRecordMenu();
    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        // Coroutines cannot start on an inactive object, so loading, clearing and fetching happen
        // only while the panel is active in the hierarchy. The loading overlay started above is
        // left for GetInterpersonalRecord to end.
        if (gameObject.activeInHierarchy)
        {
            // フォルダからキャラクター画像を取得
            GlobalData.UserData userData = GlobalData.GetUserData();

			GlobalData.UnitData homeUnit = GlobalData.GetUserHomeUnit();

			// Without a home unit, no standing image is loaded.
			if(homeUnit != null)
			{
			    StartCoroutine(m_standCharMng.StartLoadData(homeUnit.stand_img, 0, GlobalData.GetCostumeStandImageName(homeUnit.equip_pcostume_id)));
			}

            // データの消去
            ClearRecordData();

            // 対戦数
            StartCoroutine(GetInterpersonalRecord());
        }
    }

    // 対戦データの取得
    public System.Collections.IEnumerator GetInterpersonalRecord()
    {
        GlobalData.UserData UserData = GlobalData.GetUserData();
        InterpersonalRecord InterpersonalRecordData = new InterpersonalRecord();

		// プレイヤーのライバルデータを獲得
		IEnumerator vs_iterator = ServerData.GetVsData();
        // Runs the server request to completion and leaves its result in Current.
        yield return vs_iterator;

        // After an error dialog, stop without building a row.
        if (ErrorDialogManager.IsReturn()) yield break;

        // Only a VsData result builds a row and reaches LoadEnd.
        if (vs_iterator.Current is ServerData.VsData)
        {
            ServerData.VsData vsData = (ServerData.VsData)vs_iterator.Current;

            int nEmblem = 0;
                
            // Win points map to tiers 1 to 16 by ascending upper bounds: 4200 points falls below
            // 5000 and gives tier 7. Index 0 of EM_EMBLEM_LIST is never chosen.
            if (vsData.vs_point < 500)
            {
                nEmblem = 1;
            }
            else if (vsData.vs_point < 1000)
            {
                nEmblem = 2;
            }
            else if (vsData.vs_point < 1500)
            {
                nEmblem = 3;
            }
            else if (vsData.vs_point < 2000)
            {
                nEmblem = 4;
            }
            else if (vsData.vs_point < 3000)
            {
                nEmblem = 5;
            }
            else if (vsData.vs_point < 4000)
            {
                nEmblem = 6;
            }
            else if (vsData.vs_point < 5000)
            {
                nEmblem = 7;
            }
            else if (vsData.vs_point < 6500)
            {
                nEmblem = 8;
            }
            else if (vsData.vs_point < 8000)
            {
                nEmblem = 9;
            }
            else if (vsData.vs_point < 10000)
            {
                nEmblem = 10;
            }
            else if (vsData.vs_point < 12000)
            {
                nEmblem = 11;
            }
            else if (vsData.vs_point < 14000)
            {
                nEmblem = 12;
            }
            else if (vsData.vs_point < 16500)
            {
                nEmblem = 13;
            }
            else if (vsData.vs_point < 19000)
            {
                nEmblem = 14;
            }
            else if (vsData.vs_point < 22000)
            {
                nEmblem = 15;
            }
            else
            {
                nEmblem = 16;
            }

            // The same tier number selects both the emblem sprite and the name in EM_EMBLEM_LIST.
            InterpersonalRecordData.EmblemIcon = m_HomeData.GetEmblemSprite((uint)nEmblem);                                                     // エンブレムアイコン
            InterpersonalRecordData.Emblem = EM_EMBLEM_LIST[nEmblem];                                     // エンブレム
            InterpersonalRecordData.Rank = vsData.vs_lanking;                                                       // 順位
            InterpersonalRecordData.WinPoint = vsData.vs_point;                                                      // 勝利ポイント
            // Battles fought are counted as wins plus losses.
            InterpersonalRecordData.AttackCount = vsData.win_count + vsData.lose_count;   // 対戦数
            InterpersonalRecordData.WinCount = vsData.win_count;                           // 勝利数
            InterpersonalRecordData.WinConsecutive = vsData.winning_count;      // 連勝数
            // SetData rounds the win rate to the nearest percent: 7 wins of 9 is 77.8, plus 0.5,
            // truncated to 78. Zero battles shows 0% without dividing, and rank 0 shows the
            // out-of-ranking text instead of a place.
            SetData(InterpersonalRecordData);
            
            LoadWaitDlgManager.LoadEnd();
        }

    }
    /// <summary>
    /// 対戦記録データ追加
    /// </summary>
    /// <param name="RecordData"></param>
    public void SetData(InterpersonalRecord RecordData)
    {
        // プレハブからインスタンス生成
        GameObject DuplicateCompetitionRecord = (GameObject)Instantiate(m_InterpersonalRecord);

        // エンブレムの画像
        DuplicateCompetitionRecord.FindGameObject("EmblemIcon").GetComponent<Image>().sprite = RecordData.EmblemIcon;

        // エンブレムの名前
        DuplicateCompetitionRecord.FindGameObject("Emblem").GetComponent<Text>().text = (string)RecordData.Emblem;

        // 陸戦順位
        if (RecordData.Rank > 0)
            DuplicateCompetitionRecord.FindGameObject("Rank").GetComponent<Text>().text = RecordData.Rank.ToString() + "位";
        else
            DuplicateCompetitionRecord.FindGameObject("Rank").GetComponent<Text>().text = "ランク外";

        // 勝利ポイント
        DuplicateCompetitionRecord.FindGameObject("WinPoint").GetComponent<Text>().text = RecordData.WinPoint.ToString() + "pt";

        // アタック数と勝数表示
        if (RecordData.AttackCount != 0)
            DuplicateCompetitionRecord.FindGameObject("WinRate").GetComponent<Text>().text = RecordData.AttackCount.ToString() + "戦 " + RecordData.WinCount.ToString() + "勝 " + "(" + (int)((((float)RecordData.WinCount / (float)RecordData.AttackCount) * 100) + 0.5f) + "%)";
        else
            DuplicateCompetitionRecord.FindGameObject("WinRate").GetComponent<Text>().text = RecordData.AttackCount.ToString() + "戦 " + RecordData.WinCount.ToString() + "勝 " + "(0%)";

        // 連勝の表示
        DuplicateCompetitionRecord.FindGameObject("WinConsecutive").GetComponent<Text>().text = RecordData.WinConsecutive.ToString() + "連勝中";

        // ビューに追加
        DuplicateCompetitionRecord.SetParent(m_InterpersonalRecordParent, false);
    }

    /// <summary>
    /// 対戦記録のデータ消去
    /// </summary>
    public void ClearRecordData()
    {
        // Destroy takes effect after the frame, so childCount stays fixed during this loop and
        // each existing row is removed.
        for (int i = 0; i < m_InterpersonalRecordParent.transform.childCount; i++)
        {
            Destroy(m_InterpersonalRecordParent.GetChild(i));
        }
    }

    /// <summary>
    /// メニュー表示
    /// </summary>
    public void OpenCompetitionRecordMenu()
    {

    }

    /// <summary>
    /// メニュー消去
    /// </summary>
    public void CloseCompetitionRecordMenu()
    {

    }

    /// <summary>
    /// 陸戦履歴へ遷移ボタン
    /// </summary>
    public void MilitaryHistoryBtnClick()
    {
        // 対戦履歴を閉じる
        gameObject.SetActive(false);

        // 陸戦履歴を出す
        m_MilitaryHistory.SetActive(true);
    }

    /// <summary>
    /// 閉じるボタンクリック
    /// </summary>
    public void HomeCompetitionCloseBtnClick()
    {
        // Hides this panel without opening another.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Carries one row's values from GetInterpersonalRecord to SetData.
    /// </summary>
    public class InterpersonalRecord
    {
        public Sprite EmblemIcon;
        public string Emblem;
        public uint Rank;
        public uint WinPoint;
        public uint AttackCount;
        public uint WinCount;
        public uint WinConsecutive;
    }
}
