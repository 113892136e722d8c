/*
 * Keeps app-wide flags in statics and PlayerPrefs. On Start, the instance accepted by
 * IsTheInstance requests the activation URL, built from AppConst.testDataPath plus the device id.
 * It then sets getUserActive from the JSON reply, or sets UseLocalResult on a network error. Both
 * flags are reset first, so they read false while the request is in flight. Module completion is a
 * per-mode PlayerPrefs flag, checked against md5s noted in local_files.xml and ResourcesManager's
 * remote list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using LitJson;

/// <summary>
/// 全局状态：背景音乐开关、EasyAR key、激活状态、版本比较、模块下载完成状态。
/// 放在第一个加载的场景里，跨场景保留；启动时向激活服务器查询本设备是否已激活。
/// </summary>
public class GlobalManager : UnityAllSceneSingleton<GlobalManager>
{
    /// <summary>
    /// 背景音乐开关（BgmManager 从 PlayerPrefs 读出后写在这里）
    /// </summary>
    public static bool BgmFlag = true;

    /// <summary>
    /// EasyAR 的 key，占位，不提供真正的 key
    /// </summary>
    public static string EasyARKey = "YOUR_EASYAR_KEY";

    /// <summary>
    /// 服务器无法访问时为 true，这时以本地保存的激活状态为准
    /// </summary>
    public static bool UseLocalResult = false;

    /// <summary>
    /// 服务器返回的激活状态
    /// </summary>
    public static bool getUserActive = false;

    /// <summary>
    /// 本地保存的激活状态（只有校验场景会写它，这里只读）
    /// </summary>
    public static bool VerifyFlag
    {
        // Read from PlayerPrefs on every access; with nothing stored, the default 0 makes it
        // false.
        get { return PlayerPrefs.GetInt(AppConst.UserActivate, 0) == 1; }
    }

    /// <summary>
    /// 服务器上的版本（info.xml）比当前版本新
    /// </summary>
    public static bool newVersionUpdate
    {
        // A remote "1.10" against a current "1.9" compares greater, so this is true. Equal
        // versions give false.
        get { return CompareVersion(AppConst.RemoteBuildVersion, AppConst.BuildVersion) > 0; }
    }

    private const string MODE_FINISH_KEY = "ModeDownloadFinish_";

    void Start()
    {
        if (!IsTheInstance())
        {
            return;
        }
        StartCoroutine(GetUserActivate());
    }

    /// <summary>
    /// 向激活服务器查询：{"active":true/false}；请求失败则改用本地结果。
    /// </summary>
    IEnumerator GetUserActivate()
    {
        // Cleared before the request, so a caller reading them during the wait sees false for
        // both.
        getUserActive = false;
        UseLocalResult = false;

        string url = AppConst.testDataPath + SystemInfo.deviceUniqueIdentifier;
        using (WWW www = new WWW(url))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("激活查询失败 err=" + www.error + " url=" + url);
                UseLocalResult = true;
                yield break;
            }

            try
            {
                JsonData data = JsonMapper.ToObject(www.text);
                // The reply counts only when "active" is present and is a JSON boolean. A string
                // "true" or a missing key gives false.
                getUserActive = data.Keys.Contains("active") && data["active"].IsBoolean && (bool)data["active"];
            }
            catch (System.Exception e)
            {
                // A parse failure leaves UseLocalResult false. Unlike a network error, it
                // therefore counts as not active rather than falling back to the saved state.
                Debug.Log("激活结果解析失败: " + e.Message);
                getUserActive = false;
            }
            Debug.Log("getUserActive=" + getUserActive);
        }
    }

    /// <summary>
    /// 字节数转成文字，同 ModeDownLoadButtonInput.SizeConvert
    /// </summary>
    public static string SizeConvert(long byteNum)
    {
        return ModeDownLoadButtonInput.SizeConvert(byteNum);
    }

    /// <summary>
    /// 记录某模块下载（含解压）完成
    /// </summary>
    public void SaveFinishState(string mode)
    {
        PlayerPrefs.SetInt(MODE_FINISH_KEY + mode, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 模块已下载完成，且下载时记下的文件在服务器上的 md5 没有变
    /// </summary>
    public bool IsDownloadedAllResource(string mode)
    {
        // Without the finish flag, the answer is false and the XML is never read.
        if (PlayerPrefs.GetInt(MODE_FINISH_KEY + mode, 0) != 1)
        {
            return false;
        }

        Dictionary<string, List<string>> remoteFileDic = ResourcesManager.Instance.remoteFileDic;
        foreach (KeyValuePair<string, string> pair in ReadNotedFiles(mode))
        {
            List<string> remote;
            // 服务器列表里有这个文件且 md5 不同：需要重新下载
            if (remoteFileDic.TryGetValue(pair.Key, out remote) && remote[2] != pair.Value)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// local_files.xml 里记下的某模块文件：path -> md5
    /// </summary>
    private Dictionary<string, string> ReadNotedFiles(string mode)
    {
        Dictionary<string, string> files = new Dictionary<string, string>();
        // A null root yields an empty dictionary, so a mode with its finish flag set then counts
        // as fully downloaded.
        XmlNode root = ResourcesManager.Instance.LoadXmlRoot(AppConst.localFilesXml, "files");
        if (root != null)
        {
            foreach (XmlElement file in root.SelectNodes("mode[@name='" + mode + "']/file"))
            {
                // Each file element under a mode element with this name adds path -> md5. A
                // repeated path keeps the last md5 read.
                files[file.GetAttribute("path")] = file.GetAttribute("md5");
            }
        }
        return files;
    }

    /// <summary>
    /// 按版本号比较（"1.10" 比 "1.9" 新），缺的段按 0；不是数字的段按字符串比较。
    /// </summary>
    private static int CompareVersion(string a, string b)
    {
        string[] pa = (a ?? string.Empty).Trim().Split('.');
        string[] pb = (b ?? string.Empty).Trim().Split('.');
        // Segments are compared pairwise, with the shorter version padded with "0". "1.2" against
        // "1.2.0" compares the third segments "0" and "0" and returns 0. "1.10" against "1.9"
        // returns positive at 10 against 9.
        int n = System.Math.Max(pa.Length, pb.Length);
        for (int i = 0; i < n; i++)
        {
            string sa = i < pa.Length ? pa[i] : "0";
            string sb = i < pb.Length ? pb[i] : "0";
            long na, nb;
            int c;
            if (long.TryParse(sa, out na) && long.TryParse(sb, out nb))
            {
                c = na.CompareTo(nb);
            }
            else
            {
                // Used when either segment is not a whole number. "2b" against "10" compares
                // characters, and '2' after '1' makes the result positive.
                c = string.CompareOrdinal(sa, sb);
            }
            if (c != 0)
            {
                return c;
            }
        }
        return 0;
    }
}
