/*
 * Holds game-wide static state and helper routines on a MonoBehaviour whose live instance is
 * reached through s_instance; most helpers that read it first check it and return null, 0 or a
 * default when it is absent. Image and model caches work in two steps: a Get call looks up an
 * entry by id and, on a miss, appends a placeholder and returns null, and a Load coroutine later
 * fills every empty placeholder, so callers run the loader and then ask again. Stand characters
 * are built by one coroutine that parses a binary layout file and then cuts sprites out of a
 * matching image. The remaining helpers map the player's money total to a VIP level that shortens
 * the oil timer, derive equipment stat values from level, and wrap server coroutines for news,
 * sessions and VIP rewards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle.Script.Effects;
using Battle.Script.Cameras;
using Battle.Script.Units;
using SimpleJSON;
using System;
using System.IO;
using System.Linq;

public partial class GlobalData : MonoBehaviour {

	//-------------------------------------------------
	//成功率関連

	//クリティカル倍率
	public static float CRITICAL_EFFECT = 2.0f;

	//凍結の状態異常となる確率
	public static int FREEZE_PAR = 30;
	//麻痺の状態異常となる確率
	public static int PARALYZE_PAR = 50;
	//混乱の状態異常となる確率
	public static int CRAZY_PAR = 50;



	//--------------------------------------------------
	//登用の状態値
	//--------------------------------------------------

	//変更した場合サーバー上のDBの内容を変更するこを忘れずに
	public static string[] GOAL_KIND_STRING =
	{
		"なし",
		"初回達成",
		"一人も倒れない",
		"スキルを使用せず",
		"必殺技を使用せず",
		"空兵器を編成",
		"空兵器のみで編成",
		"陸兵器を編成",
		"陸兵器のみで編成",
		"海兵器を編成",
		"海兵器のみで編成",
		"5ユニットで編成",
		"4ユニット以下で編成",
		"戦友を編成しない"
	};

	//-----------------------------------------------------
	// 共通データ
	//-----------------------------------------------------

	public static ulong  playerId       = 0;				//ユーザーのユニークID端末差

	//ゲーム開始前の状態を記憶
	public static PreBattleData m_PreBattleData = null;
	//演習用の敵データ更新フラグ
	public static bool	m_ExercisesEnemyCanUpdateFlag = true;

	public static int dDate = 0;

	//新規プレイヤーボーナスを最後に確認した日
	public static DateTime	NewPlayerBonusCheckedDate = DateTime.MinValue;	
	
	//ニュース自動起動フラグ
	public static bool AutoNewsOpen = true;

	//ガチャ遷移時に保存するガチャ情報のページ数(listのindex)
	public static int m_GachePageIndex = 0;

	public static bool DailyDistributionOfPackageFlag;	//当日の日替わりパッケージ配布フラグ


	//------------------------------------------------------
	// ユニットデータ
	//------------------------------------------------------
	public partial class UnitData {
		//プレイヤー所持以外のユニットIDリスト
		private static List<ulong> s_otherUnits;

		public EventHandler OnCostumeChanged;
		public ToggleHandler OnLockStatusChanged;

		private string m_standImgBase;

		public TERRAIN			terrain;				//対応地形(enum TERRAIN)
		public WEAPON_KIND	    weapon;					//対応武器(enum WEAPON_KIND)
		public ATTACK           attack_kind;			//攻撃種別(enum ATTACK)
		public ATTACK_EFFECT_TYPE attack_effect;		//移動エフェクト
		public RANGE_TYPE		range_type;				//攻撃できる範囲(enum RANGE_TYPE)
		public byte             otome_flg;				//otomeフラグ 0=off,1=on	
		public byte				new_flg;				//newフラグ 0=off,1=on
		public ulong			pcard_id;				//プレイヤーカードID
		public uint		     	card_id;				//プレイヤーユニットID
		public uint				ori_card_id;			//オリジナルのカードID
		public ushort			company_id;				//会社ID
		public string			name;					//名前
		public byte				rare;					//レアリティ
		public ulong			exp;					//経験値
		public ulong			limit_break_lv;			//限界突破レベル
		/// <summary>
		/// Nullable, unlike the other ids; the JSON constructor and UpdateSDModel go through the
		/// equip_pcostume_id member rather than this field directly.
		/// </summary>
		private System.Nullable< ulong> m_equip_pcostume_id;		//現在装備中の戦装ID
		public ushort			base_hp;				//つよさ・体力
		public ushort			base_atk;				//つよさ・攻撃力
		public ushort			base_def;				//つよさ・防御力
		public ushort			base_avoid;				//つよさ・回避力
		public ushort			base_luck;				//つよさ・運
		public ushort			aks;					//機動性
		public ushort			critical;				//クリティカル率
		public ulong			pitem_id0;				//装備アイテムスロット0のID
		public ulong			pitem_id1;				//装備アイテムスロット1のID
		public ulong			pitem_id2;				//装備アイテムスロット2のID
		public ulong			pitem_id3;				//装備アイテムスロット3のID
		public ulong			grow_id;				//伸びのテーブルID
		public ushort			evo_id;					//進化先
		public ushort			skill_id0;				//スキルID
		public ushort			skill_id1;				//スキルID
		public ushort			skill_id_sp;			//必殺スキルID
		public ushort			skill_lv0;				//スキルレベル0
		public ushort			skill_lv1;				//スキルレベル1
		public ushort			skill_lv_sp;			//必殺スキルレベル
		public ushort			passive_skill_id0;		//スキルID
		public ushort			passive_skill_id1;		//スキルID
		public int				price;					//売却額

		public ushort			possession_unit;		//所持ユニット数

		//ロックフラグ
		private byte m_lock_flg = 255;

		/// <summary>
		/// Leaves every field at its type default, so a blank unit has card_id 0 and no skills;
		/// only the lock flag differs, starting at 255 from its initializer.
		/// </summary>
		public UnitData() {

		}

		/// <summary>
		/// Fills the unit from one server JSON object; a node with Count 0 leaves the unit exactly
		/// as the parameterless constructor would.
		/// </summary>
		public UnitData( JSONNode node ) {
			if(node.Count > 0)
			{
				stand_img = 	node["stand_img"];
				// Enum fields are plain casts of the raw numbers, so a value with no matching enum
				// member is stored as-is rather than rejected.
				terrain = 		(TERRAIN)node["terrain"].AsByte;
				weapon = (WEAPON_KIND)node["weapon"].AsByte;
				attack_kind = (ATTACK)node["attack_kind"].AsByte;
				attack_effect = (ATTACK_EFFECT_TYPE)node["attack_effect"].AsUShort;
				range_type 	= (RANGE_TYPE)node["range_type"].AsByte;
				name 		= 				node["name"];
				otome_flg   = 				node["otome_flg"].AsByte;
				lock_flg = 					node["lock_flg"].AsByte;
				new_flg = 					node["new_flg"].AsByte;
				pcard_id   = 				node["pcard_id"].AsULong;
				card_id   = 				node["card_id"].AsUInt;
				ori_card_id   = 			node["ori_card_id"].AsUInt;
				rare    	= 				node["rare"].AsByte;
				company_id	= 				node["company_id"].AsUShort;
				exp 		= 				node["exp"].AsULong;
				limit_break_lv= 			node["limit_break_lv"].AsULong;
				equip_pcostume_id= 			node["equip_pcostume_id"].AsULong;
				base_hp 	= 				node["base_hp"].AsUShort;
				base_atk 	= 				node["base_atk"].AsUShort;
				base_def 	= 				node["base_def"].AsUShort;
				base_avoid 	= 				node["base_avoid"].AsUShort;
				base_luck 	= 				node["base_luck"].AsUShort;
				aks = 						node["aks"].AsUShort;
				critical = 					node["critical"].AsUShort;
				pitem_id0   = 				node["pitem_id0"].AsULong;
				pitem_id1   = 				node["pitem_id1"].AsULong;
				pitem_id2   = 				node["pitem_id2"].AsULong;
				pitem_id3   = 				node["pitem_id3"].AsULong;
				grow_id   = 				node["grow_id"].AsULong;
				evo_id   = 					node["evo_id"].AsUShort;
				skill_id0   = 				node["skill_id0"].AsUShort;
				skill_lv0   = 				node["skill_lv0"].AsUShort;
				skill_id1   = 				node["skill_id1"].AsUShort;
				skill_lv1   = 				node["skill_lv1"].AsUShort;
				skill_id_sp = 				node["skill_id_sp"].AsUShort;
				skill_lv_sp = 				node["skill_lv_sp"].AsUShort;
				passive_skill_id0 =         node["passive_skill_id0"].AsUShort;
				passive_skill_id1 = 		node["passive_skill_id1"].AsUShort;
				price = node["price"].AsInt;
			}
		}
		//プレイヤー所持以外のユニットIDを登録する
		public static ulong SetOtherUnit(ulong _pcard_id)
		{
			// The list is static, so it is shared by every UnitData and kept for the life of the
			// process; it is created on the first call.
			if(s_otherUnits == null)
			{
				s_otherUnits = new List<ulong>();
			}

			// Ids found in the player's own unit list return early without being recorded, so
			// s_otherUnits holds only ids the player did not own when they were registered.
			for (int i = 0; i < GlobalData.GetUnitListData().Count; i++)
			{
				if (GlobalData.GetUnitListData()[i].pcard_id == _pcard_id)
				{
					return _pcard_id;
				}
			}

			// The Contains check keeps the list free of duplicates; it is a linear scan. Both
			// paths return the input id unchanged.
			if (!s_otherUnits.Contains(_pcard_id))
			{
				s_otherUnits.Add(_pcard_id);
			}
			return _pcard_id;
		}
	};

	//----------------------------------------------------
	//クエストのプレロードが必要な時に削除
	private static bool s_questPreloadNeeded = true; // クエストのプレロードが必要な場合はtrue

	//---------------------------------------------------

	//掘削レアリティコスト
	private static readonly int[] DRILLING_RARITY_COST = { 1, 2, 4, 8, 16 };
	//掘削レベルコスト
	private static readonly int[] DRILLING_LEVEL_COST = { 1, 2, 4, 8, 16 };

	/// <summary>
	/// Coroutine that loads one stand character by name into s_instance.m_standCharacterData and
	/// does nothing if an entry with that name already exists. It loads two resources from the
	/// standchara bundle in turn: name + "_dat", a binary layout table, and then name itself, the
	/// image bytes. If either load fails to start or returns no bytes, the ResourceManager is
	/// released and the coroutine exits without adding an entry, so a later call can try again.
	/// </summary>
	public static IEnumerator LoadStandCharacterData(string name)
	{
		if (s_instance == null)
		{
			yield break;
		}
		bool add = true;
		// Linear search by name; only whether some entry matches matters, so the loop stops at the
		// first match.
		for (int i = 0; i < s_instance.m_standCharacterData.Count; i++)
		{
			if (s_instance.m_standCharacterData[i].name != name)
			{
				continue;
			}
			add = false;
			break;
		}
		if (add) 
		{
			// Every sprite slot starts null; the eye and mouth sprites stay null when the layout
			// gives no coordinates for them, so users of this data must allow for missing parts.
			StandCharacterData data= new StandCharacterData ();
			data.name = name;
			data.character_base = null;
			data.character_eye_a = null;
			data.character_eye_b = null;
			data.character_mouth_a = null;
			data.character_mouth_b = null;
			data.character_pat = null;
			ResourceManager res = new ResourceManager();

			if(!res.LoadResourceAsync("standchara", data.name + "_dat", null, true,false,false,false))
			{
				res.ReleaseResource();
				res.Finalization();
				res = null;
				yield break;
			}

			// Yields one frame per poll until the async load completes, so this only advances
			// while driven as a coroutine.
			while(res.IsLoading())
			{
				yield return null;
			}

			// A null result means no bytes arrived; it is handled the same way as a load that
			// failed to start.
			byte[] texBytes = res.UpdateResource();
			if(texBytes == null)
			{
				res.ReleaseResource();
				res.Finalization();
				res = null;
				yield break;
			}
			data.chara_data = new ADVCharaControl.CHARA_IMAGE_DEF();
			data.chara_data.clear();
	
			// Parses the layout as a flat byte stream with a moving Index: a 64-byte name, then
			// width, height and center as 4-byte ints read with BitConverter in the platform's
			// byte order. After this header Index is 64 + 12 = 76.
			int Index = 0;
			char[] fnameChar = new char[64];
			for (int id = 0; id < 64; id++)
			{
				// Each byte becomes one char, so names are read as single-byte text; all 64 chars
				// are kept, including any zero padding, because nothing trims them.
				fnameChar[id] = (char)texBytes[Index + id];
			}
			data.chara_data.fname = new string(fnameChar);
			Index += 64;
			data.chara_data.width = BitConverter.ToInt32(texBytes, Index);
			Index += 4;
			data.chara_data.height = BitConverter.ToInt32(texBytes, Index);
			Index += 4;
			data.chara_data.center = BitConverter.ToInt32(texBytes, Index);
			Index += 4;

			// One draw entry per part, each 64 + 16 = 80 bytes, so this section spans 80 ×
			// PARTS.MAX bytes.
			for (int id = 0; id < (int)ADVCharaControl.PARTS.MAX; id++)
			{
				for (int id2 = 0; id2 < 64; id2++)
				{
					fnameChar[id2] = (char)texBytes[Index + id2];
				}
				// Setting Length to 0 empties the name builder before appending, so the new name
				// replaces any earlier content instead of extending it.
				data.chara_data.parts_draw[id].fname.Length = 0;
				data.chara_data.parts_draw[id].fname.Append(fnameChar);
				Index += 64;
				data.chara_data.parts_draw[id].drawx = BitConverter.ToInt32(texBytes, Index);
				data.chara_data.parts_draw[id].drawx += 1;	//シェーダーでクランプを効けるために画像が元より拡大している分を移動
				Index += 4;
				data.chara_data.parts_draw[id].drawy = BitConverter.ToInt32(texBytes, Index);
				data.chara_data.parts_draw[id].drawy += 1;	//シェーダーでクランプを効けるために画像が元より拡大している分を移動
				Index += 4;
				data.chara_data.parts_draw[id].width = BitConverter.ToInt32(texBytes, Index);
				// Taken together, the +1 offsets and the −2 sizes trim one pixel from each side: a
				// part stored at x 10 with width 50 is read as x 11 with width 48.
				data.chara_data.parts_draw[id].width -= 2;	//シェーダーでクランプを効けるために画像が元より拡大している分を移動
				Index += 4;
				data.chara_data.parts_draw[id].height = BitConverter.ToInt32(texBytes, Index);
				data.chara_data.parts_draw[id].height -= 2;	//シェーダーでクランプを効けるために画像が元より拡大している分を移動
				Index += 4;
			}

			// parts_read is indexed [pattern, part], and each pair holds a source x and y in the
			// sheet; at 8 bytes per pair this section is 8 × PAT.NUM × PARTS.MAX bytes.
			for (int id = 0; id < (int)ADVCharaControl.PAT.NUM; id++)
			{
				for (int id2 = 0; id2 < (int)ADVCharaControl.PARTS.MAX; id2++)
				{
					data.chara_data.parts_read[id , id2].sx = BitConverter.ToInt32(texBytes, Index);
					data.chara_data.parts_read[id , id2].sx += 1;	//シェーダーでクランプを効けるために画像が元より拡大している分を移動
					Index += 4;
					data.chara_data.parts_read[id , id2].sy = BitConverter.ToInt32(texBytes, Index);
					data.chara_data.parts_read[id , id2].sy += 1;	//シェーダーでクランプを効けるために画像が元より拡大している分を移動
					Index += 4;
				}
			}

			// The layout loader is released before a second ResourceManager is created for the
			// image, so only one load is held at a time.
			res.ReleaseResource();
			res.Finalization();
			res = null;
			texBytes = null;
			res = new ResourceManager();

			if(!res.LoadResourceAsync("standchara", data.name, null, true,false,false,false))
			{
				res.ReleaseResource();
				res.Finalization();
				res = null;
				yield break;
			}

			while(res.IsLoading())
			{
				yield return null;
			}
			
			texBytes = res.UpdateResource();
			if(texBytes == null)
			{
				res.ReleaseResource();
				res.Finalization();
				res = null;
				yield break;
			}

			
			// The 1×1 size is only a starting value; LoadImage replaces the size and contents with
			// the decoded image bytes.
			Texture2D tex2D = new Texture2D(1, 1);
			tex2D.LoadImage(texBytes);
			// Layout coordinates count from the top-left, but Unity sprite rects start at the
			// bottom-left, so y is flipped as texture height − y − height. For a 1024-high texture
			// and a base height of 800, the rect starts at y 224.
			data.character_base = Sprite.Create(
				tex2D,
				new Rect(0, tex2D.height - data.chara_data.height, data.chara_data.width, data.chara_data.height),
				Vector2.zero,
				1.0f
			);
			// One base-part sprite per pattern, all sized from the BASE draw entry and placed from
			// that pattern's read offset; texture height 1024, sy 100 and drawHeight 300 give rect
			// y 1024 − 100 − 300 = 624.
			data.character_pat = new Sprite[(int)ADVCharaControl.PAT.NUM];
			for (int id = 0; id < data.character_pat.Length ; id++)
			{
				int drawWidth = data.chara_data.parts_draw[(int)ADVCharaControl.PARTS.BASE].width;
				int drawHeight = data.chara_data.parts_draw[(int)ADVCharaControl.PARTS.BASE].height;
				int posx = data.chara_data.parts_read[id , (int)ADVCharaControl.PARTS.BASE].sx;
				int posy = data.chara_data.parts_read[id , (int)ADVCharaControl.PARTS.BASE].sy;
				data.character_pat[id] = Sprite.Create(
					tex2D,
					new Rect(posx, tex2D.height - posy - drawHeight, drawWidth, drawHeight),
					Vector2.zero,
					1.0f
				);
			}
			// A NORMAL eye offset of (0,0) is taken to mean there is no eye part, so both eye
			// sprites stay null; otherwise eye_a is the NORMAL eye and eye_b the EYE_CLOSE eye,
			// both using the EYE draw size.
			if (data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.EYE].sx != 0
				|| data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.EYE].sy != 0)
			{
				int	drawWidth	= data.chara_data.parts_draw[(int)ADVCharaControl.PARTS.EYE].width;
				int	drawHeight	= data.chara_data.parts_draw[(int)ADVCharaControl.PARTS.EYE].height;
				int posx		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.EYE].sx;
				int posy		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.EYE].sy;
				data.character_eye_a = Sprite.Create(
					tex2D,
					new Rect(posx, tex2D.height - posy - drawHeight, drawWidth, drawHeight),
					Vector2.zero,
					1.0f
				);
				posx		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.EYE_CLOSE, (int)ADVCharaControl.PARTS.EYE].sx;
				posy		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.EYE_CLOSE, (int)ADVCharaControl.PARTS.EYE].sy;
				data.character_eye_b = Sprite.Create(
					tex2D,
					new Rect(posx, tex2D.height - posy - drawHeight, drawWidth, drawHeight),
					Vector2.zero,
					1.0f
				);
			}
			// The mouth follows the same rule: mouth_a comes from NORMAL and mouth_b from the LIP
			// pattern, and both are skipped when the NORMAL mouth offset is (0,0).
			if (data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.MOUTH].sx != 0
				|| data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.MOUTH].sy != 0)
			{
				int drawWidth	= data.chara_data.parts_draw[(int)ADVCharaControl.PARTS.MOUTH].width;
				int drawHeight	= data.chara_data.parts_draw[(int)ADVCharaControl.PARTS.MOUTH].height;
				int posx		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.MOUTH].sx;
				int posy		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.NORMAL, (int)ADVCharaControl.PARTS.MOUTH].sy;
				data.character_mouth_a = Sprite.Create(
					tex2D,
					new Rect(posx, tex2D.height - posy - drawHeight, drawWidth, drawHeight),
					Vector2.zero,
					1.0f
				);
				posx		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.LIP, (int)ADVCharaControl.PARTS.MOUTH].sx;
				posy		= data.chara_data.parts_read[(int)ADVCharaControl.PAT.LIP, (int)ADVCharaControl.PARTS.MOUTH].sy;
				data.character_mouth_b = Sprite.Create(
					tex2D,
					new Rect(posx, tex2D.height - posy - drawHeight, drawWidth, drawHeight),
					Vector2.zero,
					1.0f
				);
			}

			res.ReleaseResource();
			res.Finalization();
			res = null;
			texBytes = null;
			// The entry is added only after every sprite is built, so a half-loaded character
			// never appears in the list; the texture is reached only through the sprites cut from
			// it.
			s_instance.m_standCharacterData.Add(data);
		}
	}

	/// <summary>
	/// Drops every cached stand character except the one named by the current home unit's
	/// stand_img, which is looked up through GetUserData and GetUnitData.
	/// </summary>
	public static void ReleaseStandChar()
	{
		if (s_instance == null)
		{
			return;
		}

		int count = s_instance.m_standCharacterData.Count;
		string name = GetUnitData(GetUserData().home_char).stand_img;
		// Walking backward lets RemoveAt shift later entries without skipping any.
		for (int i = count-1; i >=0 ; i--)
		{
			if (s_instance.m_standCharacterData[i].name == name)
			{
				continue;
			}
			s_instance.m_standCharacterData[i] = null;
			s_instance.m_standCharacterData.RemoveAt(i);
		}
	}

	/// <summary>
	/// Looks up a cached cut-in sprite by a resolved id; on a miss it registers a placeholder with
	/// a null img and returns null. LoadGachaUnitCutinSprite later fills the placeholder, so
	/// callers ask, run the loader, and ask again.
	/// </summary>
	public static Sprite GetGachaUnitCutinSprite(uint cardId, byte rare, ulong pcostumeId, ulong costumeId = 0)
	{
		if (s_instance == null)
		{
			return null;
		}

		// The lookup id starts as cardId. A positive pcostumeId is first matched against master
		// costume ids, where a match keeps that same id, and otherwise against possessed
		// pcostume_id, which maps to its costume_id. A positive costumeId is checked last and
		// overrides both when found.
		uint cardId2 = cardId;
		if (pcostumeId > 0)
		{
			bool find = false;
			for (int i = 0; i < s_instance.m_costumeData.Length; i++)
			{
				if (s_instance.m_costumeData[i].costume_id == pcostumeId)
				{
					cardId2 = s_instance.m_costumeData[i].costume_id;
					find = true;
					break;
				}
			}
			if (!find)
			{
				for (int i = 0; i < s_instance.m_costumePossession.Count; i++)
				{
					if (s_instance.m_costumePossession[i].pcostume_id == pcostumeId)
					{
						cardId2 = s_instance.m_costumePossession[i].costume_id;
						break;
					}
				}
			}
		}
		if (costumeId > 0)
		{
			for (int i = 0; i < s_instance.m_costumeData.Length; i++)
			{
				if (s_instance.m_costumeData[i].costume_id == costumeId)
				{
					cardId2 = s_instance.m_costumeData[i].costume_id;
					break;
				}
			}
		}

		// Repeated misses for one id add only one placeholder, because later calls match it and
		// return its null img.
		for (int i = 0; i < s_instance.m_gachaUnitCutinImg.Count; i++)
		{
			if (cardId2 == s_instance.m_gachaUnitCutinImg[i].card_id)
			{
				return s_instance.m_gachaUnitCutinImg[i].img;
			}
		}

		GachaUnitCutinImg data = new GachaUnitCutinImg();
		data.card_id = cardId2;
		data.img = null;
		s_instance.m_gachaUnitCutinImg.Add(data);

		return null;

	}

	/// <summary>
	/// Loads sprites, one at a time, for every placeholder whose img is still null, from the
	/// specialskillchara bundle. The asset name is the id zero-padded to three digits: 7 becomes
	/// "007", while 1234 stays "1234".
	/// </summary>
	public static IEnumerator LoadGachaUnitCutinSprite()
	{
		if (s_instance == null)
		{
			yield break;
		}

		ResourceManager res = null;
		for (int i = 0; i < s_instance.m_gachaUnitCutinImg.Count; i++)
		{
			if (s_instance.m_gachaUnitCutinImg[i].img != null)
			{
				continue;
			}
			// Releases any ResourceManager still held from an earlier iteration before starting a
			// new one.
			if (res != null)
			{
				res.ReleaseResource();
				res.Finalization();
				res = null;
			}

			res = new ResourceManager();
			if (!res.LoadResourceAsync("specialskillchara", s_instance.m_gachaUnitCutinImg[i].card_id.ToString("D3") , null, true,false,false,true))
			{
				continue;
			}

			while(res.IsLoading())
			{
				yield return null;
			}
			// A null sprite leaves the placeholder empty, so the next run of this coroutine tries
			// that id again.
			Sprite sprite = res.UpdateSpriteResource();
			if (sprite != null)
			{
				s_instance.m_gachaUnitCutinImg[i].img = sprite;
			}
			res.Finalization();
			res = null;
		}
	}

	/// <summary>
	/// Uses the same cache pattern as the cut-in sprites, keyed by the SD model id. A positive
	/// pcostume_id uses GetCostumeSD_ID when that returns nonzero. Only when pcostume_id is 0 does
	/// a positive costumeId map to its master entry's sd_id. Otherwise cardId is used.
	/// </summary>
	public static GameObject GetSDModel(uint cardId, byte rare, ulong pcostume_id, uint costumeId = 0)
	{
		if (s_instance == null)
		{
			return null;
		}


		uint cardId2 = cardId;
		if (pcostume_id > 0)
		{
			uint sd_cardId = (uint)GetCostumeSD_ID(pcostume_id);
			if (sd_cardId != 0)
			{
				cardId2 = sd_cardId;
			}
		}
		else if (costumeId > 0)
		{
			for (int i = 0; i < s_instance.m_costumeData.Length; i++)
			{
				if (s_instance.m_costumeData[i].costume_id == costumeId)
				{
					cardId2 = (uint)s_instance.m_costumeData[i].sd_id;
					break;
				}
			}
		}

		for (int i = 0; i < s_instance.m_sdModel.Count; i++)
		{
			if (cardId2 == s_instance.m_sdModel[i].card_id)
			{
				return s_instance.m_sdModel[i].sd_model;
			}
		}
		SDModel data = new SDModel();
		data.card_id = cardId2;
		data.sd_model = null;
		s_instance.m_sdModel.Add(data);
		return null;
	}

	/// <summary>
	/// Registers a placeholder for each unit the player holds, with its equipped costume, and then
	/// loads all pending models in the same coroutine, so afterwards GetSDModel returns the models
	/// whose loads succeeded.
	/// </summary>
	public static IEnumerator UpdateSDModel()
	{
		if (s_instance != null)
		{
			for (int i = 0; i < s_instance.m_unitData.Count; i++)
			{
				GetSDModel(s_instance.m_unitData[i].card_id, s_instance.m_unitData[i].rare, s_instance.m_unitData[i].equip_pcostume_id);
			}
			yield return LoadSDModel();
		}

	}
	
	/// <summary>
	/// Waits one frame, then loads each placeholder that has a nonzero card_id and no model. Ids
	/// below 10000 use the asset name id + "_Set0" (12 becomes "012_Set0"); larger ids use the bare
	/// id (10012 becomes "10012"). The card_id is also passed as the third argument.
	/// </summary>
	public static IEnumerator LoadSDModel()
	{
		yield return null;

		if (s_instance == null)
		{
			yield break;
		}
		for(int i = 0 ; i < s_instance.m_sdModel.Count ; i++)
		{
		
			// Entries with card_id 0 are never loaded, so a placeholder for id 0 always stays
			// null.
			if(s_instance.m_sdModel[i].card_id != 0 && s_instance.m_sdModel[i].sd_model == null)
			{
				ResourceManager res = null;

				res = new ResourceManager();
				if (s_instance.m_sdModel[i].card_id < 10000)
				{
					if(!res.LoadResourceAsync("sdmodel", s_instance.m_sdModel[i].card_id.ToString("D3")+"_Set0" , s_instance.m_sdModel[i].card_id , true,false,false))
					{
						continue;
					}
				}
				else
				{
					if(!res.LoadResourceAsync("sdmodel", s_instance.m_sdModel[i].card_id.ToString("D3"), s_instance.m_sdModel[i].card_id , true,false,false))
					{
						continue;
					}
				}

				while(res.IsLoading())
				{
					yield return null;
				}

				// If no asset comes back, the entry still has a null model and counts as pending,
				// so a later run tries it again.
				s_instance.m_sdModel[i].sd_model = res.UpdateAssetResource();
                res.ReleaseResource();
				res.Finalization();
				res = null;
			}
		}
	}

	/// <summary>
	/// Removes only the first entry with this id. GetSDModel adds an entry only when none matches,
	/// so this clears the id entirely, and the next GetSDModel call registers a fresh placeholder.
	/// </summary>
	public static void ClearSDModel(uint card_id)
	{
		if (s_instance == null || s_instance.m_sdModel == null || s_instance.m_sdModel.Count == 0)
		{
			return;
		}

		for (int i = 0; i < s_instance.m_sdModel.Count; i++)
		{
			if (s_instance.m_sdModel[i].card_id == card_id)
			{
				s_instance.m_sdModel.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// flame selects the framed sprite field over the plain one; it defaults to true here and for
	/// iron, but GetGoldIconSprite requires it.
	/// </summary>
	public static Sprite GetMoneyIconSprite(bool flame = true)
	{
		if (s_instance == null)
		{
			return null;
		}

		if(flame)
		{
			return s_instance.m_moneyWakuIconSprite;
		}
		else
		{
			return s_instance.m_moneyIconSprite;
		}
	}

	public static Sprite GetGoldIconSprite(bool flame)
	{
		if (s_instance == null)
		{
			return null;
		}


		if(flame)
		{
			return s_instance.m_goldWakuIconSprite;
		}
		else
		{
			return s_instance.m_goldIconSprite;
		}
	}

	public static Sprite GetIronIconSprite(bool flame = true)
	{
		if (s_instance == null)
		{
			return null;
		}

		if(flame)
		{
			return s_instance.m_ironWakuIconSprite;
		}
		else
		{
			return s_instance.m_ironIconSprite;
		}
	}

	public static Sprite GetOilIconSprite()
	{
		if (s_instance == null)
		{
			return null;
		}

		return s_instance.m_oilIconSprite;
	}

	/// <summary>
	/// Only the single digits 0–9 index the digit sprites; anything else, such as 12 or −1, gives
	/// null instead of throwing.
	/// </summary>
	public static Sprite GetCostSpriteYellow(int num)
	{
		if (s_instance == null)
		{
			return null;
		}
		if (num >= 0 && num < 10)
		{
			return s_instance.m_costSpriteYellow[num];
		}
		return null;

	}

	public static Sprite GetCostSpriteRed(int num)
	{
		if (s_instance == null)
		{
			return null;
		}
		if (num >= 0 && num < 10)
		{
			return s_instance.m_costSpriteRed[num];
		}
		return null;

	}

	public static Sprite GetCostumeItemIconSprite()
	{
		if (s_instance == null)
		{
			return null;
		}

		return s_instance.m_costumeItemIconSprite;
	}

	/// <summary>
	/// Yields the ServerData coroutine, so Unity runs it nested and this coroutine resumes only
	/// after it ends.
	/// </summary>
	public static IEnumerator VipLevelCheckSendReward()
	{
		IEnumerator e = ServerData.VipLevelCheckSendReward();
		yield return e;
    }

	/// <summary>
	/// Maps the user's money_total to a level from 0 to 15 by testing the highest threshold first,
	/// so the first threshold reached wins. For example, 60000 fails every check down to 70000,
	/// passes 50000 and returns 10, while 99 returns 0.
	/// </summary>
	public static int GetVipLv()
	{
		if (s_instance == null)
		{
			return 0;
		}
		
		uint moneyTotal = GetUserData().money_total;
		if (moneyTotal >= 500000)
		{
			return 15;
		}
		if (moneyTotal >= 300000)
		{
			return 14;
		}
		if (moneyTotal >= 150000)
		{
			return 13;
		}
		if (moneyTotal >= 100000)
		{
			return 12;
		}
		if (moneyTotal >= 70000)
		{
			return 11;
		}
		if (moneyTotal >= 50000)
		{
			return 10;
		}
		if (moneyTotal >= 30000)
		{
			return 9;
		}
		if (moneyTotal >= 20000)
		{
			return 8;
		}
		if (moneyTotal >= 13000)
		{
			return 7;
		}
		if (moneyTotal >= 7000)
		{
			return 6;
		}
		if (moneyTotal >= 3500)
		{
			return 5;
		}
		if (moneyTotal >= 2000)
		{
			return 4;
		}
		if (moneyTotal >= EVOLUTION_CARD_ID)
		{
			return 3;
		}
		if (moneyTotal >= 500)
		{
			return 2;
		}
		if (moneyTotal >= 100)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Shortens the oil interval by 30 for each VIP band: levels 7–9 subtract 30, 10–12 subtract
	/// 60, and 13 and above subtract 90, while lower levels get the full OIL_UPDATE_TIME. VIP 11
	/// gives OIL_UPDATE_TIME − 60.
	/// </summary>
	public static float GetOilUpdateTime()
	{
		if (s_instance == null)
		{
			return OIL_UPDATE_TIME;
		}

		int vipLv = GlobalData.GetVipLv();
        float fMul = 0.0f;
        if (vipLv >= 13)
        {
            fMul = 3.0f;
        }
        else if (vipLv >= 10)
        {
            fMul = 2.0f;
        }
        else if (vipLv >= 7)
        {
            fMul = 1.0f;
        }
        fMul *= 30.0f;
        return OIL_UPDATE_TIME - fMul;
    }

	public static float GetOilCheckTime()
	{
		if (s_instance == null)
		{
			return 0;
		}

		return s_instance.m_oilCheckTime;
	}

	/// <summary>
	/// Sums one stat's contribution from an item. The main value counts only when the item type
	/// matches the stat (ATK–ATK, DEF–GUARD, HP–LIFE, SPEED–BOOST). Each of the three bonus slots
	/// then adds its value when the slot is nonzero and its stat matches. The sum is kept in a
	/// ushort, so totals past 65535 wrap.
	/// </summary>
	public static ushort GetEquipStatusParam(EquipItemData data, EQUIP_STATUS status)
	{
		if (s_instance == null)
		{
			return 0;
		}
		ushort param = 0;
		if ((status == EQUIP_STATUS.ATK && data.type == EQUIP_TYPE.ATK) ||
			(status == EQUIP_STATUS.DEF && data.type == EQUIP_TYPE.GUARD) ||
			(status == EQUIP_STATUS.HP && data.type == EQUIP_TYPE.LIFE) ||
			(status == EQUIP_STATUS.SPEED && data.type == EQUIP_TYPE.BOOST))
		{
			param += GetEquipLvStatus(data.status , data.limit_break_lv, true, status);
		}

		EquipBonusData bonus_data = GetEquipBonusData( data.bonus_id);
		if(bonus_data != null)
		{
			if (data.bonus0 != 0 && bonus_data.status0 == status)
			{
				param += GetEquipLvStatus(bonus_data.status0_param, data.limit_break_lv, false, status);
			}

			if (data.bonus1 != 0 && bonus_data.status1 == status)
			{
				param += GetEquipLvStatus(bonus_data.status1_param, data.limit_break_lv, false, status);
			}

			if (data.bonus2 != 0 && bonus_data.status2 == status)
			{
				param += GetEquipLvStatus(bonus_data.status2_param, data.limit_break_lv, false, status);
			}
		}

		return param;
	}

	/// <summary>
	/// Main stats gain per level, times lv: HP and SPEED gain 2, ATK and DEF gain 4, and others
	/// gain nothing. Bonus stats gain per level above 1: HP, ATK and DEF gain 4, SPEED 1, LUCK and
	/// CRITICAL 5. Main ATK with base 10 at lv 3 gives 10 + 12 = 22, and bonus LUCK with base 3 at
	/// lv 3 gives 3 + 10 = 13. At lv 0 a bonus drops below its base, and a negative result wraps
	/// when cast to ushort.
	/// </summary>
	public static ushort GetEquipLvStatus(int status_base, int lv , bool main , EQUIP_STATUS status)
	{
		if (s_instance == null)
		{
			return 0;
		}
		int param = 0;
		if (main)
		{
			switch (status)
			{
				case EQUIP_STATUS.HP:
				case EQUIP_STATUS.SPEED:
				{
					param = 2;
				}
				break;
				case EQUIP_STATUS.ATK:
				case EQUIP_STATUS.DEF:
				{
					param = 4;
				}
				break;
			}

			param *= lv;
			param += status_base;
		}
		else
		{
			switch (status)
			{
				case EQUIP_STATUS.HP:
				case EQUIP_STATUS.ATK:
				case EQUIP_STATUS.DEF:
				{
					param = 4;
				}
				break;
				case EQUIP_STATUS.SPEED:
				{
					param = 1;
				}
				break;
				case EQUIP_STATUS.LUCK:
				case EQUIP_STATUS.CRITICAL:
				{
					param = 5;
				}
				break;
			}
			param *= lv-1;
			param += status_base;
		}
		return (ushort)param;
	}

	/// <summary>
	/// Appends "%" to every stat except SPEED, so the main ATK example above reads "22%" while
	/// SPEED shows a bare number.
	/// </summary>
	public static string GetEquipLvStatusStr(int status_base, int lv, bool main, EQUIP_STATUS status)
	{
		return GetEquipLvStatus(status_base, lv, main, status) + (status == EQUIP_STATUS.SPEED ? "" : "%");
	}

	public static int GetEquipMax()
	{
		return DEFAULT_EQUIP_MAX;
	}

	public static int GetEquipCount()
	{
		if (s_instance == null)
		{
			return 0;
		}
		return s_instance.m_equipData.Count;
	}
	/// <summary>
	/// Requires s_instance to be set; unlike most accessors here, it has no default for when the
	/// instance is absent.
	/// </summary>
	public static bool GetHomeVipBtnOn()
	{
		return s_instance.m_HomeVipBtnOn;
	}

	public static void SetIsHomeVipBtn(bool Is)
	{
		s_instance.m_HomeVipBtnOn = Is;
	}

	/// <summary>
	/// Empties the six battle image caches, nulling each entry's image before clearing its list, so
	/// any other holder of an entry no longer reaches the sprite. Requires s_instance to be set.
	/// </summary>
	public static void BattleOnDestroy()
	{
		if(s_instance.m_unitBtIconImg != null)
		{
			for (int i = 0; i < s_instance.m_unitBtIconImg.Count; i++)
			{
				s_instance.m_unitBtIconImg[i].icon = null;
			}
			s_instance.m_unitBtIconImg.Clear();
		}

		if(s_instance.m_battleSkillNameImg != null)
		{
			for (int i = 0; i < s_instance.m_battleSkillNameImg.Count; i++)
			{
				s_instance.m_battleSkillNameImg[i].img = null;
			}
			s_instance.m_battleSkillNameImg.Clear();
		}

		if(s_instance.m_battleSkillUnitImg != null)
		{
			for (int i = 0; i < s_instance.m_battleSkillUnitImg.Count; i++)
			{
				s_instance.m_battleSkillUnitImg[i].img = null;
			}
			s_instance.m_battleSkillUnitImg.Clear();
		}

		if(s_instance.m_battleSpecialSkillNameImg != null)
		{
			for (int i = 0; i < s_instance.m_battleSpecialSkillNameImg.Count; i++)
			{
				s_instance.m_battleSpecialSkillNameImg[i].img = null;
			}
			s_instance.m_battleSpecialSkillNameImg.Clear();
		}

		if(s_instance.m_battleSpecialSkillUnitImg != null)
		{
			for (int i = 0; i < s_instance.m_battleSpecialSkillUnitImg.Count; i++)
			{
				s_instance.m_battleSpecialSkillUnitImg[i].img = null;
			}
			s_instance.m_battleSpecialSkillUnitImg.Clear();
		}

		if(s_instance.m_BattleDmgCutin != null)
		{
			for (int i = 0; i < s_instance.m_BattleDmgCutin.Count; i++)
			{
				s_instance.m_BattleDmgCutin[i].img = null;
			}
			s_instance.m_BattleDmgCutin.Clear();
		}
	}


	/// <summary>
	/// Maps company ids 1–7 to fixed Japanese country labels; any other id, including 0, returns
	/// null.
	/// </summary>
	public static string GetCompanyName(ushort companyId)
	{
		switch (companyId)
		{
			case 1:
				{
					return "日本";
				}
			case 2:
				{
					return "アメリカ";
				}
			case 3:
				{
					return "ドイツ";
				}
			case 4:
				{
					return "イタリア";
				}
			case 5:
				{
					return "イギリス";
				}
			case 6:
				{
					return "ソ連";
				}
			case 7:
				{
					return "中国";
				}
		}
		return null;
	}

	/// <summary>
	/// Returns the same date when it already falls on the wanted weekday; otherwise it returns the
	/// next occurrence 1–6 days later, keeping the time of day. Monday (1) to Friday (5): (6 − 1 +
	/// 5) % 7 + 1 = 4 days. Friday to Monday: (6 − 5 + 1) % 7 + 1 = 3 days.
	/// </summary>
	public static System.DateTime GetNearestDayOfWeek(System.DateTime day, System.DayOfWeek wantDayOfWeek)
	{
		System.DayOfWeek today = day.DayOfWeek;

		if (today == wantDayOfWeek)
		{
			return day;
		}
		int dayDiff = (6 - (int)day.DayOfWeek + (int)wantDayOfWeek) % 7 + 1;	//次の指定曜日までの日数
		return day.AddDays(dayDiff);
	}


	/// <summary>
	/// Asks the server whether news should open on its own and sets AutoNewsOpen. If an error
	/// dialog is showing, or the reply is empty, it leaves the flag unchanged.
	/// </summary>
	public static IEnumerator AutoNewsCheck()
	{
		int NewsAutoOpenFlag = 0;
		
		IEnumerator async = ServerData.NewsAutoOpenCheck ();
		yield return async;

		if (ConnectionErrorDialogMng.ErrorDialogOpenFlag) {
			yield break;
		}
		if (ErrorDialogManager.IsReturn ()) {
			yield break;
		}

		// async.Current holds the last value the server coroutine yielded, which is read here as
		// the JSON reply.
		JSONNode	node = (JSONNode)async.Current;

		if (node != null && node.Count>0)
		{
			// ParseExact throws unless CheckTime has exactly this format; the null provider means
			// the current culture is used.
			DateTime CheckTime = DateTime.ParseExact((string)node["CheckTime"], "yyyy-MM-dd HH:mm:ss", null );
			
			// News opens when the last check was on a different local date or the server flag is
			// 1; a check yesterday opens news even when the flag is 0.
			NewsAutoOpenFlag = node["NewsAutoOpenFlag"].AsInt;

			//本日まだ開いてない場合 or 自動起動フラグが立っていたら自動起動
			if (DateTime.Now.Date != CheckTime.Date ||
				NewsAutoOpenFlag == 1)
			{
				AutoNewsOpen = true;
			}
			else
			{
				AutoNewsOpen = false;
			}
		}
	}

	public static IEnumerator SessionStart( ulong UserId , string UserName)
	{
		UserData user =  GetUserData();
		
		// Waits for the server session coroutine to finish before this coroutine ends.
		IEnumerator session = ServerData.SessionStart(UserId , UserName);
		yield return session;
	}

	//倉庫拡張
	public static int GetUnitBoxLv()
	{
		// Returns 0 both when there is no instance and when no user data has been loaded.
		if (s_instance == null)
		{
			return 0;
		}
		if (s_instance.m_userData != null)
		{
			return s_instance.m_userData.unit_box_lv;
		}
		return 0;
	}

	/// <summary>
	/// Only sets the cached value and needs m_userData to exist; nothing here sends the level to
	/// the server.
	/// </summary>
	public static void UpdateUnitBoxLv(int unit_box_lv)
	{
		if (s_instance == null)
		{
			return;
		}
		s_instance.m_userData.unit_box_lv = unit_box_lv;
	}

	/// <summary>
	/// Creates the dialog from its template under the main canvas on first use and reuses it
	/// afterwards, since m_inheritingDialog is static. With a callback, it waits frame by frame
	/// until IsActive turns false and then invokes it; without one, it returns right after opening.
	/// When there is no instance, it logs an error and still invokes the callback, so callers are
	/// not left waiting.
	/// </summary>
	public static System.Collections.IEnumerator ShowInheritingDialog(System.Action callback)
	{
		if (s_instance == null)
		{
			Debug.LogError("GlobalData instance is null");
			if(callback!=null) callback();			
			yield break;
		}

		if (m_inheritingDialog == null)
		{
			m_inheritingDialog = Instantiate<InheritingDlgMng>(s_instance.m_inheritingDialogTemplate, s_instance.m_mainCanvasTransform, false);
		}

		m_inheritingDialog.OpenInheritingDlg();
		
		if (callback == null)
		{
			yield break;
		}

		while (m_inheritingDialog.IsActive)
		{
			yield return null;
		}

		callback();

	}
}
