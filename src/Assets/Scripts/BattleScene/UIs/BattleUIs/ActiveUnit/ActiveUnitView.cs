using UnityEngine;
using UnityEngine.UI;
using Battle.Script.UIs.Menus;
using Spine.Unity;

namespace Battle.Script.UIs.ActiveUnit
{
    /// <summary>
    /// Command bar view. The first instance to reach Start becomes s_instance, which the
    /// presenter's auto check and IsActiveSpineCmdStatic use.
    /// </summary>
    public class ActiveUnitView : MonoBehaviour
    {
        /// <summary>
        /// 通常攻撃ボタン
        /// </summary>
		[SerializeField] private ButtonExtention _CmdBtnAttack = default(ButtonExtention);

        /// <summary>
        /// スキルボタン
        /// </summary>
		[SerializeField] private ButtonExtention _CmdBtnSkill0 = default(ButtonExtention);

        /// <summary>
        /// 必殺ボタン
        /// </summary>
		[SerializeField] private ButtonExtention _CmdBtnSpecial = default(ButtonExtention);

        /// <summary>
        /// スキルの説明の窓
        /// </summary>
		[SerializeField] private GameObject _SkillWindow = default(GameObject);

        /// <summary>
        /// スキルの名前
        /// </summary>
		[SerializeField] private Text _SkillName = default(Text);

        /// <summary>
        /// スキルの情報テキスト
        /// </summary>
		[SerializeField] private Text _SkillInfo = default(Text);

        /// <summary>
        /// 中心メニューの窓プレゼンターを取得
        /// エクセルのxDK-188の1.
        /// </summary>
		[SerializeField] private MenuPresenter _MenuPresenter = null;

        /// <summary>
        /// 入力不可のコマンドボタンなどの親
        /// </summary>
        [SerializeField] private GameObject _CmdParent = null;

        /// <summary>
        /// スプラインの下の枠組み
        /// </summary>
		[SerializeField] private GameObject _CmdBar = default(GameObject);

        /// <summary>
        /// スプラインの親
        /// </summary>
        [SerializeField] private GameObject _SpineCmdParent = null;

        /// <summary>
        /// アタックボタンのスプライン
        /// </summary>
        [SerializeField] private SkeletonAnimation _CmdAtk = null;

        /// <summary>
        /// スキルボタンのスプライン
        /// </summary>
        [SerializeField] private SkeletonAnimation _CmdSkill = null;

        /// <summary>
        /// SPボタンのスプライン
        /// </summary>
        [SerializeField] private SkeletonAnimation _CmdSp = null;

        /// <summary>
        /// 自インスタンス
        /// </summary>
        public static ActiveUnitView s_instance;

        /// <summary>
        /// 通常攻撃ボタン
        /// </summary>
        public ButtonExtention CmdBtnAttack
        {
            get{ return _CmdBtnAttack; }
        }

        /// <summary>
        /// スキルボタン
        /// </summary>
        public ButtonExtention CmdBtnSkill0
        {
            get{ return _CmdBtnSkill0; }
        }

        /// <summary>
        /// 必殺ボタン
        /// </summary>
        public ButtonExtention CmdBtnSpecial
        {
            get{ return _CmdBtnSpecial; }
        }

        /// <summary>
        /// スキルの説明の窓
        /// </summary>
        public GameObject SkillWindow
        {
            get{ return _SkillWindow; }
        }

        /// <summary>
        /// スキルの名前のセッター
        /// </summary>
        public string SKillName
        {
            // Write-only; the text is not kept anywhere else.
            set{ _SkillName.text = value; }
        }

        /// <summary>
        /// スキルの情報のテキストのセッター
        /// </summary>
        public string SkillInfo
        {
            set{ _SkillInfo.text = value; }
        }

        /// <summary>
        /// 中心メニューのプレゼンターゲッター
        /// </summary>
        public MenuPresenter MenuPresenter
        {
            get{ return _MenuPresenter; }
        }

        /// <summary>
        /// 入力不可のコマンドボタンなどの親
        /// </summary>
        public GameObject CmdParent
        {
            get { return _CmdParent; }
        }

        /// <summary>
        /// スプラインの親のActive管理
        /// </summary>
        /// <param name="Is"></param>
        public void IsActiveSpineCmdParent(bool Is)
        {
            // Toggles the command parent and the bar together, whereas IsActiveSpineCmd toggles
            // only the spine parent.
            _CmdParent.SetActive(Is);
            _CmdBar.SetActive(Is);
        }

        /// <summary>
        /// スプラインの親のActive管理
        /// </summary>
        /// <param name="Is"></param>
        public void IsActiveSpineCmd(bool Is)
        {
            this._SpineCmdParent.SetActive(Is);
        }

        /// <summary>
        /// スプラインのスキンを決める
        /// </summary>
        /// <param name="name">スキンの名前</param>
        public void SetSpineCmdSkil(string name)
        {
            // SetSkin below uses the lowercase skeleton field, so when that field is null the
            // Skeleton property is read first to set it up.
            if (CmdSkill.skeleton == null)
            {
                CmdSkill.Skeleton.SetToSetupPose();
            }
            CmdSkill.skeleton.SetSkin(name);

            // The setup pose is applied after the skin change so the slots show the new skin's
            // attachments straight away.
            CmdSkill.Skeleton.SetToSetupPose();
        }

        /// <summary>
        /// あとでスキルとマニュアルのアクティブのコマンドのスプライトのActive管理を行う。
        /// </summary>
        /// <param name="active"></param>
        public static void IsActiveSpineCmdStatic(bool active)
        {
            // Does nothing until some view's Start has run.
            if(s_instance == null)
                return;
            s_instance.IsActiveSpineCmd(active);
        }

        /// <summary>
        /// アタックボタンのスプライン
        /// </summary>
        public SkeletonAnimation CmdAtk
        {
            get { return _CmdAtk; }
        }

        /// <summary>
        /// スキルボタンのスプライン
        /// </summary>
        public SkeletonAnimation CmdSkill
        {
            get { return _CmdSkill; }
        }

        /// <summary>
        /// SPボタンのスプライン
        /// </summary>
        public SkeletonAnimation CmdSp
        {
            get { return _CmdSp; }
        }

        /// <summary>
        /// インスタンス代入
        /// </summary>
        void Start()
        {
            // The first instance wins. Later ones never replace it, and nothing in this class
            // clears it.
            if (s_instance == null)
            {
                s_instance = this;
            }
        }
    }
}
