using UniRx;

namespace Battle.Script.UIs.ActiveUnit
{
    /// <summary>
    /// AU固有のデータ
    /// </summary>
    public class ActiveUnitModel
    {
        /// <summary>
        /// 確定時に選択したコマンドを発行する
        /// </summary>
        private ReactiveProperty<int> m_SelectCmd = new ReactiveProperty<int>(0);
		/// <summary>
		/// Long-press command id, numbered the same way as SelectCmd. 0 means no button is being
		/// held, and the presenter writes 0 back on release.
		/// </summary>
		private ReactiveProperty<int> m_LongSelectCmd = new ReactiveProperty<int> (0);

        /// <summary>
        /// その時立っているキャラクターの番号を発行する
        /// </summary>
        private ReactiveProperty<int> m_StandCharaNumber = new ReactiveProperty<int>(-1);

        /// <summary>
        /// スキルの説明開いているか
        /// </summary>
        private ReactiveProperty<bool> m_IsSkillWindow = new ReactiveProperty<bool>(false);

        /// <summary>
        /// 選んだコマンドの通知
        /// </summary>
        public IReactiveProperty<int> SelectCmd
        {
            // This is returned as a writable IReactiveProperty, so callers can set Value directly
            // without going through SetSelectCmd.
            get { return this.m_SelectCmd; }
        }

        /// <summary>
        /// 選んだコマンドを変えるときに、変える
        /// </summary>
        /// <param name="cmd_id">コマンド番号</param>
        public void SetSelectCmd(int cmd_id)
        {
            //選んだコマンドが変更された時に変更する
            this.m_SelectCmd.Value = cmd_id;
        }

		/// <summary>
		/// 選んだコマンドを0にする
		/// </summary>
		public void SetSelectBtnInit(){

			// ReactiveProperty notifies only when the value changes, so resetting to 0 lets a
			// later press of the same button notify again. The presenter ignores 0 and leaves the
			// cursors as they were.
			this.m_SelectCmd.Value = 0;
		}

		public IReactiveProperty<int> LongSelectCmd{

			get{ return this.m_LongSelectCmd; }
		}

		/// <summary>
		/// 選んだコマンドを変えるときに、変える
		/// </summary>
		/// <param name="cmd_id">コマンド番号</param>
		public void SetLongSelectCmd(int cmd_id)
		{
			//選んだコマンドが変更された時に変更する
			this.m_LongSelectCmd.Value = cmd_id;
		}

		/// <summary>
		/// 選んだコマンドを0にする
		/// </summary>
		public void SetLongSelectBtnInit(){

			this.m_LongSelectCmd.Value = 0;
		}

        /// <summary>
        /// 立つキャラクターの番号を取得
        /// </summary>
        public IReadOnlyReactiveProperty<int> StandCharaNumber
        {
            // Starts at -1, meaning no character is standing. A subscriber receives -1 as soon as
            // it subscribes.
            get{ return this.m_StandCharaNumber; }
        }

        /// <summary>
        /// 立つキャラクターの番号を変更
        /// </summary>
        /// <param name="myNumber">変更する番号</param>
        public void SetStandCharaNumber(int myNumber)
        {
            m_StandCharaNumber.Value = myNumber;
        }

        /// <summary>
        /// そのキャラクターのスキル説明が開いているか
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsSkillWindow
        {
            get{ return this.m_IsSkillWindow; }
        }

        /// <summary>
        /// スキルの窓が開いているかどうか
        /// </summary>
        /// <param name="Is">窓が開いているかどうか</param>
        public void SetIsSkillWindow(bool Is)
        {
            m_IsSkillWindow.Value = Is;
        }

        /// <summary>
        /// 使えるスキルがあるかどうか
        /// </summary>
        public bool IsWorkSkill { set; get; }

        /// <summary>
        /// SPが使えるかどうか
        /// </summary>
        public bool IsworkSp { set; get; }
    }
}
