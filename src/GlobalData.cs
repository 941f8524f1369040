public partial class GlobalData : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Bundles the game's master tables (units, growth, experience, skills, items, equipment,
	/// costumes, voices, tutorials) with the user's own data, formations and presents, so the whole
	/// set can be passed around as one value.
	/// </summary>
	public struct GlobalDataGroup
	{
		public GlobalData.UnitData[] unit_data;

		public GlobalData.UnitGrowTable[] unit_grow_table;

		public GlobalData.UnitExpTable[] unit_exp_table;

		public Battle.Script.Skills.ActiveSkillData[] skill_data;

		public byte formation_formard_index;

		public GlobalData.UserFormationData[] formation;

		public GlobalData.FormationEffectData[] formation_effect_data;

		public GlobalData.UserData user_data;

		public GlobalData.UserGrowData[] user_grow_data;

		public GlobalData.ItemData[] item_data;

		public GlobalData.EquipItemData[] equip_data;

		public GlobalData.EquipBonusData[] equip_bonus_table;

		public GlobalData.UnitEvolutionTable[] evo_table;

		public GlobalData.PresentData[] present_data;

		public int present_max;

		public double present_limit;

		public GlobalData.TutorialStepData[] tutorial_step_data;

		public GlobalData.TutorialFirstData[] tutorial_first_data;

		public GlobalData.TutorialUnitData[] tutorial_unit_data;

		public GlobalData.VoiceData[] voice_data;

		public GlobalData.CostumeData[] costume_data;

		public GlobalData.CostumePossesionData[] costume_possesion;

		public Battle.Script.Skills.PassiveSkillData[] passive_skill_data;

		public GlobalData.SkillLvTable[] skill_lv_table;

		public int item_id_max;

		public float enemy_change_remaining_time;

		public GlobalData.ShopGoldBuy shop_gold_buy;

		public uint ChargedThisMonth;
	}

	/// <summary>
	/// Values are implicit and start at NON = 0, so each number follows declaration order;
	/// inserting or reordering a member shifts every value after it.
	/// </summary>
	public enum ITEM_TYPE
	{
		NON,
		OIL,
		TICKET,
		TICKET_GOLD,
		TICKET_CLEAR_EXP_UP,
		TICKET_CLEAR_GOLD_UP,
		TICKET_QUEST,
		ANALIZE,
		TICET_ANALIZE,
		MATERIAL,
		EXP,
		LIMIT_BREAK,
		DAY_OF_THE_WEEK_SUPPLEMENT,
		EQUIP_TICKET,
		INTERPERSONAL_TICKET,
		TICKET_CLEAR_POINT_UP,
		TICKET_CLEAR_DROP_UP,
		ITEM_TYPE_TICKET_STRATEGY,
		UNIT_PARTS_10,
		ITEM_PARTS_10,
		ADD_UNIT_NUMBER_OF_FRAME
	}

	/// <summary>
	/// Numbering has gaps: 1 to 7 run consecutively, TRAINING_ITEM_SMALL restarts at 32 so the next
	/// six members are 33 to 38, EQUIP_GACHA_TICKET is pinned at 39, the next three are 40 to 42,
	/// and USER_UNIT_LIMIT_TICKET jumps to 66, so SUPPLY_CAN_MINI is 67 and STRATEGY_TICKET is 68.
	/// </summary>
	public enum Item_ID
	{
		GACHA_TICKET = 1,
		GACHA_TICKET_SR,
		GACHA_TICKET_SSR,
		SUPPLY_CAN_HALF,
		SUPPLY_CAN_MAX,
		CORE_CUBE,
		EQUIP_FAST_ANALYZE_TICKET,
		TRAINING_ITEM_SMALL = 32,
		TRAINING_ITEM_HALF,
		TRAINING_ITEM_BIG,
		LIMIT_BREAK_SILVER,
		LIMIT_BREAK_GOLD,
		DAY_OF_THE_WEEK_TICKET,
		SUPPLY_CAN_40,
		EQUIP_GACHA_TICKET = 39,
		EQUIP_GACHA_TICKET_SR,
		EQUIP_GACHA_TICKET_SSR,
		EXERCISES_STAMINA_TICKET,
		USER_UNIT_LIMIT_TICKET = 66,
		SUPPLY_CAN_MINI,
		STRATEGY_TICKET
	}

	// 使うと演習の状態(server_status)が返るアイテム
	public enum ITEMID
	{
		/// <summary>
		/// Aliases EXERCISES_STAMINA_TICKET, so CLEAR has the value 42 and compares equal to that
		/// item id when both are cast to int.
		/// </summary>
		CLEAR = Item_ID.EXERCISES_STAMINA_TICKET
	}

	// 退役で得る戦略アイテム
	public enum STRATEGY_ITEM_ID
	{
		/// <summary>
		/// Aliases CORE_CUBE, so the value is 6.
		/// </summary>
		CORE_OF_CUBE = Item_ID.CORE_CUBE
	}

	// ユニットのレアリティ
	public enum RARE
	{
		/// <summary>
		/// Counting starts at 1, so R is 2 and SR is 3; 0 is not a named rarity.
		/// </summary>
		N = 1,
		R,
		SR
	}

	// サーバーが返すアカウントの状態(user_status)
	public enum USER_STATUS
	{
		NORMAL,
		DISABLED
	}

	/// <summary>
	/// NONE is 0 and the rest follow in order, so UNIT is 5 and RANK_REWARD_PERSONAL_ITEM is 10.
	/// </summary>
	public enum PRESENT_TYPE
	{
		NONE,
		MONEY,
		GOLD,
		IRON,
		ITEM,
		UNIT,
		UNIT_COSTUME,
		DEGREE,
		RANK_REWARD_TOP,
		RANK_REWARD_PERSONAL_MONEY,
		RANK_REWARD_PERSONAL_ITEM
	}

	/// <summary>
	/// Pairs a loaded audio clip with the numeric id it is looked up by.
	/// </summary>
	public struct SEData
	{
		public UnityEngine.AudioClip clip;

		public ushort se_id;
	}

	public enum SKILL_BUFF_PARAM
	{
		NONE,
		ATTACK,
		DEFENCE,
		SPEED,
		AVOID,
		LUCK,
		RUNAWAY,
		FREEZE,
		POISON,
		CRAZY,
		CURSE,
		PARALYSIS
	}

	public enum SKILL_EFFECT
	{
		NONE,
		DAMAGE,
		HEAL,
		REGENE,
		BUFF,
		DEBUFF,
		ABNORMAL_ADD,
		ABNORMAL_HEAL,
		ABNORMAL_HEAL_ALL
	}

	public enum SKILL_LIMIT
	{
		NONE,
		LAND,
		OCEAN,
		FRONT,
		BACK
	}

	public enum SKILL_TARGET
	{
		NONE,
		ENEM,
		ALLAY_ALL,
		ENEM_ALL,
		ALLAY_FRONT,
		ALLAY_MIDDLE,
		ALLAY_BACK,
		ENEM_FRONT,
		ENEM_MIDDLE,
		ENEM_BACK,
		MYSELF,
		ALLAY_SKY,
		ALLAY_LAND,
		ALLAY_OCEAN,
		ENEM_SKY,
		ENEM_LAND,
		ENEM_OCEAN
	}

	/// <summary>
	/// Card id with a one-byte rarity, so rare holds 0 to 255.
	/// </summary>
	public struct SendEnemUnitData
	{
		public uint card_id;

		public byte rare;
	}

	public struct ShopGoldBuy
	{
		public uint price;

		public uint gold;
	}

	/// <summary>
	/// One effect of a skill. effect_value is a ushort (0 to 65535), while effect_turn and
	/// effect_value_lv_up are bytes capped at 255.
	/// </summary>
	public struct SkillEffectData
	{
		public byte effect_turn;

		public GlobalData.SKILL_TARGET target;

		public GlobalData.SKILL_EFFECT effect;

		public ushort effect_value;

		public GlobalData.SKILL_BUFF_PARAM buff_param;

		public byte effect_value_lv_up;
	}

	/// <summary>
	/// Holds arrays of item ids and item counts plus a gold amount for one evo_id.
	/// </summary>
	public struct UnitEvolutionTable
	{
		public ushort evo_id;

		public ushort[] item_id;

		public uint[] item_num;

		public uint gold;
	}

	/// <summary>
	/// Pairs a level with an experience amount stored as ulong.
	/// </summary>
	public struct UnitExpTable
	{
		public ushort lv;

		public ulong exp;
	}

	public struct UnitGrowTable
	{
		public ulong grow_id;

		public ushort hp;

		public ushort atk;

		public ushort def;

		public ushort hit;

		public ushort avoid;

		public ushort luck;
	}

	public struct UnitInfoData
	{
		public uint card_id;

		public string card_name;

		public string weapon_name;

		public string Info_txt;

		public string cv;

		public string ill;
	}

	/// <summary>
	/// Combines base stats and card attributes with its own growth table array and a costume id.
	/// </summary>
	public struct UnitRare
	{
		public ulong grow_id;

		public ushort hp;

		public ushort atk;

		public ushort def;

		public ushort aks;

		public ushort critical;

		public ushort luck;

		public uint card_id;

		public byte rare;

		public Battle.Script.Units.TERRAIN terrain;

		public Battle.Script.Units.WEAPON_KIND weapon;

		public ushort passive_skill_id1;

		public GlobalData.UnitGrowTable[] unit_grow_table;

		public uint costume_id;
	}

	public struct UserGrowData
	{
		public uint lv;

		public uint exp;

		public uint oil;
	}

	/// <summary>
	/// Values rise strictly from 0 to 500000, so a total of 2500 lies between LEVEL_4 (2000) and
	/// LEVEL_5 (3500).
	/// </summary>
	public enum VIP_MONEY_TOTAL
	{
		LEVEL_0 = 0,
		LEVEL_1 = 100,
		LEVEL_2 = 500,
		LEVEL_3 = 1000,
		LEVEL_4 = 2000,
		LEVEL_5 = 3500,
		LEVEL_6 = 7000,
		LEVEL_7 = 13000,
		LEVEL_8 = 20000,
		LEVEL_9 = 30000,
		LEVEL_10 = 50000,
		LEVEL_11 = 70000,
		LEVEL_12 = 100000,
		LEVEL_13 = 150000,
		LEVEL_14 = 300000,
		LEVEL_15 = 500000
	}

	/// <summary>
	/// One voice string per situation for the unit identified by card_id.
	/// </summary>
	public struct VoiceData
	{
		public uint card_id;

		public string gacha;

		public string home0;

		public string home1;

		public string home2;

		public string attack;

		public string damage;

		public string skill0;

		public string skill1;

		public string training;

		public string win;

		public string lose;

		public string battle_select;

		public string battle_start;
	}
}
