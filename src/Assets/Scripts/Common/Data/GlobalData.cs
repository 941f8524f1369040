/*
 * Turns downloaded image bytes into Unity sprites and caches them on the shared GlobalData
 * instance for CG pieces, unit cards, slots, icons and battle cut-ins. Most loaders work one entry
 * at a time: create a ResourceManager, request one asset by group and name, poll IsLoading once
 * per frame, decode the returned bytes into a Texture2D, wrap the whole texture in a Sprite, then
 * release the manager. The bulk loaders first read an asset list for a group, load every listed
 * asset in one request, and match the returned dictionary keys against each entry's id. Entries
 * that already hold a sprite are skipped, so calling a loader again only fills the gaps. The
 * battle cut-in loader depends on the delayed-id list built by SetDelayedIdsList, which holds
 * enemy ids that are not needed at battle start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GlobalData : MonoBehaviour {

//******************************************************
// CG
//******************************************************
	
	/// <summary> CG欠片アイコン読み込み </summary>
	public static IEnumerator LoadCgPieceIconSprite() {

		// Held outside the loop so a manager left over from an iteration that continued after a
		// refused load request can be released at the start of the next one.
		ResourceManager		res = null;

		// s_instance.m_cgPieceIconImg の数が増えて重複するかもしれないので、先にインスタンスを作っておく
		s_cgIconSprites = new Dictionary<ushort, Sprite>();

		for (int i = 0; i < s_instance.m_cgPieceIconImg.Count; i++) {
			// ピクチャIDが０の場合はスルー
			if (s_instance.m_cgPieceIconImg[i].photo_id == 0) {
				// Entries with photo_id 0 get no icon.
				continue;
			}

			if (null == s_instance.m_cgPieceIconImg[i].icon) {
				// Deduplicates by photo_id: if entries 2 and 5 both have photo_id 40, entry 2
				// loads asset "40" and entry 5 only takes the cached sprite below. If decoding
				// produced nothing, no key is added, so a later entry with the same id tries the
				// load again.
				if (!s_cgIconSprites.ContainsKey(s_instance.m_cgPieceIconImg[i].photo_id)) {

                    // Releases the manager kept from an earlier iteration whose load request was
                    // refused.
                    if (null != res) {
                        res.ReleaseResource();
                        res.Finalization();
                        res = null;
                    }
					res = new ResourceManager();
					if (false == res.LoadResourceAsync(
							"cg_item_icon",
							s_instance.m_cgPieceIconImg[i].photo_id.ToString() ) ) {
						// A refused request skips this entry; the manager stays in res and is
						// released by the guard on the next pass.
						continue;
					}

					// Polls once per frame until the asynchronous load completes.
					while ( res.IsLoading() ) {
						yield return null;
					}

					byte[] bytes = res.UpdateResource();
					if( null != bytes ){
						// The 1x1 size is a placeholder; LoadImage resizes the texture to the
						// decoded image.
						Texture2D tex = new Texture2D( 1, 1 );
						tex.LoadImage( bytes );
						// The sprite covers the full texture with its pivot at the bottom-left
						// corner.
						s_cgIconSprites.Add (s_instance.m_cgPieceIconImg [i].photo_id,
							Sprite.Create(
								tex,
								new Rect( 0, 0, tex.width, tex.height ),
								Vector3.zero
							)
						);
					}

					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				// Also reached when the load was skipped, so the icon is assigned only if some
				// entry has already cached a sprite for this photo_id.
				if (s_cgIconSprites.ContainsKey(s_instance.m_cgPieceIconImg [i].photo_id)) {
					s_instance.m_cgPieceIconImg [i].icon = s_cgIconSprites [s_instance.m_cgPieceIconImg [i].photo_id];
				}
			}
		}
	}

//******************************************************
// 戦場表示
//******************************************************
	/// <summary> バトル用スキル名画像読み込み </summary>
	public static IEnumerator UpdateBattleSkillNameSprite()
	{
		// Without an instance this finishes immediately without loading; when run as a Unity
		// coroutine, yielding the instance loader makes this wait until that loader finishes.
		if (s_instance != null) {
			yield return s_instance.LoadBattleSkillNameSprite();
		}
	}

	/// <summary> バトル用秘奥義名画像読み込み </summary>
	public static IEnumerator UpdateBattleSpecialSkillNameSprite()
	{
		if (s_instance != null) {
			yield return s_instance.LoadBattleSpecialSkillNameSprite();
		}
	}

	/// <summary> バトル用スキル用英霊画像読み込み </summary>
	public static IEnumerator UpdateBattleSkillCharaSprite()
	{
		if (s_instance != null) {
			yield return s_instance.LoadBattleSkillUnitSprite();
		}
	}

    /// <summary> バトル用秘奥義用英霊画像読み込み </summary>
    public static IEnumerator UpdateBattleSpecialSkillCharaSprite()
	{
		if (s_instance != null) {
			yield return s_instance.LoadBattleSpecialSkillUnitSprite();
		}
	}

//******************************************************
// 英霊一覧階層用
//******************************************************
	/// <summary> 武器カード装飾用スプライト </summary>
	IEnumerator		LoadUnitCardPartsSprite()
	{
		// Kept across iterations so the guard below can release a manager left behind by a refused
		// request.
		ResourceManager		res = null;
		
		for (int i = 0; i < m_weaponCardImg.Count; i++) {
			if (null == m_weaponCardImg[i].card) {
                if (null != res) {
                    res.ReleaseResource();
                    res.Finalization();
                    res = null;
                }            
				res = new ResourceManager();
				// Asset names in this group are the numeric value of the weapon kind, such as "3"
				// for a kind whose value is 3.
				if (false == res.LoadResourceAsync(
					"characard_weaponicon",
					((int)m_weaponCardImg[i].kind).ToString() ) ) {
					continue;
				}
				
				while ( res.IsLoading() ) {
					yield return null;
				}
				
				byte[] bytes = res.UpdateResource();
				if( null != bytes ){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes );
					// Only entries whose card sprite is still null reach this point, so loaded
					// entries are never reloaded.
					m_weaponCardImg[i].card = Sprite.Create(
						tex,
						new Rect( 0, 0, tex.width, tex.height ),
						Vector3.zero
					);
				}

				res.ReleaseResource();
				res.Finalization();
				res = null;
			}
		}
	}

	/// <summary> 英霊一覧スロット用画像 </summary>
	IEnumerator		LoadUnitSlotPartsSprite() {

		ResourceManager		res = null;

		// 武器スロット
		for (int i = 0; i < m_weaponSlotImg.Count; i++) {
			if (null == m_weaponSlotImg[i].slot) {
				if( null != res ){
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				res = new ResourceManager();
				// Uses the same group and kind-number name as the weapon card loader, so a slot
				// sprite and a card sprite for one kind come from the same asset.
				if (false == res.LoadResourceAsync(
					"characard_weaponicon",
					((int)m_weaponSlotImg[i].kind).ToString() ) ) {
					continue;
				}
				
				while ( res.IsLoading() ) {
					yield return null;
				}
				
				byte[] bytes = res.UpdateResource();
				if( null != bytes ){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes );
					m_weaponSlotImg[i].slot = Sprite.Create(
						tex,
						new Rect( 0, 0, tex.width, tex.height ),
						Vector3.zero
					);
				}
				
				res.ReleaseResource();
				res.Finalization();
				res = null;
			}
		}

		// 英霊一覧スロットフレーム
		for (int i = 0; i < m_unitFrameSlotImg.Count; i++) {
			if (null == m_unitFrameSlotImg[i].slot) {
				if( null != res ){
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				res = new ResourceManager();
				// Frame assets are named by the rarity number alone.
				if (false == res.LoadResourceAsync(
					"chara_slot_frame",
					m_unitFrameSlotImg[i].rare.ToString() ) ) {
					continue;
				}

				while ( res.IsLoading() ) {
					yield return null;
				}
			
				byte[] bytes = res.UpdateResource();
				if( null != bytes ){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes );
					m_unitFrameSlotImg[i].slot = Sprite.Create(
						tex,
						new Rect( 0, 0, tex.width, tex.height ),
						Vector3.zero
					);
				}
				
				res.ReleaseResource();
				res.Finalization();			
				res = null;
			}
		}

		// 英霊一覧スロット背景
		for (int i = 0; i < m_unitBgSlotImg.Count; i++) {
			// Rarity below 6 uses one background named by the rarity; 6 and above use three
			// terrain variants.
			if(m_unitBgSlotImg[i].rare < 6) {
				if (null == m_unitBgSlotImg[i].slot) {
					if( null != res ){
						res.ReleaseResource();
						res.Finalization();
						res = null;
					}
					res = new ResourceManager();
					if (false == res.LoadResourceAsync(
						"chara_slot_bg",
						m_unitBgSlotImg[i].rare.ToString() ) ) {
						continue;
					}

					while ( res.IsLoading() ) {
						yield return null;
					}

					byte[] bytes = res.UpdateResource();
					if( null != bytes ){
						Texture2D tex = new Texture2D( 1, 1 );
						tex.LoadImage( bytes );
						m_unitBgSlotImg[i].slot = Sprite.Create(
							tex,
							new Rect( 0, 0, tex.width, tex.height ),
							Vector3.zero
						);
					}
					
					res.ReleaseResource();
					res.Finalization();				
					res = null;
				}
			}
			else {
				// 天
				if (null == m_unitBgSlotImg[i].slot_sky || null == m_unitBgSlotImg[i].slot_land || null == m_unitBgSlotImg[i].slot_ocean) {
					// Names the variant by appending a suffix to the rarity, so rarity 6 requests
					// "6_sky".
					if (null == m_unitBgSlotImg[i].slot_sky) {
						if (null != res) {
							res.ReleaseResource();
							res.Finalization();
							res = null;
						}
						res = new ResourceManager();
						if (false == res.LoadResourceAsync(
							"chara_slot_bg",
							m_unitBgSlotImg[i].rare.ToString() + "_sky")) {
							// This continue moves on to the next entry, so a refused sky request
							// also skips the land and ocean loads for this entry until a later
							// call.
							continue;
						}

						while (res.IsLoading()) {
							yield return null;
						}

						byte[] bytes = res.UpdateResource();
						if (null != bytes) {
							Texture2D tex = new Texture2D(1, 1);
							tex.LoadImage(bytes);
							m_unitBgSlotImg[i].slot_sky = Sprite.Create(
								tex,
								new Rect(0, 0, tex.width, tex.height),
								Vector3.zero
							);
						}

						res.ReleaseResource();
						res.Finalization();
						res = null;
					}

					// 地
					if (null == m_unitBgSlotImg[i].slot_land) {
						if (null != res) {
							res.ReleaseResource();
							res.Finalization();
							res = null;
						}
						res = new ResourceManager();
						if (false == res.LoadResourceAsync(
							"chara_slot_bg",
							m_unitBgSlotImg[i].rare.ToString() + "_land")) {
							continue;
						}

						while (res.IsLoading()) {
							yield return null;
						}

						byte[] bytes = res.UpdateResource();
						if (null != bytes) {
							Texture2D tex = new Texture2D(1, 1);
							tex.LoadImage(bytes);
							m_unitBgSlotImg[i].slot_land = Sprite.Create(
								tex,
								new Rect(0, 0, tex.width, tex.height),
								Vector3.zero
							);
						}

						res.ReleaseResource();
						res.Finalization();
						res = null;
					}

					// 海
					if (null == m_unitBgSlotImg[i].slot_ocean) {
						if (null != res) {
							res.ReleaseResource();
							res.Finalization();
							res = null;
						}
						res = new ResourceManager();
						if (false == res.LoadResourceAsync(
							"chara_slot_bg",
							m_unitBgSlotImg[i].rare.ToString() + "_ocean")) {
							continue;
						}

						while (res.IsLoading()) {
							yield return null;
						}

						byte[] bytes = res.UpdateResource();
						if (null != bytes) {
							Texture2D tex = new Texture2D(1, 1);
							tex.LoadImage(bytes);
							m_unitBgSlotImg[i].slot_ocean = Sprite.Create(
								tex,
								new Rect(0, 0, tex.width, tex.height),
								Vector3.zero
							);
						}

						res.ReleaseResource();
						res.Finalization();
						res = null;
					}
				}
			}
		}
	}

	/// <summary> 英霊一覧アイコン付加要素用画像 </summary>
	IEnumerator		LoadUnitIconPartsSprite() {
		
		ResourceManager		res = null;
		
		// 英霊アイコン枠
		for (int i = 0; i < m_unitFrameIconImg.Count; i++) {
			if (null == m_unitFrameIconImg[i].icon) {
				if( null != res ){
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				res = new ResourceManager();
				// Icon frames are named by rarity in the "uniticonframe" group.
				if (false == res.LoadResourceAsync(
					"uniticonframe",
					m_unitFrameIconImg[i].rare.ToString() ) ) {
					continue;
				}
				
				while ( res.IsLoading() ) {
					yield return null;
				}

				byte[] bytes = res.UpdateResource();
				if( null != bytes ){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes );
					m_unitFrameIconImg[i].icon = Sprite.Create(
						tex,
						new Rect( 0, 0, tex.width, tex.height ),
						Vector3.zero
					);
				}
				
				res.ReleaseResource();
				res.Finalization();				
				res = null;
			}
		}
		
		// 英霊背景アイコン
		for (int i = 0; i < m_unitBgIconImg.Count; i++) {
			if (null == m_unitBgIconImg[i].icon) {
				if( null != res ){
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				res = new ResourceManager();
				// Icon backgrounds come from the "terrainbg" group, also named by rarity.
				if (false == res.LoadResourceAsync(
					"terrainbg",
					m_unitBgIconImg[i].rare.ToString() ) ) {
					continue;
				}
				
				while ( res.IsLoading() ) {
					yield return null;
				}

				byte[] bytes = res.UpdateResource();
				if( null != bytes ){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes );
					m_unitBgIconImg[i].icon = Sprite.Create(
						tex,
						new Rect( 0, 0, tex.width, tex.height ),
						Vector3.zero
					);
				}
				
				res.ReleaseResource();
				res.Finalization();				
				res = null;
			}
		}
	}

	/// <summary> 英霊一覧アイコン付加要素用の全画像を取得(一括) </summary>
	public static IEnumerator	LoadUnitIconFlameSprite() {
		if (s_instance != null) {
			for (int i = 0; i < s_instance.m_unitData.Count; i++) {
				// Called once for every owned unit's rarity before the bulk load.
				GetUnitIconFrameSprite(s_instance.m_unitData[i].rare);
			}
		}

		ResourceManager resList = null;
		resList = new ResourceManager();
		// The list is read right after the request, with no wait in between.
		resList.LoadListAsync ("uniticonframe", false);
		ResourceManager.ResourceList itemList = resList.UpdatList ();
		resList.ReleaseResource ();
		resList.Finalization ();
		resList = null;

		ResourceManager res = null;
		res = new ResourceManager ();
		// Loads every listed frame asset in one request; if the request is refused, the coroutine
		// ends with no icons assigned.
		if (false == res.LoadResourceAllAsync("uniticonframe", 0, itemList)) {
			yield break;
		}

		while ( res.IsLoading() ) {
			yield return null;
		}

		// Keys are asset names; the manager is released before the dictionary is used, and the
		// local reference keeps the dictionary itself.
		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		// A null result leaves every frame icon unset.
		if (null == bytes) {
			yield break;
		}

		for (int i = 0; i < s_instance.m_unitFrameIconImg.Count; i++) {
			if (null == s_instance.m_unitFrameIconImg [i].icon) {
				// フォルダ名を取得する
				string card_id = s_instance.m_unitFrameIconImg [i].rare.ToString ();
				// Matches on the rarity as text, so an entry with rarity 4 takes the asset named
				// "4"; rarities with no listed asset keep a null icon.
				if (bytes.ContainsKey (card_id)) {
					Texture2D tex = new Texture2D (1, 1);
					tex.LoadImage (bytes [card_id]);
					s_instance.m_unitFrameIconImg [i].icon = Sprite.Create (
						tex,
						new Rect (0, 0, tex.width, tex.height),
						Vector3.zero
					);
				}
			}
		}
	}

	/// <summary> 英霊一覧アイコン付加要素用の全画像を取得(一括) </summary>
	public static IEnumerator	LoadUnitIconBgSprite() {
		if (s_instance != null) {
			for (int i = 0; i < s_instance.m_unitData.Count; i++) {
				// Does the same bulk load as the frame loader, but for "terrainbg" backgrounds.
				GetUnitIconBgSprite(s_instance.m_unitData[i].rare);
			}
		}

		ResourceManager resList = null;
		resList = new ResourceManager();
		resList.LoadListAsync ("terrainbg", false);
		ResourceManager.ResourceList itemList = resList.UpdatList ();
		resList.ReleaseResource ();
		resList.Finalization ();
		resList = null;

		ResourceManager res = null;
		res = new ResourceManager ();
		if (false == res.LoadResourceAllAsync("terrainbg", 0, itemList)) {
			yield break;
		}

		while ( res.IsLoading() ) {
			yield return null;
		}

		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		if (null == bytes) {
			yield break;
		}

		for (int i = 0; i < s_instance.m_unitBgIconImg.Count; i++) {
			if (null == s_instance.m_unitBgIconImg [i].icon) {
				// フォルダ名を取得する
				string card_id = s_instance.m_unitBgIconImg [i].rare.ToString ();
				// An entry with rarity 3 takes the asset named "3"; unmatched entries stay null.
				if (bytes.ContainsKey (card_id)) {
					Texture2D tex = new Texture2D (1, 1);
					tex.LoadImage (bytes [card_id]);
					s_instance.m_unitBgIconImg [i].icon = Sprite.Create (
						tex,
						new Rect (0, 0, tex.width, tex.height),
						Vector3.zero
					);
				}
			}
		}

		// Ends the coroutine; it has the same effect as reaching the closing brace.
		yield break;
	}

	/// <summary> 精神力スプライトアイコン読み込み </summary>
	public static IEnumerator	LoadDegreeSpriteIcon() {
		// Waits for the instance's degree sprite loader to finish.
		yield return s_instance.LoadDegreeSprite();
	}

	/// <summary> 精神力スプライトアイコン読み込み(一括) </summary>
	public static IEnumerator	LoadAllDegreeSpriteIcon() {
		yield return s_instance.LoadAllDegreeSprite();
	}

	/// <summary> 英霊カードスプライト読み込み </summary>
	IEnumerator		LoadUnitCardSprite()
	{
		ResourceManager		res = null;
		
		for (int i = 0; i < m_unitCardImg.Count; i++) {
			// Enters when either sprite is missing, but only the name sprite is loaded below.
			if (null == m_unitCardImg[i].card || null == m_unitCardImg[i].card_name) {
				// 英霊カード名称
				if (null == m_unitCardImg[i].card_name) {
					if( null != res ){
						res.ReleaseResource();
						res.Finalization();
						res = null;
					}
					res = new ResourceManager();
					if (false == res.LoadResourceAsync(
						"charaname", 
						(m_unitCardImg[i].card_id).ToString("D3") ) ) {
						continue;
					}
					
					while ( res.IsLoading() ) {
						yield return null;
					}
					
					byte[] bytes = res.UpdateResource();
					if( null != bytes ){
						Texture2D tex = new Texture2D( 1, 1 );
						tex.LoadImage( bytes );
						m_unitCardImg[i].card_name = Sprite.Create(
							tex,
							new Rect( 0, 0, tex.width, tex.height ),
							Vector3.zero
						);
					}
					
					// The manager is finalized here and set to null, so the guard at the top of
					// the next pass has nothing to release.
					res.Finalization();
					res = null;
				}
			}
		}
	}/// <summary> 英霊カード名スプライトのみ読み込み </summary> 
	/// <summary>
	/// Static version of the name-only load, working on the shared instance's card list.
	/// </summary>
	public static IEnumerator		LoadOnlyUnitCardNameSprite()
	{
		ResourceManager		res = null;
		
		for (int i = 0; i < s_instance.m_unitCardImg.Count; i++) {
			if (null == s_instance.m_unitCardImg[i].card_name) {
				// 英霊カード名称
				if (null == s_instance.m_unitCardImg[i].card_name) {
					if( null != res ){
						res.ReleaseResource();
						res.Finalization();
						res = null;
					}
					res = new ResourceManager();
					if (false == res.LoadResourceAsync(
						"charaname", 
						(s_instance.m_unitCardImg[i].card_id).ToString("D3") ) ) {
						continue;
					}
					
					while ( res.IsLoading() ) {
						yield return null;
					}
					
					byte[] bytes = res.UpdateResource();
					if( null != bytes ){
						Texture2D tex = new Texture2D( 1, 1 );
						tex.LoadImage( bytes );
						s_instance.m_unitCardImg[i].card_name = Sprite.Create(
							tex,
							new Rect( 0, 0, tex.width, tex.height ),
							Vector3.zero
						);
					}
					
					res.Finalization();
					res = null;
				}
			}
		}
	}

	/// <summary> 英霊スロットスプライト </summary>
	public static IEnumerator	LoadUnitSlotSprite()
	{
		ResourceManager		res = null;
		
		for(int i = 0; i < s_instance.m_unitSlotImg.Count; i++) {
			// 英霊スロット
			if (null == s_instance.m_unitSlotImg[i].slot) {
				if( null != res ){
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				res = new ResourceManager();
				if (false == res.LoadResourceAsync(
					"chara_slot", 
					(s_instance.m_unitSlotImg[i].card_id).ToString("D3") ) ) {
					continue;
				}
				
				while ( res.IsLoading() ) {
					yield return null;
				}
				
				byte[] bytes = res.UpdateResource();
				if( null != bytes ){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes );
					s_instance.m_unitSlotImg[i].slot = Sprite.Create(
						tex,
						new Rect( 0, 0, tex.width, tex.height ),
						Vector3.zero
					);
				}
				
				res.Finalization();
				res = null;
			}
		}
	}

	/// <summary> 英霊アイコンスプライト </summary>
	IEnumerator		LoadUnitIconSprite()
	{
		ResourceManager		res = null;

		for (int i = 0; i < m_unitIconImg.Count; i++) {
			if (null == m_unitIconImg[i].icon) {
				if( null != res ){
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				res = new ResourceManager();
				if (false == res.LoadResourceAsync(
					"faceicon", 
					m_unitIconImg[i].card_id.ToString("D3") )) {
					continue;
				}

				while ( res.IsLoading() ) {
					yield return null;
				}

				byte[] bytes = res.UpdateResource();
				if( null != bytes ){
					Texture2D tex = new Texture2D( 1, 1 );
					tex.LoadImage( bytes );
					m_unitIconImg[i].icon = Sprite.Create(
						tex,
						new Rect( 0, 0, tex.width, tex.height ),
						Vector3.zero
					);
				}

				res.Finalization();
				res = null;
			}
		}
	}

	/// <summary> 英霊アイコンスプライト </summary>
	IEnumerator		LoadSpineUnitIconSprite()
	{
		ResourceManager		res = null;
		
		for (int i = 0; i < m_spineUnitIconImg.Count; i++) {
			if (null == m_spineUnitIconImg[i].icon) {
				if( null != res ){
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
				res = new ResourceManager();
				// Passes extra flags to the manager; the result is read as a Sprite rather than
				// raw bytes.
				if (false == res.LoadResourceAsync(
					"spine_face_icon", 
					m_spineUnitIconImg[i].card_id.ToString("D3"),
					null,
					true,
					false,
					false,
					true)) {
					continue;
				}
				
				while ( res.IsLoading() ) {
					yield return null;
				}
				
				// The manager supplies the finished sprite, so no texture decoding is done here.
				Sprite sprite = res.UpdateSpriteResource();
				if ( null != sprite ) {
					m_spineUnitIconImg[i].icon = sprite;
				}
				
				res.Finalization();
				res = null;
			}
		}
	}

	/// <summary> 英霊戦闘アイコンスプライト </summary>
	IEnumerator		LoadUnitBtIconSprite()
	{
		{
			// The braces only scope these locals; the whole method is one bulk load.
			ResourceManager resList = null;
			resList = new ResourceManager();
			resList.LoadListAsync ("slotchara", false);
			ResourceManager.ResourceList itemList = resList.UpdatList ();
			resList.ReleaseResource ();
			resList.Finalization ();
			resList = null;

			// 不要なリストを削除
			for (int i = itemList.list.Count - 1; i >= 0; i--) {
				bool flag = false;
				for (int j = 0; j < m_unitBtIconImg.Count; j++) {
					// Keeps a list item only if some entry with a matching three-digit id still
					// lacks an icon. For example, with list items "001" and "003", card 1 already
					// loaded and card 3 missing, only "003" stays.
					if (itemList.list [i].assetName == m_unitBtIconImg [j].card_id.ToString ("D3")) {
						// 読み込み済みの画像は対象外
						if (null == m_unitBtIconImg [j].icon) {
							flag = true;
							break;
						}
					}
				}
				if (false == flag) {
					itemList.list.RemoveAt (i);
				}
			}

			ResourceManager res = null;
			res = new ResourceManager ();
			// Loads only the pruned list in one request and gets sprites back keyed by asset name.
			if (false == res.LoadResourceAllAsync("slotchara", 0, itemList, true, false, false, true)) {
				yield break;
			}

			while (res.IsLoading ()) {
				yield return null;
			}

			Dictionary<string, Sprite> bytes = res.UpdateSpriteAryResource();
			res.ReleaseResource ();
			res.Finalization ();
			res = null;
			// A null result leaves every battle icon unset.
			if (null == bytes) {
				yield break;
			}

			for (int i = 0; i < m_unitBtIconImg.Count; i++) {
				if (null == m_unitBtIconImg [i].icon) {
					// フォルダ名を取得する
					string chara_id = m_unitBtIconImg [i].card_id.ToString ("D3");
					// Entries whose id had no asset in the trimmed list keep a null icon.
					if (bytes.ContainsKey (chara_id)) {
						m_unitBtIconImg [i].icon = bytes [chara_id];
					}
				}
			}
		}
	}

	/// <summary> 遅延読み込みできる敵IDを調べる </summary>
	public static void FindEnemyIdsThatCanBeLoadedDelayed() {
		// Does nothing without a shared instance, so m_idsToDelay keeps whatever it held before.
		if (s_instance == null)
			return;
		s_instance.SetDelayedIdsList();
	}

	/// <summary>
	/// This will look for all enemy IDs and store any that do not appear instantly in m_idsToDelay.
	/// Listed IDs will be skipped during LoadBattleDmgCutSprite().
	/// </summary>
	void SetDelayedIdsList() {
		// Creates three release flags, all false; ReleaseDelayedLoading sets the first one.
		releaseDelayedLoading = new bool[3];
		m_idsToDelay = new List<uint>();
		if (m_mapServerData == null)
			m_mapServerData = FindObjectOfType<Battle.Script.Maps.MapServerData>();
		if (m_mapServerData != null) {
			BattleMapData mapData = m_mapServerData.MapData;
			if (mapData.enem_unit != null && mapData.enem_unit.Length > 0) {
				// Get all IDs from waves other than 0.
				for (int i = 0; i < mapData.enem_unit.Length; i++) {
					// Collects the card ids of enemies that appear after the first wave, with no
					// duplicates.
					if (mapData.enem_unit[i].wave > 0 && mapData.enem_unit[i].unit_data != null)
						if (!m_idsToDelay.Contains (mapData.enem_unit[i].unit_data.card_id)) {
							m_idsToDelay.Add (mapData.enem_unit [i].unit_data.card_id);
						}
				}
				// Remove any IDs from those that can be delayed, if they appear in wave 0.
				for (int i = 0; i < mapData.enem_unit.Length; i++) {
					// An id that also appears in wave 0 is needed at once, so it is taken out
					// again. For example, wave 1 holding 10 and 11 and wave 0 holding 11 leaves
					// just 10.
					if (mapData.enem_unit[i].wave == 0 && mapData.enem_unit[i].unit_data != null)
						if (m_idsToDelay.Contains (mapData.enem_unit [i].unit_data.card_id)) {
							// Each id is stored once, so a single Remove takes it out completely.
							m_idsToDelay.Remove (mapData.enem_unit [i].unit_data.card_id);
						}
				}
			}
		}
		// Remove any IDs appearing in the player's formation, for quick loading on deploy.
		for (int i = 0; i < 5; i++) {
			// Checks the first five slots of the forward formation; card ids in those slots are
			// removed so they load without delay.
			if (m_idsToDelay.Contains (GlobalData.GetFormationMember (GlobalData.GetUserFormationForward (), i).card_id)) {
				m_idsToDelay.Remove (GlobalData.GetFormationMember (GlobalData.GetUserFormationForward (), i).card_id);
			}
		}
	}

	/// <summary>
	/// Once battle is unloaded, delayed images can be disabled again.
	/// </summary>
	public static void UnsetDelayedIdsList() {
		if (s_instance == null)
			return;
		
		// Leaves an empty list rather than null, so later Contains checks in the cut-in loader
		// still work.
		s_instance.m_idsToDelay = new List<uint>();
		// ReleaseDelayedLoading writes to this array, so it needs SetDelayedIdsList to have run
		// again first.
		s_instance.releaseDelayedLoading = null;
	}

	/// <summary>
	/// Signals that the delayed images may now be loaded.
	/// </summary>
	public static void ReleaseDelayedLoading() {
		if (s_instance == null)
			return;

		// Sets only the first of the three flags.
		s_instance.releaseDelayedLoading[0] = true;
	}

    /// <summary> 戦場表示ダメージカットイン用画像読込 </summary>
    IEnumerator LoadBattleDmgCutSprite() {

		// m_idsToDelay must be non-null here, so SetDelayedIdsList or UnsetDelayedIdsList has to
		// run first.
		ResourceManager resList = null;
		resList = new ResourceManager();
		resList.LoadListAsync ("chara_dmg_cut", false);
		// Wraps the full cut-in asset list; ids added below sort the assets into one or more
		// groups.
		AssetCollection resCollection = new AssetCollection (resList.UpdatList ());
		resList.ReleaseResource ();
		resList.Finalization ();
		resList = null;

		for (int i = 0; i < m_BattleDmgCutin.Count; i++) {
			if (m_BattleDmgCutin[i].img == null) {
				// ダウンロード型画像を除く
				if (m_BattleDmgCutin [i].no > 0)
					continue;
				// Cut-ins for delayed ids are registered separately from those needed at battle
				// start; entries with a nonzero no are not registered at all.
				if (m_idsToDelay.Contains (m_BattleDmgCutin [i].card_id)) {
					resCollection.AddDelayedId (m_BattleDmgCutin [i].card_id);
				} else {
					resCollection.AddId (m_BattleDmgCutin [i].card_id);
				}
					
			}
		}

		// One manager per group in the collection, so all groups load at the same time.
		ResourceManager[] res = new ResourceManager[resCollection.Collection.Count];
		for (int i = 0; i < resCollection.Collection.Count; i++) {
			res[i] = new ResourceManager ();
		}
		int resIndex = 0;
		foreach (KeyValuePair<uint, ResourceManager.ResourceList> entry in resCollection.Collection) {
			// The group key is passed as a number with each group's list; if any request is
			// refused, the coroutine ends without assigning any cut-ins.
			if (!res[resIndex++].LoadResourceAllAsync("chara_dmg_cut", (int)entry.Key, entry.Value, true, false, false, true)) {
				yield break;
			}
		}

		bool doneLoading = false;
		// Checks every manager each frame until none is still loading; this always yields at least
		// once.
		while (!doneLoading) {
			doneLoading = true;
			for (int i = 0; i < resCollection.Collection.Count; i++) {
				if (res [i].IsLoading ())
					doneLoading = false;
			}
			yield return null;
		}

		Dictionary<string, Sprite> bytes = new Dictionary<string, Sprite>();
		for (int i = 0; i < resCollection.Collection.Count; i++) {
			Dictionary<string, Sprite> x = res [i].UpdateSpriteAryResource();
			if (null != x) foreach(KeyValuePair<string, Sprite> e in x) {
				// Merges all groups into one dictionary; Add throws if two groups return the same
				// asset name.
				bytes.Add(e.Key, e.Value);
			}
			res[i].ReleaseResource ();
			res[i].Finalization ();
			res[i] = null;
		}
		// The dictionary is created above, so this check does not stop the method.
		if (null == bytes) {
			yield break;
		}

		for (int i = 0; i < m_BattleDmgCutin.Count; i++) {
			// ダウンロード型画像を除く
			if (m_BattleDmgCutin [i].img != null || m_idsToDelay.Contains (m_BattleDmgCutin [i].card_id))
				continue;
			
			// フォルダ名を取得する
			string chara_id = m_BattleDmgCutin [i].card_id.ToString ("D3");
			// Picks the key by the no field: card 12 with no 0 looks up "012_d0", and any other no
			// looks up "012_d1".
			if (0 == m_BattleDmgCutin [i].no) {
				chara_id += "_d0";
			} else {
				chara_id += "_d1";
			}
			if (bytes.ContainsKey (chara_id)) {
				m_BattleDmgCutin [i].img = bytes [chara_id];
			}
		}

		// Any delayed id at all hands the collection to the delayed loader; otherwise the first
		// cut-in flag is marked done right away.
		if (m_idsToDelay.Count > 0) {
			StartCoroutine (LoadBattleDmgCutSpriteDelayed (resCollection));
        } else {
			Battle.Script.GameManager.DataLoadManager.s_Loads.delayedCutInSprites_Created [0] = true;
        }
    }
}
