using System;

/// <summary>
/// This file contains definitions of constants used to mark the game version.
/// </summary>
public static class GameInfo
{
  /// <summary>
	/// World-standard prefix for web connections.
	/// </summary>
	public const string HTTP = "http://";

  /// <summary>
  /// World-standard prefix for secured web connections.
  /// </summary>
  public const string HTTPS = "https://";

  /// <summary>
  /// UNIX-standard directory separator.
  /// </summary>
  public const string DIR_SEP = "/";

  /// <summary>
	/// Server URL for application settings and other referenced files.
	/// </summary>
	public const string InfoServerUrl = "https://gameserver.example:14080/build/info/info.php";

  /// <summary>
  /// Unique ID of this build.
  /// </summary>
  public const string InfoUniqueId = "1150025748";

  /// <summary>
  /// Server URL for all WebAPI calls.
  /// </summary>
  public const string ServerFuncUrl = "https://gameserver.example:14080/build/";

  /// <summary>
  /// Server host:port for all Script Server calls.
  /// </summary>
  public const string ScriptServerUrl = "gameserver.example:14080";

  /// <summary>
  /// Server directory for all Script Server calls.
  /// </summary>
  public const string ScriptServerPath = "/build/";

  /// <summary>
  /// Build code tag; this represents the source branch of this build.
  /// </summary>
  public const string BuildCode = "F";

  /// <summary>
  /// Major.Minor version of this build.
  /// </summary>
  public const string Version = "1.0.3r1109960";

  /// <summary>
  /// Revision of this build.
  /// </summary>
  public const uint VersionRevision = 1646;

  /// <summary>
  /// Version string of the revision of this build.
  /// </summary>
  public const string VersionRevisionText = "1646";

  /// <summary>
  /// Version name of this build, as shown to the player.
  /// </summary>
  public const string VersionName = Version;

  /// <summary>
  /// Version number of this build's bundle data.
  /// </summary>
  public const int BundleVersionCode = 1109960;

  /// <summary>
  /// Version string of the bundle.
  /// </summary>
  public const string BundleVersionText = "1109960";

  /// <summary>
  /// Is this a build for the general public?
  /// </summary>
  public const bool IsFinalBuild = true;

  /// <summary>
  /// Unity Asset Directory platform tag, based on the target build platform.
  /// </summary>
  public const string StreamingAssetPlatform = "Android";

  /// <summary>
  /// Debug build.
  /// </summary>
  public const bool IsDebugBuild = false;

  /// <summary>
  /// Debug mode is on (any debug or development build).
  /// </summary>
  public const bool IsDebugON = IsDebugBuild || IsUnityDevBuild || IsDevBuild;

  /// <summary>
  /// Unity Dev build.
  /// </summary>
  public const bool IsUnityDevBuild = false;

  /// <summary>
  /// Dev build.
  /// </summary>
  public const bool IsDevBuild = false;

  /// <summary>
  /// Quality Assurance build (BETA).
  /// </summary>
  public const bool IsQaBuild = false;

  /// <summary>
  /// Release Candidate (PREVIEW).
  /// </summary>
  public const bool IsRcBuild = false;

  /// <summary>
  /// Unity Editor.
  /// </summary>
  public const bool IsUnityEditor = false;

  /// <summary>
  /// Android device.
  /// </summary>
  public const bool IsAndroid = true;

  /// <summary>
  /// Android build.
  /// </summary>
  public const bool IsAndroidBuild = true;

  /// <summary>
  /// iOS device.
  /// </summary>
  public const bool IsIOS = false;

  /// <summary>
  /// iOS build.
  /// </summary>
  public const bool IsIOSBuild = true;

  /// <summary>
  /// Version Date of this build.
  /// </summary>
  public static DateTime VersionDate = DateTime.FromBinary(-8586344372806396198L);

	/// <summary>
	/// Composite build version info for diagnostic purposes.
	/// </summary>
	public static string Description
	{
		get {
			return BuildCode + "." + Version + " BundleVer=" + BundleVersionCode + " Built=" + VersionDate
				+ " Url=" + ScriptServerUrl + " Path=" + ScriptServerPath
				+ " IsDebug=" + IsDebugBuild + " IsUnityDev=" + IsUnityDevBuild + " IsDev=" + IsDevBuild
				+ " IsQa=" + IsQaBuild + " IsRc=" + IsRcBuild + " IsFinal=" + IsFinalBuild;
		}
	}
}
