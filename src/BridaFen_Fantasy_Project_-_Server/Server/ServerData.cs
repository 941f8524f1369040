using UnityEngine;
using System.Collections;
using System;
using SimpleJSON;

#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class ServerData : MonoBehaviour
{
	public static IEnumerator GetGachaData()
	{
		GachaData.GachaDataGroup data = new GachaData.GachaDataGroup();

		while(preloadGetGatchaDataActive)
		{
			yield return null;	
		}
		IEnumerator db = preloadedGatchaResult;
		preloadedGatchaResult = null;

		if(db == null)
		{
			//通信データ取得			
			FuncBaseParams[] bparam = new FuncBaseParams[] {
						  new FuncBaseParams("type", "GetGachaData"),
						};
			
			db = FuncBase (bparam);
			yield return db;
		}
		if(db.Current == null)
		{
			yield break;
		}
		JSONNode node = (JSONNode)db.Current;	

		if (node != null && node.Count > 0) {

			data.gacha_data = null;
			if(node ["gacha_data"].Count > 0)
			{
				data.gacha_data = new GachaData.GachaDataCell[node ["gacha_data"].Count];
				for (int i = 0; i < data.gacha_data.Length; i++) {
					data.gacha_data[i] = new GachaData.GachaDataCell();
					data.gacha_data [i].name = (string)node ["gacha_data"] [i] ["name"];
					data.gacha_data [i].gacha_type = node ["gacha_data"] [i] ["gacha_type"].AsUInt;
					data.gacha_data [i].gacha_id = node ["gacha_data"] [i] ["gacha_id"].AsUInt;
					data.gacha_data [i].credit = node ["gacha_data"] [i] ["credit"].AsULong;
					data.gacha_data [i].credit_bonus = node ["gacha_data"] [i] ["credit_bonus"].AsULong;
					data.gacha_data [i].daily = node ["gacha_data"] [i] ["daily"].AsByte;
					data.gacha_data [i].daily_end = node ["gacha_data"] [i] ["daily_end"].AsByte;
					data.gacha_data [i].box = node ["gacha_data"] [i] ["box"].AsByte;
					data.gacha_data [i].normal_cost = node ["gacha_data"] [i] ["normal_cost"].AsUInt;
					data.gacha_data [i].daily_cost = node ["gacha_data"] [i] ["daily_cost"].AsUInt;
					data.gacha_data [i].keep = node ["gacha_data"] [i] ["keep"].AsByte;
					data.gacha_data [i].complete = node ["gacha_data"] [i] ["complete"].AsByte;
					data.gacha_data[i].close = DateTime.ParseExact(((string)node ["gacha_data"] [i] ["close"]), "yyyy-MM-dd HH:mm:ss", null); 

					data.gacha_data[i].info_data = null;
					if(node ["gacha_data"] [i] ["info_data"].Count > 0)
					{
						data.gacha_data[i].info_data= new GachaData.GachaInfoData[node ["gacha_data"] [i] ["info_data"].Count];

						for (int j = 0; j < data.gacha_data[i].info_data.Length; j++) {
							data.gacha_data[i].info_data[j] = new GachaData.GachaInfoData();
							data.gacha_data[i].info_data[j].id = node ["gacha_data"][i] ["info_data"][j] ["id"].AsUInt;
							data.gacha_data[i].info_data[j].name = (string)node ["gacha_data"][i] ["info_data"][j] ["name"];
							data.gacha_data[i].info_data[j].rare = node ["gacha_data"][i] ["info_data"][j] ["rare"].AsByte;
							data.gacha_data[i].info_data[j].par = (node["gacha_data"][i] ["info_data"][j] ["par"].AsFloat ) / 100f;
						}
					}
					data.gacha_data[i].log_data = null;
					if(node ["gacha_data"] [i] ["log_data"].Count > 0)
					{
						data.gacha_data[i].log_data= new GachaData.GachaLogData[node ["gacha_data"] [i] ["log_data"].Count];
						
						for (int j = 0; j < data.gacha_data[i].log_data.Length; j++) {
							data.gacha_data[i].log_data[j] = new GachaData.GachaLogData();
							data.gacha_data[i].log_data[j].name = (string)node ["gacha_data"][i] ["log_data"][j] ["name"];
							data.gacha_data[i].log_data[j].rare = node ["gacha_data"][i] ["log_data"][j] ["rare"].AsByte;
							data.gacha_data[i].log_data[j].time = (string)node ["gacha_data"][i] ["log_data"][j] ["time"];
						}
					}
				}
			}
		}

		yield return data;
	}

	public static IEnumerator SendGacha(uint gachaid, byte box, byte daily)
	{
		
		GachaData.GachaServerReplyData data = new GachaData.GachaServerReplyData();

		IEnumerator result = null;

		FuncBaseParams[] bparam = new FuncBaseParams[] {
						  new FuncBaseParams("type", "SendGacha"),
				  new FuncBaseParams("gacha_id", gachaid.ToString()),
				  new FuncBaseParams("box", box.ToString()),
				  new FuncBaseParams("daily", daily.ToString()),
						};
		
		result = FuncBase (bparam);
		yield return result;
		
		if(result.Current == null)
		{
			yield break;
		}
				
		JSONNode node = (JSONNode)result.Current;	
				
		if (node != null && node.Count > 0) {

			data.sucess = node["sucess"].AsByte;
			data.data_group.gacha_data = null;
			if(node ["gacha_data"].Count > 0)
			{
				data.data_group.gacha_data = new GachaData.GachaDataCell[node ["gacha_data"].Count];
				for (int i = 0; i < data.data_group.gacha_data.Length; i++) {
					data.data_group.gacha_data[i] = new GachaData.GachaDataCell();
					data.data_group.gacha_data [i].name = (string)node ["gacha_data"] [i] ["name"];
					data.data_group.gacha_data [i].gacha_type = node ["gacha_data"] [i] ["gacha_type"].AsUInt;
					data.data_group.gacha_data [i].gacha_id = node ["gacha_data"] [i] ["gacha_id"].AsUInt;
					data.data_group.gacha_data [i].credit = node ["gacha_data"] [i] ["credit"].AsULong;
					data.data_group.gacha_data [i].credit_bonus = node ["gacha_data"] [i] ["credit_bonus"].AsULong;
					data.data_group.gacha_data [i].daily = node ["gacha_data"] [i] ["daily"].AsByte;
					data.data_group.gacha_data [i].daily_end = node ["gacha_data"] [i] ["daily_end"].AsByte;
					data.data_group.gacha_data [i].box = node ["gacha_data"] [i] ["box"].AsByte;
					data.data_group.gacha_data [i].normal_cost = node ["gacha_data"] [i] ["normal_cost"].AsUInt;
					data.data_group.gacha_data [i].daily_cost = node ["gacha_data"] [i] ["daily_cost"].AsUInt;
					data.data_group.gacha_data [i].keep = node ["gacha_data"] [i] ["keep"].AsByte;
					data.data_group.gacha_data [i].complete = node ["gacha_data"] [i] ["complete"].AsByte;
					data.data_group.gacha_data[i].close = DateTime.ParseExact(((string)node ["gacha_data"] [i] ["close"]), "yyyy-MM-dd HH:mm:ss", null); 
					
					data.data_group.gacha_data[i].info_data = null;
					if(node ["gacha_data"] [i] ["info_data"].Count > 0)
					{
						data.data_group.gacha_data[i].info_data= new GachaData.GachaInfoData[node ["gacha_data"] [i] ["info_data"].Count];
						
						for (int j = 0; j < data.data_group.gacha_data[i].info_data.Length; j++) {
							data.data_group.gacha_data[i].info_data[j] = new GachaData.GachaInfoData();
							data.data_group.gacha_data[i].info_data[j].id = node ["gacha_data"][i] ["info_data"][j] ["id"].AsUInt;
							data.data_group.gacha_data[i].info_data[j].name = (string)node ["gacha_data"][i] ["info_data"][j] ["name"];
							data.data_group.gacha_data[i].info_data[j].rare = node ["gacha_data"][i] ["info_data"][j] ["rare"].AsByte;
							data.data_group.gacha_data[i].info_data[j].par = (float)(node["gacha_data"][i] ["info_data"][j] ["par"].AsFloat ) / 100f;
						}
					}
					data.data_group.gacha_data[i].log_data = null;
					if(node ["gacha_data"] [i] ["log_data"].Count > 0)
					{
						data.data_group.gacha_data[i].log_data= new GachaData.GachaLogData[node ["gacha_data"] [i] ["log_data"].Count];
							
						for (int j = 0; j < data.data_group.gacha_data[i].log_data.Length; j++) {
							data.data_group.gacha_data[i].log_data[j] = new GachaData.GachaLogData();
							data.data_group.gacha_data[i].log_data[j].name = (string)node ["gacha_data"][i] ["log_data"][j] ["name"];
							data.data_group.gacha_data[i].log_data[j].rare = node ["gacha_data"][i] ["log_data"][j] ["rare"].AsByte;
							data.data_group.gacha_data[i].log_data[j].time = (string)node ["gacha_data"][i] ["log_data"][j] ["time"];
						}
					}
				}
			}

			data.unit_data = null;
			if(node ["unit_data"].Count > 0)
			{
				data.unit_data = new GachaData.GachaUnitData[node ["unit_data"].Count];
				for (int i = 0; i < data.unit_data.Length; i++) {
					data.unit_data[i] = new GachaData.GachaUnitData();
					data.unit_data [i].newcomer = node ["unit_data"] [i] ["newcomer"].AsBool;
					data.unit_data[i].unit_data = new GlobalData.UnitData();
					data.unit_data[i].unit_data.stand_img = (string)node ["unit_data"] [i] ["stand_img"];
					data.unit_data[i].unit_data.name = (string)node ["unit_data"] [i] ["name"];
					data.unit_data[i].unit_data.terrain = (Battle.Script.Units.TERRAIN)node ["unit_data"] [i] ["terrain"].AsByte;
					data.unit_data[i].unit_data.weapon = (Battle.Script.Units.WEAPON_KIND)node ["unit_data"] [i] ["weapon"].AsByte;
					data.unit_data[i].unit_data.attack_kind = (Battle.Script.Units.ATTACK)node ["unit_data"] [i] ["attack_kind"].AsByte;
					data.unit_data[i].unit_data.attack_effect = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)node ["unit_data"] [i] ["attack_effect"].AsUShort;
					data.unit_data[i].unit_data.range_type = (Battle.Script.Units.RANGE_TYPE)node ["unit_data"] [i] ["range_type"].AsByte;
					data.unit_data[i].unit_data.otome_flg = node ["unit_data"] [i] ["otome_flg"].AsByte;
					data.unit_data[i].unit_data.lock_flg = node ["unit_data"] [i] ["lock_flg"].AsByte;
					data.unit_data[i].unit_data.new_flg = node ["unit_data"] [i] ["new_flg"].AsByte;
					data.unit_data[i].unit_data.pcard_id = node ["unit_data"] [i] ["pcard_id"].AsULong;
					data.unit_data[i].unit_data.card_id = node ["unit_data"] [i] ["card_id"].AsUInt;
					data.unit_data[i].unit_data.ori_card_id = node ["unit_data"] [i] ["ori_card_id"].AsUInt;
					data.unit_data[i].unit_data.rare = node ["unit_data"] [i] ["rare"].AsByte;
					data.unit_data[i].unit_data.company_id = node ["unit_data"] [i] ["company_id"].AsUShort;
					data.unit_data[i].unit_data.exp = node ["unit_data"] [i] ["exp"].AsULong;
					data.unit_data[i].unit_data.limit_break_lv = node ["unit_data"] [i] ["limit_break_lv"].AsULong;
					data.unit_data[i].unit_data.equip_pcostume_id = node ["unit_data"] [i] ["equip_pcostume_id"].AsULong;
					data.unit_data[i].unit_data.base_hp = node ["unit_data"] [i] ["base_hp"].AsUShort;
					data.unit_data[i].unit_data.base_atk = node ["unit_data"] [i] ["base_atk"].AsUShort;
					data.unit_data[i].unit_data.base_def = node ["unit_data"] [i] ["base_def"].AsUShort;
					data.unit_data[i].unit_data.base_avoid = node ["unit_data"] [i] ["base_avoid"].AsUShort;
					data.unit_data[i].unit_data.base_luck = node ["unit_data"] [i] ["base_luck"].AsUShort;
					data.unit_data[i].unit_data.aks = node ["unit_data"] [i] ["aks"].AsUShort;
					data.unit_data[i].unit_data.critical = node ["unit_data"] [i] ["critical"].AsUShort;
					data.unit_data[i].unit_data.pitem_id0 = node ["unit_data"] [i] ["pitem_id0"].AsULong;
					data.unit_data[i].unit_data.pitem_id1 = node ["unit_data"] [i] ["pitem_id1"].AsULong;
					data.unit_data[i].unit_data.pitem_id2 = node ["unit_data"] [i] ["pitem_id2"].AsULong;
					data.unit_data[i].unit_data.pitem_id3 = node ["unit_data"] [i] ["pitem_id3"].AsULong;
					data.unit_data[i].unit_data.grow_id = node ["unit_data"] [i] ["grow_id"].AsULong;
					data.unit_data[i].unit_data.evo_id = node ["unit_data"] [i] ["evo_id"].AsUShort;
					data.unit_data[i].unit_data.skill_id0 = node ["unit_data"] [i] ["skill_id0"].AsUShort;
					data.unit_data[i].unit_data.skill_lv0 = node ["unit_data"] [i] ["skill_lv0"].AsUShort;
					data.unit_data[i].unit_data.skill_id1 = node ["unit_data"] [i] ["skill_id1"].AsUShort;
					data.unit_data[i].unit_data.skill_lv1 = node ["unit_data"] [i] ["skill_lv1"].AsUShort;
					data.unit_data[i].unit_data.skill_id_sp = node ["unit_data"] [i] ["skill_id_sp"].AsUShort;
					data.unit_data[i].unit_data.skill_lv_sp = node ["unit_data"] [i] ["skill_lv_sp"].AsUShort;
					data.unit_data[i].unit_data.passive_skill_id0 = node ["unit_data"] [i] ["passive_skill_id0"].AsUShort;
					data.unit_data[i].unit_data.passive_skill_id1 = node ["unit_data"] [i] ["passive_skill_id1"].AsUShort;

					data.unit_data[i].unit_data.price = node ["unit_data"] [i] ["price"].AsInt;
				}
			}
			data.unit_grow_table = null;
			if(node ["grow_table"].Count > 0)
			{
				data.unit_grow_table = new GlobalData.UnitGrowTable[node ["grow_table"].Count];
				
				for (int i = 0; i < data.unit_grow_table.Length; i++) {
					data.unit_grow_table[i] = new GlobalData.UnitGrowTable();
					data.unit_grow_table[i].grow_id = node ["grow_table"][i] ["grow_id"].AsULong;
					data.unit_grow_table[i].hp = node ["grow_table"][i] ["hp"].AsUShort;
					data.unit_grow_table[i].atk = node ["grow_table"][i] ["atk"].AsUShort;
					data.unit_grow_table[i].def = node ["grow_table"][i] ["def"].AsUShort;
					data.unit_grow_table[i].hit = node ["grow_table"][i] ["hit"].AsUShort;
					data.unit_grow_table[i].avoid = node ["grow_table"][i] ["avoid"].AsUShort;
					data.unit_grow_table[i].luck = node ["grow_table"][i] ["luck"].AsUShort;
				}
			}
			
			data.evo_table = null;
			if(node ["evo_table"].Count > 0)
			{
				data.evo_table = new GlobalData.UnitEvolutionTable[node ["evo_table"].Count];
				
				for (int i = 0; i < data.evo_table.Length; i++) {
					data.evo_table[i] = new GlobalData.UnitEvolutionTable();
					data.evo_table[i].evo_id = node ["evo_table"][i] ["evo_id"].AsUShort;
					data.evo_table[i].item_id = null;
					data.evo_table[i].item_num = null;
					data.evo_table[i].gold = node ["evo_table"][i] ["gold"].AsUInt;
					if(node ["evo_table"][i] ["item_id"].Count > 0)
					{
						data.evo_table[i].item_id = new ushort[node ["evo_table"][i] ["item_id"].Count];
						data.evo_table[i].item_num = new uint[node ["evo_table"][i] ["item_id"].Count];
						
						for (int j = 0; j < data.evo_table[i].item_id.Length; j++) {
							data.evo_table[i].item_id[j] = node ["evo_table"][i] ["item_id"][j].AsUShort;
							data.evo_table[i].item_num[j] = node ["evo_table"][i] ["item_num"][j].AsUInt;
						}
					}
				}
			}
			
			data.skill_data = null;
			if(node ["skill_data"].Count > 0)
			{
				data.skill_data = new Battle.Script.Skills.ActiveSkillData[node ["skill_data"].Count];
				
				for (int i = 0; i < data.skill_data.Length; i++) {
					data.skill_data[i] = new Battle.Script.Skills.ActiveSkillData(node ["skill_data"][i]);

				}
			}
			if (node ["item_data"].Count > 0) {
				data.item_data = new GlobalData.ItemData();
				data.item_data.item_id = node ["item_data"]["item_id"].AsUShort;
				data.item_data.item_type = (GlobalData.ITEM_TYPE)node ["item_data"]["item_type"].AsByte;
				data.item_data.name = (string)node ["item_data"]["item_name"];
				data.item_data.data = (string)node ["item_data"]["item_detail"];
				data.item_data.num = node ["item_data"]["item_num"].AsUInt;
				data.item_data.value = node ["item_data"]["item_value"].AsUInt;
				data.item_data.rare = node ["item_data"]["rare"].AsByte;
			}

			if(node ["costume_data"].Count > 0)
			{

				data.costume_data = new GlobalData.CostumePossesionData[node ["costume_data"].Count];

				for (int j = 0; j < data.costume_data.Length; j++) {
					data.costume_data[j] = new GlobalData.CostumePossesionData();

					data.costume_data[j].owner = GlobalData.CostumeOwnership.User;
					data.costume_data[j].pcostume_id = node ["costume_data"][j]["pcostume_id"].AsULong;
					data.costume_data[j].costume_id = node ["costume_data"][j]["costume_id"].AsUInt;
				}
			}

			data.new_get_unit = null;
			if(node["new_get_unit"].Count > 0)
			{
				data.new_get_unit = new GachaData.GachaNewGetData[node ["new_get_unit"].Count];

				for (int i = 0; i < data.new_get_unit.Length; i++) {
					data.new_get_unit[i] = new GachaData.GachaNewGetData ();
					data.new_get_unit [i].id = node ["new_get_unit"] [i] ["id"].AsUInt;
					data.new_get_unit [i].rare = node ["new_get_unit"] [i] ["rare"].AsByte;
				}
			}

			data.keep_unit_data = null;
			if(node["keep_unit"].Count > 0)
			{
				data.keep_unit_data = new GachaData.GachaKeepUnitData[node ["keep_unit"].Count];

				for (int i = 0; i < data.keep_unit_data.Length; i++) {
					data.keep_unit_data[i] = new GachaData.GachaKeepUnitData();
					data.keep_unit_data [i].card_id = node ["keep_unit"] [i] ["card_id"].AsUInt;
					data.keep_unit_data [i].rare = node ["keep_unit"] [i] ["rare"].AsByte;
					data.keep_unit_data [i].costume_id = node ["keep_unit"] [i] ["costume_id"].AsUInt;
					data.keep_unit_data [i].weapon = (Battle.Script.Units.WEAPON_KIND)node ["keep_unit"] [i] ["weapon"].AsByte;
					data.keep_unit_data [i].terrain = (Battle.Script.Units.TERRAIN)node ["keep_unit"] [i] ["terrain"].AsByte;
				}
			}

		}
		
		yield return data;
	}

	public static IEnumerator GetGachaKeepUnitData(uint gachaid)
	{
		
		GachaData.GachaKeepUnitData[] data = null;
		
		IEnumerator result = null;
		
		FuncBaseParams[] bparam = new FuncBaseParams[] {
			new FuncBaseParams("type", "GetGachaKeepUnitData"),
			new FuncBaseParams("gacha_id", gachaid.ToString()),
		};
		
		result = FuncBase (bparam);
		yield return result;
		
		if(result.Current == null)
		{
			yield break;
		}
		
		JSONNode node = (JSONNode)result.Current;	
		
		if (node != null && node.Count > 0) {
			
			data = null;
			if(node ["keep_unit"].Count > 0)
			{
				data = new GachaData.GachaKeepUnitData[node ["keep_unit"].Count];
				
				for (int i = 0; i < data.Length; i++) {
					data[i] = new GachaData.GachaKeepUnitData();
					data[i].card_id = node ["keep_unit"] [i] ["card_id"].AsUInt;
					data[i].rare = node ["keep_unit"] [i] ["rare"].AsByte;
					data[i].costume_id = node ["keep_unit"] [i] ["costume_id"].AsUInt;
					data[i].weapon = (Battle.Script.Units.WEAPON_KIND)node ["keep_unit"] [i] ["weapon"].AsByte;
					data[i].terrain = (Battle.Script.Units.TERRAIN)node ["keep_unit"] [i] ["terrain"].AsByte;
				}
			}
			
		}
		
		yield return data;
	}

	public static IEnumerator SendGachaKeepChange(uint gachaid)
	{
		GachaData.ChangeKeepServerReplyData data = new GachaData.ChangeKeepServerReplyData();
		
		IEnumerator result = null;
		
		FuncBaseParams[] bparam = new FuncBaseParams[] {
			new FuncBaseParams("type", "SendGachaKeepChange"),
			new FuncBaseParams("gacha_id", gachaid.ToString()),
		};
		
		result = FuncBase (bparam);
		yield return result;
		
		if(result.Current == null)
		{
			yield break;
		}
		
		JSONNode node = (JSONNode)result.Current;	
		
		if (node != null && node.Count > 0) {
			
			data.sucess = node["sucess"].AsByte;

			data.unit_data = null;
			if(node ["unit_data"].Count > 0)
			{
				data.unit_data = new GlobalData.UnitData[node ["unit_data"].Count];
				for (int i = 0; i < data.unit_data.Length; i++) {
					data.unit_data[i] = new GlobalData.UnitData();
					data.unit_data[i].stand_img = (string)node ["unit_data"] [i] ["stand_img"];
					data.unit_data[i].name = (string)node ["unit_data"] [i] ["name"];
					data.unit_data[i].terrain = (Battle.Script.Units.TERRAIN)node ["unit_data"] [i] ["terrain"].AsByte;
					data.unit_data[i].weapon = (Battle.Script.Units.WEAPON_KIND)node ["unit_data"] [i] ["weapon"].AsByte;
					data.unit_data[i].attack_kind = (Battle.Script.Units.ATTACK)node ["unit_data"] [i] ["attack_kind"].AsByte;
					data.unit_data[i].attack_effect = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)node ["unit_data"] [i] ["attack_effect"].AsUShort;
					data.unit_data[i].range_type = (Battle.Script.Units.RANGE_TYPE)node ["unit_data"] [i] ["range_type"].AsByte;
					data.unit_data[i].otome_flg = node ["unit_data"] [i] ["otome_flg"].AsByte;
					data.unit_data[i].lock_flg = node ["unit_data"] [i] ["lock_flg"].AsByte;
					data.unit_data[i].new_flg = node ["unit_data"] [i] ["new_flg"].AsByte;
					data.unit_data[i].pcard_id = node ["unit_data"] [i] ["pcard_id"].AsULong;
					data.unit_data[i].card_id = node ["unit_data"] [i] ["card_id"].AsUInt;
					data.unit_data[i].ori_card_id = node ["unit_data"] [i] ["ori_card_id"].AsUInt;
					data.unit_data[i].rare = node ["unit_data"] [i] ["rare"].AsByte;
					data.unit_data[i].company_id = node ["unit_data"] [i] ["company_id"].AsUShort;
					data.unit_data[i].name = (string)node ["unit_data"] [i] ["name"];
					data.unit_data[i].exp = node ["unit_data"] [i] ["exp"].AsULong;
					data.unit_data[i].limit_break_lv = node ["unit_data"] [i] ["limit_break_lv"].AsULong;
					data.unit_data[i].equip_pcostume_id = node ["unit_data"] [i] ["equip_pcostume_id"].AsULong;
					data.unit_data[i].base_hp = node ["unit_data"] [i] ["base_hp"].AsUShort;
					data.unit_data[i].base_atk = node ["unit_data"] [i] ["base_atk"].AsUShort;
					data.unit_data[i].base_def = node ["unit_data"] [i] ["base_def"].AsUShort;
					data.unit_data[i].base_avoid = node ["unit_data"] [i] ["base_avoid"].AsUShort;
					data.unit_data[i].base_luck = node ["unit_data"] [i] ["base_luck"].AsUShort;
					data.unit_data[i].aks = node ["unit_data"] [i] ["aks"].AsUShort;
					data.unit_data[i].critical = node ["unit_data"] [i] ["critical"].AsUShort;
					data.unit_data[i].pitem_id0 = node ["unit_data"] [i] ["pitem_id0"].AsULong;
					data.unit_data[i].pitem_id1 = node ["unit_data"] [i] ["pitem_id1"].AsULong;
					data.unit_data[i].pitem_id2 = node ["unit_data"] [i] ["pitem_id2"].AsULong;
					data.unit_data[i].pitem_id3 = node ["unit_data"] [i] ["pitem_id3"].AsULong;
					data.unit_data[i].grow_id = node ["unit_data"] [i] ["grow_id"].AsULong;
					data.unit_data[i].evo_id = node ["unit_data"] [i] ["evo_id"].AsUShort;
					data.unit_data[i].skill_id0 = node ["unit_data"] [i] ["skill_id0"].AsUShort;
					data.unit_data[i].skill_lv0 = node ["unit_data"] [i] ["skill_lv0"].AsUShort;
					data.unit_data[i].skill_id1 = node ["unit_data"] [i] ["skill_id1"].AsUShort;
					data.unit_data[i].skill_lv1 = node ["unit_data"] [i] ["skill_lv1"].AsUShort;
					data.unit_data[i].skill_id_sp = node ["unit_data"] [i] ["skill_id_sp"].AsUShort;
					data.unit_data[i].skill_lv_sp = node ["unit_data"] [i] ["skill_lv_sp"].AsUShort;
					data.unit_data[i].passive_skill_id0 = node ["unit_data"] [i] ["passive_skill_id0"].AsUShort;
					data.unit_data[i].passive_skill_id1 = node ["unit_data"] [i] ["passive_skill_id1"].AsUShort;
					data.unit_data[i].price = node ["unit_data"] [i] ["price"].AsInt;
				}
			}
			data.unit_grow_table = null;
			if(node ["grow_table"].Count > 0)
			{
				data.unit_grow_table = new GlobalData.UnitGrowTable[node ["grow_table"].Count];
				
				for (int i = 0; i < data.unit_grow_table.Length; i++) {
					data.unit_grow_table[i] = new GlobalData.UnitGrowTable();
					data.unit_grow_table[i].grow_id = node ["grow_table"][i] ["grow_id"].AsULong;
					data.unit_grow_table[i].hp = node ["grow_table"][i] ["hp"].AsUShort;
					data.unit_grow_table[i].atk = node ["grow_table"][i] ["atk"].AsUShort;
					data.unit_grow_table[i].def = node ["grow_table"][i] ["def"].AsUShort;
					data.unit_grow_table[i].hit = node ["grow_table"][i] ["hit"].AsUShort;
					data.unit_grow_table[i].avoid = node ["grow_table"][i] ["avoid"].AsUShort;
					data.unit_grow_table[i].luck = node ["grow_table"][i] ["luck"].AsUShort;
				}
			}
			
			data.evo_table = null;
			if(node ["evo_table"].Count > 0)
			{
				data.evo_table = new GlobalData.UnitEvolutionTable[node ["evo_table"].Count];
				
				for (int i = 0; i < data.evo_table.Length; i++) {
					data.evo_table[i] = new GlobalData.UnitEvolutionTable();
					data.evo_table[i].evo_id = node ["evo_table"][i] ["evo_id"].AsUShort;
					data.evo_table[i].item_id = null;
					data.evo_table[i].item_num = null;
					data.evo_table[i].gold = node ["evo_table"][i] ["gold"].AsUInt;
					if(node ["evo_table"][i] ["item_id"].Count > 0)
					{
						data.evo_table[i].item_id = new ushort[node ["evo_table"][i] ["item_id"].Count];
						data.evo_table[i].item_num = new uint[node ["evo_table"][i] ["item_id"].Count];
						
						for (int j = 0; j < data.evo_table[i].item_id.Length; j++) {
							data.evo_table[i].item_id[j] = node ["evo_table"][i] ["item_id"][j].AsUShort;
							data.evo_table[i].item_num[j] = node ["evo_table"][i] ["item_num"][j].AsUInt;
						}
					}
				}
			}
			
			data.skill_data = null;
			if(node ["skill_data"].Count > 0)
			{
				data.skill_data = new Battle.Script.Skills.ActiveSkillData[node ["skill_data"].Count];
				
				for (int i = 0; i < data.skill_data.Length; i++) {
					data.skill_data[i] = new Battle.Script.Skills.ActiveSkillData(node ["skill_data"][i]);
				}
			}

			
			if(node ["costume_data"].Count > 0)
			{
				
				data.costume_data = new GlobalData.CostumePossesionData[node ["costume_data"].Count];
				
				for (int i = 0; i < data.costume_data.Length; i++) {
					data.costume_data[i] = new GlobalData.CostumePossesionData();
					
					data.costume_data[i].owner = GlobalData.CostumeOwnership.User;
					data.costume_data[i].pcostume_id = node ["costume_data"][i]["pcostume_id"].AsULong;
					data.costume_data[i].costume_id = node ["costume_data"][i]["costume_id"].AsUInt;
				}
			}

			if(node ["gacha_data"].Count > 0)
			{
				for (int i = 0; i < node ["gacha_data"].Count; i++) {
					if(node ["gacha_data"] [i] ["log_data"].Count > 0)
					{
						int gachaidx = 0;

						for(gachaidx = 0; gachaidx < GachaData.s_instance.m_gachaDataGroup.gacha_data.Length
							&& GachaData.s_instance.m_gachaDataGroup.gacha_data[gachaidx].gacha_id
							!= node["gacha_data"] [i] ["log_data"][0] ["gacha_id"].AsUInt;gachaidx++){
							
						}

						if(gachaidx < GachaData.s_instance.m_gachaDataGroup.gacha_data.Length)
						{
							GachaData.s_instance.m_gachaDataGroup.gacha_data[gachaidx].log_data= new GachaData.GachaLogData[node ["gacha_data"] [i] ["log_data"].Count];
							
							for (int j = 0; j < node ["gacha_data"] [i] ["log_data"].Count; j++) {
								GachaData.s_instance.m_gachaDataGroup.gacha_data[gachaidx].log_data[j].name = (string)node ["gacha_data"][i] ["log_data"][j] ["name"];
								GachaData.s_instance.m_gachaDataGroup.gacha_data[gachaidx].log_data[j].rare = node ["gacha_data"][i] ["log_data"][j] ["rare"].AsByte;
								GachaData.s_instance.m_gachaDataGroup.gacha_data[gachaidx].log_data[j].time = (string)node ["gacha_data"][i] ["log_data"][j] ["time"];

							}
						}	
					}
				}
			}
		}
		
		yield return data;
	}

	public static IEnumerator ResetKeepGacha(uint gachaid, uint cost)
	{
				
		IEnumerator result = null;
		
		FuncBaseParams[] bparam = new FuncBaseParams[] {
			new FuncBaseParams("type", "ResetKeepGacha"),
			new FuncBaseParams("gacha_id", gachaid.ToString()),
			new FuncBaseParams("cost", cost.ToString()),
		};
		
		result = FuncBase (bparam);
		yield return result;
		
		if(result.Current == null)
		{
			yield break;
		}
		
		JSONNode node = (JSONNode)result.Current;	
		

		yield return node;
	}

	public static void PreloadBattleData()
	{
		if(s_Instance == null || preloadGetBattleDataActive)
		{
			return;
		}

		s_Instance.StartCoroutine(s_Instance.PreloadGetBattleData());


	}
}
