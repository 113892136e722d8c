using UnityEngine;
using System.IO;

/// <summary>
/// 路径工具：持久化目录、服务器资源地址、StreamingAssets 地址。
/// </summary>
public static class Util
{
    /// <summary>
    /// 持久化目录，以 "/" 结尾，调用处直接拼文件名。
    /// </summary>
    public static string PersistentDataPath
    {
        get
        {
            string path = Application.persistentDataPath.Replace('\\', '/');
            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            return path;
        }
    }

    /// <summary>
    /// 资源服务器地址（以 "/" 结尾）：iOS 用 AssetPathIOS，其余平台用 testAssetPath；
    /// LoadFromStreamingAssets 时读本地 StreamingAssets。
    /// </summary>
    public static string SourceWebUrl
    {
        get
        {
            if (AppConst.LoadFromStreamingAssets)
            {
                return GetStreamingAssetsPath() + "/";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return AppConst.AssetPathIOS;
            }
            return AppConst.testAssetPath;
        }
    }

    /// <summary>
    /// StreamingAssets 目录，写成 WWW 能读的 url（Android 上本来就是 jar:file:// 形式）。
    /// </summary>
    public static string GetStreamingAssetsPath()
    {
        string path = Application.streamingAssetsPath;
        if (path.Contains("://"))
        {
            return path;
        }
        return "file://" + Path.GetFullPath(path).Replace('\\', '/');
    }
}
