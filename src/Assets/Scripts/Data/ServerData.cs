/*
 * Holds the client's server-side data types and the coroutines that talk to the game server.
 * ServerCall posts a WWWForm carrying a request type, the player id and a stored account seed,
 * retries until a reply arrives, and parses the reply as JSON. Server address, code and name come
 * from a streaming-assets file or, failing that, a build-info request, so UpdateSettingsCallAsync
 * must run before any ServerCall built without an explicit url, because the constructor copies
 * ServerUrl. The request coroutines at the end pass name/value pairs to FuncBase, wait on it, and
 * yield their parsed result as the last value. AssetBundles keeps a registry of bundle CRCs used
 * for cache checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Battle.Script.Effects;
using Battle.Script.Maps;
using Battle.Script.Units;
using static Maintenance;
using SimpleJSON;
using UnityEngine;

public partial class ServerData : MonoBehaviour
{
	/// <summary>
	/// Difficulty tier of a quest map; it forms part of MapKey and is stored on QuestMapData.
	/// </summary>
	public enum MAP_DIFFICULTY
	{
		NORMAL,
		HARD
	}

	/// <summary>
	/// Reply of HandleUnitSynthesis: the soul-steel item's id and count from the reply, plus the
	/// new unit, which stays null when the reply has no unit data.
	/// </summary>
	public struct UnitSynthesisResult
	{
		public ushort soulSteelItemId;

		public uint soulSteelItemNum;

		public GlobalData.UnitData synthesizedUnit;
	}

	/// <summary>
	/// Reply of HandleItemSynthesis; each pair is read from the first element of the matching reply
	/// array.
	/// </summary>
	public struct ItemSynthesisResult
	{
		public ushort soulSteelItemId;

		public uint soulSteelItemNum;

		public ushort synthesizedItemId;

		public uint synthesizedItemNum;
	}

	/// <summary>
	/// Identifies a map by stage, map number and difficulty, leaving out every other QuestMapData
	/// field.
	/// </summary>
	public struct MapKey
	{
		public uint stageId;

		public ushort mapNr;

		public MAP_DIFFICULTY difficulty;

		public MapKey(uint stageId, ushort mapNr, MAP_DIFFICULTY difficulty)
		{
			this.stageId = stageId;
			this.mapNr = mapNr;
			this.difficulty = difficulty;
		}

		/// <summary>
		/// Copies only the three key fields of the quest map.
		/// </summary>
		public MapKey(QuestMapData data)
		{
			this.stageId = data.stage_id;
			this.mapNr = data.map_no;
			this.difficulty = data.difficulty;
		}

		public override string ToString()
		{
			return $"Stage id: {this.stageId}, Map nr: {this.mapNr}, Difficulty: {this.difficulty}";
		}
	}

	/// <summary>
	/// One quest map's settings as the client holds them; the enemy, wave and goal slots are
	/// fixed-size numbered fields rather than arrays.
	/// </summary>
	public struct QuestMapData
	{
		public ulong map_id;

		public ushort country_id;

		public uint stage_id;

		public ushort map_no;

		public string map_name;

		public MAP_DIFFICULTY difficulty;

		public BATTLEFIELD battle_type;

		public uint necessity_oil;

		public uint clear_count;

		public uint LastMap;

		public string scenario;

		public string scenario2;

		public byte scenario_timing;

		public byte ex_clear0;

		public byte ex_clear1;

		public byte ex_clear2;

		public ulong mapScore;

		public uint exp;

		public uint iron;

		public uint gold;

		public WEAPON_KIND enemy0;

		public WEAPON_KIND enemy1;

		public WEAPON_KIND enemy2;

		public uint enemy_id0;

		public uint enemy_id1;

		public uint enemy_id2;

		public uint enemy_id3;

		public uint enemy_id4;

		public uint enemy_id5;

		public uint enemy_exp0;

		public uint enemy_exp1;

		public uint enemy_exp2;

		public uint enemy_exp3;

		public uint enemy_exp4;

		public uint enemy_exp5;

		public byte enemy_rare0;

		public byte enemy_rare1;

		public byte enemy_rare2;

		public byte enemy_rare3;

		public byte enemy_rare4;

		public byte enemy_rare5;

		public BATTLEFIELD wave_bg0;

		public BATTLEFIELD wave_bg1;

		public BATTLEFIELD wave_bg2;

		public GlobalData.GOAL_KIND goal0;

		public GlobalData.GOAL_KIND goal1;

		public GlobalData.GOAL_KIND goal2;

		public ushort[] item_id;

		public uint[] item_num;

		public ushort[] item_rare;

		public ushort photo_id;

		public byte photo_no;

		public uint drop_gold;

		public byte drop_gold_per;

		public ushort complete_item_id;

		public ushort complete_item_num;

		public ushort complete_item_id2;

		public ushort complete_item_num2;

		public ulong boss_exp;

		/// <summary>
		/// Ranges of country_id that mark daily maps (4 to 11) and event maps (12 and up); the
		/// properties below compare against the same literal values.
		/// </summary>
		public const ushort DAILY_MAP_LOW = 4;

		public const ushort DAILY_MAP_HIGH = 11;

		public const ushort EVENT_MAP_LOW = 12;

		public const ushort EVENT_MAP_HIGH = 65535;

		public MapKey ToMapKey()
		{
			return new MapKey(this);
		}

		public bool isDailyMap
		{
			get
			{
				// Inclusive at both ends: country_id 4 and 11 are daily maps, 3 and 12 are not.
				return this.country_id >= 4 && this.country_id <= 11;
			}
		}

		public bool isEventMap
		{
			get
			{
				// No upper check is needed because country_id is a ushort, so it can never exceed
				// EVENT_MAP_HIGH.
				return this.country_id >= 12;
			}
		}
	}

	/// <summary>
	/// One form field name and value handed to FuncBase by the request coroutines below.
	/// </summary>
	private class FuncBaseParams
	{
		public string fieldName;
		public string value;

		public FuncBaseParams(string fieldName, string value)
		{
			this.fieldName = fieldName;
			this.value = value;
		}
	}

	public struct StaminaResult
	{
		public bool ServerResult;
		public ushort Stamina;
		public float CooldownTime;

		/// <summary>
		/// Builds the result from a server reply; missing keys fall back to SimpleJSON's defaults
		/// of false and zero.
		/// </summary>
		public StaminaResult(JSONNode node)
		{
			this.ServerResult = node["stamina_result"].AsBool;
			this.Stamina = node["stamina"].AsUShort;
			// Turns the relative cooldown into an absolute time on the realtimeSinceStartup clock:
			// at 100.0 seconds since start with a 30-second cooldown, CooldownTime becomes 130.0.
			this.CooldownTime = Time.realtimeSinceStartup + node["stamina_cooldown_time"].AsFloat;
		}
	}

	public class QuestResult
	{
		public byte result;

		public QuestServerReply server_reply;

		public ulong friend_user_id;

		public uint friend_exp;

		public string friend_user_name;

		public uint friend_card_id;

		public byte friend_card_rare;

		public GlobalData.FRIEND_CONNECTION_TYPE connection;
	}

	/// <summary>
	/// Rijndael helpers with 256-bit key and block in CBC mode; the key and IV strings are UTF-8
	/// encoded, so each must encode to exactly 32 bytes.
	/// </summary>
	private class _AES
	{
		public _AES()
		{
		}

		public void Action()
		{
			string prm_key = "AES_KEY_PLACEHOLDER_0123456789AB";
			string prm_iv = "AES_IV_PLACEHOLDER_0123456789ABC";
			string text = "暗号化するテキスト!!!";
			string text2 = ServerData._AES.EncryptRJ256(prm_key, prm_iv, text);
			string text3 = ServerData._AES.DecryptRJ256(prm_key, prm_iv, text2);
			string text4 = string.Empty;
			text4 = text4 + "元のテキスト=" + text;
			text4 += "\n";
			text4 = text4 + "暗号化=" + text2;
			text4 += "\n";
			text4 = text4 + "復号化=" + text3;
			text4 += "\n";
		}

		/// <summary>
		/// Encrypts the UTF-8 bytes of the text, zero-padding them to the 32-byte block, and
		/// returns the ciphertext as Base64.
		/// </summary>
		public static string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
		{
			string s = prm_text_to_encrypt;
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Padding = PaddingMode.Zeros;
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.KeySize = 256;
			rijndaelManaged.BlockSize = 256;
			byte[] array2;
			byte[] array = new byte[0];
			byte[] array3 = new byte[0];
			array = Encoding.UTF8.GetBytes(prm_key);
			array3 = Encoding.UTF8.GetBytes(prm_iv);
			ICryptoTransform transform = rijndaelManaged.CreateEncryptor(array, array3);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			array2 = Encoding.UTF8.GetBytes(s);
			cryptoStream.Write(array2, 0, array2.Length);
			cryptoStream.FlushFinalBlock();
			array2 = memoryStream.ToArray();
			return Convert.ToBase64String(array2);
		}

		/// <summary>
		/// Reverses EncryptRJ256: Base64-decodes, decrypts into a buffer as long as the ciphertext,
		/// and decodes that buffer as UTF-8.
		/// </summary>
		public static string DecryptRJ256(string prm_key, string prm_iv, string prm_text_to_decrypt)
		{
			string s = prm_text_to_decrypt;
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Padding = PaddingMode.Zeros;
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.KeySize = 256;
			rijndaelManaged.BlockSize = 256;
			byte[] array = new byte[0];
			byte[] array2 = new byte[0];
			array = Encoding.UTF8.GetBytes(prm_key);
			array2 = Encoding.UTF8.GetBytes(prm_iv);
			ICryptoTransform transform = rijndaelManaged.CreateDecryptor(array, array2);
			byte[] array3 = Convert.FromBase64String(s);
			byte[] array4 = new byte[array3.Length];
			MemoryStream stream = new MemoryStream(array3);
			CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
			cryptoStream.Read(array4, 0, array4.Length);
			return Encoding.UTF8.GetString(array4);
		}
	}

	/// <summary>
	/// One POST request to the game server; a fresh instance is needed per request because RunAsync
	/// releases the form when it finishes.
	/// </summary>
	public class ServerCall : IDisposable
	{
		/// <summary>
		/// Last player id turned into a string, kept so the string is rebuilt only when
		/// GlobalData.playerId changes; before the first call the cached string is "0".
		/// </summary>
		private static ulong _cachedPlayerId;

		private static string _cachedPlayerString = _cachedPlayerId.ToString();

		private const string ACCOUNT_SEED_KEY = "account_seed";

		/// <summary>
		/// int.MinValue marks the seed as not yet read from PlayerPrefs.
		/// </summary>
		private static int _accountSeed = int.MinValue;

		private readonly string wwwUrl;

		private WWWForm wwwForm;

		public static string ServerUrl
		{
			get;
			private set;
		}

		public static string ServerCode
		{
			get;
			private set;
		}

		public static string ServerName
		{
			get;
			private set;
		}

		public static bool IsBuildActive
		{
			get;
			private set;
		}

		public static bool IsGameRetired
		{
			get;
			private set;
		}

		public static DateTime GameRetireDate
		{
			get;
			private set;
		}

		public string FuncName
		{
			get;
			private set;
		}

		public bool IsComplete
		{
			get;
			private set;
		}

		public string Error
		{
			get;
			private set;
		}

		public string Text
		{
			get;
			private set;
		}

		public JSONNode Node
		{
			get;
			private set;
		}

		public int RetryCountLimit
		{
			get;
			set;
		}

		public float RetryInterval
		{
			get;
			set;
		}

		/// <summary>
		/// True when no server name has been loaded, either because settings have not run yet or
		/// because the settings source gave no name.
		/// </summary>
		public static bool IsLiveServer
		{
			get
			{
				return string.IsNullOrEmpty(ServerName);
			}
		}

		/// <summary>
		/// Loads the seed from PlayerPrefs the first time it is read; if the key is missing the
		/// value stays int.MinValue, so the next read tries PlayerPrefs again and AccountSeedText
		/// becomes "-2147483648".
		/// </summary>
		public static int AccountSeed
		{
			get
			{
				if (ServerData.ServerCall._accountSeed == -2147483648)
				{
					if (PlayerPrefs.HasKey("account_seed"))
					{
						ServerData.ServerCall._accountSeed = PlayerPrefs.GetInt("account_seed");
					}
					ServerData.ServerCall.AccountSeedText = ServerData.ServerCall._accountSeed.ToString();
				}
				return ServerData.ServerCall._accountSeed;
			}
			// Writes to PlayerPrefs and saves only when the value changes; AccountSeedText is
			// refreshed only on the lazy-load path in the getter.
			set
			{
				if (ServerData.ServerCall._accountSeed == value)
				{
					return;
				}
				ServerData.ServerCall._accountSeed = value;
				PlayerPrefs.SetInt("account_seed", ServerData.ServerCall._accountSeed);
				PlayerPrefs.Save();
			}
		}

		public static string AccountSeedText
		{
			get;
			private set;
		}

		/// <summary>
		/// Every request carries three base fields: type set to the function name, userId and
		/// userSeed. Fields added through Add follow them. A null url falls back to the current
		/// ServerUrl.
		/// </summary>
		public ServerCall(string funcName, string url = null)
		{
			this.FuncName = (funcName ?? string.Empty);
			this.wwwUrl = (url ?? ServerData.ServerCall.ServerUrl);
			this.wwwForm = new WWWForm();
			this.wwwForm.AddField("type", funcName);
			if (ServerData.ServerCall._cachedPlayerId != GlobalData.playerId)
			{
				ulong cachedPlayerId = ServerData.ServerCall._cachedPlayerId = GlobalData.playerId;
				ServerData.ServerCall._cachedPlayerString = cachedPlayerId.ToString();
			}
			this.wwwForm.AddField("userId", ServerData.ServerCall._cachedPlayerString);
			this.wwwForm.AddField("userSeed", ServerData.ServerCall.AccountSeed.ToString());
			this.RetryCountLimit = 3;
			this.RetryInterval = 10f;
		}

		/// <summary>
		/// Returns the same call so fields can be chained.
		/// </summary>
		public ServerData.ServerCall Add(string fieldName, string value)
		{
			this.wwwForm.AddField(fieldName, value);
			return this;
		}

		/// <summary>
		/// Repeats the request until one comes back without an error, so it never gives up.
		/// RetryCountLimit only decides when the shared error-dialog flag is raised. On success it
		/// clears that flag and Error, parses Text into Node and yields Node as the final value.
		/// </summary>
		public IEnumerator RunAsync()
		{
			int ConnectionCount = 0;
			bool successful = false;
			while (!successful)
			{
				using (WWW www = new WWW(this.wwwUrl, this.wwwForm))
				{
					yield return www;
					if (www.error == null)
					{
						this.Text = www.text;
						successful = true;
					}
					else
					{
						this.Error = www.error;
						// With a limit of 3, the third failure in a row raises the flag. Once the
						// flag has been cleared elsewhere, the next failure resets the count to 0
						// before incrementing it, so three more failures are needed before the
						// flag is raised again.
						if (ConnectionCount >= this.RetryCountLimit && !ConnectionErrorDialogMng.ErrorDialogOpenFlag)
						{
							ConnectionCount = 0;
						}
						if (++ConnectionCount >= this.RetryCountLimit && !ConnectionErrorDialogMng.ErrorDialogOpenFlag)
						{
							ConnectionErrorDialogMng.ErrorDialogOpenFlag = true;
						}
						// Each failed attempt waits RetryInterval seconds (10 by default) before
						// the form is posted again.
						yield return new WaitForSeconds(this.RetryInterval);
					}
				}
			}
			if (ConnectionErrorDialogMng.ErrorDialogOpenFlag)
			{
				ConnectionErrorDialogMng.ErrorDialogOpenFlag = false;
			}
			this.Error = null;
			this.Node = JSON.Parse(this.Text);
			this.IsComplete = true;
			// Drops the form once the reply is parsed, so this instance cannot send the same
			// request again.
			this.wwwForm = null;
			yield return this.Node;
			yield break;
		}

		/// <summary>
		/// Fills ServerUrl, ServerCode and ServerName. If detour.txt in streaming assets yields
		/// three non-empty lines, they are used and the build counts as active. Otherwise the
		/// values come from a build-info request, which also decides whether the build is retired
		/// or inactive.
		/// </summary>
		public static IEnumerator UpdateSettingsCallAsync()
		{
			string text = string.Empty;
			using (WWW reader = new WWW(Path.Combine(Application.streamingAssetsPath, "detour.txt")))
			{
				while (!reader.isDone)
				{
					yield return null;
				}
				text = reader.text;
			}
			if (!string.IsNullOrEmpty(text))
			{
				string[] array = text.Replace("\r", string.Empty).Split(new char[]
				{
					'\n'
				});
				if (array.Length >= 3)
				{
					ServerData.ServerCall.ServerUrl = array[0];
					ServerData.ServerCall.ServerCode = array[1];
					ServerData.ServerCall.ServerName = array[2];
				}
				// All three values must be non-empty; if any is missing, the values set above stay
				// but are overwritten by the build-info reply below.
				if (!string.IsNullOrEmpty(ServerData.ServerCall.ServerUrl) && !string.IsNullOrEmpty(ServerData.ServerCall.ServerCode) && !string.IsNullOrEmpty(ServerData.ServerCall.ServerName))
				{
					ServerData.ServerCall.IsBuildActive = true;
					yield break;
				}
			}
			// Passes an explicit url, so this request does not depend on ServerUrl, which is not
			// yet known at this point; the constructor still adds the type, userId and userSeed
			// fields.
			ServerData.ServerCall sc = new ServerData.ServerCall("none", "https://build-info.example:14080/build/info/info.php");
			sc.Add("id", "YOUR_BUILD_ID");
			sc.Add("unique", "YOUR_BUILD_UNIQUE_KEY");
			yield return sc.RunAsync();
			// An empty reply leaves every setting unchanged and IsBuildActive false.
			if (!string.IsNullOrEmpty(sc.Text))
			{
				JSONNode node = sc.Node;
				DateTime gameRetireDate;
				if (DateTime.TryParse(node["retires"], out gameRetireDate))
				{
					ServerData.ServerCall.GameRetireDate = gameRetireDate;
					// Compares calendar days only: a build whose retire date is today is still not
					// retired, and it becomes retired from the next day.
					ServerData.ServerCall.IsGameRetired = (DateTime.Now.Date > gameRetireDate.Date);
				}
				// The build is active only when the reply's inactive field is absent or empty and
				// the build is not retired.
				ServerData.ServerCall.IsBuildActive = (string.IsNullOrEmpty(node["inactive"]) && !ServerData.ServerCall.IsGameRetired);
				ServerData.ServerCall.ServerUrl = node["server"];
				ServerData.ServerCall.ServerCode = node["code"];
				ServerData.ServerCall.ServerName = node["name"];
			}
			yield break;
		}

		/// <summary>
		/// Yields null when the reply has no maintenance_data, otherwise a MaintenanceData built
		/// from that node.
		/// </summary>
		public static IEnumerator GetPlayerWarning()
		{
			ServerData.ServerCall sc = new ServerData.ServerCall("GetPlayerWarning", null);
			yield return sc.RunAsync();
			if (sc.Node["maintenance_data"] == null)
			{
				yield return null;
			}
			else
			{
				yield return new MaintenanceData(sc.Node["maintenance_data"]);
			}
			yield break;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Entry of a banner: its id, title and the scene it belongs to.
	/// </summary>
	public class BannerData
	{
		public uint id;

		public string title;

		public SceneManager.GAME_SCENE scene;
	}

	/// <summary>
	/// Registry of bundle versions keyed by GetHashKey of name and file number.
	/// </summary>
	public static class AssetBundles
	{
		public static readonly Dictionary<int, ServerData.AssetBundleVer> Assets = new Dictionary<int, ServerData.AssetBundleVer>();

		/// <summary>
		/// Each array element becomes an AssetBundleVer; an entry with the same name and file
		/// number overwrites the earlier one, so the last entry wins.
		/// </summary>
		public static void Fill(JSONNode crcNodes)
		{
			for (int i = 0; i < crcNodes.Count; i++)
			{
				ServerData.AssetBundleVer assetBundleVer = new ServerData.AssetBundleVer(crcNodes[i]);
				ServerData.AssetBundles.Assets[assetBundleVer.GetHashCode()] = assetBundleVer;
			}
		}

		/// <summary>
		/// When no entry matches, returns an empty instance whose IsValid is false rather than
		/// null.
		/// </summary>
		public static ServerData.AssetBundleVer GetAsset(string name, ushort fileNo)
		{
			ServerData.AssetBundleVer result;
			ServerData.AssetBundles.Assets.TryGetValue(ServerData.AssetBundleVer.GetHashKey(name, fileNo), out result);
			return result ?? new ServerData.AssetBundleVer();
		}
	}

	/// <summary>
	/// Name, file number and expected CRC of one asset bundle, plus flags for whether its CRC has
	/// been checked this session.
	/// </summary>
	public class AssetBundleVer
	{
		public readonly string name;

		public readonly ushort fileNo;

		public readonly uint crc;

		private readonly int _hashcode;

		public bool cachedCrcVerified
		{
			get;
			private set;
		}

		public bool isCrcVerified
		{
			get;
			private set;
		}

		public bool IsValid
		{
			get
			{
				return this.name.Length > 0;
			}
		}

		public AssetBundleVer()
		{
			this.name = string.Empty;
		}

		/// <summary>
		/// An empty node leaves name empty, fileNo and crc zero and the hash code zero, which is
		/// the same as the parameterless constructor.
		/// </summary>
		public AssetBundleVer(JSONNode node) : this()
		{
			if (node.Count <= 0)
			{
				return;
			}
			this.name = (node["name"] ?? string.Empty);
			this.fileNo = node["fileno"].AsUShort;
			this.crc = node["crc"].AsUInt;
			this._hashcode = ServerData.AssetBundleVer.GetHashKey(this.name, this.fileNo);
		}

		public string GetStreamingAssetPath()
		{
			return ServerData.GetStreamingAssetPath(this.name, this.fileNo);
		}

		/// <summary>
		/// Only the first call passes the CRC for checking; later calls on this instance skip the
		/// check. Both use cache version 1.
		/// </summary>
		public WWW GetDownload()
		{
			if (this.isCrcVerified)
			{
				return WWW.LoadFromCacheOrDownload(this.GetStreamingAssetPath(), 1);
			}
			this.isCrcVerified = true;
			return WWW.LoadFromCacheOrDownload(this.GetStreamingAssetPath(), 1, this.crc);
		}

		/// <summary>
		/// PlayerPrefs key for the cached CRC; it uses a different separator from GetHashKey, so
		/// the two keys never share a format.
		/// </summary>
		private string PrefKey
		{
			get
			{
				return this.name + "_#_" + this.fileNo;
			}
		}

		/// <summary>
		/// Returns whether the cache status is known and puts the status in isAlreadyCached. With
		/// no PlayerPrefs entry, both are false. With an entry, it returns true, and
		/// isAlreadyCached is true only if the stored text equals the current crc: a stored "12345"
		/// matches crc 12345, and any other value means the bundle changed.
		/// </summary>
		public bool TryAndGetCacheStatus(out bool isAlreadyCached)
		{
			bool flag;
			if (this.cachedCrcVerified)
			{
				isAlreadyCached = (flag = true);
				return flag;
			}
			string prefKey = this.PrefKey;
			if (PlayerPrefs.HasKey(prefKey))
			{
				string @string = PlayerPrefs.GetString(prefKey);
				isAlreadyCached = (flag = string.Equals(this.crc.ToString(), @string));
				this.cachedCrcVerified = flag;
				return true;
			}
			isAlreadyCached = (flag = false);
			return flag;
		}

		/// <summary>
		/// Records the current crc under PrefKey so later sessions see the bundle as cached; after
		/// the first call in a session it does nothing.
		/// </summary>
		public void SetAsCached()
		{
			if (this.cachedCrcVerified)
			{
				return;
			}
			PlayerPrefs.SetString(this.PrefKey, this.crc.ToString());
			PlayerPrefs.Save();
			this.cachedCrcVerified = true;
		}

		public override int GetHashCode()
		{
			return this._hashcode;
		}

		/// <summary>
		/// Lookup key shared by Fill and GetAsset; it depends on string.GetHashCode for the joined
		/// text.
		/// </summary>
		public static int GetHashKey(string name, ushort fileNo)
		{
			return (name + "_" + fileNo).GetHashCode();
		}

		public override string ToString()
		{
			return this.PrefKey;
		}
	}

	public static string PayDomain = string.Empty;

	private static ServerData s_Instance = null;

	public static bool ServerAccess = false;

	private static bool preloadGetHomeDataActive = false;

	private static bool preloadGetAdvDataActive = false;

	private static bool preloadGetFormationDataActive = false;

	private static bool preloadGetQuestDataActive = false;

	private static bool preloadGetRemodelDataActive = false;

	private static bool preloadGetGatchaDataActive = false;

	private static bool preloadGetBattleDataActive = false;

	private static bool preloadGetCollectionDataActive = false;

	private static bool preloadGetEventDataActive = false;

	private static bool preloadGetExercisesDataActive = false;

	private static bool preloadGetHelpDataActive = false;

	private static bool preloadGetShopDataActive = false;

	private static bool preloadGetSpecialExercisesDataActive = false;

	private static readonly NewsCache _newsCache = new NewsCache();

	/// <summary>
	/// Waits one frame, then asks for the degree list. The reply carries two parallel arrays,
	/// degree_id and degree_name, matched by index, and idx goes into all. An empty reply yields
	/// the default struct.
	/// </summary>
	public static IEnumerator GetAllDegreeId()
	{
		yield return null;
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "GetAllDegree")
		});
		// A null result from FuncBase ends the coroutine without yielding a result.
		if (ie.Current == null)
		{
			yield break;
		}
		JSONNode node = (JSONNode)ie.Current;
		GlobalData.DegreeGada data = default(GlobalData.DegreeGada);
		int[] id_arys = null;
		string[] name_arys = null;
		if (node != null && node.Count > 0)
		{
			if (node["degree_id"].Count > 0)
			{
				// Both arrays take their size from degree_id, so a shorter degree_name array
				// leaves the trailing names as SimpleJSON's value for a missing element.
				id_arys = new int[node["degree_id"].Count];
				name_arys = new string[node["degree_id"].Count];
				for (int i = 0; i < id_arys.Length; i++)
				{
					id_arys[i] = node["degree_id"][i].AsInt;
					name_arys[i] = node["degree_name"][i];
				}
				data.degreeIdx = id_arys;
				data.degreeName = name_arys;
			}
			data.all = node["idx"].AsInt;
		}
		yield return data;
		yield break;
	}

	/// <summary>
	/// Passes the raw reply node through as the result; nothing is yielded when FuncBase gives
	/// null.
	/// </summary>
	public static IEnumerator NewsAutoOpenCheck()
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "GetNewsAutoOpenFlag")
		});
		if (ie.Current == null)
		{
			yield break;
		}
		yield return ie.Current;
		yield break;
	}

	/// <summary>
	/// Sends the request and yields null whatever the reply is.
	/// </summary>
	public static IEnumerator SetAutoNewsStop()
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "SetAutoNewsStop")
		});
		yield return null;
		yield break;
	}

	/// <summary>
	/// Sends the user id and inheriting code as their own fields and passes the raw reply through.
	/// </summary>
	public static IEnumerator UserID_InheritingCodeCheck(string UserId, string InheritingCode)
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "UserID_InheritingCodeCheck"),
			new ServerData.FuncBaseParams("userId", UserId),
			new ServerData.FuncBaseParams("InheritingCode", InheritingCode)
		});
		if (ie.Current == null)
		{
			yield break;
		}
		yield return ie.Current;
		yield break;
	}

	/// <summary>
	/// Yields an array of presents only when the reply has members; if present_data is empty, the
	/// yielded array is null.
	/// </summary>
	public static IEnumerator GetPresentData()
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "GetHomePresentData")
		});
		if (ie.Current == null)
		{
			yield break;
		}
		JSONNode node = (JSONNode)ie.Current;
		GlobalData.PresentData[] data = null;
		if (node != null && node.Count > 0)
		{
			if (node["present_data"].Count > 0)
			{
				data = new GlobalData.PresentData[node["present_data"].Count];
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = new GlobalData.PresentData();
					data[i].present_id = node["present_data"][i]["present_id"].AsULong;
					data[i].received = node["present_data"][i]["received"].AsByte;
					data[i].type = (GlobalData.PRESENT_TYPE)node["present_data"][i]["type"].AsByte;
					data[i].name = node["present_data"][i]["name"];
					data[i].info = node["present_data"][i]["info"];
					data[i].id = node["present_data"][i]["id"].AsUInt;
					data[i].rare = node["present_data"][i]["rare"].AsByte;
					data[i].show_flg = node["present_data"][i]["show_flg"].AsByte;
					data[i].num = node["present_data"][i]["num"].AsULong;
					// The upd text must match yyyy-MM-dd HH:mm:ss exactly, or DateTime.ParseExact
					// throws a FormatException and the coroutine stops.
					data[i].upd = DateTime.ParseExact(node["present_data"][i]["upd"], "yyyy-MM-dd HH:mm:ss", null);
				}
			}
			yield return data;
		}
		yield break;
	}

	/// <summary>
	/// Sends the soul-steel item and the target unit id and rarity, then maps the reply into
	/// UnitSynthesisResult. An empty reply yields the default struct.
	/// </summary>
	public static IEnumerator HandleUnitSynthesis(ushort soulSteelItemId, ushort newUnitId, byte newUnitRare)
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "HandleUnitSynthesis"),
			new ServerData.FuncBaseParams("soulSteelItemId", soulSteelItemId.ToString()),
			new ServerData.FuncBaseParams("newUnitId", newUnitId.ToString()),
			new ServerData.FuncBaseParams("newUnitRare", newUnitRare.ToString())
		});
		if (ie.Current == null)
		{
			yield break;
		}
		JSONNode node = (JSONNode)ie.Current;
		ServerData.UnitSynthesisResult data = default(ServerData.UnitSynthesisResult);
		if (node != null && node.Count > 0)
		{
			// Only the first soul_steel_item entry is read.
			data.soulSteelItemId = node["soul_steel_item"][0]["item_id"].AsUShort;
			data.soulSteelItemNum = node["soul_steel_item"][0]["item_num"].AsUInt;
			data.synthesizedUnit = null;
			// The unit is built only when synthesized_unit has members; otherwise synthesizedUnit
			// stays null.
			if (node["synthesized_unit"].Count > 0)
			{
				data.synthesizedUnit = new GlobalData.UnitData();
				data.synthesizedUnit.stand_img = node["synthesized_unit"]["stand_img"];
				data.synthesizedUnit.name = node["synthesized_unit"]["name"];
				data.synthesizedUnit.terrain = (TERRAIN)node["synthesized_unit"]["terrain"].AsByte;
				data.synthesizedUnit.weapon = (WEAPON_KIND)node["synthesized_unit"]["weapon"].AsByte;
				data.synthesizedUnit.attack_kind = (ATTACK)node["synthesized_unit"]["attack_kind"].AsByte;
				data.synthesizedUnit.attack_effect = (ATTACK_EFFECT_TYPE)node["synthesized_unit"]["attack_effect"].AsUShort;
				data.synthesizedUnit.range_type = (RANGE_TYPE)node["synthesized_unit"]["range_type"].AsByte;
				data.synthesizedUnit.otome_flg = node["synthesized_unit"]["otome_flg"].AsByte;
				data.synthesizedUnit.lock_flg = node["synthesized_unit"]["lock_flg"].AsByte;
				data.synthesizedUnit.new_flg = node["synthesized_unit"]["new_flg"].AsByte;
				data.synthesizedUnit.pcard_id = node["synthesized_unit"]["pcard_id"].AsULong;
				data.synthesizedUnit.card_id = node["synthesized_unit"]["card_id"].AsUInt;
				data.synthesizedUnit.ori_card_id = node["synthesized_unit"]["ori_card_id"].AsUInt;
				data.synthesizedUnit.rare = node["synthesized_unit"]["rare"].AsByte;
				data.synthesizedUnit.company_id = node["synthesized_unit"]["company_id"].AsUShort;
				data.synthesizedUnit.name = node["synthesized_unit"]["name"];
				data.synthesizedUnit.exp = node["synthesized_unit"]["exp"].AsULong;
				data.synthesizedUnit.limit_break_lv = node["synthesized_unit"]["limit_break_lv"].AsULong;
				data.synthesizedUnit.equip_pcostume_id = node["synthesized_unit"]["equip_pcostume_id"].AsULong;
				data.synthesizedUnit.base_hp = node["synthesized_unit"]["base_hp"].AsUShort;
				data.synthesizedUnit.base_atk = node["synthesized_unit"]["base_atk"].AsUShort;
				data.synthesizedUnit.base_def = node["synthesized_unit"]["base_def"].AsUShort;
				data.synthesizedUnit.base_avoid = node["synthesized_unit"]["base_avoid"].AsUShort;
				data.synthesizedUnit.base_luck = node["synthesized_unit"]["base_luck"].AsUShort;
				data.synthesizedUnit.aks = node["synthesized_unit"]["aks"].AsUShort;
				data.synthesizedUnit.critical = node["synthesized_unit"]["critical"].AsUShort;
				data.synthesizedUnit.pitem_id0 = node["synthesized_unit"]["pitem_id0"].AsULong;
				data.synthesizedUnit.pitem_id1 = node["synthesized_unit"]["pitem_id1"].AsULong;
				data.synthesizedUnit.pitem_id2 = node["synthesized_unit"]["pitem_id2"].AsULong;
				data.synthesizedUnit.pitem_id3 = node["synthesized_unit"]["pitem_id3"].AsULong;
				data.synthesizedUnit.grow_id = node["synthesized_unit"]["grow_id"].AsULong;
				data.synthesizedUnit.evo_id = node["synthesized_unit"]["evo_id"].AsUShort;
				data.synthesizedUnit.skill_id0 = node["synthesized_unit"]["skill_id0"].AsUShort;
				data.synthesizedUnit.skill_lv0 = node["synthesized_unit"]["skill_lv0"].AsUShort;
				data.synthesizedUnit.skill_id1 = node["synthesized_unit"]["skill_id1"].AsUShort;
				data.synthesizedUnit.skill_lv1 = node["synthesized_unit"]["skill_lv1"].AsUShort;
				data.synthesizedUnit.skill_id_sp = node["synthesized_unit"]["skill_id_sp"].AsUShort;
				data.synthesizedUnit.skill_lv_sp = node["synthesized_unit"]["skill_lv_sp"].AsUShort;
				data.synthesizedUnit.passive_skill_id0 = node["synthesized_unit"]["passive_skill_id0"].AsUShort;
				data.synthesizedUnit.passive_skill_id1 = node["synthesized_unit"]["passive_skill_id1"].AsUShort;
				data.synthesizedUnit.price = node["synthesized_unit"]["price"].AsInt;
			}
		}
		yield return data;
		yield break;
	}

	/// <summary>
	/// Same flow as HandleUnitSynthesis, but both results are item id and count pairs taken from
	/// the first element of each reply array.
	/// </summary>
	public static IEnumerator HandleItemSynthesis(ushort soulSteelItemId, ushort newItemId)
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "HandleItemSynthesis"),
			new ServerData.FuncBaseParams("soulSteelItemId", soulSteelItemId.ToString()),
			new ServerData.FuncBaseParams("newItemId", newItemId.ToString())
		});
		if (ie.Current == null)
		{
			yield break;
		}
		JSONNode node = (JSONNode)ie.Current;
		ServerData.ItemSynthesisResult data = default(ServerData.ItemSynthesisResult);
		if (node != null && node.Count > 0)
		{
			data.soulSteelItemId = node["soul_steel_item"][0]["item_id"].AsUShort;
			data.soulSteelItemNum = node["soul_steel_item"][0]["item_num"].AsUInt;
			data.synthesizedItemId = node["synthesized_item"][0]["item_id"].AsUShort;
			data.synthesizedItemNum = node["synthesized_item"][0]["item_num"].AsUInt;
		}
		yield return data;
		yield break;
	}

	/// <summary>
	/// The reply is a top-level array. Each element maps item_name to name, item_detail to data and
	/// item_value to value, and an empty reply yields an empty list rather than null.
	/// </summary>
	public static IEnumerator GetDefaultItemData()
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "GetDefaultItemData")
		});
		if (ie.Current == null)
		{
			yield break;
		}
		JSONNode node = (JSONNode)ie.Current;
		List<GlobalData.ItemData> data = new List<GlobalData.ItemData>();
		if (node != null && node.Count > 0)
		{
			for (int i = 0; i < node.Count; i++)
			{
				GlobalData.ItemData item = new GlobalData.ItemData();
				item.item_id = node[i]["item_id"].AsUShort;
				item.name = node[i]["item_name"];
				item.data = node[i]["item_detail"];
				item.item_type = (GlobalData.ITEM_TYPE)node[i]["item_type"].AsByte;
				item.value = node[i]["item_value"].AsUInt;
				item.rare = node[i]["rare"].AsByte;
				data.Add(item);
			}
		}
		yield return data;
		yield break;
	}

	/// <summary>
	/// Yields the reply's strings as an array, each lower-cased with the current culture; a null or
	/// empty reply yields an empty array.
	/// </summary>
	public static IEnumerator GetNGWord()
	{
		IEnumerator ie = null;
		yield return ie = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "GetNGWord")
		});
		if (ie.Current == null)
		{
			yield break;
		}
		JSONNode node = (JSONNode)ie.Current;
		int nodeCount = (node == null) ? 0 : node.Count;
		string[] data = new string[nodeCount];
		if (nodeCount > 0)
		{
			for (int i = 0; i < nodeCount; i++)
			{
				string line = node[i];
				data[i] = line.ToLower();
			}
		}
		yield return data;
		yield break;
	}

	/// <summary>
	/// Unlike the other requests, this one passes a script field rather than a type field, and it
	/// yields no result.
	/// </summary>
	public static IEnumerator SessionStart(ulong player_id, string player_name)
	{
		IEnumerator e = null;
		yield return e = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("script", "ajax_session_start"),
			new ServerData.FuncBaseParams("player_id", player_id.ToString()),
			new ServerData.FuncBaseParams("player_name", player_name)
		});
		if (e.Current == null)
		{
			yield break;
		}
		yield break;
	}

	/// <summary>
	/// Only triggers the server action; the reply is not read and no result is yielded.
	/// </summary>
	public static IEnumerator DailyDistributionOfPackage()
	{
		IEnumerator cor = null;
		yield return cor = ServerData.FuncBase(new ServerData.FuncBaseParams[]
		{
			new ServerData.FuncBaseParams("type", "DailyDistributionOfPackage")
		});
		if (cor.Current == null)
		{
			yield break;
		}
		yield break;
	}
}
