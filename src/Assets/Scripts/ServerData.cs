/*
 * Wraps server requests as Unity coroutines for ADV face and voice data, account inheriting codes,
 * friend search and connection, formations, retiring units and quest data. Each coroutine method
 * builds a request through FuncBase from a "type" parameter plus extra string parameters, then
 * yields that request enumerator so the running coroutine steps through it. It then reads the
 * response from incomingResult.Current as a JSONNode and yields a typed value as its last element.
 * ADV, formation and quest data can be fetched ahead by preload coroutines run on s_Instance; each
 * stores its pending request in a static field and raises a static active flag while it runs. The
 * matching Get method waits while that flag is set, then takes the stored request and clears it,
 * sending a fresh request only when nothing was stored.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using SimpleJSON;
using Battle;
using Battle.Script;
using Battle.Script.Units;
using Battle.Script.Effects;

public partial class ServerData : MonoBehaviour
{
    /// <summary>
    /// ADVの表情とボイスの対応（GetAdvData の応答）
    /// </summary>
    public struct FaceVoiceData
    {
        /// <summary>
        /// Parsed from each face_voice_data entry in the order the server sends them; the id is
        /// read with AsUShort and the two numeric fields with AsByte.
        /// </summary>
        public ushort face_voice_id;
        public string stand_name;       // 立ち絵の名前
        public byte face_no;            // 表情番号
        public string voice_file_name;  // ボイスファイル名
        public byte voice_type;
    }

    /// <summary>
    /// Raises preloadGetAdvDataActive before the request starts, so a GetAdvData call made
    /// meanwhile waits instead of sending a duplicate request.
    /// </summary>
    private IEnumerator PreloadGetAdvData()
    {
        preloadGetAdvDataActive = true;

        // The assignment runs before the yield, so preloadedAdvResult holds the request enumerator
        // as soon as it is created; once the nested request finishes, its Current holds the
        // response that GetAdvData reads.
        yield return preloadedAdvResult = FuncBase(new FuncBaseParams("type", "GetAdvData"));

        preloadGetAdvDataActive = false;
    }

    /// <summary>
    /// Yields a FaceVoiceData array as its last element, or null when the response is empty or has
    /// no face_voice_data entries; a null response ends the coroutine without yielding any array.
    /// </summary>
    public static IEnumerator GetAdvData()
    {
        FaceVoiceData[] faceVoice = null;

        // Polls once per frame; taking preloadedAdvResult before the preload ends would read a
        // Current that is not yet filled.
        while (preloadGetAdvDataActive)
        {
            yield return null;
        }

        // Copying and then clearing the static field means a preloaded response is used by one
        // call only; the next call sends its own request.
        var incomingResult = preloadedAdvResult;
        preloadedAdvResult = null;

        if (incomingResult == null)
        {
            // Used when no preload ran or its result was already taken; yielding it here runs the
            // request to completion before Current is read below.
            incomingResult = FuncBase(new FuncBaseParams("type", "GetAdvData"));

            yield return incomingResult;
        }


        var result = incomingResult.Current;
        if (result == null)
        {
            yield break;
        }

        JSONNode node = result as JSONNode;
        // An empty node skips parsing, so faceVoice stays null.
        if (node != null && node.Count > 0)
        {
            faceVoice = null;

            if (node["face_voice_data"].Count > 0)
            {
                // The array length follows the entry count, e.g. three entries from the server
                // give a three-element array filled by index 0 to 2.
                faceVoice = new FaceVoiceData[node["face_voice_data"].Count];
                for (int i = 0; i < faceVoice.Length; i++)
                { 
                    faceVoice[i] = new FaceVoiceData();
                    faceVoice[i].face_voice_id	= node["face_voice_data"][i]["face_voice_id"].AsUShort;
                    faceVoice[i].stand_name		= (string)node["face_voice_data"][i]["stand_name"];
                    faceVoice[i].face_no		= node["face_voice_data"][i]["face_no"].AsByte;
                    faceVoice[i].voice_file_name= (string)node["face_voice_data"][i]["voice_file_name"];
                    faceVoice[i].voice_type		= node["face_voice_data"][i]["voice_type"].AsByte;
                }
            }
        }

        yield return faceVoice;
    }

    /// <summary>
    /// Yields the inheriting_code value as a ulong, 0 when the response node is empty, and no value
    /// at all when the response is null.
    /// </summary>
    public static IEnumerator GetInheritingCode()
    {
        IEnumerator incomingResult = null;

        incomingResult = FuncBase(new FuncBaseParams("type", "GetInheritingCode"));
        yield return incomingResult;

        JSONNode node = incomingResult.Current as JSONNode;
        if (node == null)
        {
            yield break;
        }

        ulong res = 0;
        if (node.Count > 0)
        {
            res = node["inheriting_code"].AsULong;
        }

        yield return res;
    }

    /// <summary>
    /// The code is sent as its decimal string; only whether a response came back is checked, and
    /// its content is not read.
    /// </summary>
    public static IEnumerator SendInheritingCode(ulong code)
    {
        IEnumerator incomingResult = null;

        incomingResult = FuncBase(new FuncBaseParams("type", "SendInheritingCode"),
            new FuncBaseParams("inheritingCode", code.ToString())
            );
        
        yield return incomingResult;
        
        if (incomingResult.Current == null)
        {
            yield break;
        }

        yield return null;
    }

    /// <summary>
    /// Sends the player's id, the entered code and the fixed os value 2 as strings, and yields
    /// whether the server reported success.
    /// </summary>
    public static IEnumerator SendInheritingCodeCheck(string code)
    {
        int os = 2;

        IEnumerator incomingResult = null;
        
        incomingResult = FuncBase(
            new FuncBaseParams("type", "SendInheritingCodeCheck"),
            new FuncBaseParams("userId", GlobalData.playerId.ToString()),
            new FuncBaseParams("inheritingCode", code),
            new FuncBaseParams("os", os.ToString())
        );
        
        yield return incomingResult;
        
        JSONNode node = incomingResult.Current as JSONNode;
        if (node == null)
        {
            yield break;
        }
        
        bool res = false;
        if (node.Count > 0)
        {
            res = node["success"].AsBool;
            
            // AccountSeed is updated only on success; a failed check leaves the previous seed and
            // yields false.
            if (res)
            {
                ServerData.ServerCall.AccountSeed = node["account_seed"].AsInt;
            }
        }
        
        yield return res;
    }

    /// <summary>
    /// The connection type is cast to its byte value and sent as a decimal string. The yielded
    /// FriendData is filled only for the three non-error statuses and stays default for every other
    /// status.
    /// </summary>
    public static IEnumerator SendPlayerConnection(ulong userId, GlobalData.FRIEND_CONNECTION_TYPE connection)
    {
        GlobalData.FriendData res = new GlobalData.FriendData();

        IEnumerator incomingResult = null;

        incomingResult = FuncBase(new FuncBaseParams("type", "SendPlayerConnection"),
            new FuncBaseParams("friendId", userId.ToString()),
            new FuncBaseParams("connection", ((byte)connection).ToString())
            );
        yield return incomingResult;

        JSONNode node = incomingResult.Current as JSONNode;
        if (node == null)
        {
            yield break;
        }

		if (node.Count > 0)
		{
			// The status byte picks the outcome: Available, PendingFriend and IsFriend copy the
			// player and unit fields, the two max-friend statuses show a message, and any other
			// value leaves res untouched.
			switch ((GlobalData.FriendConnectionStatus)node["send_friend_request_status"].AsByte)
			{
				case GlobalData.FriendConnectionStatus.Available:
				case GlobalData.FriendConnectionStatus.PendingFriend:
				case GlobalData.FriendConnectionStatus.IsFriend:
					res.user_name				= (string)node["player_name"];
					res.user_id					= node["player_id"].AsULong;
					res.exp						= node["exp"].AsUInt;
					res.login_log				= node["login_log"].AsUInt;
					res.a_word					= (string)node["a_word"];
					res.degree					= node["degree"].AsUInt;
					res.connection				= (GlobalData.FRIEND_CONNECTION_TYPE)node["connection"].AsByte;

					// Only the first element of the unit array is read; without one, res.unit is
					// not assigned.
					if (node["unit"].Count > 0)
					{
						var unitJson = node["unit"][0];
						res.unit					= new GlobalData.UnitData();
						res.unit.stand_img			= (string)unitJson["stand_img"];
						res.unit.terrain			= (Battle.Script.Units.TERRAIN)unitJson["terrain"].AsByte;
						res.unit.weapon				= (Battle.Script.Units.WEAPON_KIND)unitJson["weapon"].AsByte;
						res.unit.attack_kind		= (Battle.Script.Units.ATTACK)unitJson["attack_kind"].AsByte;
						res.unit.attack_effect		= (Battle.Script.Effects.ATTACK_EFFECT_TYPE)unitJson["attack_effect"].AsUShort;
						res.unit.range_type			= (Battle.Script.Units.RANGE_TYPE)unitJson["range_type"].AsByte;
						res.unit.otome_flg			= unitJson["otome_flg"].AsByte;
						res.unit.lock_flg			= unitJson["lock_flg"].AsByte;
						res.unit.pcard_id			= unitJson["pcard_id"].AsULong;
						res.unit.card_id			= unitJson["card_id"].AsUInt;
						res.unit.ori_card_id		= unitJson["ori_card_id"].AsUInt;
						res.unit.rare				= unitJson["rare"].AsByte;
						res.unit.company_id			= unitJson["company_id"].AsUShort;
						res.unit.name				= (string)unitJson["name"];
						res.unit.exp				= unitJson["exp"].AsULong;
						res.unit.limit_break_lv		= unitJson["limit_break_lv"].AsULong;
						res.unit.equip_pcostume_id	= unitJson["equip_pcostume_id"].AsULong;
						res.unit.base_hp			= unitJson["base_hp"].AsUShort; 
						res.unit.base_atk			= unitJson["base_atk"].AsUShort;
						res.unit.base_def			= unitJson["base_def"].AsUShort;
						res.unit.base_avoid			= unitJson["base_avoid"].AsUShort;
						res.unit.base_luck			= unitJson["base_luck"].AsUShort;
						res.unit.aks				= unitJson["aks"].AsUShort;
						res.unit.critical			= unitJson["critical"].AsUShort;
						res.unit.pitem_id0			= unitJson["pitem_id0"].AsULong;
						res.unit.pitem_id1			= unitJson["pitem_id1"].AsULong;
						res.unit.pitem_id2			= unitJson["pitem_id2"].AsULong;
						res.unit.pitem_id3			= unitJson["pitem_id3"].AsULong;
						res.unit.grow_id			= unitJson["grow_id"].AsULong;
						res.unit.evo_id				= unitJson["evo_id"].AsUShort;
						res.unit.skill_id0			= unitJson["skill_id0"].AsUShort;
						res.unit.skill_lv0			= unitJson["skill_lv0"].AsUShort;
						res.unit.skill_id1			= unitJson["skill_id1"].AsUShort;
						res.unit.skill_lv1			= unitJson["skill_lv1"].AsUShort;
						res.unit.skill_id_sp		= unitJson["skill_id_sp"].AsUShort;
						res.unit.skill_lv_sp		= unitJson["skill_lv_sp"].AsUShort;
						res.unit.passive_skill_id0	= unitJson["passive_skill_id0"].AsUShort;
						res.unit.passive_skill_id1	= unitJson["passive_skill_id1"].AsUShort;
					}

					break;
				case GlobalData.FriendConnectionStatus.UserHasMaxFriends:
					// The message coroutine is started on s_Instance and not awaited, so this
					// method yields res right away while the dialog stays open; with no instance,
					// no message is shown.
					if (s_Instance != null)
					{
						s_Instance.StartCoroutine(s_Instance.ShowFriendMessage("最大戦友数に達しているため、戦友の申請を送信できません。"));
					}
					break;
				case GlobalData.FriendConnectionStatus.FriendHasMaxFriends:
					if (s_Instance != null)
					{
						s_Instance.StartCoroutine(s_Instance.ShowFriendMessage("相手のユーザーが最大戦友数に達しているため、戦友の申請を送信できません。"));
					}
					break;
			}
		}

		yield return res;
    }

	/// <summary>
	/// Opens a confirmation dialog with the given text, then checks IsCancel and IsComplete once
	/// per frame, and closes the dialog as soon as either is set.
	/// </summary>
	private IEnumerator ShowFriendMessage(string message)
	{
		// モーダルを開く
		ConfirmationDlg.OpenConfirmationCheckDlg( message );

		// 確認ダイアログ表示終了待機
		while (!ConfirmationDlg.IsCancel && !ConfirmationDlg.IsComplete)
		{
			yield return null;
		}

		// モーダルを閉じる
		ConfirmationDlg.CloseConfirmationCheckDlg();

		yield break;
	}

	/// <summary>
	/// Sends the player's id and the searched friend id, and fills FriendData from the response
	/// without checking any status field; an empty node yields a default FriendData.
	/// </summary>
	public static IEnumerator SearchPlayer(ulong friend)
    {
        GlobalData.FriendData res = new GlobalData.FriendData();

        IEnumerator incomingResult = null;

        incomingResult = FuncBase(new FuncBaseParams("type", "SearchPlayer"),
            new FuncBaseParams("userId", GlobalData.playerId.ToString()),
            new FuncBaseParams("friendId", friend.ToString())
            );
        yield return incomingResult;

        JSONNode node = incomingResult.Current as JSONNode;
        if (node == null)
        {
            yield break;
        }

        if (node.Count > 0)
        {
            res.user_name   = (string)node["player_name"];
            res.user_id     = node["player_id"].AsULong;
            res.exp         = node["exp"].AsUInt;
            res.login_log   = node["login_log"].AsUInt;

            // As in SendPlayerConnection, only unit element 0 is copied, and res.unit is left
            // unassigned when the array is empty.
            if (node["unit"].Count > 0)
            {
                res.unit                    = new GlobalData.UnitData();
                res.unit.stand_img          = (string)node["unit"][0]["stand_img"];
                res.unit.terrain            = (Battle.Script.Units.TERRAIN)node["unit"][0]["terrain"].AsByte;
                res.unit.weapon             = (Battle.Script.Units.WEAPON_KIND)node["unit"][0]["weapon"].AsByte;
                res.unit.attack_kind        = (Battle.Script.Units.ATTACK)node["unit"][0]["attack_kind"].AsByte;
                res.unit.attack_effect      = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)node["unit"][0]["attack_effect"].AsUShort;
                res.unit.range_type         = (Battle.Script.Units.RANGE_TYPE)node["unit"][0]["range_type"].AsByte;
                res.unit.otome_flg          = node["unit"][0]["otome_flg"].AsByte;
                res.unit.lock_flg           = node["unit"][0]["lock_flg"].AsByte;
                res.unit.pcard_id           = node["unit"][0]["pcard_id"].AsULong;
                res.unit.card_id            = node["unit"][0]["card_id"].AsUInt;
                res.unit.ori_card_id        = node["unit"][0]["ori_card_id"].AsUInt;
                res.unit.rare               = node["unit"][0]["rare"].AsByte;
                res.unit.company_id         = node["unit"][0]["company_id"].AsUShort;
                res.unit.name               = (string)node["unit"][0]["name"];
                res.unit.exp                = node["unit"][0]["exp"].AsULong;
                res.unit.limit_break_lv     = node["unit"][0]["limit_break_lv"].AsULong;
                res.unit.equip_pcostume_id  = node["unit"][0]["equip_pcostume_id"].AsULong;
                res.unit.base_hp            = node["unit"][0]["base_hp"].AsUShort; 
                res.unit.base_atk           = node["unit"][0]["base_atk"].AsUShort;
                res.unit.base_def           = node["unit"][0]["base_def"].AsUShort;
                res.unit.base_avoid         = node["unit"][0]["base_avoid"].AsUShort;
                res.unit.base_luck          = node["unit"][0]["base_luck"].AsUShort;
                res.unit.aks                = node["unit"][0]["aks"].AsUShort;
                res.unit.critical           = node["unit"][0]["critical"].AsUShort;
                res.unit.pitem_id0          = node["unit"][0]["pitem_id0"].AsULong;
                res.unit.pitem_id1          = node["unit"][0]["pitem_id1"].AsULong;
                res.unit.pitem_id2          = node["unit"][0]["pitem_id2"].AsULong;
                res.unit.pitem_id3          = node["unit"][0]["pitem_id3"].AsULong;
                res.unit.grow_id            = node["unit"][0]["grow_id"].AsULong;
                res.unit.evo_id             = node["unit"][0]["evo_id"].AsUShort;
                res.unit.skill_id0          = node["unit"][0]["skill_id0"].AsUShort;
                res.unit.skill_lv0          = node["unit"][0]["skill_lv0"].AsUShort;
                res.unit.skill_id1          = node["unit"][0]["skill_id1"].AsUShort;
                res.unit.skill_lv1          = node["unit"][0]["skill_lv1"].AsUShort;
                res.unit.skill_id_sp        = node["unit"][0]["skill_id_sp"].AsUShort;
                res.unit.skill_lv_sp        = node["unit"][0]["skill_lv_sp"].AsUShort;
                res.unit.passive_skill_id0  = node["unit"][0]["passive_skill_id0"].AsUShort;
                res.unit.passive_skill_id1  = node["unit"][0]["passive_skill_id1"].AsUShort;
            }

            // connection, a_word and degree are read after the unit block, so they are set even
            // when no unit was returned.
            res.connection      = (GlobalData.FRIEND_CONNECTION_TYPE)node["connection"].AsByte;
            res.a_word          = (string)node["a_word"];
            res.degree          = node["degree"].AsULong;
        }

        yield return res;
    }

    /// <summary>
    /// Does nothing without an instance or while a formation preload is running. Unlike
    /// PreloadQuestData it does not check for an already stored result, so a later call replaces it
    /// with a new request.
    /// </summary>
    public static void PreloadFormationData()
    {
        if(s_Instance == null || preloadGetFormationDataActive)
        {
            return;
        }

        s_Instance.StartCoroutine(s_Instance.PreloadGetFormationData());
    }

    private IEnumerator PreloadGetFormationData()
    {
        preloadGetFormationDataActive = true;

        yield return preloadedFormationResult = FuncBase(new FuncBaseParams("type", "GetFormationData"));

        preloadGetFormationDataActive = false;
    }

    /// <summary>
    /// Waits for any formation preload, takes or sends the request and checks it, then yields null
    /// as its last element; a null response ends the coroutine without that final yield.
    /// </summary>
    public static IEnumerator GetFormationData()
    {
        while (preloadGetFormationDataActive)
        {
            yield return null;
        }

        var incomingResult = preloadedFormationResult;
        preloadedFormationResult = null;

        if (incomingResult == null)
        {
            incomingResult = FuncBase(new FuncBaseParams("type", "GetFormationData"));

            yield return incomingResult;
        }
        

        var result = incomingResult.Current;
        if (result == null)
        {
            yield break;
        }

        JSONNode node = result as JSONNode;

        yield return null;
    }

    /// <summary>
    /// Sends the forward formation at the index GlobalData reports, with its card ids joined by
    /// commas; for example, pcard_id {11, 12, 13} becomes "11,12,13".
    /// </summary>
    public static IEnumerator SendFormationData()
    {
        GlobalData.UserFormationData formationData = GlobalData.GetUserFormationForwardData();
        int index = GlobalData.GetUserFormationForward();
        String id_array = RodCoreExtensions.ToCSV(formationData.pcard_id, ",");

        IEnumerator incomingResult = null;

        incomingResult = FuncBase(new FuncBaseParams("type", "SendFormationData"),
            new FuncBaseParams("formation_index", index.ToString()),
            new FuncBaseParams("formation_name", formationData.name),
            new FuncBaseParams("formation_id", id_array),
            new FuncBaseParams("formation_type_id", formationData.id.ToString())
            );
        yield return incomingResult;

        if (incomingResult.Current == null)
        {
            yield break;
        }

        yield return null;
    }

    public static IEnumerator SendExercisesFormationData()
    {
        var formationData = GlobalData.GetUserFormationExercisesData();
        // The exercises formation uses the same SendFormationData request type, always with
        // formation index 6.
        const int index = 6;
        String id_array = RodCoreExtensions.ToCSV(formationData.pcard_id, ",");

        IEnumerator incomingResult = null;

        incomingResult = FuncBase(new FuncBaseParams("type", "SendFormationData"),
            new FuncBaseParams("formation_index", index.ToString()),
            new FuncBaseParams("formation_name", formationData.name),
            new FuncBaseParams("formation_id", id_array),
            new FuncBaseParams("formation_type_id", formationData.id.ToString())
        );

        yield return incomingResult;

        if (incomingResult.Current == null)
        {
            yield break;
        }

        JSONNode node = incomingResult.Current as JSONNode;
        // Available is the result whenever the response node is empty; otherwise the server_status
        // byte is cast to ExercisesData.ServerStatuses.
        var retVal = ExercisesData.ServerStatuses.Available;

        if (node != null)
        {
            if (node.Count > 0)
            {
                retVal = (ExercisesData.ServerStatuses)node["server_status"].AsByte;
            }
        }

        yield return retVal;
    }

    /// <summary>
    /// Sends the core count, the retired card ids as a comma-separated list and the fixed item_id
    /// 6, then yields the item described under the response's success object.
    /// </summary>
    public static IEnumerator SendRetire(ulong core_num, ulong[] retire_id)
    {
        String retire_id_array = RodCoreExtensions.ToCSV(retire_id, ",");

        IEnumerator incomingResult = null;

        incomingResult = FuncBase(new FuncBaseParams("type", "SendRetire"),
            new FuncBaseParams("core_num", core_num.ToString()),
            new FuncBaseParams("retire_id", retire_id_array),
            new FuncBaseParams("item_id", 6.ToString())
            );
        yield return incomingResult;

        if (incomingResult.Current == null)
        {
            yield break;
        }

        JSONNode node = incomingResult.Current as JSONNode;
        // Returned with default fields when the node is empty; a null response ends the coroutine
        // before any ItemData is yielded.
        GlobalData.ItemData res = new GlobalData.ItemData();

        if (node != null)
        {
            if (node.Count > 0)
            {
                res.item_id     = node["success"]["item_id"].AsUShort;
                res.item_type   = (GlobalData.ITEM_TYPE)node["success"]["item_type"].AsByte;
                res.name        = (string)node["success"]["item_name"];
                res.data        = (string)node["success"]["item_detail"];
                res.num         = node["success"]["item_num"].AsUInt;
                res.value       = node["success"]["item_value"].AsUInt;
                res.rare        = node["success"]["rare"].AsByte;
            }
        }

        yield return res;
    }

    /// <summary>
    /// Returns early while a quest request is already stored, so repeated calls do not send another
    /// request until that one is taken.
    /// </summary>
    public static void PreloadQuestData()
    {
        if (preloadedQuestResult != null)
        {
            return;
        }

        if(s_Instance == null || preloadGetQuestDataActive)
        {
            return;
        }

        s_Instance.StartCoroutine(s_Instance.PreloadGetQuestData());
    }

    /// <summary>
    /// Records the real time at which the quest preload started in questDataLoadTimer and raises
    /// preloadGetQuestDataActive for the length of the request.
    /// </summary>
    private IEnumerator PreloadGetQuestData()
    {
        questDataLoadTimer = Time.realtimeSinceStartup;
        preloadGetQuestDataActive = true;

        // When s_cachedQuestMapData already exists, the request adds ignoreMapData set to "true";
        // otherwise only the type parameter is sent.
        if (s_cachedQuestMapData == null)
        {
            yield return preloadedQuestResult = FuncBase(new FuncBaseParams("type", "GetQuestData"));
        }
        else
        {
            yield return preloadedQuestResult = FuncBase(new FuncBaseParams("type", "GetQuestData"), new FuncBaseParams("ignoreMapData", "true"));
        }

        preloadGetQuestDataActive = false;
    }
}
