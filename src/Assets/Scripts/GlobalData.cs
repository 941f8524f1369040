/*
 * Keeps per-category caches of unit, battle and CG sprites on the singleton s_instance and fills
 * them in two phases. The Get methods turn a card id into the key used for the image: a positive
 * pcostume_id or costumeId swaps it for the costume's sd_id. They then look for a cached entry
 * with that key, and if there is none they append a new entry keyed by it and return that fresh
 * entry's sprite field, which the loaders fill later. The coroutines register requests for owned
 * or formation units and then either hand off to instance loaders or fetch a named resource group
 * themselves, building sprites only for entries that are still empty. Registration must come
 * before the loading coroutine runs, and a caller that got an empty sprite has to ask again after
 * loading. When s_instance is null, most methods return null or do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GlobalData : MonoBehaviour {
	// キャラのフェイスアイコンとスペシャルスキルカットイン読み込みは他の場面では 必要がないため 読み込む別メソッド作成
	// ロビー系メニュー読み込み時に読み込む必要無し メモリが足りないので
	public static void ForceLoadUnitIconSprite( ulong equip_pcostume_id, uint costumeId=0 )
	{
		// Only registers a face-icon entry in m_unitIconImg for a later icon loader; nothing is
		// returned and no image is read here. With no singleton there is no cache to register
		// into, so the call does nothing.
		if( s_instance == null )
		{	// 他の場面からはデータを読み込まない
			return;
		}

		// The key only ever comes from a costume's sd_id. This method takes no base card id, so
		// card_id stays 0 unless one of the costume lookups below matches.
		uint card_id = 0;
		if( equip_pcostume_id > 0 )
		{
			// Two-step lookup: the owned-costume list maps the instance id pcostume_id to a master
			// costume_id, then m_costumeData maps that costume_id to sd_id. Each loop stops at its
			// first match.
			uint costume_id = 0;
			for( int i_item = 0; i_item < s_instance.m_costumePossession.Count; ++i_item )
			{
				if( s_instance.m_costumePossession[i_item].pcostume_id == equip_pcostume_id )
				{
					costume_id = s_instance.m_costumePossession[i_item].costume_id;
					break;
				}
			}
			for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
			{
				if( s_instance.m_costumeData[i_costume].costume_id == costume_id )
				{
					card_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
					break;
				}
			}
		}
		else
		{	//	ダミー音衣装などで利用。衣装ごとに、アイコンを用意する必要があるため。
			//	損緒ため、専用でデータを用意
			if( costumeId > 0 )
			{
				for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
				{
					if( s_instance.m_costumeData[i_costume].costume_id == costumeId )
					{
						card_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
						break;
					}
				}
			}
		}

		// Deduplicates by key, so repeated calls for the same costume leave one entry for the
		// loader to fill.
		for( int i = 0; i < s_instance.m_unitIconImg.Count; ++i )
		{
			if( s_instance.m_unitIconImg[i].card_id == card_id )
			{
				return;
			}
		}
		UnitIconImg newIcon = new UnitIconImg();
		newIcon.card_id = card_id;
		s_instance.m_unitIconImg.Add( newIcon );

	}

	// ユニットスパインのアイコンスプライト取得
	public static Sprite GetSpineUnitIconSprite( uint cardId, byte rare, ulong pcostume_id, uint costumeId=0 ){
		if( s_instance == null ) return null;
		uint card_sd_id = cardId;
		if( rare == 6 ){

		}
		// Example: cardId 12 with pcostume_id 0 and costumeId 0 keeps key 12. With a positive
		// pcostume_id whose GetCostumeSD_ID result is 305, the key becomes 305. A zero result
		// falls back to cardId rather than keying on 0.
		if( pcostume_id > 0 )
		{
			uint get_sd_id =(uint)GetCostumeSD_ID( pcostume_id );
			if( get_sd_id != 0 ) {
				card_sd_id =get_sd_id;
			}
		}
		else
		{
			// costumeId is consulted only when pcostume_id is 0, so an equipped instance id takes
			// precedence over a master costume id. If no m_costumeData row matches, the key stays
			// cardId.
			if( costumeId > 0 )
			{
				for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
				{
					if( s_instance.m_costumeData[i_costume].costume_id == costumeId )
					{
						card_sd_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
						break;
					}
				}
			}
		}

		// 生成済みならスプライトを返す
		for( int i = 0; i < s_instance.m_spineUnitIconImg.Count; ++i ){
			// A hit returns the entry's icon as it stands; an entry registered earlier but not yet
			// filled by a loader gives back its unset icon.
			if( s_instance.m_spineUnitIconImg[i].card_id == card_sd_id ){
				return s_instance.m_spineUnitIconImg[i].icon;
			}
		}

		// 生成を行う
		UnitSpineIconImg new_unit_icon = new UnitSpineIconImg();
		// Only the key is set. LoadSpineUnitIconDataSprite later fills icon for entries whose icon
		// is null and whose D3-formatted key matches a loaded sprite name.
		new_unit_icon.card_id = card_sd_id;
		
		s_instance.m_spineUnitIconImg.Add(new_unit_icon);
		return new_unit_icon.icon;
	}

	/// <summary>
	/// Resolves the key the same way as GetSpineUnitIconSprite, but caches in m_unitBtIconImg for
	/// battle slot icons.
	/// </summary>
	public static Sprite GetUnitBattleSlotIconSprite(uint cardId, byte rare, ulong pcostume_id, uint costumeId=0 )
	{
		if( s_instance == null )
		{
			return null;
		}

		uint card_sd_id = cardId;
		if( rare == 6 )
		{
		}
		if( pcostume_id > 0 )
		{
			uint get_sd_id =(uint) GetCostumeSD_ID( pcostume_id );
			if( get_sd_id != 0 ) {
				card_sd_id = get_sd_id;
			}
		}
		else
		{
			if( costumeId > 0 )
			{
				for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
				{
					if( s_instance.m_costumeData[i_costume].costume_id == costumeId )
					{
						card_sd_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
						break;
					}
				}
			}
		}

		for (int i = 0; i < s_instance.m_unitBtIconImg.Count; ++i)
		{
			if (s_instance.m_unitBtIconImg[i].card_id == card_sd_id)
			{
				return s_instance.m_unitBtIconImg[i].icon;
			}
		}
		// Entries are keyed by card_sd_id alone and rare is stored only on creation. A later call
		// with the same key and another rarity gets the first entry back unchanged.
		UnitBtIconImg newIcon = new UnitBtIconImg();
		newIcon.card_id = card_sd_id;
		newIcon.rare = rare;
		s_instance.m_unitBtIconImg.Add(newIcon);
		return newIcon.icon;
	}

	/// <summary>
	/// Frame sprites are cached per rarity value rather than per unit, so all units of one rarity
	/// share one entry.
	/// </summary>
	public static Sprite GetUnitIconFrameSprite(byte rare)
	{
		if (s_instance == null)
		{
			return null;
		}
		for (int i = 0; i < s_instance.m_unitFrameIconImg.Count; ++i)
		{
			if (s_instance.m_unitFrameIconImg[i].rare == rare)
			{
				return s_instance.m_unitFrameIconImg[i].icon;
			}
		}
		UnitFrameIconImg newIcon = new UnitFrameIconImg();
		newIcon.rare = rare;
		s_instance.m_unitFrameIconImg.Add(newIcon);
		return newIcon.icon;
	}

	/// <summary>
	/// Background sprites use the same per-rarity caching as GetUnitIconFrameSprite, but in their
	/// own list.
	/// </summary>
	public static Sprite GetUnitIconBgSprite(byte rare)
	{
		if (s_instance == null)
		{
			return null;
		}
		for (int i = 0; i < s_instance.m_unitBgIconImg.Count; ++i)
		{
			if (s_instance.m_unitBgIconImg[i].rare == rare)
			{
				return s_instance.m_unitBgIconImg[i].icon;
			}
		}
		UnitBgIconImg newIcon = new UnitBgIconImg();
		newIcon.rare = rare;
		s_instance.m_unitBgIconImg.Add(newIcon);
		return newIcon.icon;
	}

	/// <summary>
	/// An entry matches only when map_id, photo_id and photo_no all equal the arguments; a change
	/// in any one of them registers a separate entry.
	/// </summary>
	public static Sprite GetCgPieceIconSprite(ulong map_id, ushort photo_id, byte photo_no)
	{
		if (s_instance == null)
		{
			return null;
		}
		for (int i = 0; i < s_instance.m_cgPieceIconImg.Count; ++i)
		{
			if ( s_instance.m_cgPieceIconImg[i].map_id == map_id
			     && s_instance.m_cgPieceIconImg[i].photo_id == photo_id
			     && s_instance.m_cgPieceIconImg[i].photo_no == photo_no )
			{
				return s_instance.m_cgPieceIconImg[i].icon;
			}
		}
		CgPieceIconImg newIcon = new CgPieceIconImg();
		newIcon.map_id = map_id;
		newIcon.photo_id = photo_id;
		newIcon.photo_no = photo_no;
		s_instance.m_cgPieceIconImg.Add(newIcon);
		return newIcon.icon;
	}

	/// <summary>
	/// Battle skill image for a unit, resolved and cached like the other unit sprites; the sprite
	/// lives in the entry's img field, not icon.
	/// </summary>
	public static Sprite GetBattleSkillUnitSprite(uint cardId, byte rare, ulong pcostume_id, uint costumeId=0 )
	{
		if (s_instance == null)
		{
			return null;
		}

		uint card_sd_id = cardId;
		if( rare == 6 ){
			
		}
		if( pcostume_id > 0 )
		{
			uint get_sd_id =(uint) GetCostumeSD_ID( pcostume_id );
			if( get_sd_id != 0 ) {
				card_sd_id = get_sd_id;
			}
		}
		else
		{
			if( costumeId > 0 )
			{
				for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
				{
					if( s_instance.m_costumeData[i_costume].costume_id == costumeId )
					{
						card_sd_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
						break;
					}
				}
			}
		}

		for (int i = 0; i < s_instance.m_battleSkillUnitImg.Count; ++i)
		{
			if (s_instance.m_battleSkillUnitImg[i].card_id == card_sd_id)
			{
				return s_instance.m_battleSkillUnitImg[i].img;
			}
		}
		BattleSkillUnitImg newIcon = new BattleSkillUnitImg();
		newIcon.card_id = card_sd_id;
		s_instance.m_battleSkillUnitImg.Add(newIcon);
		return newIcon.img;
	}

	/// <summary>
	/// Uses the same entry type as GetBattleSkillUnitSprite but a separate list, so a unit's normal
	/// and special skill images never collide on the same key.
	/// </summary>
	public static Sprite GetBattleSpecialSkillUnitSprite(uint cardId, byte rare, ulong pcostume_id, uint costumeId=0 )
	{
		if (s_instance == null)
		{
			return null;
		}

		uint card_sd_id = cardId;
		if( rare == 6 ){
			
		}
		if( pcostume_id > 0 )
		{
			uint get_sd_id =(uint) GetCostumeSD_ID( pcostume_id );
			if( get_sd_id != 0 ) {
				card_sd_id = get_sd_id;
			}
		}
		else
		{
			if( costumeId > 0 )
			{
				for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
				{
					if( s_instance.m_costumeData[i_costume].costume_id == costumeId )
					{
						card_sd_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
						break;
					}
				}
			}
		}

		for (int i = 0; i < s_instance.m_battleSpecialSkillUnitImg.Count; ++i)
		{
			if (s_instance.m_battleSpecialSkillUnitImg[i].card_id == card_sd_id)
			{
				return s_instance.m_battleSpecialSkillUnitImg[i].img;
			}
		}
		BattleSkillUnitImg newIcon = new BattleSkillUnitImg();
		newIcon.card_id = card_sd_id;
		s_instance.m_battleSpecialSkillUnitImg.Add(newIcon);
		return newIcon.img;
	}

	public static Sprite GetBattleDmgCut(uint card_id, byte rare, ulong pcostume_id, uint costumeId=0 )
	{
		if (s_instance == null)
		{
			return null;
		}

		// IDが異常値の場合はnullを返す
		if( card_id > 10000 )
		{
			return null;
		}

		// The range check above tests the raw card_id before costume remapping. A value over 10000
		// therefore returns null even if a costume would have supplied a smaller sd_id.
		uint card_sd_id = card_id;
		if( rare == 6 )
		{
		}
		if( pcostume_id > 0 )
		{
			uint get_sd_id =(uint) GetCostumeSD_ID( pcostume_id );
			if( get_sd_id != 0 ) {
				card_sd_id = get_sd_id;
			}
		}
		else
		{
			if( costumeId > 0 )
			{
				for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
				{
					if( s_instance.m_costumeData[i_costume].costume_id == costumeId )
					{
						card_sd_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
						break;
					}
				}
			}
		}

		// Only card_id is compared, so this returns the first entry with the key; when this method
		// created the pair, that first entry is the no 0 one.
		for (int i = 0; i < s_instance.m_BattleDmgCutin.Count; ++i)
		{
			if (s_instance.m_BattleDmgCutin[i].card_id == card_sd_id)
			{
				return s_instance.m_BattleDmgCutin[i].img;
			}
		}
		// The first request for a key registers two entries, no 0 and no 1, so
		// GetBattleDmgCutSelect can find either variant; only no 0's img is returned. Example: key
		// 42 adds (42,0) then (42,1).
		BattleDmgCutinData newIcon = new BattleDmgCutinData();
		newIcon.card_id = card_sd_id;
		newIcon.no = 0;
		s_instance.m_BattleDmgCutin.Add(newIcon);

		BattleDmgCutinData newIcon2 = new BattleDmgCutinData();
		newIcon2.card_id = card_sd_id;
		newIcon2.no = 1;
		s_instance.m_BattleDmgCutin.Add(newIcon2);

		return newIcon.img;
	}

	/// <summary>
	/// Looks up one variant by key and no without registering anything, so it returns null unless
	/// GetBattleDmgCut has already created the pair for this key. It also has no 10000 range check.
	/// </summary>
	public static Sprite GetBattleDmgCutSelect(uint card_id, byte rare, int no, ulong pcostume_id, uint costumeId=0 )
	{
		if (s_instance == null)
		{
			return null;
		}

		uint card_sd_id = card_id;
		if( rare == 6 )
		{
		}
		if( pcostume_id > 0 )
		{
			uint get_sd_id =(uint) GetCostumeSD_ID( pcostume_id );
			if( get_sd_id != 0 ) {
				card_sd_id = get_sd_id;
			}
		}
		else
		{
			if( costumeId > 0 )
			{
				for( int i_costume = 0; i_costume < s_instance.m_costumeData.Length; ++i_costume )
				{
					if( s_instance.m_costumeData[i_costume].costume_id == costumeId )
					{
						card_sd_id = (uint)s_instance.m_costumeData[i_costume].sd_id;
						break;
					}
				}
			}
		}

		for (int i = 0; i < s_instance.m_BattleDmgCutin.Count; ++i)
		{
			if ((s_instance.m_BattleDmgCutin[i].card_id == card_sd_id) && (s_instance.m_BattleDmgCutin[i].no == no))
			{
				return s_instance.m_BattleDmgCutin[i].img;
			}
		}

		return null;
	}

	/// <summary>
	/// Skill name images are keyed by skillId alone, independent of unit or costume.
	/// </summary>
	public static Sprite GetBattleSkillNameSprite(ushort skillId)
	{
		if (s_instance == null)
		{
			return null;
		}
		for (int i = 0; i < s_instance.m_battleSkillNameImg.Count; ++i)
		{
			if (s_instance.m_battleSkillNameImg[i].skill_id == skillId)
			{
				return s_instance.m_battleSkillNameImg[i].img;
			}
		}
		BattleSkillNameImg newIcon = new BattleSkillNameImg();
		newIcon.skill_id = skillId;
		s_instance.m_battleSkillNameImg.Add(newIcon);
		return newIcon.img;
	}

	/// <summary>
	/// Shares the entry type with GetBattleSkillNameSprite but keeps its own list, so the same
	/// skillId can have distinct normal and special name images.
	/// </summary>
	public static Sprite GetBattleSpecialSkillNameSprite(ushort skillId)
	{
		if (s_instance == null)
		{
			return null;
		}
		for (int i = 0; i < s_instance.m_battleSpecialSkillNameImg.Count; ++i)
		{
			if (s_instance.m_battleSpecialSkillNameImg[i].skill_id == skillId)
			{
				return s_instance.m_battleSpecialSkillNameImg[i].img;
			}
		}
		BattleSkillNameImg newIcon = new BattleSkillNameImg();
		newIcon.skill_id = skillId;
		s_instance.m_battleSpecialSkillNameImg.Add(newIcon);
		return newIcon.img;
	}

	/// <summary>
	/// Registers the card art, name and card weapon icon for one unit, then runs the two instance
	/// loaders in sequence. Yielding the enumerators runs them as nested coroutines, so this
	/// coroutine finishes only after both do. costumeId is passed as 0, so only the equipped
	/// pcostume can remap the card.
	/// </summary>
	public static IEnumerator UpdateUnitCardSprite(UnitData data)
	{
		if ( s_instance != null ){
			// スプライトをと取得
			GetUnitCardSprite(data.card_id, data.rare, data.equip_pcostume_id, 0 );
			GetUnitCardNameSprite(data.card_id);
			GetUnitCardWeaponIconSprite ( data.weapon );
			yield return s_instance.LoadUnitCardSprite();
			yield return s_instance.LoadUnitCardPartsSprite();
		}
	}

	public static IEnumerator LoadUnitWeaponIconSprite()
	{
		// スプライトをと取得
		if ( s_instance != null ){
			yield return s_instance.LoadUnitCardPartsSprite();
		}
	}

	/// <summary>
	/// Registers slot sprites for every unit placed in any formation, then waits for
	/// LoadUnitSlotSprite.
	/// </summary>
	public static IEnumerator UpdateUnitSlotSprite()
	{
		if ( s_instance != null){
			// データからスプライトを取得
			for( int k = 0 ; k < s_instance.m_formationData.Count ; k ++ ) {
				for( int i = 0 ; i < s_instance.m_formationData[k].pcard_id.Length ; i ++ ) {
					uint card_id = GlobalData.GetUnitData(s_instance.m_formationData[k].pcard_id[i]).card_id;
					// Positions whose GetUnitData card_id is 0 are skipped, so no slot entry is
					// registered under key 0.
					if( card_id > 0 ) {
						GlobalData.UnitData data = GlobalData.GetUnitData(s_instance.m_formationData[k].pcard_id[i]);
						GetUnitSlotSprite(card_id, data.rare, data.equip_pcostume_id, 0);
					}
				}
			}

			yield return LoadUnitSlotSprite();
		}
	}

	//  暫定 キャラスイッチの復旧 v1.9.9
	public static IEnumerator LoadUnitDataSlotSprite()
	{
		// Does the slot loading itself instead of delegating. It registers formation units, reads
		// the chara_slot listing, drops listed assets with no matching entry, loads the rest and
		// builds sprites.
		if ( s_instance != null){
			// データからスプライトを取得
			for( int k = 0 ; k < s_instance.m_formationData.Count ; k ++ ) {
				for( int i = 0 ; i < s_instance.m_formationData[k].pcard_id.Length ; i ++ ) {
					uint card_id = GlobalData.GetUnitData(s_instance.m_formationData[k].pcard_id[i]).card_id;
					if( card_id > 0 ) {
						GlobalData.UnitData data = GlobalData.GetUnitData(s_instance.m_formationData[k].pcard_id[i]);
						GetUnitSlotSprite(card_id, data.rare, data.equip_pcostume_id, 0);
					}
				}
			}
		}
		
		// リソースに存在するリストを取得する。
		ResourceManager res=null;
		// Each ResourceManager is used for one job and torn down with ReleaseResource and then
		// Finalization; a new one is made for the actual load.
		res = new ResourceManager();
		res.LoadListAsync( "chara_slot" , false );
		ResourceManager.ResourceList itemList = res.UpdatList();	// 既存のリソース情報を取得
		res.ReleaseResource();
		res.Finalization();
		res = null;
		// 存在するリソースのみをロードさせる
		for( int i = itemList.list.Count-1; i > 0 ; i-- ){
			// The list is walked from the end so RemoveAt does not shift entries not yet visited;
			// the loop stops before index 0, which is kept. An asset is kept when its name equals
			// some entry's card_id in D3 form, e.g. card 7 matches "007" and 123 matches "123".
			bool del = true;
			for( int u = 0; u < s_instance.m_unitSlotImg.Count ; u++) {
				if (itemList.list[i].assetName == s_instance.m_unitSlotImg[u].card_id.ToString( "D3" )){
					del = false;
					break;
				}
			}

			if( del ) {
				itemList.list.RemoveAt(i);
			}
		}
		//		リソースに存在しないリストを削除する。
		float check_time = Time.realtimeSinceStartup;	// 初期値

		// The pruned itemList tells LoadResourceAllAsync which assets to fetch. A false return
		// ends the coroutine with every entry unchanged.
		res = new ResourceManager();
		
		// unitにはキャラのリストを入れる
		if( !res.LoadResourceAllAsync( "chara_slot" , 0, itemList, true ) )
		{	// リソース無し
			yield break;
		}
		// データが取れるまで待つ
		while ( res.IsLoading() )
		{
			// Yields one frame per check until the manager reports the load done.
			yield return null;
		}
		// データを解放
		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		
		// 取得できてない場合はnullチェックが必要
		if ( bytes == null)
		{	// ロード中
			yield break;
		}
		
		// スロットスプライトをデータから作成
		for( int i = 0; i < s_instance.m_unitSlotImg.Count; ++i ){
			// Only entries without a slot sprite are built, so earlier results are not replaced.
			// Texture2D(1,1) is a placeholder that LoadImage resizes to the decoded image. The
			// sprite covers the whole texture, with its pivot at the bottom-left corner
			// (Vector2.zero).
			if ( s_instance.m_unitSlotImg[i].slot == null ){
				string key = s_instance.m_unitSlotImg[i].card_id.ToString( "D3" );
				if ( bytes.ContainsKey( key )){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes[key] );
					s_instance.m_unitSlotImg[i].slot = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
				}
			}
		}
	}


	// キャラアイコンのみをすべて読み込む
	public static IEnumerator LoadUnitIconDataSprite()
	{
		// faceiconがインデックスに載ってないので、固定でロードする
		// 所持キャラはリジスタからのLoad時にロードしているので、２度目の読み込みは行わない。
		if ( s_instance != null){
			// Owned units are passed to GetUnitIconSprite first so their face icons are candidates
			// for loading.
			for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
				GetUnitIconSprite(s_instance.m_unitData[i].card_id, s_instance.m_unitData[i].rare, s_instance.m_unitData[i].equip_pcostume_id, 0);
			}
		}
		
		// リソースに存在するリストを取得する。
		ResourceManager res=null;
		res = new ResourceManager();
		res.LoadListAsync( "faceicon" , false );
		ResourceManager.ResourceList itemList = res.UpdatList();	// 既存のリソース情報を取得
		res.ReleaseResource();
		res.Finalization();
		res = null;
		// Every faceicon asset whose name has exactly three characters is also passed to
		// GetUnitIconSprite as a card id, with rarity 1 and no costume. The name must be digits or
		// uint.Parse throws FormatException. Example: "045" requests card 45.
		for( int i = 0; i < itemList.list.Count; i++) {
			if (itemList.list[i].assetName.Length == 3) {
				GetUnitIconSprite(uint.Parse(itemList.list[i].assetName), 1, 0);
			}
		}

		
		// 存在するリソースのみをロードさせる
		for( int i = itemList.list.Count-1; i > 0 ; i-- ){
			// Unlike the slot pruning, an asset survives only if a matching entry still has a null
			// icon, so icons already built are not fetched again.
			bool del = true;
			for(int sii = 0;sii<s_instance.m_unitIconImg.Count;sii++) {
				GlobalData.UnitIconImg data =  s_instance.m_unitIconImg[sii];
				if (( data.icon == null ) && ( data.card_id.ToString( "D3" ) == itemList.list[i].assetName )) {
					del = false;
					break;
				}
			}
			if( del ) {
				itemList.list.RemoveAt(i);
			}
		}
		//		リソースに存在しないリストを削除する。
		float check_time = Time.realtimeSinceStartup;	// 初期値
		res = new ResourceManager();
		// unitにはキャラのリストを入れる
		if( !res.LoadResourceAllAsync( "faceicon" , 0, itemList, true ) )
		{	// リソース無し
			yield break;
		}
		// データが取れるまで待つ
		while ( res.IsLoading() )
		{
			yield return null;
		}
		// データを解放
		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;

		// 取得できてない場合はnullチェックが必要
		if ( bytes == null)
		{	// ロード中
			yield break;
		}

		// キャラ情報をデータから作成
		for( int i = 0; i < s_instance.m_unitIconImg.Count; ++i ){
			// Entries that already have an icon are skipped. The others are built from bytes when
			// their D3 key was loaded and stay null otherwise.
			if ( s_instance.m_unitIconImg[i].icon != null ){
				continue;
			}
			string key = s_instance.m_unitIconImg[i].card_id.ToString( "D3" );
			if ( bytes.ContainsKey( key )){
				Texture2D tex = new Texture2D( 1, 1 );
				tex.LoadImage( bytes[key] );
				s_instance.m_unitIconImg[i].icon = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
			}
		}
	}

	// ユニット情報を読み込み ユニットスパインのアイコン画像を読み込み
	public static IEnumerator LoadSpineUnitIconDataSprite()
	{
		// faceiconがインデックスに載ってないので、固定でロードする
		// 所持キャラはリジスタからのLoad時にロードしているので、２度目の読み込みは行わない。
		if ( s_instance != null){
			// Each owned unit's spine icon key is registered with its equipped costume so the
			// pruning below can match it.
			for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
				var unit_info = s_instance.m_unitData[i];
				GetSpineUnitIconSprite(unit_info.card_id, unit_info.rare, unit_info.equip_pcostume_id);
			}
		}
		
		// リソースに存在するリストを取得する。
		ResourceManager res=null;
		res = new ResourceManager();
		res.LoadListAsync( "spine_face_icon" , false );
		ResourceManager.ResourceList itemList = res.UpdatList();	// 既存のリソース情報を取得
		res.ReleaseResource();
		res.Finalization();
		res = null;
		
		// 存在するリソースのみをロードさせる
		for( int i = itemList.list.Count-1; i > 0 ; i-- ){
			bool del = true;

			for( int spineUnitIcon = 0; spineUnitIcon < s_instance.m_spineUnitIconImg.Count; spineUnitIcon++){
				if ( itemList.list[i].assetName == s_instance.m_spineUnitIconImg[spineUnitIcon].card_id.ToString( "D3" ) ){
					del = false;
					break;
				}
			}

			if( del ) {
				itemList.list.RemoveAt(i);
			}
		}

		
		// リソースからスプライトの読み込み開始
		float check_time = Time.realtimeSinceStartup;	// 初期値
		// This load passes extra flags and is read back with UpdateSpriteAryResource, so it yields
		// ready Sprite objects instead of raw bytes; no Texture2D is built here.
		res = new ResourceManager();

		// unitにはキャラのリストを入れる
		if( !res.LoadResourceAllAsync( "spine_face_icon" , 0, itemList, true, false, false, true ) )
		{	// リソース無し
			yield break;
		}
		
		// データが取れるまで待つ
		while ( res.IsLoading() )
		{
			yield return null;
		}

		// データを解放
		Dictionary<string, Sprite> unitIconSprites = res.UpdateSpriteAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;

		// 取得できてない場合はnullチェックが必要
		if ( unitIconSprites == null)
		{	// ロード中
			yield break;
		}

		// キャラ情報をデータから作成
		for( int i = 0; i < s_instance.m_spineUnitIconImg.Count; ++i ){
			if ( s_instance.m_spineUnitIconImg[i].icon != null ){	// すでに存在する場合はスキップ
				continue;
			}
			// Keys use D3 as in the pruning, so card 5 looks up "005".
			string key = s_instance.m_spineUnitIconImg[i].card_id.ToString( "D3" );
			if ( unitIconSprites.ContainsKey( key )){
				// キヤッシュからスプライト参照のみを追加 キヤッシュの実体は、ディレクターで削除して解放する
				s_instance.m_spineUnitIconImg[i].icon = unitIconSprites[key];
			}
		}
	}


	// キャラアイコンのみをすべて読み込む
	public static IEnumerator UpdateUnitIconSprite()
	{
		// Requests face icons for all owned units, then leaves the actual load to the instance
		// LoadUnitIconSprite.
		if ( s_instance != null ){
			for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
				GetUnitIconSprite(s_instance.m_unitData[i].card_id, s_instance.m_unitData[i].rare, s_instance.m_unitData[i].equip_pcostume_id, 0 );
			}
			yield return s_instance.LoadUnitIconSprite();
		}
	}

	// キャラスパインアイコンのみをすべて読み込む
	public static IEnumerator UpdateSpineUnitIconSprite(){
		// Spine variant of UpdateUnitIconSprite: it registers each owned unit with its equipped
		// costume, then runs LoadSpineUnitIconSprite.
		if ( s_instance != null ){
			for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
				var unit_info = s_instance.m_unitData[i];
				GetSpineUnitIconSprite(unit_info.card_id, unit_info.rare, unit_info.equip_pcostume_id);
			}
			yield return s_instance.LoadSpineUnitIconSprite();
		}
	}
	

	public static IEnumerator UpdateUnitBtIconSprite()
	{
		// Registers battle slot icons for owned units, with costumeId left at its default 0,
		// before running LoadUnitBtIconSprite.
		if ( s_instance != null ){
			for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
				var unitBattleSlotData = s_instance.m_unitData[i];
				GetUnitBattleSlotIconSprite( unitBattleSlotData.card_id, unitBattleSlotData.rare, unitBattleSlotData.equip_pcostume_id );
			}
			yield return s_instance.LoadUnitBtIconSprite();
		}
	}

	// キャラアイコンのフレームパーツ等をすべて読み込む
	public static IEnumerator UpdateUnitSlotPartsSprite()
	{
		// For each owned unit, requests the slot weapon icon, the slot background for its rarity
		// and terrain, and the slot frame for its rarity, then loads them through
		// LoadUnitSlotPartsSprite.
		if ( s_instance != null ){
			for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
				GetUnitSlotWeaponIconSprite( s_instance.m_unitData[i].weapon );
				GetUnitSlotBgSprite(s_instance.m_unitData[i].rare, s_instance.m_unitData[i].terrain );
				GetUnitSlotFrameSprite(s_instance.m_unitData[i].rare);
			}
			yield return s_instance.LoadUnitSlotPartsSprite();
		}
	}

	// キャラスロットの武器アイコンを読み込み
	public static IEnumerator LoadUnitSlotWeaponSprite() {
		// Requests each owned unit's weapon kind, then loads the whole characard_weaponicon
		// listing without pruning it, so every listed asset is fetched whether or not an entry
		// uses it.
		for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
			GetUnitSlotWeaponIconSprite( s_instance.m_unitData[i].weapon );
		}		
		ResourceManager res=null;
		res = new ResourceManager();
		res.LoadListAsync( "characard_weaponicon" , false );
		ResourceManager.ResourceList itemList = res.UpdatList();	// 既存のリソース情報を取得
		res.ReleaseResource();
		res.Finalization();
		res = null;
		float check_time = Time.realtimeSinceStartup;	// 初期値
		res = new ResourceManager();
		// unitにはキャラのリストを入れる
		if( !res.LoadResourceAllAsync( "characard_weaponicon" , 0, itemList, true ) )
		{	// リソース無し
			yield break;
		}
		// データが取れるまで待つ
		while ( res.IsLoading() )
		{
			yield return null;
		}
		// データを解放
		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		// 取得できてない場合はnullチェックが必要
		if ( bytes == null)
		{	// ロード中
			yield break;
		}
		for( int i = 0; i < s_instance.m_weaponSlotImg.Count; ++i ){
			// Entries that already hold a slot sprite are left alone.
			if ( s_instance.m_weaponSlotImg[i].slot == null ){
				// jsonデータで作成されているが、取得先で使われているキーが数字になっているため変換が必要
				string key = ((int)s_instance.m_weaponSlotImg[i].kind).ToString();
				if ( bytes.ContainsKey( key )){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes[key] );
					s_instance.m_weaponSlotImg[i].slot = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
				}
			}
		}
	}

	// キャラスロットのフレームアイコンを読み込み
	public static IEnumerator LoadUnitSlotFlameSprite() {
		// Same flow as LoadUnitSlotWeaponSprite but for chara_slot_frame. Frames are keyed by
		// rarity as text, e.g. rare 4 reads key "4".
		for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
			GetUnitSlotFrameSprite( s_instance.m_unitData[i].rare );
		}
		ResourceManager res=null;
		res = new ResourceManager();
		res.LoadListAsync( "chara_slot_frame" , false );
		ResourceManager.ResourceList itemList = res.UpdatList();	// 既存のリソース情報を取得
		res.ReleaseResource();
		res.Finalization();
		res = null;
		float check_time = Time.realtimeSinceStartup;	// 初期値
		res = new ResourceManager();
		// unitにはキャラのリストを入れる
		if( !res.LoadResourceAllAsync( "chara_slot_frame" , 0, itemList, true ) )
		{	// リソース無し
			yield break;
		}
		// データが取れるまで待つ
		while ( res.IsLoading() )
		{
			yield return null;
		}
		// データを解放
		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		// 取得できてない場合はnullチェックが必要
		if ( bytes == null)
		{	// ロード中
			yield break;
		}
		for( int i = 0; i < s_instance.m_unitFrameSlotImg.Count; ++i ){
			if ( s_instance.m_unitFrameSlotImg[i].slot == null ){
				string key = s_instance.m_unitFrameSlotImg[i].rare.ToString();
				if ( bytes.ContainsKey( key )){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes[key] );
					s_instance.m_unitFrameSlotImg[i].slot = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
				}
			}
		}
	}
	
	// キャラスロットの背景パーツを読み込み
	public static IEnumerator LoadUnitSlotBgSprite() {
		// Same unpruned flow for chara_slot_bg, but rarity decides the shape of the key below.
		for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
			GetUnitSlotBgSprite( s_instance.m_unitData[i].rare, s_instance.m_unitData[i].terrain );
		}
		ResourceManager res=null;
		res = new ResourceManager();
		res.LoadListAsync( "chara_slot_bg" , false );
		ResourceManager.ResourceList itemList = res.UpdatList();	// 既存のリソース情報を取得
		res.ReleaseResource();
		res.Finalization();
		res = null;
		float check_time = Time.realtimeSinceStartup;	// 初期値
		res = new ResourceManager();
		// unitにはキャラのリストを入れる
		if( !res.LoadResourceAllAsync( "chara_slot_bg" , 0, itemList, true ) )
		{	// リソース無し
			yield break;
		}
		// データが取れるまで待つ
		while ( res.IsLoading() )
		{
			yield return null;
		}
		// データを解放
		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		// 取得できてない場合はnullチェックが必要
		if ( bytes == null)
		{	// ロード中
			yield break;
		}
		for( int i = 0; i < s_instance.m_unitBgSlotImg.Count; ++i ){
			// Rarities 1 to 5 use a single background keyed by the rarity digit. Any other value,
			// including 0 and 6 and above, uses three terrain variants stored in separate fields.
			if( (s_instance.m_unitBgSlotImg[i].rare>0) && (6>s_instance.m_unitBgSlotImg[i].rare) ) {
				if ( s_instance.m_unitBgSlotImg[i].slot != null ){
					continue;
				}
				string key = s_instance.m_unitBgSlotImg[i].rare.ToString();
				if ( bytes.ContainsKey( key )){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes[key] );
					s_instance.m_unitBgSlotImg[i].slot = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
				}
			}else {
				// The entry is skipped only when all three variants exist. If any is missing,
				// every available key is decoded again, so variants already present are replaced
				// with new sprites.
				if(( s_instance.m_unitBgSlotImg[i].slot_sky != null ) && ( s_instance.m_unitBgSlotImg[i].slot_land != null ) && ( s_instance.m_unitBgSlotImg[i].slot_ocean != null )) {
					continue;
				}
				// The array index picks the field, 0 sky, 1 land and 2 ocean, matching the checks
				// inside the loop.
				string[] key = new string[]{ "6_sky", "6_land", "6_ocean" };
				for (int iii=0;iii<key.Length;++iii)
				{
					if ( bytes.ContainsKey( key[iii] ))
					{
						Texture2D tex = new Texture2D( 1, 1 );
						tex.LoadImage( bytes[key[iii]] );
						if( iii == 0 ) {
							s_instance.m_unitBgSlotImg[i].slot_sky = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
						}
						if( iii == 1 ) {
							s_instance.m_unitBgSlotImg[i].slot_land = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
						}
						if( iii == 2 ) {
							s_instance.m_unitBgSlotImg[i].slot_ocean = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), Vector2.zero);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Per owned unit, requests the slot weapon icon, the icon background and frame by rarity, and
	/// the card weapon icon. It then runs the icon-part loader followed by the card-part loader.
	/// </summary>
	public static IEnumerator UpdateUnitIconPartsSprite()
	{
		if ( s_instance != null ){
			for( int i = 0 ; i < s_instance.m_unitData.Count ; i ++) {
				GetUnitSlotWeaponIconSprite( s_instance.m_unitData[i].weapon );
				GetUnitIconBgSprite(s_instance.m_unitData[i].rare);
				GetUnitIconFrameSprite(s_instance.m_unitData[i].rare);
				// 一覧・詳細
				GetUnitCardWeaponIconSprite ( s_instance.m_unitData[i].weapon );
			}
			yield return s_instance.LoadUnitIconPartsSprite();
			yield return s_instance.LoadUnitCardPartsSprite();
		}
	}	

	/// <summary>
	/// Runs only the instance loader and registers nothing first, so only requests already made
	/// through the Get methods are in the cache when it runs.
	/// </summary>
	public static IEnumerator LoadOnlyUnitIconSprite(){
		if ( s_instance != null ){
			yield return s_instance.LoadUnitIconSprite();
		}
	}

	// ユニットスパインアイコンスプライト読み込み
	public static IEnumerator LoadOnlySpineUnitIconSprite(){
		// Spine counterpart of LoadOnlyUnitIconSprite, with no registration step.
		if ( s_instance != null ){
			yield return s_instance.LoadSpineUnitIconSprite();
		}
	}

	/// <summary>
	/// Battle slot counterpart, again running the loader without registering units first.
	/// </summary>
	public static IEnumerator LoadOnlyUnitBtIconSprite(){
		if ( s_instance != null ){
			yield return s_instance.LoadUnitBtIconSprite();
		}
	}

	/// <summary>
	/// Same two loaders, in the same order, as the end of UpdateUnitIconPartsSprite, without its
	/// registration loop.
	/// </summary>
	public static IEnumerator LoadOnlyUnitIconPartsSprite(){
		if ( s_instance != null ){
			yield return s_instance.LoadUnitIconPartsSprite();
			yield return s_instance.LoadUnitCardPartsSprite();
		}
	}

	/// <summary>
	/// Runs only LoadBattleDmgCutSprite; within this class, GetBattleDmgCut is the method that adds
	/// entries to m_BattleDmgCutin.
	/// </summary>
	public static IEnumerator LoadOnlyDmgCutSprite(){
		if ( s_instance != null ){
			yield return s_instance.LoadBattleDmgCutSprite();
		}
	}
}
