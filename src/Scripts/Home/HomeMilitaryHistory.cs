/*
 * Runs the player profile panel. OpenMilitaryHistoryMenu fills name, ID, level, experience
 * progress, currencies, comment and degree image from local user data. Name and comment edits open
 * the touch keyboard and set flags that Update polls. Once input is done, the text is trimmed by
 * MidB, censored and sent to the server. A degree window reports back through DegreeUpdate, and
 * the buttons switch to the versus record panel, open the unit list or copy the ID.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HomeMilitaryHistory : BaseMain
{
    public HomeData m_HomeData = null;

    public GameObject m_unitSelectMng;

    public UnitIconGroup m_unitIconGroup;

    /// <summary>対戦履歴</summary>
    public GameObject m_CompetitionRecord;

    /// <summary>ユーザ名</summary>
    public Text m_userName;

    /// <summary>ユーザID</summary>
    public Text m_userId;

    /// <summary>ユーザレベル</summary>
    public Text m_userLevel;

    /// <summary>ユーザ経験値</summary>
    public Text m_userExp;

    /// <summary>ユーザ次LVまでの必要経験値</summary>
    public Text m_userExpToNextLevel;

    /// <summary>ユーザの萌えコイン</summary>
    public Text m_userMoney;

    /// <summary>ユーザのオイル</summary>
    public Text m_userOil;

    /// <summary>ユーザのゴールド</summary>
    public Text m_userGold;

    /// <summary>ユーザーの一言データ</summary>
    public string m_userAWord_db;

    /// <summary>ユーザーの一言</summary>
    public Text m_userAWord;

    /// <summary>ユーザーの階級画像</summary>
    public Image m_userDegree;

    /// <summary>ユーザ経験値ゲージ画像</summary>
    public Image m_userExpGaugeImage;

    private TouchScreenKeyboard keyboard = null;
    /// <summary>
    /// isOpenKeyBoard gates the polling in Update, and isRenameKeyBoard decides whether finished
    /// input becomes the name or the comment.
    /// </summary>
    private bool isOpenKeyBoard = false;
    private bool isRenameKeyBoard = false;

    [SerializeField]
    public StandCharacter m_standCharMng = null;

    [SerializeField]
    private HomeDegreeWindow m_DegreeWindow = null;

    // Update is called once per frame
    void Update()
    {
        if (isOpenKeyBoard && keyboard != null && keyboard.done)
        {
            isOpenKeyBoard = false;

            // Trims the input to 64 width units, counting full-width characters as two, before
            // censoring.
            keyboard.text = MidB(keyboard.text, 1, 64);
            if (isRenameKeyBoard)
            {
                m_userName.text = NgWord.CensorString(keyboard.text);
                StartCoroutine(SendUserName(m_userName.text));
            }
            else
            {
                m_userAWord_db = NgWord.CensorString(keyboard.text);


                // The censored comment is rejected with a message when NgWord reports characters
                // it does not accept, and only valid text is shown and sent.
                if (false == NgWord.IsValidText(m_userAWord_db))
                {
                    StartCoroutine(MessageDlg.ViewMessage("絵文字、特殊文字は使用できません。", null));
                }
                else
                {
                    m_userAWord.text = m_userAWord_db;
                    StartCoroutine(SendPlayerAWord(m_userAWord_db));
                }
            }
        }
        
        // While the degree image has no sprite, it is refilled every frame until one is set.
        if(m_userDegree.sprite==null)
        {
            DegreeUpdate();
        }
    }
    /// <summary>
    /// マルチバイト文字列がバイトサイズを超えないように切り取る
    /// </summary>
    /// <param name="stTarget"></param>
    /// <param name="iStart"></param>
    /// <param name="iByteSize"></param>
    /// <returns></returns>
    public string MidB(string stTarget, int iStart, int iByteSize)
    {
        // Null, empty, or the literal text "null" all give an empty string.
        if (stTarget == null || stTarget == "null" || stTarget == string.Empty)
            return string.Empty;

        //バイト数を計算する。
        //最後のバイト数の判定で使用する為、ループの外で定義しておく
        int lCount = 0;

        //ループのイテレータを初期化する。文字列の数分ループ
        int lPos;

        //取り出し終了位置を記憶する変数
        int lFrom = stTarget.Length;

        // Counts from the start, adding 2 for each full-width character and 1 otherwise. With
        // iByteSize 4, "aあい" counts 1, 3, then 5 at い. Since 5 passes 4 without equalling it,
        // lFrom stays at index 2 and the result is "aあ". Landing exactly on the limit keeps that
        // character.
        for (lPos = 0; lPos < stTarget.Length; lPos++)
        {
            //  1. この処理では、引数が表す文字が全角の場合バイト数をカウントアップする

            //引数が表す文字が全角の場合
            if (IsChar2Byte(stTarget[lPos]))
                lCount++;

            //バイト数をカウントアップ
            lCount++;

            //  2.この処理では、指定されたバイト数に達したら、取得終了位置を記憶した、
            //      変数に、ループ変数をセットし、ループを終了する。
            if (lCount >= iByteSize)
            {
                lFrom = lPos;
                if (lCount == iByteSize)
                    lFrom++;
                break;
            }
        }

        // When the limit is never reached, lFrom is still the full length and the whole string is
        // returned.
        string stMid = stTarget.Substring(0, lFrom);

        return stMid;

    }

    /// <summary>
    /// 指定文字が全角か半角か振り分ける
    /// </summary>
    /// <param name="c"></param>
    /// <returns>全角の場合True</returns>
    public static bool IsChar2Byte(char c)
    {
        //ASCII、半角カナ等の1バイト文字以外を全角とする
        return !(
                (c < 0x81)
                || (c == 0xF8F0)
                || (0xFF61 <= c && c < 0xFFA0)
                || (0xF8F1 <= c && c < 0xF8F4)
              );
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init()
    {
        m_userName.text = "";
        m_userId.text = "";
        isOpenKeyBoard = false;

        // The stand image coroutine needs an active object, so it is skipped while inactive; the
        // texts are cleared either way.
        if (this.gameObject.activeInHierarchy)
        {

            // フォルダからキャラクター画像を取得
            GlobalData.UnitData homeUnit = GlobalData.GetUserHomeUnit();

			if(homeUnit != null)
			{
            	StartCoroutine(m_standCharMng.StartLoadData(homeUnit.stand_img, 0, GlobalData.GetCostumeStandImageName(homeUnit.equip_pcostume_id)));
			}
        }
    }
    /// <summary>
    /// プレイヤーデータのセット
    /// </summary>
    public void OpenMilitaryHistoryMenu()
    {
        Init();

        // ローカルのユーザーデータを取得
        GlobalData.UserData userData = GlobalData.GetUserData();

        // ユーザー名
        m_userName.text = userData.name;

        // ユーザID
        m_userId.text = userData.id.ToString();

        // レベル
        m_userLevel.text = GlobalData.GetUserLv(userData.exp).ToString();

        // 次LVまでの必要経験値
        uint nowExp = 0;
        uint nextExp = 0;
        GlobalData.UserGrowData[] growData = GlobalData.GetUserGrowData();
        // Finds the level bracket holding the current exp. With bracket bounds 100 and 250 and exp
        // 160, the text reads 60 / 150 and the gauge fills to 0.4.
        for (int i = 0; i < growData.Length - 1; i++)
        {
            if (userData.exp >= growData[i].exp && userData.exp < growData[i + 1].exp)
            {
                nowExp = growData[i].exp;
                nextExp = growData[i + 1].exp;
            }
        }
        m_userExpToNextLevel.text = (userData.exp - nowExp).ToString() + " / " + (nextExp - nowExp).ToString();

        // 経験値ゲージ
        float gauge = (float)(userData.exp - nowExp) / (float)(nextExp - nowExp);
        m_userExpGaugeImage.fillAmount = gauge;

        // 萌えコイン
        m_userMoney.text = (userData.money + userData.money_bonus).ToString();

        // オイル
        m_userOil.text = userData.oil.ToString();

        // ゴールド
        m_userGold.text = userData.gold.ToString();
        
        // 一言
        m_userAWord_db = userData.a_word;
        // A null or empty comment shows as empty text.
        m_userAWord.text = (string.IsNullOrEmpty(m_userAWord_db)) ? "" :  m_userAWord_db;

        // 階級
        m_userDegree.sprite = GlobalData.GetDegreeImg((int)userData.degree);
        // White tint leaves the degree sprite in its own colours.
        m_userDegree.color = Color.white;
    }
    /// <summary>
    /// ユーザ名変更
    /// </summary>
    public void UserRename()
    {
        // Opens the keyboard seeded with the current name, and Update picks up the result.
        keyboard = TouchScreenKeyboard.Open(m_userName.text, TouchScreenKeyboardType.Default);
        isOpenKeyBoard = true;
        isRenameKeyBoard = true;
    }
    /// <summary>
    /// ユーザ名をサーバーに送信する
    /// </summary>
    public IEnumerator SendUserName(string name)
    {
        LoadWaitDlgManager.LoadStart(true);

        // The local name changes only after the server request finishes.
        yield return ServerData.SendPlayerName(name);

        GlobalData.UpdateUserName(name);
        LoadWaitDlgManager.LoadEnd();
    }

    /// <summary>
    /// 一言変更
    /// </summary>
    public void UserAWord()
    {
        // Seeds the keyboard with the stored comment text.
        keyboard = TouchScreenKeyboard.Open(m_userAWord_db, TouchScreenKeyboardType.Default);
        isOpenKeyBoard = true;
        isRenameKeyBoard = false;
    }

    /// <summary>
    /// 一言をサーバーに送信する
    /// </summary>
    public IEnumerator SendPlayerAWord(string AWord)
    {
        LoadWaitDlgManager.LoadStart(true);

        // The local comment changes only after the server request finishes.
        yield return ServerData.SendPlayerAWord(AWord);

        GlobalData.UpdatePlayerAWord(AWord);
        LoadWaitDlgManager.LoadEnd();
    }

    /// <summary>
    /// 編成画面のユニット一覧を開く
    /// </summary>
    public void UnitList()
    {
        m_unitSelectMng.SetActive(true);
        // Opens the unit selection panel directly at its list.
        m_unitSelectMng.GetComponent<ChangeStandChara>().ClickListBtn();
    }

    /// <summary>
    /// viewを消す
    /// </summary>
    public void CloseMilitaryHistoryMenu()
    {

    }

    /// <summary>
    /// 擬人化カードの切り替えを行う
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public IEnumerator UpdateCardIcon(GlobalData.UnitData unit)
    {
        // Calls the icon, background, frame and weapon sprite getters for this unit's card,
        // rarity, costume and weapon, then waits for the parts update and the icon update in that
        // order.
        GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id, 0);
        GlobalData.GetUnitIconBgSprite(unit.rare);
        GlobalData.GetUnitIconFrameSprite(unit.rare);
        GlobalData.GetUnitCardWeaponIconSprite(unit.weapon);
        yield return GlobalData.UpdateUnitIconPartsSprite();
        yield return GlobalData.UpdateUnitIconSprite();
    }
    /// <summary>
    /// ID コピー
    /// </summary>
    public void IDCopyClick()
    {
        // Copies the ID exactly as displayed.
        UniClipboard.SetText(m_userId.text);
        StartCoroutine(MessageDlg.ViewMessage("IDコピー完了"));
    }

    /// <summary>
    /// 対戦記録ボタン
    /// </summary>
    public void CompetitionRecordBtnClick()
    {
        // 陸戦履歴を閉じる
        this.gameObject.SetActive(false);

        // 対戦記録を表示する
        m_CompetitionRecord.SetActive(true);
    }

    public void OnDegreePush(bool isOpen)
    {
        var data = m_HomeData.m_DegreeId;
        // Passes every degree id, the current degree to highlight, this panel for the close
        // callback, and the id count and the total for the counter.
        m_DegreeWindow.OnDisplay(data.degreeIdx, (int)GlobalData.GetUserData().degree,this, data.degreeIdx.Length, data.all);
    }

    public void DegreeUpdate()
    {
        // Reads the degree from local user data, which HomeDegreeBtn updates before sending to the
        // server.
        m_userDegree.sprite = GlobalData.GetDegreeImg((int)GlobalData.GetUserData().degree);
    }

    /// <summary>
    /// 閉じるボタンクリック
    /// </summary>
    public void MilitaryHistoryCloseBtnClick()
    {
        gameObject.SetActive(false);
    }

}
