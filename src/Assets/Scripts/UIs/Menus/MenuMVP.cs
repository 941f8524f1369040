/*
 * Runs the battle menu in model–view–presenter form. MenuModel holds each setting as a UniRx
 * ReactiveProperty. MenuPresenter.Init builds the model, loads saved settings from PlayerPrefs
 * into it, then subscribes view updates and side effects to each property. Clicks reach the
 * presenter, which flips or advances a model value, saves it to PlayerPrefs and logs a
 * BattleOptionChanged event. The subscriptions then redraw MenuView's sprites and apply speed and
 * pause through TimeManager. A ReactiveProperty pushes its current value on Subscribe, so binding
 * after loading draws the loaded state at once.
 */
using System.Collections.Generic;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using Battle.Script.GameManager;
using Battle.Script.GameManager.Phase;

namespace Battle.Script.UIs.Menus
{
	/// <summary>
	/// Menuのモデル
	/// </ summary>
	public class MenuModel
	{
		// 自動フラグ
		private ReactiveProperty<bool> m_IsAuto;
		/// <summary>
		/// Every property is created in Init, so none of these accessors or setters can be used
		/// before Init runs.
		/// </summary>
		public IReadOnlyReactiveProperty<bool> IsAuto{ get{return m_IsAuto;} }
		public void InitAuto(bool Is){m_IsAuto.Value = Is;}
		/// <summary>
		/// Each flip notifies subscribers, including the presenter's refresh of all three auto
		/// sprites.
		/// </summary>
		public void ReverseAuto(){m_IsAuto.Value = !m_IsAuto.Value;}

        private ReactiveProperty<bool> m_IsAuto_OnSkill;
        public IReadOnlyReactiveProperty<bool> IsAuto_OnSkill { get { return m_IsAuto_OnSkill; } }
        public void InitAuto_OnSkill(bool Is) { m_IsAuto_OnSkill.Value = Is; }
        /// <summary>
        /// Kept separate from IsAuto; the view combines the two when choosing the skill sprite.
        /// </summary>
        public void ReverseAuto_Skill() { m_IsAuto_OnSkill.Value = !IsAuto_OnSkill.Value; }

        private ReactiveProperty<bool> m_IsAuto_OnSpecialSkill;
        public IReadOnlyReactiveProperty<bool> IsAuto_OnSpecialSkill { get { return m_IsAuto_OnSpecialSkill; } }
        public void InitAuto_OnSpecialSkill(bool Is) { m_IsAuto_OnSpecialSkill.Value = Is; }
        public void ReverseAuto_SpecialSkill() { m_IsAuto_OnSpecialSkill.Value = !m_IsAuto_OnSpecialSkill.Value; }

		// スピード値
		private ReactiveProperty<int> m_SpeedStageValue;
		public IReadOnlyReactiveProperty<int> SpeedStageValue{ get{return m_SpeedStageValue;} }
		public void InitSpeed( int sp ){m_SpeedStageValue.Value = sp;}
		/// <summary>
		/// Cycles through stages 0, 1 and 2: from 2, 3 % 3 gives 0. InitSpeed stores any value as
		/// given, and only this step wraps it, e.g. 5 becomes 6 % 3 = 0.
		/// </summary>
		public void NextSpeedStage(){
			int value = m_SpeedStageValue.Value;
			value ++;
			value %= 3;
			m_SpeedStageValue.Value = value;
		}

		// メニューのオン・オフ
		private ReactiveProperty<bool> m_IsMenuWindow;
		public IReadOnlyReactiveProperty<bool> IsMenuWindow{ get{ return m_IsMenuWindow;} }
		public void SetIsMenuWindiow(bool Is ){m_IsMenuWindow.Value = Is;}

        // メニューボタンの親のオン・オフ
        private ReactiveProperty<bool> m_IsMenuCmdParent;
        public IReadOnlyReactiveProperty<bool> IsMenuCmdParent{ get{return m_IsMenuCmdParent; } }
        /// <summary>
        /// Shows or hides MenuView.MenuCmdParent through the presenter's subscription.
        /// </summary>
        public void SetIsMenuCmd(bool Is) { m_IsMenuCmdParent.Value = Is; }

		// メニューボタンのオン・オフ
		private ReactiveProperty<bool> m_IsMenuCmd;
		public IReadOnlyReactiveProperty<bool> IsMenuCmd{ get{ return m_IsMenuCmd;} }
		/// <summary>
		/// Shows or hides the menu button's GameObject through MenuView.IsMenuCmd.
		/// </summary>
		public void SetIsMenu( bool Is ){m_IsMenuCmd.Value = Is;}

        private ReactiveProperty<bool> m_IsCutIn;
        public IReadOnlyReactiveProperty<bool> IsCutIn {get{ return m_IsCutIn;} }
        public void InitCutIn(bool Is) {m_IsCutIn.Value =Is; }
        public void ReverceCutIn() { m_IsCutIn.Value = !m_IsCutIn.Value; }

        private ReactiveProperty<bool> m_IsDmgCutIn;
        public IReadOnlyReactiveProperty<bool> IsDmgCutIn{get{return m_IsDmgCutIn;} }
        public void InitDmgCut(bool Is) { m_IsDmgCutIn.Value = Is; }
        public void ReverceDmgCutIn() { m_IsDmgCutIn.Value = !m_IsDmgCutIn.Value; }
		// 実行
		public void Init()
		{
			// These are the values the view shows when TerminalPullOut returns early. Both skill
			// autos start true here, while TerminalPullOut loads them as false when their
			// PlayerPrefs keys are missing.
			m_IsAuto = new ReactiveProperty<bool>(false);				// 自動
            m_IsAuto_OnSkill = new ReactiveProperty<bool>(true);          // スキル自動オン
            m_IsAuto_OnSpecialSkill = new ReactiveProperty<bool>(true);      // 必殺技自動オン
			m_SpeedStageValue = new ReactiveProperty<int>(0);           // スピード
			m_IsMenuWindow = new ReactiveProperty<bool>(false);			// メニューウィンドウ
            m_IsMenuCmdParent = new ReactiveProperty<bool>(false);       // メニューボタンの親
			m_IsMenuCmd = new ReactiveProperty<bool>(true);				// メニューボタン
            // The parameterless constructor starts these at false.
            m_IsCutIn = new ReactiveProperty<bool>();                    // カットイン
            m_IsDmgCutIn = new ReactiveProperty<bool>();                 // ダメージカットイン
		}
	}

	/// <summary>
	/// Menuのプレゼンター
	/// </summary>
	public class MenuPresenter : MonoBehaviour
	{
        // バトルオプション変更順
        public enum BattleOptionTypes
        {
            /// <summary>
            /// Each member's name is logged as TypeChanged by LogBattleOptionChange.
            /// </summary>
            Speed,
            Auto,
            Skill,
            SpecialSkill,
            CutIn,
            DamageCutIn,
        }

        /// <summary>
        /// This object and the next two are hidden while the menu window is open.
        /// </summary>
        [SerializeField]
        private GameObject _SpineParent;
        [SerializeField]
        private GameObject _TargetIconMg;
        [SerializeField]
        private GameObject _SpineNumberParent;

		// MenuView
		[SerializeField]
		private MenuView _View;
		public MenuView View{ get{ return _View;} }

		// MenuModel, MenuView
		private MenuModel m_Model;
		/// <summary>
		/// Null until Init runs.
		/// </summary>
		public MenuModel Model{ get{ return m_Model;} }
        

		/// <summary>
		/// MVP内のMと　Pの生成
		/// </summary>
		public void Init()
		{
			// The order matters. The model must exist before TerminalPullOut writes loaded values
			// into it, and those values must be set before ViewBind subscribes, so the first push
			// draws them.
			m_Model = new MenuModel();
			m_Model.Init();
            TerminalPullOut();
			
			// Viewとの紐づけ
			ViewBind();
		}

		/// <summary>
		/// Viewの紐づけ
		/// </summary>
		private void ViewBind()
		{
			// ボタンをクリックした時
			_View.MenuBtn.onClick.AddListener(OnMenuBtnClicked);
			// Every close button, in both the normal and the Ex dialog, goes to the same handler.
			_View.MenuCloseBtn.onClick.AddListener(OnMenuCloseBtnClicked);
			_View.MenuCloseBtnNormal_x.onClick.AddListener(OnMenuCloseBtnClicked);

			_View.MenuCloseBtnEx.onClick.AddListener(OnMenuCloseBtnClicked);
			_View.MenuCloseBtnEx_x.onClick.AddListener(OnMenuCloseBtnClicked);

			_View.AutoBtn.onClick.AddListener(OnAutoBtnClicked);
			_View.SpeedBtn.onClick.AddListener(OnSpeedBtnClicked);

			// The normal and Ex cut-in buttons share handlers, and the view updates both sprites
			// together.
			_View._CutinBtn.onClick.AddListener( OnCutBtnClicked );
			_View._DmgCutinBtn.onClick.AddListener( OnDmgCutBtnClicked );
			_View._CutinExBtn.onClick.AddListener( OnCutBtnClicked );
			_View._DmgCutinExBtn.onClick.AddListener( OnDmgCutBtnClicked );

            // スキル自動
            _View.AutoSkillBtn.onClick.AddListener( OnAuto_OnSkillBtnClicked );
            _View.AutoSpSkillBtn.onClick.AddListener(OnAuto_OnSpSkillBtnClicked);

            // A change to IsAuto redraws all three auto sprites, because the skill sprites depend
            // on it too.
            m_Model.IsAuto.Subscribe((bool a) => {
                _View.SetAutoImg(m_Model.IsAuto_OnSkill.Value, m_Model.IsAuto_OnSpecialSkill.Value, a);
            });
            m_Model.SpeedStageValue.Subscribe((int a) => {
                _View.SetSpeedImg( a );
				// The stage integer is cast directly to TIME_SPEED, so stage values must match its
				// members.
				TimeManager.Instance().SetTimeSpeed((TIME_SPEED)a);
			});
			m_Model.IsMenuWindow.Subscribe( (bool a) => {
				// Opening the menu pauses time, hides the units, target icons and numbers, and
				// stops target taps; closing reverses each of these. The first push at bind time
				// is false, so binding also unpauses and shows them.
				_View.IsMenuWindow( a );
                /// -兵士と敵の表示と時間停止-
				TimeManager.Instance().Pause(a);
                _SpineParent.SetActive(!a);
                _TargetIconMg.SetActive(!a);
                _SpineNumberParent.SetActive(!a);
                TargetObjCollider.s_instance.IsTargetTapUpdate = !a;
			});
			m_Model.IsCutIn.Subscribe((bool a) => {
				_View.SetCutIn( a );
			});
			m_Model.IsDmgCutIn.Subscribe((bool a) => {
				_View.SetDmgCutIn( a );
			});
			m_Model.IsMenuCmdParent.Subscribe( (bool a) => {
				_View.IsMenuCmdParent( a );
			});
			m_Model.IsMenuCmd.Subscribe( (bool a) => {
				_View.IsMenuCmd( a );
			});
            // The skill sprites read IsAuto's current value, so they stay correct when only the
            // skill flag changes.
            m_Model.IsAuto_OnSkill.Subscribe((bool a) => {
                _View.SetAuto_OnSkillImg(a, m_Model.IsAuto.Value);
            });
            m_Model.IsAuto_OnSpecialSkill.Subscribe((bool a) => {
                _View.SetAuto_OnSpecialSkillImg(a, m_Model.IsAuto.Value);
            });

		}

		private void OnMenuBtnClicked()
		{
			m_Model.SetIsMenuWindiow( true );
		}

		private void OnMenuCloseBtnClicked()
		{
			m_Model.SetIsMenuWindiow( false );
		}

		private void OnAutoBtnClicked()
		{
			// Toggle, then save, then log: the log reads the already updated model.
			m_Model.ReverseAuto();
            int flg = m_Model.IsAuto.Value ? 1 : 0;
            // Daily maps keep their auto flag under their own key, so a toggle here leaves the
            // other map type's setting unchanged.
            if (GlobalData.m_PreBattleData.isDailyMap)
            {
                PlayerPrefs.SetInt("AutoFlg_ex", flg);
            }
            else
            {
                PlayerPrefs.SetInt("AutoFlg", flg);
            }
			// Save writes the preferences to storage now, rather than waiting for the application
			// to quit.
			PlayerPrefs.Save();
            
			LogBattleOptionChange(BattleOptionTypes.Auto);
		}

        private void OnAuto_OnSkillBtnClicked()
        {
            m_Model.ReverseAuto_Skill();
            int flg = m_Model.IsAuto_OnSkill.Value ? 1 : 0;
            // Unlike Auto, skill auto uses one key for every map type.
            PlayerPrefs.SetInt("AutoSkillFlg", flg);
            PlayerPrefs.Save();
            
            LogBattleOptionChange(BattleOptionTypes.Skill);
		}

        private void OnAuto_OnSpSkillBtnClicked()
        {
            m_Model.ReverseAuto_SpecialSkill();
            int flg = m_Model.IsAuto_OnSpecialSkill.Value ? 1 : 0;
            PlayerPrefs.SetInt("AutoSpSkillFlg", flg);
            PlayerPrefs.Save();
            
            LogBattleOptionChange(BattleOptionTypes.SpecialSkill);
		}

		private void OnCutBtnClicked()
		{
			m_Model.ReverceCutIn();
			int flg = m_Model.IsCutIn.Value ? 1 : 0;
			PlayerPrefs.SetInt("CutFlg",flg);
			PlayerPrefs.Save();
            
			LogBattleOptionChange(BattleOptionTypes.CutIn);
		}

		private void OnDmgCutBtnClicked()
		{
			m_Model.ReverceDmgCutIn();
			int flg = m_Model.IsDmgCutIn.Value ? 1 : 0;
			PlayerPrefs.SetInt("DmgCutFlg",flg);
			PlayerPrefs.Save();
            
            LogBattleOptionChange(BattleOptionTypes.DamageCutIn);
		}

		/// <summary>
		/// スピード表示の制御
		/// </summary>
		private void OnSpeedBtnClicked()
		{
			m_Model.NextSpeedStage();
			// The value after the step is stored, e.g. stage 1 advances to 2 and 2 is saved.
			int value = m_Model.SpeedStageValue.Value;
			PlayerPrefs.SetInt("SpeedFlg",value);
			PlayerPrefs.Save();
            
            LogBattleOptionChange(BattleOptionTypes.Speed);
        }

        /// <summary>
        /// Logs the whole option state, not only the changed option, so each event is a full
        /// snapshot. Speed is logged 1-based (stage 0 is sent as 1). Country, Chapter and Map fall
        /// back to 0 when no battle is recorded.
        /// </summary>
        private void LogBattleOptionChange(BattleOptionTypes type)
        {
            EventLog.Log("BattleOptionChanged", new Dictionary<string, object>(){
                                    {"TypeChanged", type.ToString()},
                                    {"Speed", m_Model.SpeedStageValue.Value + 1},
                                    {"Auto", m_Model.IsAuto.Value},
                                    {"Skill", m_Model.IsAuto_OnSkill.Value},
                                    {"SpecialSkill", m_Model.IsAuto_OnSpecialSkill.Value},
                                    {"CutIn", m_Model.IsCutIn.Value},
                                    {"DamageCutIn", m_Model.IsDmgCutIn.Value},
                                    {"Country", EventLog.CurrentBattle == null ? 0 : EventLog.CurrentBattle.Country},
                                    {"Chapter", EventLog.CurrentBattle == null ? 0 : EventLog.CurrentBattle.Chapter},
                                    {"Map", EventLog.CurrentBattle == null ? 0 : EventLog.CurrentBattle.Map},
                                    {"Wave", PhaseManager.Instance().NowPhaseValue + 1}
                });
        }

		/// <summary>
		/// Loads saved options into the model. A missing key is written with its default and that
		/// default is used: 0 (off) for auto and both skill autos, and 1 for both cut-ins and for
		/// speed. With no pre-battle data it returns before touching the model, leaving Init's
		/// values in place.
		/// </summary>
		private void TerminalPullOut()
		{
            if (GlobalData.m_PreBattleData == null)
                return;
            
            bool AutoFlg = false;
            bool AutoSkillFlg = false;
            bool AutoSpSkillFlg = false;
			bool DmgCutFlg = false;
			bool CutFlg = false;
			int SpeedFlg = 1;

            // オート機能有効化チェック
            if (GlobalData.m_PreBattleData.isDailyMap)
            {
                if( !PlayerPrefs.HasKey("AutoFlg_ex")) {
                    PlayerPrefs.SetInt("AutoFlg_ex",0);
                    PlayerPrefs.Save();
                    AutoFlg = false;
                }
                else {
                    // Only a stored 1 counts as on; any other integer reads as off.
                    AutoFlg = PlayerPrefs.GetInt("AutoFlg_ex") == 1 ? true : false;
                }
            }
            else
            {
                if( !PlayerPrefs.HasKey("AutoFlg")) {
                    PlayerPrefs.SetInt("AutoFlg",0);
                    PlayerPrefs.Save();
                    AutoFlg = false;
                }
                else {
                    AutoFlg =  PlayerPrefs.GetInt("AutoFlg") == 1 ? true : false;
                }

                // チュートリアル中はオート機能を無効化
                if ((GlobalData.GetUserData() as GlobalData.UserData).tutorial_step != 0)
                {
                    // The tutorial override applies only to non-daily maps. It is not written
                    // back, so the stored flag is unchanged once the tutorial ends.
                    AutoFlg = false;
                }
            }

            // スキルオート
            if (!PlayerPrefs.HasKey("AutoSkillFlg"))
            {
                PlayerPrefs.SetInt("AutoSkillFlg", 0);
                PlayerPrefs.Save();
                AutoSkillFlg = false;
            }
            else
            {
                AutoSkillFlg = PlayerPrefs.GetInt("AutoSkillFlg") == 1 ? true : false;
            }

            // 必殺技オート
            if (!PlayerPrefs.HasKey("AutoSpSkillFlg"))
            {
                PlayerPrefs.SetInt("AutoSpSkillFlg", 0);
                PlayerPrefs.Save();
                AutoSpSkillFlg = false;
            }
            else
            {
                AutoSpSkillFlg = PlayerPrefs.GetInt("AutoSpSkillFlg") == 1 ? true : false;
            }
                      
            
			//　ダメージカットイン
            if( !PlayerPrefs.HasKey("DmgCutFlg"))
			{
				PlayerPrefs.SetInt("DmgCutFlg",1);
				PlayerPrefs.Save();
				DmgCutFlg = true;
			}
			else
			{
				DmgCutFlg =  PlayerPrefs.GetInt("DmgCutFlg") == 1 ? true : false;
			}

            // チュートリアル中はダメージカットインを無効化
            if ((GlobalData.GetUserData() as GlobalData.UserData).tutorial_step != 0)
            {
                // As with auto, the override changes only this battle's value, not PlayerPrefs.
                DmgCutFlg = false;
            }

			// カットイン
            if( !PlayerPrefs.HasKey("CutFlg"))
			{
				PlayerPrefs.SetInt("CutFlg",1);
				PlayerPrefs.Save();
				CutFlg = true;
			}
			else
			{
				CutFlg = PlayerPrefs.GetInt("CutFlg") == 1 ? true : false;
			}
            
            // チュートリアル中はカットインを無効化
            if ( (GlobalData.GetUserData() as GlobalData.UserData).tutorial_step != 0 )
            {
                CutFlg = false;
            }
            
            // スピードチュートリアル
			if( !PlayerPrefs.HasKey("SpeedFlg"))
			{
				PlayerPrefs.SetInt("SpeedFlg",1);
				PlayerPrefs.Save();
				SpeedFlg = 1;
			}
			else
			{
				// Read without clamping and passed to InitSpeed as stored.
				SpeedFlg = PlayerPrefs.GetInt("SpeedFlg");
			}
            
            // Each Init call notifies its property, but nothing is subscribed yet at this point,
            // because ViewBind runs afterwards.
            m_Model.InitAuto (AutoFlg);
            m_Model.InitAuto_OnSkill (AutoSkillFlg);
            m_Model.InitAuto_OnSpecialSkill (AutoSpSkillFlg);
			m_Model.InitCutIn (CutFlg);
			m_Model.InitDmgCut (DmgCutFlg);
			m_Model.InitSpeed (SpeedFlg);
		}

	}

	/// <summary>
	/// Battle Menuのビュー
	/// </summary>
	public class MenuView : MonoBehaviour
	{
		// 共通で使うボタンの定義
		public Button MenuBtn;
		public Button MenuCloseBtn;
		public Button MenuCloseBtnNormal_x;

		public Button MenuCloseBtnEx;
		public Button MenuCloseBtnEx_x;

		// メニュー内にあるボタンの定義
		public Button AutoBtn;
		public Button SpeedBtn;
        public Button AutoSkillBtn;
        public Button AutoSpSkillBtn;

		/// <summary>
		/// Toggled together with MenuDlgNormal or MenuDlgEx, whichever applies.
		/// </summary>
		public GameObject MenuWindow;
		public GameObject MenuCmdParent;

		public Button _CutinBtn;
		public Button _DmgCutinBtn;
		public Button _CutinExBtn;
		public Button _DmgCutinExBtn;

		/// <summary>
		/// スプライト
		/// </summary>
		[SerializeField]
		private Sprite[] _AutoSprites;
		/// <summary>
		/// Indexed directly by speed stage, so it needs one sprite for each stage from 0 to 2.
		/// </summary>
		[SerializeField]
		private Sprite[] _SpeedSprites;
		/// <summary>
		/// Index 0 is the on sprite and index 1 the off sprite, the reverse of _AutoSprites.
		/// </summary>
		[SerializeField]
		private Sprite[] _BtnOnOff;
        /// <summary>
        /// Four sprites each, indexed by the skill flag and the auto flag as laid out in
        /// SetAuto_OnSkillImg.
        /// </summary>
        [SerializeField]
        private Sprite[] _AutoOnSkillSprites;
        [SerializeField]
        private Sprite[] _AutoOnSpecialSkillSprites;
        public GameObject MenuDlgNormal;
        public GameObject MenuDlgEx;
     

        /// <summary>
        /// オート表示
        /// </summary>
        public void SetAutoImg(bool is_skill, bool is_skillsp, bool is_auto)
        {
            // _AutoSprites[0] is off and [1] is on. The two skill sprites are refreshed too,
            // because their index depends on auto.
            if (!is_auto)
            {
                AutoBtn.image.sprite = _AutoSprites[0];
            }
            else
            {
                AutoBtn.image.sprite = _AutoSprites[1];
            }
            SetAuto_OnSkillImg(is_skill, is_auto);
            SetAuto_OnSpecialSkillImg(is_skillsp, is_auto);
        }

        /// <summary>
        /// スキル自動スプライト表示
        /// </summary>
        public void SetAuto_OnSkillImg(bool is_skill, bool is_auto)
        {
            // The four branches amount to index = skill + 2 × auto: skill on and auto off gives 1,
            // skill off and auto on gives 2, both on gives 3.
            if (!is_skill && !is_auto)
            {
                AutoSkillBtn.image.sprite = _AutoOnSkillSprites[0];
            }
            else if(is_skill && !is_auto)
            {
                AutoSkillBtn.image.sprite = _AutoOnSkillSprites[1];
            }
            else if(!is_skill && is_auto)
            {
                AutoSkillBtn.image.sprite = _AutoOnSkillSprites[2];
            }
            else if(is_skill && is_auto)
            {
                AutoSkillBtn.image.sprite = _AutoOnSkillSprites[3];
            }
        }

        /// <summary>
        /// 必殺技自動スプライト表示
        /// </summary>
        public void SetAuto_OnSpecialSkillImg(bool is_skillsp, bool is_auto)
        {
            // Same index layout as SetAuto_OnSkillImg: 0 for neither, 1 for special skill only, 2
            // for auto only, 3 for both.
            if (!is_skillsp && !is_auto)
            {
                AutoSpSkillBtn.image.sprite = _AutoOnSpecialSkillSprites[0];
            }
            else if(is_skillsp && !is_auto)
            {
                AutoSpSkillBtn.image.sprite = _AutoOnSpecialSkillSprites[1];
            }
            else if(!is_skillsp && is_auto)
            {
                AutoSpSkillBtn.image.sprite = _AutoOnSpecialSkillSprites[2];
            }
            else if(is_skillsp && is_auto)
            {
                AutoSpSkillBtn.image.sprite = _AutoOnSpecialSkillSprites[3];
            }
        }
		/// <summary>
		/// カットイン表示
		/// </summary>
		public void SetCutIn( bool Is )
		{
			// The normal and Ex cut-in buttons always show the same state.
			if( Is )
			{
				_CutinBtn.image.sprite = _BtnOnOff[0];
				_CutinExBtn.image.sprite = _BtnOnOff[0];
			}
			else
			{
				_CutinBtn.image.sprite = _BtnOnOff[1];
				_CutinExBtn.image.sprite = _BtnOnOff[1];
			}
		}
		/// <summary>
		/// ダメージカットイン表示
		/// </summary>
		public void SetDmgCutIn( bool Is )
		{
			if( Is )
			{
				_DmgCutinBtn.image.sprite = _BtnOnOff[0];
				_DmgCutinExBtn.image.sprite = _BtnOnOff[0];
			}
			else
			{
				_DmgCutinBtn.image.sprite = _BtnOnOff[1];
				_DmgCutinExBtn.image.sprite = _BtnOnOff[1];
			}
		}

		/// <summary>
		/// スピード表示の表示
		/// </summary>
		public void SetSpeedImg(int value)
		{
			SpeedBtn.image.sprite = _SpeedSprites[value];
		}
		/// <summary>
		/// メニューウィンドウの制御
		/// </summary>
		public void IsMenuWindow( bool Is )
		{
			MenuWindow.SetActive( Is );

            // Exercise battles use the Ex dialog; with no pre-battle data the normal one is used.
            // Only the chosen dialog is toggled, and the other keeps its state.
            if(GlobalData.m_PreBattleData != null && GlobalData.m_PreBattleData.is_exercises)
            {
                MenuDlgEx.SetActive( Is );
            }
            else
            {
                MenuDlgNormal.SetActive( Is );
            }
		}
		/// <summary>
		/// メニューコマンドの親のオン・オフ
		/// </summary>
		public void IsMenuCmdParent( bool Is )
		{
			MenuCmdParent.SetActive( Is );
		}
		/// <summary>
		/// メニューコマンドのオン・オフ
		/// </summary>
		public void IsMenuCmd( bool Is )
		{
			// Hides the button's whole GameObject, not just its interactivity.
			MenuBtn.gameObject.SetActive( Is );
		}
	}
}
