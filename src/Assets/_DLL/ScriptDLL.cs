/*
 * Connects the script library to the Unity ADV scene. InitFunc registers the static callbacks in
 * this class with the library: command handlers, function handlers, wait checks, the random source
 * and the block-label hook. Each command handler reads its arguments from the current command
 * through the script.GetCmd* getters and forwards them to ADV components held in static fields.
 * Those fields stay null until SetSceneADV fills them, so DLLInit must run first, and the ADV
 * scene must register itself before commands have visible effect. Function handlers parse
 * comma-separated argument text with GetParam, GetString and GetParamNum and return an int.
 * Finished lines of dialogue are kept in a static, newest-first history list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// All state in this class is static, so one set of ADV component references and one history list
/// serve every instance. The protected static helpers such as SetSceneADV and the history methods
/// are meant to be reached from derived classes.
/// </summary>
public class ScriptDLL : MonoBehaviour {

    /// <summary>
    /// Upper bound on the entries AddHistory keeps. It is a mutable public static, and AddHistory
    /// trims only one entry per call, so lowering it at run time shrinks the list one entry per add
    /// rather than at once.
    /// </summary>
    public static int MES_HISTORY_MAX = 200;

    /// <summary>
    /// Command numbers shared with the script library. ComGosub is pinned to 1, and every later
    /// member takes the next value in declaration order. InitFunc casts these members to short to
    /// choose the registration slot. Inserting, removing or reordering a member shifts every number
    /// after it, so the order must stay in step with the numbers the library dispatches on.
    /// </summary>
    private enum SCRIPT {
	    ComGosub = 1,		//サブルーチン移動
	    ComGoto,			//指定ラベルに移動
	    ComIf,				//if文
	    ComElseIf,			//else if
	    ComEndIf,			//endif文
	    ComWait,			//指定フレーム数待機する
	    ComSwDef,			//スイッチ命令のデフォルトコードの位置
	    ComSwVar,			//スイッチ命令の値
	    ComSwAdd,			//スイッチ命令の値に＋１する
	    ComSwDec,			//スイッチ命令の値に−１する
	    ComSwGoto,			//スイッチ命令
	    ComSwRnd,			//スイッチ命令の値に乱数を設定する
	    ComSub,				//サブルーチンコード
	    ComSubEnd,			//サブルーチンを抜ける。呼び出し時のプログラムコードにジャンプする
	    ComTalkStart,		//会話開始
	    ComTalkStartAdd,	//会話開始(版権一緒の時に使う)
        ComTalkEnd,			//会話終了
        ComInclude,			//スクリプトをインクルードする
	    ComJump,			//次のフレーム数まで進める
	    ComSelect,			//選択肢
	    ComSelectEnd,		//選択肢終了
	    ComSwCalcu,			//スイッチ間計算
	    ComBgmStart,		//BGM再生
	    ComBgmStop,			//BGM停止
	    ComVoiceStart,		//ボイス再生
	    ComVoiceStop,		//ボイス停止
	    ComSeStart,			//効果音再生
	    ComSeStop,			//効果音停止
	    ComMainMenu,		//メインメニューへ遷移する
	    ComEventStart,		//イベント開始
	    ComEventEnd,		//イベント終了
	    ComEventFlagOn,		//イベントデータを見たフラグをＯＮにする
	    ComCgFlagOn,		//ＣＧデータを見たフラグをＯＮにする
	    ComSwMini,			//スイッチ間の最小値
	    ComSwMax,			//スイッチ間の最大値
	    ComSwMiniRnd,		//スイッチ間の最小乱数
	    ComSwMaxRnd,		//スイッチ間の最大乱数
	    ComCharIn,			//キャラクターを登場する
	    ComCharOut,			//キャラクターを退場する
	    ComCharMove,		//キャラクターを移動する
	    ComPlayMovie,		//ムービーを再生する
	    ComAtFirst,			//（ＤＳ用）
	    ComGetSkipF,		//スキップフラグを取得する
	    ComExit,			//スクリプト実行を抜ける
	    ComEnd,				//スクリプトを完全に抜ける
	    ComBgmStartLoop,	//ループ付BGM再生
	    ComSeStartLoop,		//ループ付効果音再生
	    ComCharLoad,		//キャラクターを事前に読んでおく
	    ComSkipOFF,			//スキップを解除する
	    ComLabel,			//ラベルコード
	    ComBgLoad,			//背景をロードする
	    ComCgLoad,			//CGをロードする
	    ComBreakSw,			//スイッチ命令を抜ける
	    ComWatchSw,			//スイッチ監視コード
	    ComFlip,			//画面切りかえする
	    ComFlipRot,			//切り替え時画面回転設定
	    ComIfGoto,			//ComIFとGotoの一文
	    ComSLGmode,			//ＳＬＧモード
	    ComSetMeetSw,		//会った人物のセット
	    ComGetPlayMode,		//再生モードの取得
	    ComSerifFlagOn,		//シーンを見たフラグをＯＮにする
	    ComSetShareFlg,		//複数スクリプト間のフラグを設定する
	    ComGetShareFlg,		//複数スクリプト間のフラグを取得する
	    ComSetEndingFlag,	//エンディングリストフラグセット
	    ComSetBlockLabel,	//ブロックラベル指定
	    ComSetBlockLabelEnd,//ブロックラベル指定解除
	    ComPairEnding,		//ペアエンディング画面へ
        ComSetSprite,		//スプライト設定
        ComSetSpriteFlg,	//スプライト用各種フラグ
        ComSpriteAnimeClear,//アニメデータのクリア
        ComSpriteAnimeMove,	//スプライトアニメ、移動
        ComSpriteAnimeRot,	//スプライトアニメ、回転
        ComSpriteAnimeScale,//スプライトアニメ、拡大縮小
        ComSpriteAnimeColor,//スプライトアニメ、彩度
        ComSpriteAnimeWait,	//間を開ける
        ComSpriteAnimeParts,//パーツ更新
        ComSpriteCut,		//スプライから一部切り出し設定
        ComEffectLoad,		//エフェクトロード
        ComEffectIn,		//エフェクトイン
        ComEffectOut,		//エフェクトアウト
        ComLensFlare,		//レンズフレア
        ComZoom,			//ズーム
        ComMessageOFF,		//メッセージ表示OFF
        ComURLOpen,			//Web表示用
        ComWaitDraw,		//ウインドウ枠まで消えるのを待つ
        ComBgVoiceStart,	//背景ボイス再生
        ComBgVoiceStop,		//背景ボイス停止
        ComVoiceStart_SL,	//ボイス再生(SLG用)
        ComSetSpriteImg,	//マスク画像、差分画像の名前指定
        ComWaitDrawAnime,	//アニメ部分も含め終了するのを待つ
        ComSpriteAnimeMoveD,//スプライトアニメ、移動、ディレイ指定有
        ComSpriteAnimeRotD,	//スプライトアニメ、回転、ディレイ指定有
        ComSpriteAnimeScaleD,//スプライトアニメ、拡大縮小、ディレイ指定有
        ComSpriteAnimeColorD,//スプライトアニメ、彩度、ディレイ指定有
        ComSpriteAnimeMoveDA,//スプライトアニメ、移動、ディレイ指定有、絶対座標指定
        ComSpriteAnimeRotDA,//スプライトアニメ、回転、ディレイ指定有、終了値指定
        ComSpriteAnimeScaleDA,//スプライトアニメ、拡大縮小、ディレイ指定有、終了値指定
        ComSpriteAnimeColorDA,//スプライトアニメ、彩度、ディレイ指定有、終了値指定
        ComSpriteAnimeStart,//Parallelアニメ開始
        ComTalkClear,		//セリフ初期化
        ComStartSpriteMovie,//SpriteTexuture再生、開始
        ComWait_InputJump,	//マウス入力を行ったらジャンプ
        ComOnlyNextCom,		//会話中コマンド実行時にスキップしない
        ComSelectAdd,		//選択肢追加
        ComSetMsgBoxMode,	//メッセージボックス画像セット
        ComSetBgVisible,	//過去会話表示時背景
        ComSetSelectIcon,	//選択アイコン変更
        ComNoticeSpeakerAdd,//凡例追加
        ComNoticeSpeakerAllClear,//凡例全クリア
        ComWaitLoadSprite,	//スプライトロード終了待ち

	    /// <summary>
	    /// COM_MAX takes the value after ComWaitLoadSprite, so it marks the end of the command
	    /// range rather than naming a command.
	    /// </summary>
	    COM_MAX
	};

    /// <summary>
    /// Function numbers passed to SetFuncFunc. They start at 0 and are separate from the SCRIPT
    /// numbers, so the same value can name both a command and a function. There are no members for
    /// ExCommand_04 and _06, so ExCommand_05 takes the value right after ExCommand_03; the names
    /// skip but the values do not.
    /// </summary>
    private enum TFuncCom {
	    Tfunc_syozaikoku = 0,		/*所在国(戸)*/
	    Tfunc_syzaisiro,			/*所在城(戸)*/
	    Tfunc_kunisuu,				/*国数*/
	    Tfunc_sirosuu,				/*城数*/
	    Tfunc_syzokudaimyou,		/*続柄（ゲスト所属大名ｆｒｏｍスクリプト所属大名）*/
	    Tfunc_tousyu,				/*当主*/
	    Tfunc_busyoubanngou,		/*武将番号*/
	    Tfunc_kunibanngou,			/*国番号*/
	    Tfunc_sirobanngou,			/*城番号*/
	    Tfunc_daimyobanngou,		/*大名番号*/
	    Tfunc_turnsuu,				/*ターン数*/
	    Tfunc_daimyobusyousuu,		/*大名武将数*/
	    Tfunc_kunisihairitu,		/*国支配率*/
	    Tfunc_gameClear,			/*ゲームクリア状況*/
	    Tfunc_battle_kekka,			/*戦闘結果（味方城の少なかった大名）*/
	    Tfunc_battle_b,				/*戦闘結果（減った武将の数）*/
	    Tfunc_battle_t,				/*戦闘結果（戦闘にかかったターン数)*/
	    Tfunc_sakusen_d,			/*戦術決定*/
	    Tfunc_battle_d,				/*戦場決定*/
	    Tfunc_round,				/*ラウンド*/
	    Tfunc_b_add,				/*武将加入参照*/
	    Tfunc_b_del,				/*武将退場参照*/
	    Tfunc_b_hen,				/*武将退場時に変った番号参照（無くなる武将が武将最後の武将のとき無くなった武将の番号になる）*/
	    Tfunc_battle_lim_on,		/*戦闘退場制限ON*/
	    Tfunc_battle_lim_off,		/*戦闘退場制限OFF*/
	    Tfunc_scn_mode,				/*シナリオモード*/
	    Tfunc_horyo_flg,			/*捕虜にする状況*/
	    Tfunc_aki_siro,				/*空き城数*/
	    Tfunc_sihai_siro,			/*城支配数*/
	    Tfunc_sihai_shuu,			/*所属している集団の支配率*/
	    Tfunc_seiatsu_shuu,			/*所属している集団の鎮圧率*/
	    Tfunc_seiatsu_num,			/*その国にいる鎮圧武将の数*/
	    Tfunc_seizon,				/*武将の生存*/
	    Tfunc_get_err,				/*最後に起こったエラーの内容を取る。*/
	    Tfunc_ExCommand_01,			/*オプションデータ関数処理１*/
	    Tfunc_ExCommand_02,			/*オプションデータ関数処理２*/
	    Tfunc_ExCommand_03,			/*オプションデータ関数処理３*/
	    Tfunc_ExCommand_05,			/*オプションデータ関数処理５*/
	    Tfunc_ExCommand_07,			/*オプションデータ関数処理７*/
	    Tfunc_ExCommand_08,			/*オプションデータ関数処理８*/
	    Tfunc_ExCommand_09,			/*オプションデータ関数処理９*/
	    Tfunc_ExCommand_10,			/*オプションデータ関数処理１０*/
	    Tfunc_ExCommand_11,			/*オプションデータ関数処理１１*/
	    Tfunc_ExCommand_12,			/*オプションデータ関数処理１２*/
	    Tfunc_ExCommand_13,			/*オプションデータ関数処理１３*/
	    Tfunc_ExCommand_14,			/*オプションデータ関数処理１４*/
	    Tfunc_ExCommand_15,			/*オプションデータ関数処理１５*/
	    Tfunc_ExCommand_16,			/*オプションデータ関数処理１６*/
	    Tfunc_ExCommand_17,			/*オプションデータ関数処理１７*/
	    Tfunc_BushoForceMove,		//指定武将を却下無しで移動させるか
	    Tfunc_charflg,				//キャラフラグ取得
	    Tfunc_syzokudaimyou2,		//所属大名取得(DLL)
	    Tfunc_keydeadchk,			//キーのデッドチェック
	    Tfunc_sirobanngou_kuni,		//国、城位置指定番号→城番号
	    Tfunc_sirosihai_kuni,		//国、城位置指定番号→支配城番号
	    Tfunc_teamno_usr,			//味方チーム番号
	    Tfunc_teamno_ene,			//敵チーム番号
	    Tfunc_teamno,				//武将番号→チーム番号
	    Tfunc_is_read_ev,			//イベントを読んだフラグ
	    Tfunc_is_clear_scn,			//シナリオを終了しているフラグ（エンディングリスト用）
	    Tfunc_itembanngou,			//アイテム番号
	    Tfunc_is_tutorial_cmd,		//コマンド入力が可能かどうか（チュートリアル）
	    Tfunc_mission_clear,		//ミッションのクリア状況
	    Tfunc_daimyo_adjacent,		//２大名同士が近接しているかどうか
	    Tfunc_busyo_tosyu,			//対象大名から見た武将の当主との関係
	    Tfunc_init_daimyo,			//味方大名初期化制限処理
	    TFunc_End
	};

	//--------------------------------------------------
	//	表示を行うオブジェクトへの参照
	//--------------------------------------------------
	private static ADVMain m_advMain = null;

	/// <summary>
	/// These references are set by SetSceneADV and, except for the effect, selector and audio
	/// manager, cleared by ResetSceneADV. A command handler that guards its call with a null check
	/// does nothing when it runs before the ADV scene has registered.
	/// </summary>
	private static ADVCharaControl m_advCharaCtl = null;
	private static ADVBg m_advBG = null;
    private static ADVEffect m_advEffect = null;

	private static ADVSelect m_advSelect = null;
	private static ADVAudioManager m_advSound = null;

	/// <summary>
	/// Set by DLLInit and DataLinkReset from SceneManager.GetDataManager. ComBgmStop calls into it
	/// without a null check, so DLLInit has to run before any BGM stop command.
	/// </summary>
	private static DataManager m_dataMgr = null;

	private static int functmp_slg_busyou = -1;
	/// <summary>
	/// Set once CreateADV has requested the ADV scene, so repeated calls from WaitSetBlockLabel do
	/// not request it again. It is cleared by CreateADV when ADVMain has arrived, and also by
	/// DLLInit and ResetSceneADV.
	/// </summary>
	private static bool s_isCreateADV = false;
	//--------------------------------------------------
	//	各命令・関数が使用するグローバル変数
	//--------------------------------------------------
	//	会話履歴
	protected static List<script.MES_HISTORY> m_history = new List<script.MES_HISTORY>();

    /*
     * 会話履歴に加えます。
     */
    protected static void AddHistory( script.MES_HISTORY rHist )
    {
        // 会話履歴を１つ追加。MESを先頭に入れます。
        m_history.Insert( 0, rHist );
        // Entries go in at the front, so index 0 is always the newest. Only one entry is added per
        // call, so removing one from the end holds the count at MES_HISTORY_MAX: with 200 entries,
        // the next insert makes 201 and the oldest is dropped, leaving 200.
        if( m_history.Count > ScriptDLL.MES_HISTORY_MAX )
        {
            // オーバーしている分は消しておきます。
            m_history.RemoveAt( m_history.Count - 1 );
        }
    }

    /// <summary>
    /// Index 0 is the newest entry because AddHistory inserts at the front. A negative index, or
    /// one not below the count, does not throw; it returns a new entry reset with clear(), so
    /// callers can read past the end without checking GetHistorySize first.
    /// </summary>
    protected static script.MES_HISTORY GetHistory( int index )
    {
        if( 0 <= index && index < m_history.Count )
        {
            return m_history[ index ];
        }
        script.MES_HISTORY history = new script.MES_HISTORY();
        history.clear();
        return history;
    }

    /// <summary>
    /// Reports the current number of entries, which AddHistory keeps from growing past
    /// MES_HISTORY_MAX by more than one per add.
    /// </summary>
    protected static int GetHistorySize()
    {
        return m_history.Count;
    }

    /// <summary>
    /// ComEventEnd calls this when an event-mode ADV closes, so the next event starts with an empty
    /// history.
    /// </summary>
    protected static void ClearHistory()
    {
        m_history.Clear();
    }

    /*
     *  スクリプトコマンドの中身
     */
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComCharLoad()
    {
        // The handlers read their arguments from the command the library is currently running,
        // through the script.GetCmd* getters. The letter names an argument slot, and its meaning
        // depends on the command. Strings arrive as pointers and become managed strings through
        // IntPtrToString with a fixed byte count.
        int l = script.GetCmdL();	//キャラクター番号
        string face = IntPtrToString(script.GetCmdStr(), 260);		//キャラ画像名
        int m = script.GetCmdM();	//キャラをロードしておくＦフラグ	0:キャッシュに保持しておかない　1:キャッシュに保持しておく

        // キャラクター画像読み込み
        if (m_advCharaCtl != null)
            m_advCharaCtl.LoadChar(l, face, m);
    }

    /// <summary>
    /// MonoPInvokeCallback lets this static method be handed to the script library as a
    /// script.TFuncCmd delegate under ahead-of-time compilation such as IL2CPP. Methods passed this
    /// way must stay static.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComBgLoad()
    {
        string img = IntPtrToString(script.GetCmdStr(), 260);
        int l = script.GetCmdL();	//背景番号
        // BgLoad receives null instead of an empty second image name. Only an M of exactly 1
        // becomes the cache flag; any other M, such as 2, counts as false.
        string img2 = IntPtrToString(script.GetCmdStr2(), 260);
        int n = script.GetCmdN();	//ビネットＯ 0:画面全体  1:ウインドウ周辺
        int o = script.GetCmdO();	//ビネットＴ カラーの割合
        int m = script.GetCmdM();	//背景をロードしておくＦフラグ	0:キャッシュに保持しておかない　1:キャッシュに保持しておく

        // 背景画像読み込み
        if (m_advBG != null)
            m_advBG.BgLoad(l, img, n, o, (m == 1 ? true : false), false, false, img2 == string.Empty ? null : img2, true);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComCgLoad()
    {
        string file = IntPtrToString(script.GetCmdStr(), 260);
        int sp = script.GetCmdP();
        int l = script.GetCmdL();	//背景番号
        string file2 = IntPtrToString(script.GetCmdStr2(), 260);
        int n = script.GetCmdN();	//ビネットＯ 0:画面全体  1:ウインドウ周辺
        int o = script.GetCmdO();	//ビネットＴ カラーの割合
        int m = script.GetCmdM();	//ビネットＦ フラグ	0:なし　1:あり

        // CG画像読み込み
        String img=null;
        // P chooses between the plain image and a lettered variant. A P of 0 or below uses the
        // name as given. A P of 1 or more is lowered by one, capped at 25, and added to the letter
        // a, and that letter goes in front of the dot. For bg01.png, P 3 gives index 2 and
        // bg01c.png, while P 40 is capped and gives bg01z.png.
        if (sp <= 0)
        {
            // 通常画像
            img = file;
        }
        else
        {
            // 差分画像
            String[] suffixs = file.Split('.');
            sp--;		// めんどくさいので 1〜26 を 0〜25 に変換
            if (sp > 25) sp = 25;
            // The name is split at every dot but rebuilt from only the first two pieces. The
            // extension is expected right after the first dot; for a.b.png with P 3 the result is
            // ac.b.
            img = suffixs[0] + (char)('a' + sp) + '.' + suffixs[1];
        }

        // Uses the same BgLoad call as ComBgLoad, with the same null-for-empty second name and the
        // same M-equals-1 cache rule.
        if (m_advBG != null)
            m_advBG.BgLoad(l, img, n, o, (m == 1 ? true : false), false, false, file2 == string.Empty ? null : file2, true);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComCharIn()
    {
        int l	= script.GetCmdL();	//	キャラクター番号
        int m	= script.GetCmdM();	//	ポジション　0:左	1〜n:中央	(n+1):右
        int n	= script.GetCmdN();	//	立ち絵の状態(GDI++処理後 16bitRGB画像)
        int x	= script.GetCmdX();	//	立ち絵の位置X(原点は左上端)
        int y	= script.GetCmdY();	//	立ち絵の位置Y(原点は左上端)
        int o	= script.GetCmdO();	//	重ね合わせ情報	０：あとから出るキャラが手前	1:前から居るキャラが手前
        // All six slots go to CharIn unchanged, in the order L, M, N, X, Y, O. Nothing is clamped
        // here, so values outside the noted ranges are left to CharIn.
        if (m_advCharaCtl != null)
            m_advCharaCtl.CharIn(l, m, n, x, y, o);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComCharOut()
    {
        int l	= script.GetCmdL();	//	キャラクター番号
        int x	= script.GetCmdX();	//	キャラクターが消える位置、立ち絵の移動先位置X　 (原点は左上端)
        int y	= script.GetCmdY();	//	キャラクターが消える位置、立ち絵の移動先位置Y　 (原点は左上端)
        int m	= script.GetCmdM();	//	移動にかかるフレーム数（移動の時間）

        // Reads the same four slots as ComCharMove and differs only in calling CharOut, so X and Y
        // here give where the character ends up as it leaves.
        if (m_advCharaCtl != null)
            m_advCharaCtl.CharOut(l, x, y, m);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComCharMove()
    {
        int l	= script.GetCmdL();	//	キャラクター番号
        int x	= script.GetCmdX();	//	キャラクターが消える位置、立ち絵の移動先位置X　 (原点は左上端)
        int y	= script.GetCmdY();	//	キャラクターが消える位置、立ち絵の移動先位置Y　 (原点は左上端)
        int m	= script.GetCmdM();	//	移動にかかるフレーム数（移動の時間）

        if (m_advCharaCtl != null)
            m_advCharaCtl.CharMove(l, x, y, m);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComFlip()
    {
        int l = script.GetCmdL();	//	変化させるまでの時間
        string img = IntPtrToString(script.GetCmdStr(), 260);
        int m = script.GetCmdM();	//	背景をロードしておくＦフラグ	0:キャッシュに保持しておかない　1:キャッシュに保持しておく
        if (m_advBG != null)
            m_advBG.Flip(l, img);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComFlipRot()
    {
        int x = script.GetCmdX();	//	始点となる値
        int y = script.GetCmdY();	//	終点となる値
        int z = script.GetCmdZ();	//	繰り返し回数（−１で無限ループ）
        if (m_advBG != null)
            m_advBG.FlipRot(x, y, z);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
     static void ComTalkStart()
    {
        int l = script.GetCmdL();	//キャラクター番号
        int m = script.GetCmdM();	//キャラクター名
        string moji    = IntPtrToString(script.GetCmdStr(), 260);	//セリフ
        int n = script.GetCmdN();	//単語数
        int o = script.GetCmdO();	//自動文字送り一文字に何かかるフレーム
        int p = script.GetCmdP();	//8:キャラ無し（ナレーション）

        int x = script.GetCmdX();

        // Builds one SCRIPT_WORD per word, asking the library for each field by index, with the
        // index cast to ushort. An N of zero or below leaves the list empty while the line text in
        // moji is still passed on.
        List<script.SCRIPT_WORD> words = new List<script.SCRIPT_WORD>();
        for (int i = 0; i < n; i++)
        {
            script.SCRIPT_WORD word;
            word.word = IntPtrToString(script.GetCmdWordWord((ushort)(i)), 512);
            word.fontNo = script.GetCmdWordFontNo((ushort)(i));
            word.fonstSize = script.GetCmdWordFontSize((ushort)(i));
            word.colorARGB = script.GetCmdWordColorARGB((ushort)(i));
            word.time = script.GetCmdWordTime((ushort)(i));
            word.rubyFlg = script.GetCmdWordRubyFlg((ushort)(i));

            words.Add(word);
        }

        // The true argument is the only difference from ComTalkStartAdd, which passes false. X is
        // forwarded as the last argument.
        if (m_advMain != null)
            m_advMain.talkStart(m, moji, o, p, words, true, x);

        // Y is read only after talkStart has run. A nonzero Y means the current order carries a
        // voice, whose file, channel switch and pan come from the order getters rather than the
        // command slots.
        int y = script.GetCmdY();	//ボイス、何かありの場合１
        if (y != 0 && m_advMain != null && m_advSound != null)		//ボイスあり
        {
            script.SOUND_STRUCT sound = new script.SOUND_STRUCT();
            sound.file    = IntPtrToString(script.GetOrderVoiceFile(), 64);
            sound.char_sw = (int)script.GetOrderVoiceSW();
            sound.pan     = (int)script.GetOrderVoicePan();

            // Playback is skipped while skipping or jumping, but SetTalkVoice below still runs, so
            // ADVMain is told about the voice even when it was not played. Both voice sources are
            // stopped first, so the previous line on either channel is cut off before the new one
            // loads.
            if (!m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP) && !m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            {	//ボイス再生
                m_advSound.m_advVoice.Stop();
                m_advSound.m_advVoiceWoman.Stop();
                // A nonzero char_sw sends the clip to the woman voice source and zero sends it to
                // the normal one. Loop is forced off on the chosen source before loading.
                if (sound.char_sw != 0)
                {
                    m_advSound.m_advVoiceWoman.loop = false;
                    // Pan is divided by 320 to get Unity's panStereo value: 160 gives 0.5, -320
                    // gives -1, and 0 stays centred.
                    m_advSound.m_advVoiceWoman.panStereo = sound.pan / 320f;
                    m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_VOICE_WOMAN, sound.file, true, 0, false, 0.0f, false, false, false);
                }
                else
                {
                    m_advSound.m_advVoice.loop = false;
                    m_advSound.m_advVoice.panStereo = sound.pan / 320f;
                    m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_VOICE, sound.file, true, 0, false, 0.0f, false, false, false);
                }
            }
            m_advMain.SetTalkVoice(sound);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComTalkStartAdd()
    {
        int l = script.GetCmdL();
        int m = script.GetCmdM();
        string moji = IntPtrToString(script.GetCmdStr(), 260);	//セリフ
        int n = script.GetCmdN();	//単語数
        int o = script.GetCmdO();	//自動文字送り一文字に何かかるフレーム
        int p = script.GetCmdP();	//8:キャラ無し（ナレーション）

        int x = script.GetCmdX();

        List<script.SCRIPT_WORD> words = new List<script.SCRIPT_WORD>();
        for (int i = 0; i < n; i++)
        {
            script.SCRIPT_WORD word;
            word.word = IntPtrToString(script.GetCmdWordWord((ushort)(i)), 512);
            word.fontNo = script.GetCmdWordFontNo((ushort)(i));
            word.fonstSize = script.GetCmdWordFontSize((ushort)(i));
            word.colorARGB = script.GetCmdWordColorARGB((ushort)(i));
            word.time = script.GetCmdWordTime((ushort)(i));
            word.rubyFlg = script.GetCmdWordRubyFlg((ushort)(i));

            words.Add(word);
        }

        // The false passed here is the only thing that separates this handler from ComTalkStart.
        // Keep the two voice blocks in step when changing either.
        if (m_advMain != null)
            m_advMain.talkStart(m, moji, o, p, words, false, x);

        int y = script.GetCmdY();	//ボイス、何かありの場合１
        if (y != 0 && m_advMain != null && m_advSound != null)		//ボイスあり
        {
            script.SOUND_STRUCT sound = new script.SOUND_STRUCT();
            sound.file = IntPtrToString(script.GetOrderVoiceFile(), 64);
            sound.char_sw = (int)script.GetOrderVoiceSW();
            sound.pan = (int)script.GetOrderVoicePan();

            if (!m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP) && !m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            {	//ボイス再生
                m_advSound.m_advVoice.Stop();
                m_advSound.m_advVoiceWoman.Stop();
                if (sound.char_sw != 0)
                {
                    m_advSound.m_advVoiceWoman.loop = false;
                    m_advSound.m_advVoiceWoman.panStereo = sound.pan / 320f;
                    m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_VOICE_WOMAN, sound.file, true, 0, false, 0.0f, false, false, false);
                }
                else
                {
                    m_advSound.m_advVoice.loop = false;
                    m_advSound.m_advVoice.panStereo = sound.pan / 320f;
                    m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_VOICE, sound.file, true, 0, false, 0.0f, false, false, false);
                }
            }
            m_advMain.SetTalkVoice(sound);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComTalkEnd()
    {
        // Both voice sources are stopped before the finished line is recorded, each with its own
        // null check.
        if (m_advSound != null)
        {
            if (m_advSound.m_advVoice != null)
            {
                m_advSound.m_advVoice.Stop();
            }
            if (m_advSound.m_advVoiceWoman != null)
            {
                m_advSound.m_advVoiceWoman.Stop();
            }
        }

        // The entry is cleared first and then filled by talkEnd through ref. It is added only when
        // talkEnd reports success, so a failed talk, or one with no ADVMain, leaves the history
        // unchanged.
        script.MES_HISTORY rHist = new script.MES_HISTORY();
        rHist.clear();
        if (m_advMain != null && m_advMain.talkEnd(ref rHist))
        {
            // 記録後、成功時に会話履歴を更新
            AddHistory(rHist);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetMeetSw()
    {
        int m = script.GetCmdM();
        int n = script.GetCmdN();
        byte[] tmp = new byte[260];
        Marshal.Copy(script.GetCmdStr(), tmp, 0, 260);
        int l = script.GetCmdL();
        int o = script.GetCmdO();
        string img = IntPtrToString(script.GetCmdStr2(), 260);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComGetPlayMode()
    {
        int n = script.GetCmdN();
        int tmp2 = n;
        int tmp;
        // Switch N receives 1 when the game mode is TITLE_PLAY_ADV and 0 otherwise. Both sides are
        // cast to byte before the comparison, so only the low eight bits of each mode value are
        // compared.
        if ((byte)ScriptManager.GetGameModeState() == (byte)ScriptManager.GAME_MODE_STATE.TITLE_PLAY_ADV)
        {
            tmp = 1;
        }
        else
        {
            tmp = 0;
        }
        script.SetSwData(tmp2, tmp);	//再生モードを変数にセット
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComGetSkipF()
    {
        int n = script.GetCmdN();
        // Writes 1 to switch N while skip is on and 0 otherwise. With no ADVMain nothing is
        // written, and the switch keeps whatever value it had.
        if (m_advMain != null)
        {
            script.SetSwData(n, m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP) ? 1 : 0);		//スキップフラグ取得
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSelectAdd()
    {
        string msg = IntPtrToString(script.GetCmdStr(), 260);	//選択枝のカテゴリー
        int n = script.GetCmdN();	//単語数
        script.SCRIPT_SELECT sel;
        // N becomes the choice's offset through a cast to uint, so a negative N wraps around: -1
        // becomes 4294967295.
        sel.ofs = (uint)n;
        sel.selectWord = msg;
        if (m_advSelect != null)
            m_advSelect.AddSelMessage(sel);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSelect()
    {
        int l = script.GetCmdL();	//セリフ内での位置番号
        int m = script.GetCmdM();	//選択枝数

        List<script.SCRIPT_SELECT> selects =  new List<script.SCRIPT_SELECT>();
        // Setting Capacity to M presizes the list for the loop. A negative M makes this assignment
        // throw ArgumentOutOfRangeException.
        selects.Capacity = m;
	
        // SCRIPT_SELECT is a struct, so each Add stores a copy of temp's current fields, and later
        // iterations do not change entries already in the list.
        script.SCRIPT_SELECT temp;
        temp = new script.SCRIPT_SELECT();
        byte[] tmpWord = new byte[128];
        for( int i = 0; i < m; i++ )
        {	//各選択ブランチ文を取得
            temp.ofs = (uint)script.GetCmdSelectOfs( (ushort)( i ) );
            // Each choice's offset and text come from the library by index. The text is read as
            // 128 bytes, not the 260 used for command strings.
            temp.selectWord = IntPtrToString(script.GetCmdSelectWord((ushort)(i)), 128);

            selects.Add(temp);
        }


        if (m_advMain != null)
        {
            // When the choice is reached while jumping, Replay(0) is called on the audio manager
            // before the skip state and the static jump flag are cleared. The choices are then
            // handed to the selector and the character restore state is reset.
            if (m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            {
                // ジャンプしてきたならVoiceボタン等無効化
                if (m_advSound != null)
                    m_advSound.Replay(0);
            }

            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP, false);	//特殊ジャンプから復帰するコード（特殊なセリフ（覚醒者登場セリフ等）を飛ばしながら見ていて、
            ADVMain.SetJump(false);			//声が一回出ると停止状態になり、次送りえんを押さなければならなかった現象の回避用）
            //これがあると、スキップ中はジャンプ中判定しなくなる
            if (m_advSelect != null)
                m_advSelect.SetSelMessage(selects);
            //シーン再開時にＢＧがアップになるのを回避するコード
            if (m_advCharaCtl != null)
                m_advCharaCtl.ResetRestore();
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSelectEnd()
    {
        int intTmp2;
        if (m_advSelect != null)
        {
            intTmp2 = m_advSelect.GetSelMessage();		//選択された結果の取得
        }
        else
        {
            intTmp2 = 0;
        }
        // The picked result goes back into the command's L slot, and it is 0 when there is no
        // selector. WaitSelectEnd is registered under this same command number and reports true
        // while ADVMain is waiting.
        script.SetCmdL(intTmp2);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComBgmStart()
    {
        int n = script.GetCmdN();
        string file = IntPtrToString(script.GetCmdStr(), 260);
        string file2 = IntPtrToString(script.GetCmdStr2(), 260);
        int l = script.GetCmdL();
        // Without an audio manager the command does nothing. The third SoundLoad argument is true
        // only when ADVMain exists and is not jumping. While jumping, or with no ADVMain, the
        // track is still loaded but with false there. An L of zero gives false as the fifth
        // argument and any other L gives true.
        if (m_advSound == null) return;
        if (m_advMain != null && !m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_BGM, file, true, (uint)n, (l == 0 ? false : true), 0.0f, false, false, false);
        else
            m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_BGM, file, false, (uint)n, (l == 0 ? false : true), 0.0f, false, false, false);
    }

    /// <summary>
    /// The body matches ComBgmStart line for line, so any difference in looping comes from the
    /// arguments the script supplies, not from this handler.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComBgmStartLoop()
    {
        int n = script.GetCmdN();
        string file = IntPtrToString(script.GetCmdStr(), 260);
        string file2 = IntPtrToString(script.GetCmdStr2(), 260);
        int l = script.GetCmdL();
        if (m_advSound == null) return;
        if (m_advMain != null && !m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_BGM, file, true, (uint)n, (l == 0 ? false : true), 0.0f, false, false, false);
        else
            m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_BGM, file, false, (uint)n, (l == 0 ? false : true), 0.0f, false, false, false);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComBgmStop()
    {
        int n = script.GetCmdN();
        if (m_advSound != null)
            m_advSound.SoundFadeOut(ADVAudioManager.SOUND_TYPE.ADV_BGM, (uint)n);
        // This runs even when m_advSound is null, because only the fade is guarded. The SLG BGM
        // volume is set to 0 as the ADV BGM fade starts, which relies on DLLInit having set
        // m_dataMgr.
        m_dataMgr.SetVolume(SystemData.SystemDataDefine.SLG_BGM_VOLUME, 0);	//一時的に音量０
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComBgVoiceStart()
    {
        int l = script.GetCmdL();
        string file = IntPtrToString(script.GetCmdStr(), 260);
        int m = script.GetCmdM();
        // Plays only when ADVMain exists and is not jumping. The clip goes to the background voice
        // source with the fifth SoundLoad argument set to true.
        if (m_advMain != null && !m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_VOICE_BG, file, true, 0, true, 0.0f, false, false, false);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComBgVoiceStop()
    {
        // Stops the background voice at once, while ComVoiceStop fades its voices out.
        if (m_advSound != null)
            m_advSound.m_advVoiceBG.Stop();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComVoiceStop()
    {
        int l = script.GetCmdL();
        if (m_advSound != null)
        {
            // L is the fade length given to SoundFadeOut for both voice channels, so whichever one
            // is playing fades out.
            m_advSound.SoundFadeOut(ADVAudioManager.SOUND_TYPE.ADV_VOICE, (uint)l);
            m_advSound.SoundFadeOut(ADVAudioManager.SOUND_TYPE.ADV_VOICE_WOMAN, (uint)l);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSeStart()
    {
        int l = script.GetCmdL();
        string file = IntPtrToString(script.GetCmdStr(), 260);
        int n = script.GetCmdN();
        int m = script.GetCmdM();
        int o = script.GetCmdO();
        if (m_advMain != null && !m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
        {
	        // L picks the effect channel twice: as an index into m_advSE and as an offset from
	        // ADV_SE_1 in SOUND_TYPE. With L 2, m_advSE[2] gets the loop and pan settings and the
	        // clip loads as ADV_SE_1 + 2. So the SE sound types must run consecutively in the same
	        // order as m_advSE. Pan uses the same divide-by-320 scale as the voices.
	        m_advSound.m_advSE[l].loop = (o == 0 ? false : true);
	        m_advSound.m_advSE[l].panStereo = n / 320f;
            m_advSound.SoundLoad((ADVAudioManager.SOUND_TYPE)((int)ADVAudioManager.SOUND_TYPE.ADV_SE_1 + l), file, true, (uint)m, false, 0, false, false, false);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSeStartLoop()
    {
        int l = script.GetCmdL();
        string file = IntPtrToString(script.GetCmdStr(), 260);
        int n = script.GetCmdN();
        int m = script.GetCmdM();
        int o = script.GetCmdO();
        if (m_advMain != null && !m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
        {
	        // Same steps as ComSeStart: looping comes from O in both handlers, and the channel
	        // mapping and pan scale are the same.
	        m_advSound.m_advSE[l].loop = (o == 0 ? false : true);
	        m_advSound.m_advSE[l].panStereo = n / 320f;
	        m_advSound.SoundLoad((ADVAudioManager.SOUND_TYPE)((int)ADVAudioManager.SOUND_TYPE.ADV_SE_1 + l), file, true, (uint)m, false, 0, false, false, false);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComPlayMovie()
    {
        string file = IntPtrToString(script.GetCmdStr(), 260);

        if (m_advMain != null)
        {
            // Only the ADV run states are changed here; the file name is read but not passed on by
            // this handler.
            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO, false);		//ムービーを再生したときは強制的にオートモードからも抜ける
            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP, false);		//ムービーを再生したときは強制的にスキップ状態からも抜ける
            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP, false);		//ムービーを再生したときは強制的にジャンプ状態からも抜ける
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSeStop()
    {
        int l = script.GetCmdL();
        int m = script.GetCmdM();
        // Uses the same ADV_SE_1 + L channel mapping as ComSeStart, with M as the fade length.
        if (m_advSound != null)
            m_advSound.SoundFadeOut((ADVAudioManager.SOUND_TYPE)((int)ADVAudioManager.SOUND_TYPE.ADV_SE_1 + l), (uint)m);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComMainMenu()
    {
        // BGM、ボイスをストップ
        if (m_advMain != null)
            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP, false);
        // Jump is cleared first. Then every audio source is stopped outright, including each entry
        // of m_advSE, before the title scene is requested. Only the manager itself is checked for
        // null.
        if (m_advSound != null)
        {
            m_advSound.m_advBGM1.Stop();
            m_advSound.m_advBGM2.Stop();
            m_advSound.m_advVoice.Stop();
            m_advSound.m_advVoiceBG.Stop();
            m_advSound.m_advVoiceWoman.Stop();
            for (int i=0; i<m_advSound.m_advSE.Length; ++i)
            {
                m_advSound.m_advSE[i].Stop();
            }
        }

        // A full scene change to TITLE with no transition effect, while ComEventEnd returns with
        // SetSceneBack.
        SceneManager.SetScene(SceneManager.GAME_SCENE.TITLE, SceneManager.TRANS_EFFECT.NONE);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComCgFlagOn()
    {
        int l = script.GetCmdL();
        int n = script.GetCmdN();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComEventFlagOn()
    {
        int l = script.GetCmdL();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSerifFlagOn()
    {
        int l = script.GetCmdL();	//大名番号1
        int m = script.GetCmdM();	//シナリオ位置
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetShareFlg()
    {
        int l = script.GetCmdL();
        int m = script.GetCmdM();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComGetShareFlg()
    {
        int l = script.GetCmdL();
        int n = script.GetCmdN();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComEventEnd()
    {
        // Acts only in PLAY_EV_ADV mode, the mode in which CreateADV adds the ADV scene on top
        // with SetSceneAdd; SetSceneBack below leaves it again. In any other mode this command
        // does nothing.
        if (ScriptManager.GetGameModeState() == ScriptManager.GAME_MODE_STATE.PLAY_EV_ADV)
        {
            // BGM、ボイスをストップ
            if (m_advMain != null)
                m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP, false);
            if (m_advSound != null)
            {
                m_advSound.m_advBGM1.Stop();
                m_advSound.m_advBGM2.Stop();
                m_advSound.m_advVoice.Stop();
                m_advSound.m_advVoiceBG.Stop();
                m_advSound.m_advVoiceWoman.Stop();
                for (int i=0; i<m_advSound.m_advSE.Length; ++i)
                {
                    m_advSound.m_advSE[i].Stop();
                }
            }
            
            // The steps run in order. Audio is stopped, the scene return is requested, and the
            // mode becomes END_RESERVE_ADV. Then ADVMain releases its resources and the history is
            // emptied.
            SceneManager.SetSceneBack(SceneManager.TRANS_EFFECT.NONE);
            ScriptManager.SetGameModeState(ScriptManager.GAME_MODE_STATE.END_RESERVE_ADV);

            // 状態を戻しておきます
            if (m_advMain != null)
                m_advMain.ReleaseResource();

            ClearHistory();
		    
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSkipOFF()
    {
        if (m_advMain != null)
        {
            // Follows the start of ComSelect: Replay(0) when arriving by jump, then jump and skip
            // are both cleared on ADVMain. Unlike ComSelect, it does not call the static
            // ADVMain.SetJump.
            if (m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            {
                // ジャンプしてきたならVoiceボタン等無効化
                if (m_advSound != null)
                    m_advSound.Replay(0);
            }

            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP, false);
            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP, false);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComMessageOFF()
    {
        if (m_advMain != null)
            m_advMain.SetWindowVisible(false);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSLGmode()
    {
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetEventFlg()
    {
        int m = script.GetCmdN() - 1;	//(1〜)番号
        int l = script.GetCmdL();					//エラーを解除するか
    }


    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetSiroSihai()
    {
        int m = script.GetCmdN();	//基本大名ID
        int l = script.GetCmdL();	//情報
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetSiroSihaiAll()
    {
        int m = script.GetCmdN();	//基本大名ID
        int l = script.GetCmdL();	//情報
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetToshu()
    {
        int m = script.GetCmdN();	//基本大名ID
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComAddBusho()
    {
        int m = script.GetCmdN();	//基本大名ID
        int l = script.GetCmdL();	//武将ID
        int n = script.GetCmdM();	//武将番号
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComDelBusho()
    {
        int m = script.GetCmdN();	//基本大名ID
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetChusei()
    {
        int m = script.GetCmdN();	//大名番号0〜15
        int l = script.GetCmdL();	//忠誠度0〜100
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetSiroLimit()
    {
        int m = script.GetCmdN();	//記述場
        int l = script.GetCmdL();	//国情報
        int n = script.GetCmdM();	//城情報
        int o = script.GetCmdO();	//制限フラグ
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetShuuLimit()
    {
        int m = script.GetCmdN();	//基本大名ID
        int l = script.GetCmdL();	//集略国ID
        int n = script.GetCmdM();		//城配置情報
        int o = script.GetCmdO();	//制限数値
    }
	
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSyuuOutDaimyo()
    {
        int m = script.GetCmdN();//集略国ID
        int l = script.GetCmdL();//指定大名
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComClearEVBattleList()
    {
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComAddEVBattleList()
    {
        int m = script.GetCmdN();	//動くキャラの番号
        int l = script.GetCmdL();	//動く場所の勢力番号
        int n = script.GetCmdM();	//ブランチ処理　必須
        int o = script.GetCmdO();	//移動モードの設定
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComStartEVBattle()
    {
        int m = script.GetCmdM();	//ファイル名
        string file = IntPtrToString(script.GetCmdStr(), 260);
        int l = script.GetCmdL();	//起動設定情報（置く時0、あとから帰る時1、開く時2)
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComStartEVJoust()
    {
        int n = script.GetCmdN();			//ファイル名
        string file = IntPtrToString(script.GetCmdStr(), 260);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComExCommand_04()
    {
        int m = script.GetCmdN();
        int l = script.GetCmdL();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComExCommand_06()
    {
        int m = script.GetCmdN();
        int l = script.GetCmdL();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComGunyuuModeOpen()
    {
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetKizuna()
    {
        int l = script.GetCmdL();
        int m = script.GetCmdN();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetKuniLimit()
    {
        int l = script.GetCmdL();	//勢力引数
        int m = script.GetCmdN();	//kunidatに基本大名が居るかどうか調べて、同大名の領地が
        int n = script.GetCmdM();	//制限情報
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetEndingFlag()
    {
        int m = script.GetCmdL();
    }

    /*
     * ブロックラベルの設定をしています。
     */
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetBlockLabel()
    {
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetScenarioRoute()
    {
        int m = script.GetCmdN();
        int l = script.GetCmdM();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetScenarioHero()
    {
        int m = script.GetCmdN();
        int l = script.GetCmdM();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComPairEnding()
    {
        if (m_advMain != null)
        {
            // Only the jump state is cleared; no scene change happens in this handler.
            m_advMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP, false);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetSprite()
    {
        int l = script.GetCmdN();
        int m = script.GetCmdM();
        // N and M go to SetLastWindow in that order; N is read into the variable named l.
        if (m_advMain != null)
            m_advMain.SetLastWindow(l, m);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetSpriteFlg()
    {
        string sw = IntPtrToString(script.GetCmdStr(), 260);	//フラグ名
        int n = script.GetCmdN();
        // The flag name is compared without regard to case, so addblend and ADDBLEND also match.
        // Any nonzero N turns the flag on: AddBlend with N 5 calls SetAddBlend(true). A name that
        // matches neither flag is ignored.
        if (string.Compare(sw, "AddBlend", true) == 0)
        {
            if (m_advMain != null)
                m_advMain.SetAddBlend(n != 0 ? true : false);
        }
        else if (string.Compare(sw, "WaitCheck", true) == 0)
        {
            if (m_advMain != null)
                m_advMain.SetWaitCheck(n != 0 ? true : false);
        }
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetSpriteImg()
    {
        string img = IntPtrToString(script.GetCmdStr(), 260);	//マスク画像、差分画像の名前指定
        if (m_advMain != null)
            m_advMain.SetSpriteImage(img);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComStartSpriteMovie()
    {
        int l = script.GetCmdN();		//0:STOP、//1:PLAY
        // Any nonzero N starts the sprite movie and zero stops it.
        if (m_advMain != null)
            m_advMain.StartSpriteMovie(l != 0 ? true : false);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeClear()
    {
        int x = script.GetCmdX();		//クリア対象のＩＤ
        int y = script.GetCmdY();		//0:ALL　1:MIX　2:MOV　3:MOV_DELAY　4:MOV_DELAY_ABS　5:ROT　6:ROT_DELAY　7:ROT_DELAY_ABS　8:SCL　9:SCL_DELAY　10:SCL_DELAY_ABS　11:CLR　12CLDR　13:CAC　14:CACDL　15:CACDA　16:WAIT　17:PARTS　18:SCENE/FLIP　19:TARGET
        if (m_advMain != null)
            m_advMain.AnimationClear(x, y);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeMove()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        // The move handlers forward N, X, Y, M, L and O unchanged. Only the ADVMain method differs
        // between the plain, D and DA forms, so any difference in delay or absolute coordinates
        // comes from that method.
        if (m_advMain != null)
            m_advMain.AddAnimationMove(n, x, y, m, l, o);
    }

    // delay付き移動
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeMoveD()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        if (m_advMain != null)
            m_advMain.AddAnimationMoveD(n, x, y, m, l, o);
    }

    // delay指定付き、移動
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeMoveDA()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        if (m_advMain != null)
            m_advMain.AddAnimationMoveDA(n, x, y, m, l, o);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeRot()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int z = script.GetCmdZ();	//動かす先Z
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        // Rotation adds Z, so seven values go to ADVMain, with Z between Y and M. The D and DA
        // forms below do the same.
        if (m_advMain != null)
            m_advMain.AddAnimationRot(n, x, y, z, m, l, o);
    }

    // 初期ディレイ指定付き
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeRotD()
    {
        int n = script.GetCmdN();	//キャラ番号
	
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int z = script.GetCmdZ();	//動かす先Z
	
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム

        if (m_advMain != null)
            m_advMain.AddAnimationRotD(n, x, y, z, m, l, o);
    }
	
    /* 絶対位置指定付き回転命令。見たら解るけどね	*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeRotDA()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int z = script.GetCmdZ();	//動かす先Z
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        if (m_advMain != null)
            m_advMain.AddAnimationRotDA(n, x, y, z, m, l, o);
    }

    // 以下コマンド詳細は、移動命令と同等
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeScale()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        // Scaling takes X and Y only, with no Z, and otherwise matches the move handlers.
        if (m_advMain != null)
            m_advMain.AddAnimationScale(n, x, y, m, l, o);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeScaleD()
    {
        int n = script.GetCmdN();	//キャラ番号
	
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
	
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム

        if (m_advMain != null)
            m_advMain.AddAnimationScaleD(n, x, y, m, l, o);
    }

    /* 絶対位置指定付き拡大縮小命令。見たら解るけどね	*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeScaleDA()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdX();	//動かす先X
        int y = script.GetCmdY();	//動かす先Y
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        if (m_advMain != null)
            m_advMain.AddAnimationScaleDA(n, x, y, m, l, o);
    }

    // 以下、コマンド詳細は、移動命令と同等
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeColor()
    {
        int n = script.GetCmdN();	//キャラ番号
        int a = script.GetCmdP();	//アルファ値
        int x = script.GetCmdX();	//動かす先Ｒ
        int y = script.GetCmdY();	//動かす先Ｇ
        int z = script.GetCmdZ();	//動かす先Ｂ
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        // Alpha is read from P but passed after the three colour slots, as the fifth argument: N,
        // X, Y, Z, P, M, L, O. The D and DA forms use the same order.
        if (m_advMain != null)
            m_advMain.AddAnimationColor(n, x, y, z, a, m, l, o);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeColorD()
    {
        int n = script.GetCmdN();	//キャラ番号
        int a = script.GetCmdP();	//アルファ値
        int x = script.GetCmdX();	//動かす先Ｒ
        int y = script.GetCmdY();	//動かす先Ｇ
        int z = script.GetCmdZ();	//動かす先Ｂ
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        if (m_advMain != null)
            m_advMain.AddAnimationColorD(n, x, y, z, a, m, l, o);
    }

    /* 絶対位置指定付き色相差命令。見たら解るけどね	*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeColorDA()
    {
        int n = script.GetCmdN();	//キャラ番号
        int a = script.GetCmdP();	//アルファ値
        int x = script.GetCmdX();	//動かす先Ｒ
        int y = script.GetCmdY();	//動かす先Ｇ
        int z = script.GetCmdZ();	//動かす先Ｂ
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        if (m_advMain != null)
            m_advMain.AddAnimationColorDA(n, x, y, z, a, m, l, o);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeWait()
    {
        int n = script.GetCmdN();	//待ち時間
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int o = script.GetCmdO();	//移動開始フレーム
        // No target number is given; N is the wait length and the three frame slots follow it.
        if (m_advMain != null)
            m_advMain.AddAnimationWait(n, m, l, o);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeParts()
    {
        int n = script.GetCmdN();	//ターゲットＩＤ番号
        int a = script.GetCmdP();	//切り出しＩＤ番号
        int m = script.GetCmdM();	//遷移フレーム
        int l = script.GetCmdL();	//接続フレーム
        int x = script.GetCmdO();	//移動開始フレーム
        // The O slot is read into a variable named x and passed last, after the cut-out number
        // from P.
        if (m_advMain != null)
            m_advMain.AddAnimationParts(n, a, m, l, x);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteCut()
    {
        int x = script.GetCmdX();	//始点X
        int y = script.GetCmdY();	//終点Y
        int l = script.GetCmdL();		//0:スクリプトで確保済みのメモリ　1:動的にメモリを確保する
        int m = script.GetCmdM();	//動的にメモリを確保した場合、参照できる番頭を渡す
        if (m_advMain != null)
            m_advMain.SpriteCut(x, y, l, m);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSpriteAnimeStart()
    {
        int n = script.GetCmdN();		//イベントコマンドの設定
        if (m_advMain != null)
            m_advMain.AddAnimationStart(n);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComEffectLoad()
    {
        string file = IntPtrToString(script.GetCmdStr(), 260);	//マスク画像
        int l = script.GetCmdN();	//キャラ番号
        int m = script.GetCmdL();	//最前面処理
        // N names the target. Only an L of exactly 1 turns on front-most drawing; any other L,
        // such as 2, counts as off.
        if (m_advEffect != null)
            m_advEffect.EffectLoad(l, file, (m == 1));
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComEffectIn()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdL();	//処理の設定
        string file = IntPtrToString(script.GetCmdStr(), 260);	//スクリプトコマンドstring
        // L goes to EffectIn as its mode value, and the command text is passed as a string for
        // ADVEffect to read.
        if (m_advEffect != null)
            m_advEffect.EffectIn(n, x, file);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComEffectOut()
    {
        int n = script.GetCmdN();	//キャラ番号
        int x = script.GetCmdL();	//処理の設定
        string file = IntPtrToString(script.GetCmdStr(), 260);	//スクリプトコマンドstring
        if (m_advEffect != null)
            m_advEffect.EffectOut(n, x, file);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComLensFlare()
    {
        int x = script.GetCmdX();
        int y = script.GetCmdY();
        int l = script.GetCmdL();
        int m = script.GetCmdM();
        int n = script.GetCmdN();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComZoom()
    {
        int x = script.GetCmdX();	//画面補完Ｘ	640
        int y = script.GetCmdY();	//画面補完Ｙ	360
        int l = script.GetCmdL();	//スクリプトコマンド(L)	３掛け
        int m = script.GetCmdM();	//スクリプトコマンド(M)	３掛け
        int n = script.GetCmdN();			//遷移にかかる時間
        if (m_advMain != null)
            m_advMain.Zoom(x, y, l, m, n);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComTalkClear()
    {
        if (m_advMain != null)
            m_advMain.talkClear();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComOnlyNextCom()
    {
        int n = script.GetCmdN();	//	0:1行実行しない  1:1行実行する
        // Any nonzero N becomes true.
        if (m_advMain != null)
            m_advMain.SetOnlyNext(n != 0 ? true : false);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetDifficulty()
    {
        int l = script.GetCmdL();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetMsgBoxMode()
    {
        int n = script.GetCmdN();	//０は範囲　１はウインドウ表示
        // The second argument to SetMsgBoxMode is always false from this handler.
        if (m_advMain != null)
            m_advMain.SetMsgBoxMode(n, false);
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetBgVisible()
    {
        int p = script.GetCmdP();
        int l = script.GetCmdL();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComSetSelectIcon()
    {
        int p = script.GetCmdP();
        int l = script.GetCmdL();
        int n = script.GetCmdN();
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComURLOpen()
    {
        string msg = IntPtrToString(script.GetCmdStr(), 260);	//ファイル名
    }
	
	// 凡例追加
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComNoticeSpeakerAdd()
    {
        int l = script.GetCmdL();		// 番号(0～3)
        int m = script.GetCmdM();		// ＡＢＧＲ
        int n = script.GetCmdN();		// Ｒ
        int o = script.GetCmdO();		// Ｇ
        int p = script.GetCmdP();		// Ｂ

        // The five slots go to NoticeSpeakerAdd in the order L, M, N, O, P.
        if (m_advCharaCtl != null)
            m_advCharaCtl.NoticeSpeakerAdd(l, m, n, o, p);
    }
	
	// 凡例全消し
    [AOT.MonoPInvokeCallback(typeof(script.TFuncCmd))]
    static void ComNoticeSpeakerAllClear()
    {
        if (m_advCharaCtl != null)
            m_advCharaCtl.NoticeSpeakerClear();
    }

	/* スクリプトコマンド、ここから下は関数		*/

    /* スクリプトコマンド　所領石高　はb52		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSyozaikoku()
    {
	    // Function handlers read the argument text for the current call with GetFuncStr, 256
	    // bytes, and return an int to the script library as the function's value.
	    string msg = IntPtrToString(script.GetFuncStr(), 256);
        int intTmp2 = 0;

	    return intTmp2;
    }

    /* スクリプトコマンド　所領武装率　はb53		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSyzaisiro()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　国数　はb51		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncKunisuu()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　城数　はb50		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSirosuu()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　所属大名　はb84		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSyzokudaimyou()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSyzokudaimyou2()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        List<int> parm = GetParam(msg);
        // GetParam splits the text at commas. Any count other than exactly one value is reported
        // through Debug.err_mes, and the value returned is 0 in both branches.
        if (parm.Count != 1) {
            Debug.err_mes("Tfunc_syzokudaimyou2 引数エラー\n");
        } else {
            int tmp = parm[0];
        }
        return intTmp2;
    }
	
    /* スクリプトコマンド　当主武将番号を返す	はb17		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncTousyu()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　武将番号	はb85		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncBusyoubanngou()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　国番号を知得する	はb54		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncKunibanngou()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　城番号を知得する	はb55		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSirobanngou()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　大名番号を知得する	はb56		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncDaimyobanngou()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　大名、武将の数を知得する、引数２つ	はb21		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncDaimyobusyousuu()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　国支配率	はb35		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncKunisihairitu()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　ゲームクリアの状況返す	はb36		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncGameClear()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　戦争終了までのターン数を知得する	はb16		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncTurnsuu()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　戦闘結果	はb86		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncBattle_kekka()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        // Returns 1 whatever the argument text holds.
        int intTmp2 = 1;
        return intTmp2;
    }

    /* スクリプトコマンド　記憶している戦闘データを返す	はb88		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncBattle_b()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　戦闘データターン数を知得する	はb89		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncBattle_t()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　戦術決定	はb90		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSakusen_d()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }
	
	
    /* スクリプトコマンド　選択された戦場を出す	はb43		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncBattle_d()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　戦闘何ラウンド目か知得する	はb18		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncRound()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　武将加入参照	はb19		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncB_add()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　武将退場参照	はb20		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncB_del()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　武将退場時に変った番号参照	はb21		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncB_hen()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　捕虜にする状況		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncHoryo_flg()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }
	
    /* スクリプトコマンド　空き城数	はb46		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncAki_siro()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　キャラフラグ取得		はb50		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncCharflg()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        List<int> parm = GetParam(msg);
        if (parm.Count == 1)
        {
            int characterID = parm[0];		//武将番号
        }
        return intTmp2;
    }
	
	
    /* スクリプトコマンド　城支配数	はb58		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSihai_siro()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }
	
    /* スクリプトコマンド　武将の生存	はb29		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSeizon()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

    /* スクリプトコマンド　オプションデータ関連処理		はb60		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncExCommand_01()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        return intTmp2;
    }

	
    /* スクリプトコマンド　相性度の変換率、行方不明率の変換	はb63		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncExCommand_08()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        int intTmp3 = 0, intTmp4 = 0;
        List<int> parm = GetParam(msg);
        // Two values are expected; any other count logs an error and returns 0.
        if(parm.Count != 2){
            Debug.err_mes("Tfunc_ExCommand_08 引数エラー\n");
            intTmp2 = 0;
        }else{
            intTmp3 = parm[0];
            intTmp4 = parm[1];
            List<ushort> tmp = new List<ushort>();
            intTmp2 = tmp.Count;
        }
        return intTmp2;
    }
	
    /* スクリプトコマンド　デフォルト武将ステージ割り当てデータの取得 	はb69		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncExCommand_14()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        int intTmp3 = 0;
        List<int> parm = GetParam(msg);
        // Returns 1 when the text holds exactly one value. Otherwise it returns 0 and logs an
        // error, so the result reflects only the argument count.
        if(parm.Count != 1){
            intTmp2 = 0;
            Debug.err_mes("Tfunc_ExCommand_14 引数エラー\n");
        }else{
            intTmp2 = 1;
            intTmp3 = parm[0];
            List<int> tmp = new List<int>();
        }
        return intTmp2;
    }

    /* スクリプトコマンド　裏エンドのフラグ管理 	はb48		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncExCommand_17()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        int intTmp3 = 0;
        int intTmp4 = 0;
        // Passes true for IsBusho to GetParam. The result is 1 whatever the argument count, and no
        // error is logged when the count is not two.
        List<int> parm = GetParam(msg, true);
        if(parm.Count == 2){
            intTmp3 = parm[0];
            intTmp4 = parm[1];
        }
        intTmp2 = 1;
        return intTmp2;
    }

	
    /* スクリプトコマンド　チェンジキーRRRRRRの有無 	はb19		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncKeydeadchk()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }
	


    /* スクリプトコマンド　国番号から城番号を取得する	はb41		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSirobanngou_kuni()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        intTmp2 = -1;
        List<string> parm = GetString(msg);

        return intTmp2;
    }
	
	
    /* スクリプトコマンド　国番号から支配城番号を取得する	はb42		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncSirosihai_kuni()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        intTmp2 = 0;
        int intTmp3 = 0;
        List<string> parm = GetString(msg);

        return intTmp2;
    }
	

    /* スクリプトコマンド　指定国に居る、味方チーム番号を知得する	はb101		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncTeamno_usr()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }


    /* スクリプトコマンド　指定国に居る、敵チーム番号を知得する	はb102		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncTeamno_ene()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　武将番号を指定して、その武将がチーム何番かを知得する	はb100		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncTeamno()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　イベントを読んだフラグ	はb97		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncIs_read_ev()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　シナリオを終了しているフラグ	はb10		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncIs_clear_scn()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
        int tmp;
        List<int> parm = GetParam(msg);
        if(parm.Count != 1){
            Debug.err_mes("Tfunc_is_clear_scn 引数エラー\n");
        }else{
            tmp = parm[0];
            // The single value becomes a bit mask by shifting 1 left by it: 3 gives 8. C# masks an
            // int shift count to its low five bits, so 33 also gives 2.
            int tmp2 = 1 << tmp;
        }
        return intTmp2;
    }


    /* スクリプトコマンド　チュートリアルのアイテムの番号	はb24		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncItembanngou()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    /* スクリプトコマンド　チュートリアルでコマンド入力が可能かどうか	はb68		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncIs_tutorial_cmd()
    {
	    string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int intTmp2 = 0;
	    return intTmp2;
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncMission_clear()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);	//処理に渡す、タグ文
        int strValue = -1;
        int intTmp2 = 0;
	    bool is_num = int.TryParse(msg, out strValue);
        // The text must parse as a whole integer, such as 12, or an error is logged. Unlike
        // GetParamNum, no switch name is looked up here. The result is 0 in either case.
        if(int.TryParse(msg, out strValue) == true){
        }else{
            Debug.err_mes("FuncMission_clear : 数値以外が引数に設定されている\n");
        }
        return intTmp2;
    }

    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncDaimyo_adjacent()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);
        List<int> parm = GetParam(msg, true);
        if(parm.Count == 2){
            // The two values are narrowed to byte in an unchecked cast, so 300 becomes 44 and -1
            // becomes 255. With any count other than two nothing is read, and the result is 0
            // either way.
            byte b1 = (byte)parm[0];
            byte b2 = (byte)parm[1];
        }

        return 0;
    }

	
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncBusyo_tosyu()
    {
        string msg = IntPtrToString(script.GetFuncStr(), 256);
        List<int> parm = GetParam(msg, true);
        if(parm.Count == 2){
            int i1 = parm[0];
            int i2 = parm[1];
        }
        return 0;
    }

    /* スクリプトコマンド　味方大名初期化制限処理		*/
    [AOT.MonoPInvokeCallback(typeof(script.TFuncFunc))]
    static int FuncInit_daimyo()
    {
        return 0;
    }


    /// <summary>
    /// Wait handlers are registered in InitFunc under command numbers and report true while the
    /// condition they check still holds. The ones built on ADVMain return false when ADVMain is
    /// missing.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitCheck()
    {
        if (m_advMain == null)
            return false;
        
        // Registered at slot 0, which no SCRIPT member uses because the numbering starts at 1. It
        // reports true only while the jump state is on.
        if (m_advMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP))
            return true;
        
        return false;
    }
    
    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitBgLoad()
    {
        if (m_advMain == null)
            return false;
        
        // Background and CG loads use the same test: ADVMain is waiting or a flip is still
        // running.
        if (m_advMain.IsWait() || m_advMain.IsFlipRun())
            return true;
        return false;
    }
    
    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitCgLoad()
    {
        if (m_advMain == null)
            return false;

        if (m_advMain.IsWait() || m_advMain.IsFlipRun())
            return true;
        return false;
    }
    
    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitWaitDraw()
    {
        if (m_advMain == null)
            return false;
        
        // Adds character, effect and zoom activity to the load checks. WaitWaitDrawAnime below
        // adds sprite and background animation on top of this.
        if (m_advMain.IsWait() || m_advMain.IsFlipRun() || m_advMain.IsCharaRun() || m_advMain.IsEffectRun() || m_advMain.IsZoomRun())
            return true;
        
        return false;
    }
    
    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitWaitDrawAnime()
    {
        if (m_advMain == null)
            return false;
        
        // The widest check in this class: any of the seven ADVMain activity tests being true keeps
        // it reporting true.
        if (m_advMain.IsWait() || m_advMain.IsFlipRun() || m_advMain.IsCharaRun() || m_advMain.IsEffectRun() || m_advMain.IsZoomRun() || m_advMain.IsSpriteAnimeRun() || m_advMain.IsBGAnimeRun())
            return true;
        
        return false;
    }
    
    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitTalkEnd()
    {
        if (m_advMain == null)
            return false;
        
        // Talk end and select end both depend on IsWait alone.
        if (m_advMain.IsWait())
            return true;
        
        return false;
    }

    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitSelectEnd()
    {
        if (m_advMain == null)
            return false;
        
        if (m_advMain.IsWait())
            return true;
        
        return false;
    }

    // ロード完了待ち  シーン状態を待ちます
    [AOT.MonoPInvokeCallback(typeof(script.TWaitCmd))]
    static bool WaitSetBlockLabel()
    {
        // Hands off to CreateADV, which returns true until the ADV scene has supplied ADVMain
        // through SetSceneADV. Its first call is what requests the scene.
        return CreateADV();
    }

    /// <summary>
    /// Registered with SetWaitAfterCmd and the TWaitAfterCmd delegate instead of SetWaitCmd. It
    /// reports true while ADVMain is still loading asynchronously.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(script.TWaitAfterCmd))]
    static bool WaitLoadSprite()
    {
        if (m_advMain == null)
            return false;

        if (m_advMain.IsLoadingAsync())
            return true;
        
        return false;
    }

    // 関数
    [AOT.MonoPInvokeCallback(typeof(script.TFuncBL))]
    static void ScriptBlockLabel()
    {
        //全ブロックラベルを読みながら、指定フラグ番と会っているのどれかを使う
        if (ScriptManager.GetGameModeState() == ScriptManager.GAME_MODE_STATE.TITLE_PLAY_ADV)
        {
            // Registered through SetFuncBL, and it acts only in TITLE_PLAY_ADV mode. A false from
            // BLJump logs that the block label was not found and that the loaded save data cannot
            // be used with this script. This handler then returns normally.
            if (!script.BLJump())
            {
                Debug.err_mes("ブロックラベルが見つかりませんでした。\n使用しているスクリプトでは、ロードしたセーブデータを使用する事はできません。\n");
            }
        }
    }

    //--------------------------------------------------
    //	文字列から数値を取得
    //--------------------------------------------------
    static List<int> GetParam(string pParam, bool IsBusho = false)
    {
        // Splits the text with GetString and converts each piece with GetParamNum, giving one int
        // per piece in the same order. For 3, +, foo the result is 3, 1 and the value of the
        // switch named foo, or 0 if there is none. IsBusho is passed on to GetParamNum.
        List<string> list = GetString(pParam);
        List<int> outList = new List<int>(list.Count);

        for (int i = 0; i < list.Count; ++i)
        {
            // 数値に変換してリストに加えます
            outList.Add(GetParamNum(list[i], IsBusho));
        }

        return outList;
    }
	
	/* スクリプトコマンド、検索処理	*/
    static List<string> GetString(string pParam)
    {
        // The whole text is trimmed, cut at each comma, and every piece is trimmed of spaces and
        // tabs again. A space, 1, a space, a comma, 2, a comma and x gives the list 1, 2 and x. A
        // trailing comma adds nothing: 1 followed by a comma leaves an empty remainder, the loop
        // ends, and only 1 is listed.
        List<string> list = new List<string>();

        // string.Copy throws ArgumentNullException when given null, so a null pParam fails here
        // before any splitting.
        string param = string.Copy(pParam);
        param = ScriptDLL.Trim(param);
        while (param.Length != 0)
        {
            // , で区切られた文字列毎に。
            int tmp = param.IndexOf(',');
            string next;
            // The text before the first comma becomes the next piece and the text after it becomes
            // the new remainder, so the pieces come out left to right.
            if (tmp != -1)
            {
                next = param.Substring(0, tmp);//matching
                param = param.Substring(tmp+1);//matched
            }
            else
            {
                next = param;
                param = string.Empty;
            }
            // Each piece is trimmed separately, so blanks around commas never end up in the values
            // GetParamNum parses or looks up.
            next = ScriptDLL.Trim(next);
            list.Add(next);
        }

        return list;
    }

    /* スクリプトコマンド、データ要求		*/
    static int GetParamNum(string rfString, bool IsBushoNum)
    {

        //+でくくってあったら続柄リクエスト?
        if (rfString == "+")
        {
            return 1;
        }
        // A lone + or - maps to 1 or -1 before any parsing. A signed number such as -5 does not
        // match these checks and goes on to int.TryParse, which gives -5.
        if (rfString == "-")
        {
            return -1;
        }

        int ret = 0;
        // int.TryParse with its default settings also accepts a leading sign and surrounding
        // whitespace. A value too large for int fails and goes to the switch lookup like any other
        // name.
        if (int.TryParse(rfString, out ret))
        {
            return ret;
        }
        else
        {
            // 文字列は変数かな？
            ret = script.GetSwDataStr(rfString);
            // Any text that is not a number is treated as a switch name, and int.MinValue from
            // GetSwDataStr marks a name that was not found, which gives 0. So an unknown name and
            // a switch holding 0 look the same to the caller, and a switch whose stored value is
            // int.MinValue also reads as 0.
            if (ret != int.MinValue)
            {
                return ret;
            }
        }

        return 0;
    }
	/* スクリプトコマンド、整理処理		*/
    static string Trim(string rfStr)
    {
        // Removes only spaces and tabs from both ends, so unlike string.Trim it leaves newlines
        // and other whitespace in place. A tab, a space, ab and two spaces becomes ab. A string of
        // only blanks is emptied by this first loop, and the second loop then has nothing to
        // count.
        int tmp1 = 0;
        while (tmp1 < rfStr.Length && (rfStr[tmp1] == '\t' || rfStr[tmp1] == ' '))
        {
            tmp1++;
        }
        if (tmp1 > 0)
        {
            rfStr = rfStr.Remove(0, tmp1);
        }
        int tmp2 = 0;
        // Counts blanks backwards from the end, stops at the first other character, and then
        // removes them all in one Remove call.
        for (int i = rfStr.Length - 1; i >= 0; i--)
        {
            if (rfStr[i] != '\t' && rfStr[i] != ' ')
            {
                break;
            }
            tmp2++;
        }

        if (tmp2 > 0)
        {
            rfStr = rfStr.Remove(rfStr.Length - tmp2);
        }
        return rfStr;
    }

    //
    //ADVシーン遷移指令
    //
    //@return:bool シーン遷移待ちが続くか否かを真偽値で
    //
    private static bool CreateADV()
    {
        // The scene is requested only when no request is pending, ADVMain is still null and the
        // ADV scene is not already current. In PLAY_EV_ADV mode the ADV scene is added on top, so
        // ComEventEnd can leave it with SetSceneBack; in other modes it replaces the current
        // scene.
        if (!s_isCreateADV)
        {
            // シーン遷移指令
            if (m_advMain == null)
            {
                // If the ADV scene is already current but ADVMain has not registered yet, nothing
                // is requested, and the method keeps returning true until ADVMain arrives.
                if (!SceneManager.IsScene(SceneManager.GAME_SCENE.ADV))
                {
                    if (ScriptManager.GetGameModeState() == ScriptManager.GAME_MODE_STATE.PLAY_EV_ADV)
                    {
                        SceneManager.SetSceneAdd(SceneManager.GAME_SCENE.ADV, SceneManager.TRANS_EFFECT.NONE);
                    }
                    else
                    {
                        SceneManager.SetScene(SceneManager.GAME_SCENE.ADV, SceneManager.TRANS_EFFECT.NONE);
                    }
                    s_isCreateADV = true;
                }
            }
        }

        // True means keep waiting. Once SetSceneADV has supplied ADVMain, the button cover is
        // disabled, the request flag is reset for the next scene, and returning false ends the
        // wait.
        if (m_advMain == null)
            return true;

        // ADV作成完了
        m_advMain.SetBtnCoverDisable();	//仕様変更に伴い、枠表示演出をせずに正常にキーを受け付ける為に使う
        s_isCreateADV = false;

        return false;
    }


    //--------------------------
    // 関数の初期化
    //--------------------------
    static void InitFunc()
    {
        //コマンドの設定
        script.SetFuncCmd((short)SCRIPT.ComCharLoad, ComCharLoad);		//キャラクターを事前に読んでおく
        // Command handlers are registered under their SCRIPT value cast to short, and function
        // handlers under their TFuncCom value. A handler defined above but not listed here is not
        // handed to the library by this class. Adding a command means adding an enum member in the
        // right position and a line here.
        script.SetFuncCmd((short)SCRIPT.ComBgLoad, ComBgLoad);			//背景をロードする
        script.SetFuncCmd((short)SCRIPT.ComCgLoad, ComCgLoad);			//CGをロードする
        script.SetFuncCmd((short)SCRIPT.ComCharIn, ComCharIn);			//キャラクターを登場する
        script.SetFuncCmd((short)SCRIPT.ComCharOut, ComCharOut);			//キャラクターを退場する
        script.SetFuncCmd((short)SCRIPT.ComCharMove, ComCharMove);		//キャラクターを移動する
        script.SetFuncCmd((short)SCRIPT.ComFlip, ComFlip);				//画面切りかえする
        script.SetFuncCmd((short)SCRIPT.ComFlipRot, ComFlipRot);			//切り替え時画面回転設定
        script.SetFuncCmd((short)SCRIPT.ComTalkStart, ComTalkStart);		//会話開始
        script.SetFuncCmd((short)SCRIPT.ComTalkStartAdd, ComTalkStartAdd);//会話開始(版権一緒の時に使う)
        script.SetFuncCmd((short)SCRIPT.ComTalkEnd, ComTalkEnd);			//会話終了
        script.SetFuncCmd((short)SCRIPT.ComSetMeetSw, ComSetMeetSw);		//会った人物のセット
        script.SetFuncCmd((short)SCRIPT.ComGetPlayMode, ComGetPlayMode);	//再生モードの取得
        script.SetFuncCmd((short)SCRIPT.ComGetSkipF, ComGetSkipF);		//スキップフラグを取得する
        script.SetFuncCmd((short)SCRIPT.ComSelectAdd, ComSelectAdd);		//選択肢追加
        script.SetFuncCmd((short)SCRIPT.ComSelect, ComSelect);			//選択肢
        script.SetFuncCmd((short)SCRIPT.ComSelectEnd, ComSelectEnd);		//選択肢終了
        script.SetFuncCmd((short)SCRIPT.ComBgmStart, ComBgmStart);		//BGM再生
        script.SetFuncCmd((short)SCRIPT.ComBgmStartLoop, ComBgmStartLoop);//ループ付BGM再生
        script.SetFuncCmd((short)SCRIPT.ComBgmStop, ComBgmStop);			//BGM停止
        script.SetFuncCmd((short)SCRIPT.ComBgVoiceStart, ComBgVoiceStart);//背景ボイス再生
        script.SetFuncCmd((short)SCRIPT.ComBgVoiceStop, ComBgVoiceStop);	//背景ボイス停止
        script.SetFuncCmd((short)SCRIPT.ComVoiceStop, ComVoiceStop);		//ボイス停止
        script.SetFuncCmd((short)SCRIPT.ComSeStart, ComSeStart);			//効果音再生
        script.SetFuncCmd((short)SCRIPT.ComSeStartLoop, ComSeStartLoop);	//ループ付効果音再生
        script.SetFuncCmd((short)SCRIPT.ComPlayMovie, ComPlayMovie);		//ムービーを再生する
        script.SetFuncCmd((short)SCRIPT.ComSeStop, ComSeStop);			//効果音停止
        script.SetFuncCmd((short)SCRIPT.ComMainMenu, ComMainMenu);		//メインメニューへ遷移する
        script.SetFuncCmd((short)SCRIPT.ComCgFlagOn, ComCgFlagOn);		//ＣＧデータを見たフラグをＯＮにする
        script.SetFuncCmd((short)SCRIPT.ComEventFlagOn, ComEventFlagOn);	//イベントデータを見たフラグをＯＮにする
        script.SetFuncCmd((short)SCRIPT.ComSerifFlagOn, ComSerifFlagOn);	//シーンを見たフラグをＯＮにする
        script.SetFuncCmd((short)SCRIPT.ComSetShareFlg, ComSetShareFlg);	//複数スクリプト間のフラグを設定する
        script.SetFuncCmd((short)SCRIPT.ComGetShareFlg, ComGetShareFlg);	//複数スクリプト間のフラグを取得する
        script.SetFuncCmd((short)SCRIPT.ComEventEnd, ComEventEnd);		//イベント終了
        script.SetFuncCmd((short)SCRIPT.ComSkipOFF, ComSkipOFF);			//スキップを解除する
        script.SetFuncCmd((short)SCRIPT.ComMessageOFF, ComMessageOFF);	//メッセージ表示OFF
        script.SetFuncCmd((short)SCRIPT.ComSLGmode, ComSLGmode);			//ＳＬＧモード
        script.SetFuncCmd((short)SCRIPT.ComSetEndingFlag, ComSetEndingFlag);	//エンディングリストフラグセット
        script.SetFuncCmd((short)SCRIPT.ComSetBlockLabel, ComSetBlockLabel);//ブロックラベル指定
        script.SetFuncCmd((short)SCRIPT.ComPairEnding, ComPairEnding);	//ペアエンディング画面へ
        script.SetFuncCmd((short)SCRIPT.ComSetSprite, ComSetSprite);		//スプライト設定
        script.SetFuncCmd((short)SCRIPT.ComSetSpriteFlg, ComSetSpriteFlg);//スプライト用各種フラグ
        script.SetFuncCmd((short)SCRIPT.ComSetSpriteImg, ComSetSpriteImg);//マスク画像、差分画像の名前指定
        script.SetFuncCmd((short)SCRIPT.ComStartSpriteMovie, ComStartSpriteMovie);//SpriteTexuture再生、開始
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeClear, ComSpriteAnimeClear);//アニメデータのクリア
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeMove, ComSpriteAnimeMove);	//スプライトアニメ、移動
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeMoveD, ComSpriteAnimeMoveD);//スプライトアニメ、移動、ディレイ指定有
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeMoveDA, ComSpriteAnimeMoveDA);//スプライトアニメ、移動、ディレイ指定有、絶対座標指定
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeRot, ComSpriteAnimeRot);	//スプライトアニメ、回転
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeRotD, ComSpriteAnimeRotD);	//スプライトアニメ、回転、ディレイ指定有
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeRotDA, ComSpriteAnimeRotDA);	//スプライトアニメ、回転、ディレイ指定有、終了値指定
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeScale, ComSpriteAnimeScale);//スプライトアニメ、拡大縮小
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeScaleD, ComSpriteAnimeScaleD);//スプライトアニメ、拡大縮小、ディレイ指定有
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeScaleDA, ComSpriteAnimeScaleDA);//スプライトアニメ、拡大縮小、ディレイ指定有、終了値指定
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeColor, ComSpriteAnimeColor);//スプライトアニメ、彩度
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeColorD, ComSpriteAnimeColorD);//スプライトアニメ、彩度、ディレイ指定有
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeColorDA, ComSpriteAnimeColorDA);//スプライトアニメ、彩度、ディレイ指定有、終了値指定
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeWait, ComSpriteAnimeWait);	//間を開ける
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeParts, ComSpriteAnimeParts);//パーツ更新
        script.SetFuncCmd((short)SCRIPT.ComSpriteCut, ComSpriteCut);			//スプライから一部切り出し設定
        script.SetFuncCmd((short)SCRIPT.ComSpriteAnimeStart, ComSpriteAnimeStart);//Parallelアニメ開始
        script.SetFuncCmd((short)SCRIPT.ComEffectLoad, ComEffectLoad);		//エフェクトロード
        script.SetFuncCmd((short)SCRIPT.ComEffectIn, ComEffectIn);			//エフェクトイン
        script.SetFuncCmd((short)SCRIPT.ComEffectOut, ComEffectOut);			//エフェクトアウト
        script.SetFuncCmd((short)SCRIPT.ComLensFlare, ComLensFlare);			//レンズフレア
        script.SetFuncCmd((short)SCRIPT.ComZoom, ComZoom);					//ズーム
        script.SetFuncCmd((short)SCRIPT.ComTalkClear, ComTalkClear);			//セリフ初期化
        script.SetFuncCmd((short)SCRIPT.ComOnlyNextCom, ComOnlyNextCom);		//会話中コマンド実行時にスキップしない
        script.SetFuncCmd((short)SCRIPT.ComSetMsgBoxMode, ComSetMsgBoxMode);	//メッセージボックス画像セット
        script.SetFuncCmd((short)SCRIPT.ComSetBgVisible, ComSetBgVisible);	//過去会話表示時背景
        script.SetFuncCmd((short)SCRIPT.ComSetSelectIcon, ComSetSelectIcon);	//選択アイコン変更
        script.SetFuncCmd((short)SCRIPT.ComURLOpen, ComURLOpen);				//Web表示用
        script.SetFuncCmd((short)SCRIPT.ComNoticeSpeakerAdd, ComNoticeSpeakerAdd);//凡例追加
        script.SetFuncCmd((short)SCRIPT.ComNoticeSpeakerAllClear, ComNoticeSpeakerAllClear);//凡例全クリア

        //--------------------------------------
        //	関数
        //--------------------------------------
        script.SetFuncFunc((short)TFuncCom.Tfunc_syozaikoku, FuncSyozaikoku);			//所属国の参照
        // Functions are keyed by TFuncCom, which numbers from 0 independently of SCRIPT. The order
        // of these calls does not matter; only the value each one is registered under does.
        script.SetFuncFunc((short)TFuncCom.Tfunc_syzaisiro, FuncSyzaisiro);			//所属城数を参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_kunisuu, FuncKunisuu);				//国数
        script.SetFuncFunc((short)TFuncCom.Tfunc_sirosuu, FuncSirosuu);				//城数
        script.SetFuncFunc((short)TFuncCom.Tfunc_syzokudaimyou, FuncSyzokudaimyou);	//所属大名の参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_syzokudaimyou2, FuncSyzokudaimyou2);//所属大名の参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_tousyu, FuncTousyu);				//当主の参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_busyoubanngou, FuncBusyoubanngou);	//武将の参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_kunibanngou, FuncKunibanngou);		//国番号の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_sirobanngou, FuncSirobanngou);		//城番号の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_daimyobanngou, FuncDaimyobanngou);	//大名番号の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_daimyobusyousuu, FuncDaimyobusyousuu);//大名武将数の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_kunisihairitu, FuncKunisihairitu);	//国支配率の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_gameClear, FuncGameClear);			//ゲームクリア状況の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_turnsuu, FuncTurnsuu);				//ターン数の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_battle_kekka, FuncBattle_kekka);	//戦闘結果の取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_battle_b, FuncBattle_b);			//記憶している戦闘データを返す
        script.SetFuncFunc((short)TFuncCom.Tfunc_battle_t, FuncBattle_t);			//記憶している戦闘ターン数データを返す
        script.SetFuncFunc((short)TFuncCom.Tfunc_sakusen_d, FuncSakusen_d);			//戦術決定
        script.SetFuncFunc((short)TFuncCom.Tfunc_battle_d, FuncBattle_d);			//戦場を出す
        script.SetFuncFunc((short)TFuncCom.Tfunc_round, FuncRound);					//ラウンドを報告する
        script.SetFuncFunc((short)TFuncCom.Tfunc_b_add, FuncB_add);					//武将加入参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_b_del, FuncB_del);					//武将退場参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_b_hen, FuncB_hen);					//武将退場時に変った番号参照
        script.SetFuncFunc((short)TFuncCom.Tfunc_horyo_flg, FuncHoryo_flg);			//捕虜にする状況
        script.SetFuncFunc((short)TFuncCom.Tfunc_aki_siro, FuncAki_siro);			//空き城数
        script.SetFuncFunc((short)TFuncCom.Tfunc_charflg, FuncCharflg);				//キャラフラグ取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_sihai_siro, FuncSihai_siro);		//城支配数
        script.SetFuncFunc((short)TFuncCom.Tfunc_seizon, FuncSeizon);				//武将の生存
        script.SetFuncFunc((short)TFuncCom.Tfunc_ExCommand_01, FuncExCommand_01);	//オプションデータ関連処理
        script.SetFuncFunc((short)TFuncCom.Tfunc_ExCommand_08, FuncExCommand_08);	//相性度の変換率、行方不明率の変換
        script.SetFuncFunc((short)TFuncCom.Tfunc_ExCommand_14, FuncExCommand_14);	//デフォルト武将ステージ割り当てデータの取得
        script.SetFuncFunc((short)TFuncCom.Tfunc_ExCommand_17, FuncExCommand_17);	//裏エンドのフラグ管理
        script.SetFuncFunc((short)TFuncCom.Tfunc_keydeadchk, FuncKeydeadchk);			//チェンジキーRRRRRRの有無
        script.SetFuncFunc((short)TFuncCom.Tfunc_sirobanngou_kuni, FuncSirobanngou_kuni);//国番号から城番号を取得する
        script.SetFuncFunc((short)TFuncCom.Tfunc_sirosihai_kuni, FuncSirosihai_kuni);//支配城国番号から城番号を取得する
        script.SetFuncFunc((short)TFuncCom.Tfunc_teamno_usr, FuncTeamno_usr);		//指定国に居る、味方チーム番号を知得する
        script.SetFuncFunc((short)TFuncCom.Tfunc_teamno_ene, FuncTeamno_ene);		//指定国に居る、敵チーム番号を知得する
        script.SetFuncFunc((short)TFuncCom.Tfunc_teamno, FuncTeamno);				//武将番号を指定して、その武将がチーム何番かを知得する
        script.SetFuncFunc((short)TFuncCom.Tfunc_is_read_ev, FuncIs_read_ev);		//イベントを読んだフラグ
        script.SetFuncFunc((short)TFuncCom.Tfunc_is_clear_scn, FuncIs_clear_scn);	//シナリオを終了しているフラグ
        script.SetFuncFunc((short)TFuncCom.Tfunc_itembanngou, FuncItembanngou);		//チュートリアルのアイテムの番号
        script.SetFuncFunc((short)TFuncCom.Tfunc_is_tutorial_cmd, FuncIs_tutorial_cmd);//チュートリアルでコマンド入力が可能かどうか
        script.SetFuncFunc((short)TFuncCom.Tfunc_mission_clear, FuncMission_clear);	//ミッションのクリア状況
        script.SetFuncFunc((short)TFuncCom.Tfunc_daimyo_adjacent, FuncDaimyo_adjacent);//２大名同士が近接しているかどうか
        script.SetFuncFunc((short)TFuncCom.Tfunc_busyo_tosyu, FuncBusyo_tosyu);	//対象大名から見た武将の当主との関係
        script.SetFuncFunc((short)TFuncCom.Tfunc_init_daimyo, FuncInit_daimyo);		//味方大名初期化制限処理

        //--------------------------------------
        //	乱数
        //--------------------------------------
        script.SetFuncRand(RandManager.RandInt);

        //スクリプトをＪＵＭＰさせる待機処理
        script.SetWaitCmd(0, WaitCheck);				//指定フレーム数待機する
        // The background and CG wait checks are registered under the same numbers as the ComBgLoad
        // and ComCgLoad handlers, so each of these commands has both a handler and a wait check.
        script.SetWaitCmd((short)SCRIPT.ComBgLoad, WaitBgLoad);			//背景ロード終了を待つ
        script.SetWaitCmd((short)SCRIPT.ComCgLoad, WaitCgLoad);			//CGロード終了を待つ
        script.SetWaitCmd((short)SCRIPT.ComWaitDraw, WaitWaitDraw);		//ウインドウ枠まで消えるのを待つ
        script.SetWaitCmd((short)SCRIPT.ComWaitDrawAnime, WaitWaitDrawAnime);//アニメ部分も含め終了するのを待つ
        script.SetWaitCmd((short)SCRIPT.ComTalkEnd, WaitTalkEnd);			//会話終了を待つ
        script.SetWaitCmd((short)SCRIPT.ComSelectEnd, WaitSelectEnd);		//選択肢終了を待つ
        // In this class CreateADV is reached only through this wait, so the block label command is
        // what first requests the ADV scene.
        script.SetWaitCmd((short)SCRIPT.ComSetBlockLabel, WaitSetBlockLabel);//ブロックラベル指定終了を待つ
        // ComWaitLoadSprite has no command handler in this class; only its after-wait check is
        // registered.
        script.SetWaitAfterCmd((short)SCRIPT.ComWaitLoadSprite, WaitLoadSprite);//スプライトロード終了待ち

        // ファンクエリ設定
        // JumpLabelでブロックラベルを指定する
        script.SetFuncBL(ScriptBlockLabel);
    }
	
    /* スクリプトコマンド、初期化処理		*/
    public static void DLLInit()
    {
        // スクリプトライブラリの初期化
        script.ScriptInit();
        // functionの設定
        InitFunc();

        // 各マネージャー参照先の設定
        m_dataMgr = SceneManager.GetDataManager();

        // DLLInit must run before any command that uses m_dataMgr, such as ComBgmStop, and before
        // the first CreateADV, since it clears the pending-request flag. The library is
        // initialised before InitFunc registers the callbacks.
        s_isCreateADV = false;
    }
	
    /* スクリプトコマンド系統		*/
    protected void DataLinkReset()
    {
        //セーブデータの参照先を再設定する
        m_dataMgr = SceneManager.GetDataManager();
    }

    /// <summary>
    /// Publishes the ADV scene's components to the static fields the handlers use. Once main is
    /// set, the next CreateADV call ends its wait. Passing null for a part makes the handlers that
    /// check that part skip their calls.
    /// </summary>
    protected static void SetSceneADV(ADVMain main, ADVCharaControl charaCtl, ADVBg bg, ADVEffect efc, ADVSelect select, ADVAudioManager sound)
    {
        m_advMain = main;
        m_advCharaCtl = charaCtl;
        m_advBG = bg;
        m_advEffect = efc;
        m_advSelect = select;
        m_advSound = sound;
    }

    /// <summary>
    /// Clears ADVMain, the character control, the background and the pending-scene flag. The
    /// effect, selector and audio references keep their values until the next SetSceneADV replaces
    /// them. With ADVMain null again, the next block label wait requests a fresh ADV scene.
    /// </summary>
    protected static void ResetSceneADV(){
	    m_advMain		= null;
	    m_advCharaCtl	= null;
	    m_advBG			= null;
	    s_isCreateADV	= false;
    }

    /// <summary>
    /// Meant for scene changes: asks ADVMain to reset its view, and does nothing before SetSceneADV
    /// has run.
    /// </summary>
    public static void OutSceneInit()
    {
	    // シーン切り替え時に実行する初期化処理
	    if (m_advMain != null)
		    m_advMain.InitView();
    }

    public static string IntPtrToString(IntPtr p, int size)
    {
        // Marshal.Copy reads exactly size bytes from p whatever the text length, so p must point
        // to a buffer at least that long. The sizes used in this class are 260 for command
        // strings, 512 for talk words, 256 for function text, 128 for choices and 64 for voice
        // files. EncodeString.Encode then turns the whole buffer into the string.
        byte[] bytes = new byte[size];
        Marshal.Copy(p, bytes, 0, size);
        return EncodeString.Encode(bytes);
    }
}
