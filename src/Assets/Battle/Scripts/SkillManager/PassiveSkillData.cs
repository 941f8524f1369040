/*
 * Read-only description of a passive skill built from a JSON node, with enum fields cast from
 * bytes. PassiveSkillManager reads it to decide timing, targets and effect.
 */
namespace Battle.Script.Skills {
	using UnityEngine;
	using Battle.Script.Maps;
	using SimpleJSON;
	using Battle.Script.Process;
	using Battle.Script.Units;

	public class PassiveSkillData  {
		public string DebugDesc = string.Empty;

		/// <summary>
		/// Leaves every property at its default: id 0, null strings and zero-valued enums.
		/// </summary>
		public PassiveSkillData() {
		}
		public PassiveSkillData ( JSONNode node ) {
			skill_id = node["skill_id"].AsUShort;
			skill_name = node["skill_name"];
			skill_detail = node ["skill_detail"];
			terrain_rest = (TERRAIN)node ["terrain_rest"].AsByte;
			form_rest = (FORM_POSITION)node ["form_rest"].AsByte;
			// Several JSON keys differ from the property names: target_state_limit, target,
			// target_activation, buff_correct and timing fill state_limit, side, target_act,
			// buff_currect and attack_timing.
			state_limit = (ABNORMAL_STATE)node ["target_state_limit"].AsByte; 
			incidence = node["incidence"].AsByte;
			side = (SIDE)node ["target"].AsByte;
			target_act = (TARGET_ACTIVATION)node ["target_activation"].AsByte;
			target_terrain = (TERRAIN)node ["target_terrain"].AsByte;
			target_weapon = (WEAPON_KIND)node ["target_weapon"].AsByte;
            ability = (ABILITY)node["ability"].AsByte;
            buff_status = (BUFF_STATUS)node["buff_status"].AsByte;
			buff_currect = node["buff_correct"].AsByte;
			buff_turn = node["buff_turn"].AsByte;
			ability_value = node["ability_value"].AsByte;
			attack_timing = (ATTACK_TIMING)node["timing"].AsByte;
		}
		
		/// <summary>
		/// The setters are private, so the values are fixed once a constructor returns.
		/// </summary>
		public ushort skill_id { get; private set; }
		public string skill_name { get; private set; }// スキル名
		public string skill_detail { get; private set; }

        public ATTACK_TIMING attack_timing { get; private set; }

        public TERRAIN terrain_rest { get; private set; } // 地形による条件
		public FORM_POSITION form_rest { get; private set; } // 陣形による条件
		public ABNORMAL_STATE state_limit { get; private set; } // この状態異常の場合、この効果が無くなる
		public byte incidence { get; private set; } // 発生確率（%）

		public SIDE side { get; private set; } // 0:相手、1:自分

        public TARGET_ACTIVATION target_act { get; private set; }

        public TERRAIN target_terrain { get; private set; }
		public WEAPON_KIND target_weapon { get; private set; }

		public ABILITY ability { get; private set; }
		public BUFF_STATUS buff_status { get; private set; } //増加 : 1、 減少: 2、 回復：3
		public byte buff_currect { get; private set; }		 //バフ力 （％）　基底効果
		public byte buff_turn { get; private set; }			//ターン

		/// <summary>
		/// Passed as the gauge amount when the ability is SPECIAL_VALUE_UP.
		/// </summary>
		public byte ability_value { get; private set; }		//スペシャル値増やす場合に使われる

		/** 表示用文字列の取得 */
		public override string ToString() {
			// DebugDesc is never set here, so this returns an empty string unless a caller assigns
			// it.
			return DebugDesc;
		}

	}
}
