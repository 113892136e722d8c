/*
 * Holds app-wide settings: scene names, content bundle names, mode identifiers, remote endpoints,
 * local file names and two enums for globe models and image targets. Several static fields are
 * built from others when the type initializes, so their values depend on the order they are
 * declared in. ResFolderExt reads BuildVersion, and the asset path strings append ResFolderExt.
 */
using UnityEngine;

public class AppConst
{

    public const string SceneLogo = "SceneLogo";
    public const string SceneLoading = "SceneLoading";
    public const string SceneMainMenu = "SceneMainMenu";
    public const string SceneVerification = "SceneVerification";
    public const string SceneGame = "SceneGame";

    public const string earth_country = "earth_country";
    public const string earth_build_all = "earth_build_all";
    public const string earth_animal = "earth_animal";
    public const string earth_sun_all = "earth_sun_all";
    public const string earth_weather = "earth_weather";

    /// <summary>
    /// 是否加载Verification场景，从这进场景可识别码
    /// </summary>
    public static bool DEBUG_VERIFICATION = false;

    public static int GameFrameRate = 45;//游戏帧率
    public static string AppName = "AR_Globe";//应用程序名称
    /// <summary>
    /// This is read from Application.version once, when the class is first initialized. Assigning
    /// it later does not update ResFolderExt or the paths built from it.
    /// </summary>
    public static string BuildVersion = Application.version;//资源当前版本
    public static string RemoteBuildVersion = "1.0";//资源最新版本

    public static bool ForcedUpdating = false;
    /// <summary>
    /// Keeps the text before the first dot, so version 2.3.1 gives _v2, and a version with no dot
    /// keeps the whole string. It must stay below BuildVersion because static fields initialize in
    /// textual order.
    /// </summary>
    public static string ResFolderExt = "_v" + BuildVersion.Split('.')[0];

    public static string ResourcesVersion = "v0_1";//资源版本
    public static string ExtName = string.Empty;
    public static string AssetDirname = "StreamingAssets";

    public static string AppName_CN = "AR地球仪";
    public static string Channel = "1002-globestudio";
    public static string ActivatePackageType = "e";
    public static string UserActivate = "earthActivate";
    public static string ProductType = "earth";
    public static string CheckStatusKey = "Earth";
    public static bool AutoShowSwitch = true;

    /// <summary>
    /// Shares its value with ModeName_Country.
    /// </summary>
    public static string defaultMode = "mode0";
    public static string ModeName_Animal = "mode2";
    public static string ModeName_Building = "mode1";
    public static string ModeName_SolarSystem = "mode3";
    public static string ModeName_Weather = "mode4";
    public static string ModeName_EarthMoon = "mode5";
    public static string ModeName_Country = "mode0";
    public static string ModeName_Dinosaur = "mode6";
    public static string ModeName_Aviation = "mode7";


    public static string ApkUrl = "http://oss.arglobe.example/android/AR_Globe/Android";
    public static string IapUrl = "https://itunes.apple.com/cn/app/ar-globe/idYOUR_APP_STORE_ID?mt=8";
    public static string AppId = "YOUR_APP_STORE_ID";
    /// <summary>
    /// The folder segment follows ResFolderExt, so a major version of 2 makes it IOS_v2.
    /// </summary>
    public static string AssetPathIOS = "http://ios.arglobe.example/AR_Globe/IOS"+ResFolderExt+"/";
    public static string testAssetPath = "http://oss.arglobe.example/android/AR_Globe/Android"+ ResFolderExt + "/";
    public static string testScanPath = "http://interface.arglobe.example/ActivatePackage.ashx?imei=";
    public static string testDataPath = "http://interface.arglobe.example/GetUserActivate.ashx?imei=";
    /// <summary>
    /// The key and version are fixed when the type initializes. CheckStatusKey must stay declared
    /// above this line, or it would still be null here.
    /// </summary>
    public static string checkStatusUrl = "http://interface.arglobe.example/CheckStatus.ashx?key=" + CheckStatusKey + "&version=" + Application.version;
    public static bool LoadFromStreamingAssets = false;
    public static string ZipPwd = "YOUR_ZIP_PASSWORD";
    public static string localFilesXml = "local_files.xml";
    public static string remoteFilesXml = "files.xml";
    public static string imageTargetsXml = "imagetargets.xml";
    /// <summary>
    /// Numeric values follow declaration order, so inserting a member shifts every later value.
    /// </summary>
    public enum GlobeType
    {
        Globe1,
        Globe3,
        Globe6,
        Globe7,
        Globe10,
        Globe11,
        Globe12,
        Globe13,
        Globe14,
        Globe15,
        Globe16
    }

    /// <summary>
    /// Each name pairs a ring (center, up or down) with an angle in 60-degree steps, plus one cove
    /// target, 19 members in all.
    /// </summary>
    public enum ImageTargetName
    {
        ImageTarget_cove,
        ImageTarget_center0,
        ImageTarget_center60,
        ImageTarget_center120,
        ImageTarget_center180,
        ImageTarget_center240,
        ImageTarget_center300,
        ImageTarget_up0,
        ImageTarget_up60,
        ImageTarget_up120,
        ImageTarget_up180,
        ImageTarget_up240,
        ImageTarget_up300,
        ImageTarget_down0,
        ImageTarget_down60,
        ImageTarget_down120,
        ImageTarget_down180,
        ImageTarget_down240,
        ImageTarget_down300
    }
}
