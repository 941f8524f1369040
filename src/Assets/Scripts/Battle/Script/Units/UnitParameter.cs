using Battle.Script.Effects;

namespace Battle.Script.Units
{
	/// <summary>
	/// バトルに出るユニット1体のパラメータ.
	/// UnitDataManager.CreateUnitData で GlobalData.UnitData から作られる.
	/// </summary>
	public class UnitParameter
	{
		/// <summary>
		/// 固定パラメータ (カードで決まる)
		/// </summary>
		public struct FixParameter
		{
			public string				name;				// 名前
			public uint					card_id;			// ユニットID (10000以上は兵器)
			public byte					rare;				// レアリティ
			public uint					equip_pcostume_id;	// 装備中の戦装ID
			public byte					unit_flag;			// UNIT_FLAG (3,4はボス)
			public WEAPON_KIND			kind;				// 兵種
			public TERRAIN				terrain;			// 地形
			public ATTACK				attack;				// 攻撃種別
			public ATTACK_EFFECT_TYPE	attackEffect;		// 攻撃エフェクト
			public RANGE_TYPE			range_type;			// 攻撃できる範囲 (攻撃種別から決める)
		}

		/// <summary>
		/// 変動パラメータ (レベルや強化で変わる)
		/// </summary>
		public struct FluctParameter
		{
			public ushort	lv;					// レベル
			public ushort	hp;					// 体力
			public ushort	attack;				// 攻撃力
			public ushort	defence;			// 防御力
			public ushort	avoid;				// 回避力
			public ushort	luck;				// 運 (会心率)
			public ushort	critical;			// 会心ダメージ
			public ushort	atk_speed;			// 機動性 (行動順)
			public ushort	skill_id0;			// スキルID
			public ushort	skill_lv0;			// スキルレベル
			public ushort	skill_id1;			// スキルID
			public ushort	skill_lv1;			// スキルレベル
			public ushort	skill_id_sp;		// 必殺スキルID
			public ushort	skill_lv_sp;		// 必殺スキルレベル
			public ushort	passive_skill_id0;	// パッシブスキルID
			public ushort	passive_skill_id1;	// パッシブスキルID (レア5以上)
		}

		public int		form_id;					// 陣形の位置 (0～2:前衛、3～:後衛)
		public int		array_index;				// UnitAllyAry/UnitEnemAry の添字
		public ulong	pcard_id;					// プレイヤーカードID
		public uint		pcostume_id;				// 戦装ID
		public ulong	friend_user_id;				// フレンドのユニットならそのユーザーID
		public int		special_exercises_index;	// 特別演習の何部隊目か (出撃ウェーブ)

		public FixParameter fix;
		public FluctParameter fluct;
	}
}
