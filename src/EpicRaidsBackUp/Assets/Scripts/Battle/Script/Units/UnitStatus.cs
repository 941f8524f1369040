/*
 * Defines shared unit data: a special-skill id, and two 24-entry string tables giving a label and
 * a description for each attack-kind index, with NONE at index 0. It also defines an abnormal
 * state with its turn count and a countdown value type.
 */
using UnityEngine;

using Battle.Script.Skills;

namespace Battle.Script.Units
{
	public class UnitDefinition
	{
		public static ushort SPECIAL_SKILL_ID = 1000;
		public static string[] ATTACK_KIND =
			new string[] { "NONE", "刀撃", "槍撃", "拳撃", "槌撃", "投擲曲射", "戦闘機日本", "戦闘機日本", "爆撃機日本", "爆撃機日本", "戦闘機アメリカ", "戦闘機アメリカ", "爆撃機アメリカ", "爆撃機アメリカ", "砲撃", "銃撃", "雷撃", "鎌", "刺突", "弓", "炎上", "打撃", "投擲直射", "縮砲" };

		public static string[] ATTACK_KIND_INFO =
			new string[] { "NONE",
				//刀
				"鋭利な刀による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//槍
				"長柄の槍による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//拳
				"固い拳による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//槌
				"重い大槌による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//投擲
				"投擲武器による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//日本
				"戦闘機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				"戦闘機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				"戦闘機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				"戦闘機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//アメリカ
				"爆撃機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				"爆撃機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				"爆撃機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				"爆撃機による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//戦車
				"主砲による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//銃
				"小口径銃による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//潜水
				"魚雷による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//死神
				"大鎌による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//騎兵
				"切っ先の鋭い武器による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//弓
				"剛弓による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//火炎
				"火炎による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//勇者
				"物による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//弓兵
				"投擲武器による攻撃。相手に攻撃力の100％のダメージを与えます。",
				//縮小
				"超速弾による攻撃。相手に攻撃力の100％のダメージを与えます。",
			};
	}

	public class AbnormalStateData
	{
		public ABNORMAL_STATE state;
		public ushort turn;
	}
	
	/// <summary>
	/// A countdown. SetData only records the maximum, so Initialize is needed to load it into
	/// value. Shorten subtracts with no lower bound, for example 100, then 40 after two Shorten(30)
	/// calls, then -10 after Shorten(50). Being a struct, calls made on a copy leave the stored
	/// value unchanged.
	/// </summary>
	public struct VelocityCollect
	{
		int value;
		int maxValue;
		
		public int Value { get { return value; } }
		
		public void SetData(int maxValue)
		{
			this.maxValue = maxValue;
		}
		
		public void Initialize()
		{
			value = maxValue;
		}
		
		public void Shorten(int progress)
		{
			value -= progress;
		}
	}
}
