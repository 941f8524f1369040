/*
 * Holds only string constants that name asset bundles, grouped by the screen or battle element
 * that uses them. There are no methods or state; callers read a constant and pass its text on.
 * Several identifiers differ from their values. A few pairs share one value and so name the same
 * bundle, such as the card and slot weapon icons, or the gacha cut-in and the special skill
 * character.
 */
using UnityEngine;

//資材名前データフォルダ
public class AssetNameData
{
    //アセットバンドル名
    //ホーム画面スライドショー
    public const string HOME_CHAR_IMAGE = "home_char";  //ホーム画面スライドショー画像
    //バナー
    public const string BANNER_IMAGE = "banner";        //バナー画像
    public const string BANNER_DATA = "bannerdata";     //バナーデータ
    //ログインボーナス背景
    public const string LOGIN_BONUS_BG = "loginbonusbg";//ログインボーナス背景
    //アイテム基本画像
    public const string ITEM = "item";                  //アイテム画像(枠あり)
    /// <summary>
    /// Callers receive only the string, so the identifier can be renamed freely, but the value must
    /// stay as written to keep naming the same bundle.
    /// </summary>
    public const string ITEM_NO_FLAME = "item_no_flame";//アイテム画像(枠なし)
    //装備アイテムアイコン
    public const string ITEM_EQUIP = "item_equip";      //アイテム装備アイコン
    /// <summary>
    /// The four equip check icons share the "equip_" prefix and differ only in the suffix: attack,
    /// boost, guard or life. A new type would follow the same pattern.
    /// </summary>
    public const string EQUIP_ATTACK = "equip_attack";      //攻撃特化アイテム装備確認アイコン
    public const string EQUIP_BOOST = "equip_boost";        //ブースト特化アイテム装備確認アイコン
    public const string EQUIP_GUARD = "equip_guard";        //防御特化アイテム装備確認アイコン
    public const string EQUIP_LIFE = "equip_life";          //体力特化アイテム装備確認アイコン
    //国スロットアイコン
    public const string COUNTRY_SLOT = "countryslot";   //国スロットアイコン
    //週間クエストアイコン(填め込み)
    public const string WEEK_QUEST = "week_quest";      //週間クエスト資材
    //顔アイコン
    public const string FACEICON = "faceicon";  //男女界別なし
    /// <summary>
    /// Unlike FACEICON, this value puts underscores between words, so the identifier does not map
    /// to its value by lower-casing alone.
    /// </summary>
    public const string SPINEFACEICON = "spine_face_icon";  //男女転生別
    //スロットアイコン
    public const string SLOTICON = "slotchara";         //スロットアイコン
    //地形
    public const string TERRAIN = "terrain";            //地形
    //ガチャ広告画像
    public const string GACHA_AD_MIN = "gacha_ad_min";  //ガチャ広告画像
    public const string GACHA_AD = "gacha_ad";          //ガチャ広告画像(大)
    //ログインボーナス
    public const string LOGIN_BONUS = "loginbonus";     //ログインボーナス画像
    //バトル内スキルアイコン
    public const string BATTLESKILLICON = "battleskillicon";    //スキルアイコン帯画像
    public const string DICTICON = "dicticon";                  //アイコン画像
    //天候アイコン
    public const string WEATHERICON = "weathericon";    //天候アイコン
    //TUAT画像
    public const string TUAT_INFO = "tuat_info";        //TUAT属性アイコン画像
    //キャラクター情報
    public const string CHARA_NAME = "charaname";       //キャラクター名画像
    public const string CHARA_CARD = "characard";       //キャラクターカード画像
    //コマンドスロットアイコン
    public const string CHARA_CARD_FRAME = "characard_frame";   //キャラクターカードフレーム画像
    public const string CHARA_CARD_BG = "characard_bg";         //キャラクターカード背景画像
    /// <summary>
    /// Holds the same text as CHARA_SLOT_WEAPON_ICON below, so card and slot weapon icons come from
    /// one bundle. Changing either value separates them.
    /// </summary>
    public const string CHARA_CARD_WEAPON_ICON = "characard_weaponicon";//キャラクターカード武器アイコン画像
    public const string CHARA_SLOT = "chara_slot";              //キャラクタースロット画像
    public const string CHARA_SLOT_WEAPON_ICON = "characard_weaponicon";//キャラクタースロット武器アイコン画像
    public const string CHARA_SLOT_FRAME = "chara_slot_frame";  //キャラクタースロットフレーム画像
    public const string CHARA_SLOT_BG = "chara_slot_bg";        //キャラクタースロット背景画像
    //衣装アイコン
    public const string COSTUME_NAME = "costume_name";          //衣装名前名画像
    public const string COSTUME_CHARA_NAME = "costume_chara_name";      //衣装名前キャラ画像
    public const string COSTUME_BG = "costume_bg";          //衣装背景画像
    //ユニットアイコン上部
    public const string UNITICON_FRAME = "uniticonframe";   //ユニットアイコン画像
    //上部背景
    public const string TERRAIN_BG = "terrainbg";           //上部背景
    //CG欠片アイテムアイコン
    public const string CG_PIECE_NAME = "cg_item_icon";     //CG欠片アイテムアイコン
    public const string ALBUM_CG_BIG = "album_cg_big";     //アルバムCG大画像
    //CGアイテムアイコン
    public const string ITEMICON_FRAME = "itemiconframe";   //CGアイテムアイコン
    //装備アイテムアイコン
    public const string EQUIP_ITEMICON = "equipitemicon";   //装備アイテムアイコン
    //ガチャ演出用キャラカットイン
    public const string GACHA_CHARA_CUTIN = "specialskillchara";    //ガチャ演出用キャラカットイン
    //スキル名前
    public const string SKILL_NAME = "skillname";   //スキル名前
    //スキルキャラ
    public const string SKILL_CHARA = "skillchara"; //スキルキャラ
    //スペシャルスキル名前
    public const string SKILL_SPACIALNAME = "specialskillname"; //スペシャルスキル名前
    //スペシャルスキルキャラ
    public const string SKILL_SPACIALCHARA = "specialskillchara";  //スペシャルスキルキャラ                
    //アイコン
    public const string BATTLE_STATUS_ICON = "battle_status_icon";    //バトル内状態異常アイコン
    //キャラクター情報
    public const string CHARA_INFO_HEIKI = "charaheikiimg";     //キャラクター史実兵器情報
    /// <summary>
    /// EM_DEGREE, EM_EMBLEM and EM_HATA share one comment but are three separate bundle names, all
    /// with the "em_" prefix.
    /// </summary>
    public const string CHARA_INFO_IMG = "charainfoimg";        //キャラクター基本情報
    public const string EM_DEGREE = "em_degree";                //遠征記章
    public const string EM_EMBLEM = "em_emblem";                //遠征記章
    public const string EM_HATA = "em_hata";                    //遠征記章
    /// <summary>
    /// The shop and product groups use the same icon, info, name, item suffixes, with "shop_" and
    /// "product_" prefixes respectively.
    /// </summary>
    public const string SHOP_ICON = "shop_icon";                //ショップアイコン
    public const string SHOP_INFO = "shop_info";                //ショップ情報
    public const string SHOP_NAME = "shop_name";                //ショップ名
    public const string SHOP_ITEM = "shop_item";                //ショップアイテム
    public const string PRODUCT_ICON = "product_icon";          //プロダクト商品
    public const string PRODUCT_INFO = "product_info";                //プロダクト商品
    public const string PRODUCT_NAME = "product_name";                //プロダクト商品
    public const string PRODUCT_ITEM = "product_item";                //プロダクト商品
    /// <summary>
    /// The value uses the shortened prefix "col_" instead of the identifier's full word.
    /// </summary>
    public const string COLLECTION_DEGREE = "col_degree";       //コレクション記章
    public const string TUTORIAL = "tutorial";                  //チュートリアル

    //バトルキャラクター
    public const string SDMODEL = "sdmodel";        //バトル内キャラクター
    /// <summary>
    /// From here several values abbreviate their identifiers: DAMAGE_TYPE is "dmg_type" and
    /// ATTACK_EFFECT_TYPE is "atk_effect_type". Search by value when tracing which bundle a call
    /// uses.
    /// </summary>
    public const string MOVE_TYPE = "move_type";    //バトル内移動タイプ  
    public const string EFFECT_TYPE = "effect_type";//バトル内エフェクトタイプ
    public const string DAMAGE_TYPE = "dmg_type";   //バトル内ヒットエフェクトタイプ
    public const string ATTACK_EFFECT_TYPE = "atk_effect_type"; //バトル内攻撃エフェクトタイプ
    public const string ABNORMAL_TYPE = "abnormal_type";    //バトル内状態異常タイプ  
    /// <summary>
    /// Both animation values carry a "moe_" prefix that the identifiers leave out.
    /// </summary>
    public const string DAMAGE_EFFECT = "moe_dmg_anim";     //バトル内ダメージアニメーション    
    public const string SKILL_EFFECT = "moe_skill_anim";    //スキルアニメーション
    public const string PUBLIC_EFFECT = "public_effect";    //汎用エフェクト


    //スキルバフエフェクト
    public const string SKILLBUFF_EFFECT = "skillbuff_effect"; //スキルバフエフェクト

    //３Dオブジェクト
    public const string MAP_OBJECT = "mapobjects"; //マップオブジェクト

    //バトルモデルデータ
    public const string MODEL_PUBLIC = "model_public";  //バトル共通
    /// <summary>
    /// These two share a comment but name different bundles, "battleanimprefab" and "spine_object".
    /// </summary>
    public const string BATTLEANIM = "battleanimprefab"; //バトルアニメーション
    public const string BATTLESPINEANIM = "spine_object"; //バトルアニメーション
    public const string WEATHER = "weatherprefab"; //天候
    public const string SKILLICONPREFAB = "skilliconprefab"; //スキルアイコン

    //特殊ブロー用３Ｄオブジェクト
    public const string SPECIALBLOW = "special_effect_type"; //特殊ブローエフェクト
    /// <summary>
    /// The six names follow "special_&lt;land|ocean|sky&gt;_&lt;charge|effect&gt;", giving one
    /// charge and one effect bundle per domain.
    /// </summary>
    public const string SPECIAL_LAND_CHARGE = "special_land_charge"; //特殊ブロー陸チャージ
    public const string SPECIAL_LAND_EFFECT = "special_land_effect"; //特殊ブロー陸エフェクト
    public const string SPECIAL_OCEAN_CHARGE = "special_ocean_charge"; //特殊ブロー海チャージ
    public const string SPECIAL_OCEAN_EFFECT = "special_ocean_effect"; //特殊ブロー海エフェクト
    public const string SPECIAL_SKY_CHARGE = "special_sky_charge"; //特殊ブロー空チャージ
    public const string SPECIAL_SKY_EFFECT = "special_sky_effect"; //特殊ブロー空エフェクト
    /// <summary>
    /// BULLET maps to "locusbullets" rather than a value built from its identifier. BULLET_OBJ uses
    /// the "atk_" prefix seen in the battle effect names above.
    /// </summary>
    public const string BULLET = "locusbullets"; //弾丸データ
    public const string BULLET_OBJ = "atk_bullet_obj"; //弾丸データ

    //バトルマップで動かすもの
    public const string BG_SKY = "bg_sky";
    public const string HOISTED_TABLE = "hoistedtable";
    /// <summary>
    /// BG_TERRAIN maps to "fieldmodel", while its neighbours in this group are their identifiers in
    /// lower case.
    /// </summary>
    public const string BG_TERRAIN = "fieldmodel";
    public const string SPECIAL_P_BG = "special_p_bg";
    public const string SPECIAL_P_EFFECT = "special_p_effect";
    public const string SPECIAL_P_PUBLIC = "special_p_public";
    public const string TREATURE = "treature";

	/// <summary>
	/// Stands outside any commented group; its value is the identifier in lower case.
	/// </summary>
	public const string CHARA_DMG_CUT = "chara_dmg_cut";

    //バトルマップ
    public const string BATTLEMAPDATA = "mapdata";
}
