/*
 * Keeps the resource catalogue and asset bundles alive across scenes. ReadResourceLists must run
 * first: it refreshes files.xml and imagetargets.xml in the persistent folder and fills the
 * dictionaries that GenerateModePrefab, NoteNecessaryDownModeList and GetModeFiles later read.
 * Named bundles opened by LoadFileFromAssetBundle stay cached in loadedBundleDic until
 * UnloadAssetBundle, while a mode's prefab bundle is opened and unloaded within one call. A
 * missing or unparseable list leaves the matching dictionaries empty rather than throwing.
 */
using UnityEngine;
using EasyAR;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// 资源管理：服务器资源列表（files.xml）、识别图列表（imagetargets.xml）、AssetBundle 加载与卸载、
/// 模块下载记录（local_files.xml）和语言包文件列表。
/// </summary>
public class ResourcesManager : UnityAllSceneSingleton<ResourcesManager>
{
    /// <summary>
    /// 模块名 -> 模块的文件列表（第 0 项是模块预制体的 bundle，空表示敬请期待）
    /// </summary>
    public Dictionary<string, List<string>> modeDic = new Dictionary<string, List<string>>();
    /// <summary>
    /// 模块名 -> 各文件大小
    /// </summary>
    public Dictionary<string, List<string>> modeSizeDic = new Dictionary<string, List<string>>();
    /// <summary>
    /// 服务器文件 path -> [zip, zipsize, md5, size]
    /// </summary>
    public Dictionary<string, List<string>> remoteFileDic = new Dictionary<string, List<string>>();
    /// <summary>
    /// 识别图名 -> 识别图（挂在本对象下，跨场景保留，找到前不激活）
    /// </summary>
    public Dictionary<string, EasyImageTargetBehaviour> imageTargetDic = new Dictionary<string, EasyImageTargetBehaviour>();

    //已打开的 bundle，直到 UnloadAssetBundle
    private Dictionary<string, AssetBundle> loadedBundleDic = new Dictionary<string, AssetBundle>();

    //已下载语言包的文件列表 path -> [md5, size]
    private Dictionary<string, List<string>> languageFileDic = new Dictionary<string, List<string>>();

    /// <summary>
    /// AssetBundleInit looks this name up with GameObject.Find, which sees only active objects, so
    /// an inactive object of this name does not prevent a second one.
    /// </summary>
    private const string ASSETBUNDLE_MANAGER = "AssetBundleManager";

    #region 资源列表

    /// <summary>
    /// 下载 files.xml 和 imagetargets.xml 到持久化目录（失败则保留本地的），然后解析。
    /// </summary>
    public IEnumerator ReadResourceLists()
    {
        // Both downloads finish, successfully or not, before parsing starts, so parsing always
        // sees whichever copy is on disk at that point.
        yield return StartCoroutine(DownloadToPersistent(AppConst.remoteFilesXml));
        yield return StartCoroutine(DownloadToPersistent(AppConst.imageTargetsXml));

        ReadFilesXml();
        ReadImageTargetsXml();
    }

    private IEnumerator DownloadToPersistent(string fileName)
    {
        // SourceWebUrl ends with a slash, so the file name is appended directly. When
        // LoadFromStreamingAssets is set, this reads the bundled copy instead of a server.
        string url = Util.SourceWebUrl + fileName;
        string targetPath = Util.PersistentDataPath + fileName;

        using (WWW www = new WWW(url))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("www err=" + www.error + " url=" + url + "，使用本地文件");
                yield break;
            }

            byte[] bytes = www.bytes;
            try
            {
                // 先确认是完整的 xml，再覆盖本地文件
                XmlDocument doc = new XmlDocument();
                // A null resolver means no external DTD or entity is fetched during the check.
                doc.XmlResolver = null;
                // The parsed document is thrown away and the raw bytes are saved unchanged. Only
                // XmlException counts as a bad download.
                doc.Load(new MemoryStream(bytes));
            }
            catch (XmlException e)
            {
                Debug.Log("下载的 " + fileName + " 不是有效的 xml: " + e.Message + "，使用本地文件");
                yield break;
            }

            // This is needed when the file name includes a subfolder; it does nothing if the
            // folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            // This replaces the whole file. IO errors here are not caught.
            File.WriteAllBytes(targetPath, bytes);
            Debug.Log("下载成功:" + url + "  保存在：" + targetPath);
        }
    }

    /// <summary>
    /// 持久化目录下 xml 文件的根节点（没有或读不了为 null）
    /// </summary>
    public XmlNode LoadXmlRoot(string fileName, string rootName)
    {
        // PersistentDataPath ends with a slash, so fileName is a path relative to that folder.
        string filePath = Util.PersistentDataPath + fileName;
        if (!File.Exists(filePath))
        {
            Debug.LogError("没有找到 " + filePath);
            return null;
        }

        try
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(filePath);
            // A bare name selects only the top-level element with that name, so a file with a
            // different root gives null, just like a missing file.
            return doc.SelectSingleNode(rootName);
        }
        catch (XmlException e)
        {
            Debug.LogError("读取 " + filePath + " 失败: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// files.xml: &lt;file path zip zipsize md5 size/&gt; 和 &lt;mode name&gt;&lt;item path size/&gt;&lt;/mode&gt;
    /// </summary>
    private void ReadFilesXml()
    {
        // All three maps are emptied first, so a missing or broken files.xml leaves them empty
        // instead of keeping the previous lists.
        modeDic.Clear();
        modeSizeDic.Clear();
        remoteFileDic.Clear();

        XmlNode root = LoadXmlRoot(AppConst.remoteFilesXml, "files");
        if (root == null)
        {
            return;
        }

        foreach (XmlNode node in root.ChildNodes)
        {
            // Whitespace, comments and other non-element nodes are skipped.
            XmlElement e = node as XmlElement;
            if (e == null)
            {
                continue;
            }

            if (e.Name == "file")
            {
                List<string> values = new List<string>();
                // The order [zip, zipsize, md5, size] is fixed: GetModeFiles reads index 0 and
                // NoteNecessaryDownModeList reads index 2. A missing attribute becomes an empty
                // string, and a repeated path keeps its last entry.
                values.Add(e.GetAttribute("zip"));
                values.Add(e.GetAttribute("zipsize"));
                values.Add(e.GetAttribute("md5"));
                values.Add(e.GetAttribute("size"));
                remoteFileDic[e.GetAttribute("path")] = values;
            }
            else if (e.Name == "mode")
            {
                List<string> items = new List<string>();
                List<string> sizes = new List<string>();
                // Both lists grow together, so index i refers to the same item in each. An item
                // without a path still adds an empty entry, and at index 0 GenerateModePrefab
                // treats that as no prefab.
                foreach (XmlNode child in e.ChildNodes)
                {
                    XmlElement item = child as XmlElement;
                    if (item != null && item.Name == "item")
                    {
                        items.Add(item.GetAttribute("path"));
                        sizes.Add(item.GetAttribute("size"));
                    }
                }
                string modeName = e.GetAttribute("name");
                // A repeated mode name replaces the earlier one.
                modeDic[modeName] = items;
                modeSizeDic[modeName] = sizes;
            }
        }
        Debug.Log("files.xml: " + remoteFileDic.Count + " files, " + modeDic.Count + " modes");
    }

    /// <summary>
    /// imagetargets.xml: &lt;target name longitude latitude/&gt;。每个识别图一个对象（带
    /// EasyImageTargetBehaviour、TargetData 和一个子对象），挂在本对象下，不激活。再次读取时重建。
    /// </summary>
    private void ReadImageTargetsXml()
    {
        // Previous targets are destroyed at once rather than at the end of the frame, so they do
        // not linger next to same-named replacements. Entries already destroyed elsewhere compare
        // equal to null and are skipped.
        foreach (KeyValuePair<string, EasyImageTargetBehaviour> pair in imageTargetDic)
        {
            if (pair.Value != null)
            {
                DestroyImmediate(pair.Value.gameObject);
            }
        }
        imageTargetDic.Clear();

        XmlNode root = LoadXmlRoot(AppConst.imageTargetsXml, "targets");
        if (root == null)
        {
            return;
        }

        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement e = node as XmlElement;
            if (e == null || e.Name != "target")
            {
                continue;
            }

            string targetName = e.GetAttribute("name");
            // Nameless targets and later repeats of a name are skipped; the first entry wins.
            if (string.IsNullOrEmpty(targetName) || imageTargetDic.ContainsKey(targetName))
            {
                continue;
            }

            GameObject go = new GameObject(targetName);
            go.transform.SetParent(transform, false);

            TargetData targetData = go.AddComponent<TargetData>();
            // A missing or unparsable coordinate becomes 0.
            targetData.longitude = ParseFloat(e.GetAttribute("longitude"));
            targetData.latitude = ParseFloat(e.GetAttribute("latitude"));

            // 地球吸附到这个子对象上（GameManager 取 GetComponentsInChildren 的第 1 个）
            GameObject child = new GameObject(targetName + "_anchor");
            child.transform.SetParent(go.transform, false);

            EasyImageTargetBehaviour target = go.AddComponent<EasyImageTargetBehaviour>();
            // AddComponent ran on an active object, so the behaviour's Awake and OnEnable have
            // already run once before it is deactivated.
            go.SetActive(false);

            imageTargetDic.Add(targetName, target);
        }
        Debug.Log("imagetargets.xml: " + imageTargetDic.Count + " targets");
    }

    private static float ParseFloat(string s)
    {
        float f;
        // The result of TryParse is ignored: on failure f is 0, so "" or "abc" gives 0. The
        // invariant culture makes "116.4" parse as 116.4 even on a device whose locale writes
        // decimals with a comma.
        float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
        return f;
    }

    #endregion

    #region AssetBundle

    /// <summary>
    /// 准备加载 bundle：建立 AssetBundleManager 对象（用完后由调用方销毁）
    /// </summary>
    public IEnumerator AssetBundleInit()
    {
        if (GameObject.Find(ASSETBUNDLE_MANAGER) == null)
        {
            new GameObject(ASSETBUNDLE_MANAGER);
        }
        // Callers wait one frame after the object exists.
        yield return null;
    }

    /// <summary>
    /// 从模块第 0 项的 bundle 里取出名为 mode 的预制体，实例化到 parent 下，名字为 mode。
    /// </summary>
    public IEnumerator GenerateModePrefab(string mode, GameObject parent)
    {
        List<string> items;
        // Each failure case logs an error and ends without instantiating anything, so the caller
        // cannot tell from the coroutine alone whether a module was created.
        if (!modeDic.TryGetValue(mode, out items) || items.Count == 0 || string.IsNullOrEmpty(items[0]))
        {
            Debug.LogError("模块没有预制体: " + mode);
            yield break;
        }

        string path = Util.PersistentDataPath + items[0];
        // This returns null if the file is missing or is not a bundle. It also returns null while
        // a bundle with the same internal name is still loaded.
        AssetBundle bundle = AssetBundle.LoadFromFile(path);
        if (bundle == null)
        {
            Debug.LogError("加载模块 bundle 失败: " + path);
            yield break;
        }

        // The asset is looked up by the mode name itself, so each prefab must be named after its
        // mode.
        GameObject prefab = bundle.LoadAsset<GameObject>(mode);
        if (prefab == null)
        {
            Debug.LogError("bundle 中没有预制体 " + mode + ": " + path);
        }
        else
        {
            GameObject go = Instantiate(prefab);
            go.name = mode;
            // 模块放在地球根节点的原点，保留预制体自己的缩放
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = prefab.transform.localScale;
        }

        // Unload(false) frees the bundle but keeps objects already loaded, so the instance
        // survives. It runs on both the found and the missing-prefab paths.
        bundle.Unload(false);
        yield return null;
    }

    /// <summary>
    /// 从 持久化目录/abName.assetbundle 里取资源；bundle 一直打开到 UnloadAssetBundle(abName)。
    /// </summary>
    public T LoadFileFromAssetBundle<T>(string abName, string assetName) where T : Object
    {
        // A failed load is not cached, so a later call tries the file again.
        AssetBundle bundle = GetAssetBundle(abName);
        if (bundle == null)
        {
            return null;
        }
        return bundle.LoadAsset<T>(assetName);
    }

    /// <summary>
    /// 下一帧取出资源，回调资源（没有则为 null）
    /// </summary>
    public IEnumerator LoadFileFromAssetBundleAsync<T>(string abName, string assetName, System.Action<Object> callback) where T : Object
    {
        // Only the start is delayed; the load itself is synchronous and happens within one frame.
        yield return null;

        T asset = LoadFileFromAssetBundle<T>(abName, assetName);
        if (callback != null)
        {
            callback(asset);
        }
    }

    public void UnloadAssetBundle(string abName)
    {
        AssetBundle bundle;
        if (loadedBundleDic.TryGetValue(abName, out bundle))
        {
            // Removing the entry first makes a later GetAssetBundle reopen the file.
            loadedBundleDic.Remove(abName);
            if (bundle != null)
            {
                // 已取出的资源（比如正在显示的国旗）保留
                bundle.Unload(false);
            }
        }
    }

    private AssetBundle GetAssetBundle(string abName)
    {
        AssetBundle bundle;
        // A bundle unloaded elsewhere compares equal to null, so its stale entry is treated as
        // absent and replaced below.
        if (loadedBundleDic.TryGetValue(abName, out bundle) && bundle != null)
        {
            return bundle;
        }

        // For example, abName "flags" reads <persistent>/flags.assetbundle.
        bundle = AssetBundle.LoadFromFile(Util.PersistentDataPath + abName + ".assetbundle");
        if (bundle != null)
        {
            loadedBundleDic[abName] = bundle;
        }
        return bundle;
    }

    #endregion

    #region 本地记录

    /// <summary>
    /// 把模块下载的文件和 md5 记到 持久化目录/local_files.xml，保留其他模块的记录：
    /// &lt;files&gt;&lt;mode name="mode1"&gt;&lt;file path="..." md5="..."/&gt;&lt;/mode&gt;&lt;/files&gt;
    /// </summary>
    public void NoteNecessaryDownModeList(string mode)
    {
        string filePath = Util.PersistentDataPath + AppConst.localFilesXml;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        XmlElement root = null;
        if (File.Exists(filePath))
        {
            try
            {
                // If the root is not <files>, root stays null and the rebuild below runs.
                doc.Load(filePath);
                root = doc.SelectSingleNode("files") as XmlElement;
            }
            catch (XmlException e)
            {
                Debug.LogError("读取 " + filePath + " 失败，重新生成: " + e.Message);
                // A fresh document replaces the one the failed parse left half-filled.
                doc = new XmlDocument();
                root = null;
            }
        }
        if (root == null)
        {
            // This also clears a loaded document whose root was not <files>, so the saved file
            // then holds only this module's record.
            doc.RemoveAll();
            root = doc.CreateElement("files");
            doc.AppendChild(root);
        }

        //去掉这个模块的旧记录
        List<XmlNode> oldNodes = new List<XmlNode>();
        // Matches are collected first and removed afterwards, because removing children while
        // enumerating ChildNodes would disturb the enumeration.
        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement e = node as XmlElement;
            if (e != null && e.Name == "mode" && e.GetAttribute("name") == mode)
            {
                oldNodes.Add(node);
            }
        }
        foreach (XmlNode node in oldNodes)
        {
            root.RemoveChild(node);
        }

        XmlElement modeNode = doc.CreateElement("mode");
        modeNode.SetAttribute("name", mode);
        // GetModeFiles returns only keys of remoteFileDic, so the [2] lookup finds the md5. An
        // unknown mode writes an empty <mode> element.
        foreach (string path in GetModeFiles(mode))
        {
            XmlElement fileNode = doc.CreateElement("file");
            fileNode.SetAttribute("path", path);
            fileNode.SetAttribute("md5", remoteFileDic[path][2]);
            modeNode.AppendChild(fileNode);
        }
        root.AppendChild(modeNode);

        // This overwrites the whole file; IO errors are not caught.
        doc.Save(filePath);
    }

    /// <summary>
    /// 模块包含的服务器文件（匹配规则同 ModeResourcesManager.CalculateList：下载地址包含模块的某一项）
    /// </summary>
    private List<string> GetModeFiles(string mode)
    {
        List<string> files = new List<string>();
        List<string> items;
        if (!modeDic.TryGetValue(mode, out items))
        {
            return files;
        }

        foreach (KeyValuePair<string, List<string>> pair in remoteFileDic)
        {
            string path = pair.Key;
            // Index 0 of the values is the zip name, from which the download url is derived.
            string zip = pair.Value[0];
            if (string.IsNullOrEmpty(path))
            {
                continue;
            }

            string url = path;
            if (!string.IsNullOrEmpty(zip) && path.LastIndexOf(zip) >= 0)
            {
                // For example, path "mode1/pack/a.png" with zip "pack" gives LastIndexOf 6, so url
                // is "mode1/" + "pack" + ".zip" = "mode1/pack.zip". A file without a zip, or whose
                // path does not contain it, is matched by its own path.
                url = path.Substring(0, path.LastIndexOf(zip)) + zip + ".zip";
            }

            foreach (string item in items)
            {
                // This is a substring test, so an item matches anywhere in the url; "earth"
                // matches "tex/earth_hd.zip". The break adds each path once even when several
                // items match.
                if (!string.IsNullOrEmpty(item) && url.Contains(item))
                {
                    files.Add(path);
                    break;
                }
            }
        }
        return files;
    }

    /// <summary>
    /// 读取已下载语言包的文件列表（持久化目录/&lt;lang&gt;_ui_files.xml）
    /// </summary>
    public void CheckOutLanguageFile2Dic(string lang)
    {
        // Clearing first means a language without a list leaves the map empty.
        languageFileDic.Clear();

        // lang is lowercased, so "EN" and "en" both read en_ui_files.xml.
        XmlNode root = LoadXmlRoot(lang.ToLower() + "_ui_files.xml", "files");
        if (root == null)
        {
            return;
        }

        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement e = node as XmlElement;
            if (e != null && e.Name == "file")
            {
                List<string> values = new List<string>();
                values.Add(e.GetAttribute("md5"));
                values.Add(e.GetAttribute("size"));
                // Values are [md5, size]; a repeated path keeps its last entry.
                languageFileDic[e.GetAttribute("path")] = values;
            }
        }
        Debug.Log(lang + " 语言包文件数: " + languageFileDic.Count);
    }

    #endregion
}
