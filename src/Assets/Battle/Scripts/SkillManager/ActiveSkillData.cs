/*
 * Builds an ActiveSkillData from a skill-definition JSON node, with one ActiveSkillDataCore in
 * datacoreAry for each entry of the node's skill_effect array, in array order. Numeric fields are
 * read through SimpleJSON's typed accessors, and enum fields are made by casting the byte that was
 * read. The objects are filled once at construction, and the skill managers later only read them.
 */
namespace Battle.Script.Skills {
	using Battle.Script.Units;
	using SimpleJSON;
	using UnityEngine;
	public class ActiveSkillData {
		/// <summary>
		/// ToString returns this text. The constructor never sets it, so it stays empty unless a
		/// caller assigns it.
		/// </summary>
		public string DebugDesc = string.Empty;

		public ushort skill_id;
		public string skill_name;
		public string skill_detail;
		public byte charge_turn;			//チャージターン            1〜10
		public byte hp_decrease; // 発動時の自己減少HP
		public byte attenuation_rate; // 効果減衰率
		public byte occurrence_times; // 発生する効果の回数（1なら単発、2なら効果が二回発生する、3なら3回発生するとか） ※「効果1」と「効果2」は効果が同じで、発生順が前後しているだけ

		public ActiveSkillDataCore[] datacoreAry;

		public OCC_TIMES_ADDTION occ_times_add; // OCC_TIMES_ADDTION：発生回数に倍々がつくか
		public byte occ_times_additon_rate; // 倍々になる確率（％）
		public short lv_attack_rate; // スキルLvによる攻撃力倍率上昇量（skill_dataテーブルのDBに収録されている数値の20倍整数で渡される。（%）
		public short lv_buff_rate; // スキルLvによる効果量％UP（%）
		public short lv_abnormal_rate; // スキルLvによる状態異常効果量％UP（%）
		
		public ActiveSkillData (JSONNode node) {
			skill_id = node ["skill_id"].AsUShort;
			skill_name = node ["skill_name"];
			skill_detail = node ["skill_detail"];
			charge_turn = node ["charge_turn"].AsByte;
			hp_decrease = node ["hp_decrease"].AsByte;
            attenuation_rate = node["attenuation_rate"].AsByte;
            occurrence_times = node["occurrence_times"].AsByte;
            // Casting a byte to an enum does not check it against the declared members, so an
            // out-of-range value from the data is kept as an unnamed enum value.
            occ_times_add = (OCC_TIMES_ADDTION)node["occ_times_add"].AsByte;
            occ_times_additon_rate = node["occ_times_additon_rate"].AsByte;
            lv_attack_rate = node["lv_attack_rate"].AsShort;
            lv_buff_rate = node["lv_buff_rate"].AsShort;
            lv_abnormal_rate = node["lv_abnormal_rate"].AsShort;

			// Stays null when skill_effect is absent or empty, so a non-null array always has at
			// least one element.
			datacoreAry = null;
			if ( node ["skill_effect"].Count > 0) {
				datacoreAry = new ActiveSkillDataCore[node ["skill_effect"].Count];
				for (int i = 0;i < datacoreAry.Length; i++ ){
					// Order is kept, so index 0 is the first listed effect; ActiveSkillManager
					// bases its activation and targeting checks on that element.
					datacoreAry [i] = new ActiveSkillDataCore (node ["skill_effect"][i]);
				}
			}

		}

		public override string ToString() {
			return DebugDesc;
		}
	}

	public class ActiveSkillDataCore {
		public string DebugDesc = string.Empty;

		public ACTIVE_TYPE active_type;
		public EFFECT_TYPES effect_type;
		public short lv_effect_rate;			// skillLvによる性能向上率
		public byte attack_rate;				// 攻撃倍率（％）

		public Battle.Script.Units.SIDE side;			//								味方 or 敵

		public TARGET_ACTIVATION target_act;
		public TARGET_OTHER target_other;		//								味方or敵で単体　or　全体
		public byte attack_other_rate;

		public STATUS_SYS status_sys;
		public BUFF_STATUS buff_status;			// BUFF_STATUS（採用値については後述）
		public byte buff_currect;				//								バフ力
		public byte buff_turn;					//								バフターン

		public byte resuscitation;			//								リザレクションの回復量(%)

		public Battle.Script.Units.ABNORMAL_STATE abnormal_state;		// 状態異常の種類
		public byte abnormal_rate; // 状態異常効果（ターン数）
		public Battle.Script.Units.WEAPON_KIND target_weapon;	//                            特定武器種に効果
		/// <summary>
		/// ActiveSkillManager.ActivateStatusProcess reads status_sys, buff_status and buff_currect
		/// from a core to choose between recovery, buff, resurrection and abnormal-state handling.
		/// </summary>
		public ActiveSkillDataCore (JSONNode node) {
			active_type = (ACTIVE_TYPE)node ["type"].AsByte;
            effect_type = (EFFECT_TYPES)node["effect_type"].AsByte;
            lv_effect_rate = node["lv_effect_rate"].AsShort;
            attack_rate = node["attack_rate"].AsByte;

            // The JSON key here is target, and it fills side; target_act is read from its own key
            // below.
            side = (Battle.Script.Units.SIDE)node["target"].AsByte;

            target_act = (TARGET_ACTIVATION)node["target_act"].AsByte;
			target_other = (TARGET_OTHER)node ["target_other"].AsByte;
			attack_other_rate = node ["attack_other_rate"].AsByte;

            status_sys = (STATUS_SYS)node["status_sys"].AsByte;
            buff_status = (BUFF_STATUS)node["buff_status"].AsByte;
			buff_currect = node ["buff_currect"].AsByte;
			buff_turn = node ["buff_turn"].AsByte;

            resuscitation = node["resuscitation"].AsByte;

            abnormal_state = (Battle.Script.Units.ABNORMAL_STATE)node["abnormal_state"].AsByte;
            abnormal_rate = node["abnormal_rate"].AsByte;
            target_weapon = (Battle.Script.Units.WEAPON_KIND)node["target_weapon"].AsByte;
        }

		public override string ToString() {
			return DebugDesc;
		}

	}
}
