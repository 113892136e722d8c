/*
 * Tracks the current language and which language packs are installed, and serves localized text
 * and sprites from asset bundles in the persistent data folder. Start restores the saved choice
 * and runs CheckLanguageResource, which merges the local languages.xml with the server copy (or
 * the StreamingAssets copy on error) into localFileDic, then starts GetUIResoursesInfo for each
 * non-CN language to fill the shared file-list maps. DownloadLanguageResource fetches the text
 * bundle and a pack's files and marks the pack installed when no file fails. Only then can
 * ChangeLanguage switch to it, firing refreshDelegateEvent so components reload through GetText
 * and GetSprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;


public class LanguageManager : MonoBehaviour
{
    /// <summary>
    /// 设置偏好的字段
    /// </summary>
    public const string PREFS_KEY_LANGUAGE = "used_language";

    #region 语言分类

    /// <summary>
    /// 英文
    /// </summary>
    public const string LANGUAGE_ENGLISH = "EN";

    /// <summary>
    /// 中文
    /// </summary>
    public const string LANGUAGE_CHINESE = "CN";

    /// <summary>
    /// 日文
    /// </summary>
    public const string LANGUAGE_JAPANESE = "JP";

    /// <summary>
    /// 法语
    /// </summary>
    public const string LANGUAGE_FRENCH = "FR";

    /// <summary>
    /// 德语
    /// </summary>
    public const string LANGUAGE_GERMAN = "GE";

    /// <summary>
    /// 意大利语
    /// </summary>
    public const string LANGUAGE_ITALY = "IT";

    /// <summary>
    /// 韩语
    /// </summary>
    public const string LANGUAGE_KOREA = "KR";

    /// <summary>
    /// 俄语
    /// </summary>
    public const string LANGUAGE_RUSSIA = "RU";

    /// <summary>
    /// 西班牙语
    /// </summary>
    public const string LANGUAGE_SPANISH = "SP";
    #endregion

    /// <summary>
    /// Joined by plain concatenation to the persistent path for the local copy and to the server
    /// URL for the remote copy, so both bases must end in a separator.
    /// </summary>
    private string commonConfigXml = "languages.xml";
    /// <summary>
    /// Current language code; replaced in Start by the saved preference and afterwards only through
    /// ChangeLanguage.
    /// </summary>
    private string language = LANGUAGE_CHINESE;
    /// <summary>
    /// Version read from the server's languages.xml in CheckLanguageResource; every later save of
    /// the local record stamps this value, so it is empty if a save happens before that parse.
    /// </summary>
    private string remote_ver = string.Empty;

    /// <summary>
    /// Language code to a two-item list: [0] is downloadstate ("true" marks an installed pack) and
    /// [1] is usestate, as read from and written back to languages.xml.
    /// </summary>
    private Dictionary<string, List<string>> localFileDic = new Dictionary<string, List<string>>();
    public Dictionary<string, string> languageFileDic = new Dictionary<string, string>();
    /// <summary>
    /// Per-language byte counts: the total is the sum of the size attributes in that language's
    /// file list, and the downloaded count grows by each file's bytesDownloaded in
    /// DownloadUIResourses; GetUIResoursesInfo clears both maps when it starts.
    /// </summary>
    public Dictionary<string, int> uiFileTotalSizeDic = new Dictionary<string, int>();
    public Dictionary<string, int> uiFileDownloadedSizeDic = new Dictionary<string, int>();
    /// <summary>
    /// Total of the most recently parsed file list, e.g. two files of size 120 and 80 give 200.
    /// </summary>
    public int uiTotalSize = 0;
    public int uiDownloadedSize = 0;

    /// <summary>
    /// Shared by every GetUIResoursesInfo call: uiFileDic holds the server list (path to [md5,
    /// size]), local_uiFileDic the list written to the local xml, and download_uiFileDic the files
    /// DownloadUIResourses will fetch. Each call clears all three.
    /// </summary>
    private Dictionary<string, List<string>> uiFileDic = new Dictionary<string, List<string>>();
    private Dictionary<string, List<string>> local_uiFileDic = new Dictionary<string, List<string>>();
    private Dictionary<string, List<string>> download_uiFileDic = new Dictionary<string, List<string>>();
    /// <summary>
    /// The language whose file list the three maps above hold.
    /// </summary>
    private string uiFileLanguage;

    #region 字符串数据部分

    private const string KEY_CODE = "KEY";

    /// <summary>
    /// 存储在手机中的文件路径
    /// </summary>
    private const string FILE_PATH = "LTLocalization/localization";

    /// <summary>
    /// Text table loaded from text.assetbundle; GetText returns empty strings until
    /// DownloadTextData has set it.
    /// </summary>
    private ExcelData ed;

    private LanguageText languageText;

    //--------------------定义回调------------------
    public delegate void RefreshDelegate();

    /// <summary>
    /// Raised by ChangeLanguage after the language changes; LanguageText and LanguageTexture
    /// subscribe in Start and reload on their next Update.
    /// </summary>
    public event RefreshDelegate refreshDelegateEvent;

    #endregion

    private static LanguageManager _Instance;

    MyZipUtil zipUtil;

    private bool scanFlag;

    /// <summary>
    /// Set in Awake, so it is usable from other components' Start; a second instance replaces the
    /// first.
    /// </summary>
    public static LanguageManager Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Sizes and the language record start empty; CheckLanguageResource fills the record from
        // languages.xml.
        uiTotalSize = 0;
        uiDownloadedSize = 0;
        localFileDic.Clear();
       
      

        zipUtil = new MyZipUtil();
        zipUtil.ClearQueue();
        // Falls back to CN when no choice has been saved.
        language = PlayerPrefs.GetString(PREFS_KEY_LANGUAGE, LANGUAGE_CHINESE);
        // A kept choice needs the text data (saved with the pack) for the labels.
        if (language != LANGUAGE_CHINESE)
        {
            StartCoroutine(DownloadTextData());
        }

        // Runs alongside DownloadTextData; neither waits for the other.
        StartCoroutine(CheckLanguageResource());
    }


    /// <summary>
    /// Switches only to a different language whose pack IsLanguageDownloaded reports as installed;
    /// otherwise nothing changes and nothing is saved.
    /// </summary>
    public void ChangeLanguage(string lang)
    {
        if (language == lang)
        {
            return;
        }

        if (!IsLanguageDownloaded(lang))
        {
            return;
        }

        Debug.Log("ChangeLanguage to " + lang);
        // Set before the event fires so subscribers reading GetLanguage see the new code.
        language = lang;

        LanguagePanelManager.Instance.Select(lang);

        refreshDelegateEvent();
        // Stored so Start restores this language on the next launch.
        PlayerPrefs.SetString(PREFS_KEY_LANGUAGE, lang);
    }

    public string GetLanguage()
    {
        return language;
    }

    /// <summary>
    /// Redirects the earth data's asset paths from the Resources folder to a folder named by the
    /// language code, in place; e.g. with EN "Audio/Resources/a.mp3" becomes "Audio/EN/a.mp3".
    /// Replace swaps every occurrence, and CN leaves the paths unchanged.
    /// </summary>
    public void OperateEarthData (EarthDataPath earthDataPath)
    {
        if (language.Equals(LANGUAGE_CHINESE))
        {
            return;
        }

        earthDataPath.signAudioPath = earthDataPath.signAudioPath.Replace("/Resources", "/" + language);


        // Null or empty entries are kept as they are.
        for (int i = 0; i < earthDataPath.descriptionPath.Count; i++)
        {
            if (!string.IsNullOrEmpty(earthDataPath.descriptionPath[i]))
            {
                earthDataPath.descriptionPath[i] = earthDataPath.descriptionPath[i].Replace("/Resources", "/" + language);
            }
        }
        
        for (int i = 0; i < earthDataPath.audioPath.Count; i++)
        {
            if (!string.IsNullOrEmpty(earthDataPath.audioPath[i]))
            {
                earthDataPath.audioPath[i] = earthDataPath.audioPath[i].Replace("/Resources", "/" + language);
            }
        }
    }

    /// <summary>
    /// 获取本地可使用的语言
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, List<string>> GetLanguageInfo()
    {
        // The live map is returned, so a caller's changes alter the record that SaveLanguageXml
        // writes.
        return localFileDic;
    }

    /// <summary>
    /// 检查语言包是否已经下载完成
    /// </summary>
    /// <returns></returns>
    public bool IsLanguageDownloaded(string language)
    {
        // True only when the code is in localFileDic and its downloadstate is exactly "true";
        // "True" or an unknown code gives false.
        bool isfinish = false;

        if (localFileDic.ContainsKey(language))
        {
            foreach (KeyValuePair<string, List<string>> kvp in localFileDic)
            {
                string key_ = kvp.Key;
                List<string> value_ = kvp.Value;

                if (key_.Equals(language))
                {
                    string downloadState = value_[0];

                    if (downloadState == "true")
                    {
                        isfinish = true;
                    }
                    else
                    {
                        isfinish = false;
                    }
                }
            }
        }

        return isfinish;
       
    }

    #region===================处理一些特殊对象的逻辑
    public Material country_mat1;
    public Material country_mat2;

    /// <summary>
    /// In English only, sets the local scale to (1.5, 1.5, 1) on every active object under go, go
    /// included, whose renderer uses country_mat1; other languages leave go unchanged.
    /// </summary>
    public void OperateCountryNameEN(GameObject go)
    {
        if (GetLanguage().Equals(LANGUAGE_ENGLISH))
        {
            Transform[] transforms = go.transform.GetComponentsInChildren<Transform>(false);
            foreach (Transform transform in transforms)
            {
                MeshRenderer meshRender = transform.GetComponent<MeshRenderer>();
                if (meshRender != null)
                {
                    // Reading .material gives the renderer its own copy named "<name> (Instance)",
                    // so the suffix is stripped before comparing with country_mat1's name.
                    Material mat = meshRender.material;
                    string matName = mat.name.Replace("(Instance)", string.Empty).Trim();
                    if (matName.Equals(country_mat1.name))
                    {
                        // A fixed scale is assigned rather than multiplied, so calling this again
                        // gives the same result.
                        transform.localScale = new Vector3(1.5f,1.5f,1f);
                    }
                }
            }
        }

    }

    /// <summary>
    /// In English, loads a texture from the EN_UI bundle derived from the fixed asset path below
    /// and puts it on every active renderer whose material is country_mat1.
    /// </summary>
    public void OperateCountryTextureEN(GameObject go)
    {
        if (GetLanguage().Equals(LANGUAGE_ENGLISH))
        {
            Debug.Log("====OperateCountryTextureEN()");
            string workingDirectory = Util.PersistentDataPath;

            string path = "Assets/ARGlobe/BuildResources/EN_UI/country text.jpg";

            string assetPath = path.Replace("Assets/", string.Empty); //EN_UI/Resources/img.png  

            // The path without its "Assets/" prefix and extension, with forward slashes;
            // lower-cased and joined under <persistent>/EN_UI, e.g. "A/B/x.jpg" becomes the bundle
            // file "<persistent>/EN_UI/a/b/x.assetbundle".
            string relativePath = Path.Combine(assetPath.Replace(Path.GetFileName(path), string.Empty), Path.GetFileNameWithoutExtension(path)).Trim().Replace('\\', '/');  //EN_UI/Resources/img

            Debug.Log("path:" + path);

            string uiFolder = GetLanguage() + "_UI";

            //直接截取路径文件名作为key关键字
            string assetName = Path.GetFileNameWithoutExtension(path);

            //targetPath:/storage/sdcard0/ARGlobe/CN_UI/english_names/resources/us states.assetbundle
            string targetPath = Path.Combine(Path.Combine(workingDirectory, uiFolder), relativePath.ToLower() + ".assetbundle").Trim().Replace('\\', '/');

            Debug.Log("assetName:" + assetName);

            AssetBundle bundle = AssetBundle.LoadFromFile(targetPath);
            if (bundle == null)
            {
                Debug.LogError("LoadBundle Failed");
                return;
            }
            Debug.Log("bundle.name:" +  bundle.GetAllAssetNames()[0]);

            // The asset is looked up by the file name without extension, here "country text".
            Texture tex = bundle.LoadAsset<Texture>(assetName);
            
            if(tex == null)
            {
                Debug.LogError("LoadAsset Failed");
            }
            // Unload(false) frees the bundle but keeps the texture already loaded, so it can still
            // be assigned below.
            bundle.Unload(false);

            MeshRenderer[] meshRenderers = go.transform.GetComponentsInChildren<MeshRenderer>(false);
            Debug.Log("mr.count = " + meshRenderers.Length);
            foreach (MeshRenderer mr in meshRenderers)
            {
                Material mat = mr.material;
                
                string matName = mat.name.Replace("(Instance)", string.Empty).Trim();


                if (matName.Equals(country_mat1.name))
                {
                    mat.mainTexture = tex;
                }
                else if (matName.Equals(country_mat2.name))
                {
                    
                }
            }

            if(string.IsNullOrEmpty(path))
            {
                Debug.Log("path is null!!!!!!!");
            }



        }
    }
    #endregion

    /// <summary>
    /// Loads a sprite for the current language from the bundle matching an asset path, returning
    /// null when the bundle file can't be loaded. E.g. with JP and "Assets/UI/Resources/img.png":
    /// relativePath is "UI/Resources/img", the asset name is "img", and the file read is
    /// "&lt;persistent&gt;/JP_UI/ui/resources/img.assetbundle".
    /// </summary>
    public Sprite GetSprite(string path)
    {
        string workingDirectory = Util.PersistentDataPath;
        string assetPath = path.Replace("Assets/", string.Empty); //EN_UI/Resources/img.png  

        string relativePath = Path.Combine(assetPath.Replace(Path.GetFileName(path), string.Empty), Path.GetFileNameWithoutExtension(path)).Trim().Replace('\\', '/');  //EN_UI/Resources/img

        Debug.Log("path:" + path);

        string curPath = assetPath.Replace("ARGlobe/BuildResources/", string.Empty);

        // Used only for the log below; the path must still contain a "/" after the prefixes are
        // removed, or IndexOf gives -1 and Substring throws.
        string language_folder = curPath.Substring(0, curPath.IndexOf("/"));

        string uiFolder = GetLanguage() + "_UI";

        Debug.Log("language_folder:" + language_folder);

        //直接截取路径文件名作为key关键字
        string assetName = Path.GetFileNameWithoutExtension(path);

        //targetPath:/storage/sdcard0/ARGlobe/CN_UI/english_names/resources/us states.assetbundle
        string targetPath = Path.Combine(Path.Combine(workingDirectory, uiFolder), relativePath.ToLower() + ".assetbundle").Trim().Replace('\\', '/');

        Debug.Log("assetName:" + assetName);

        AssetBundle bundle = AssetBundle.LoadFromFile(targetPath);
        if (bundle == null)
        {
            Debug.LogError("LoadBundle Failed");
            return null;
        }
        Debug.Log("bundle.name:" +  bundle.GetAllAssetNames()[0]);

        Sprite sprite = bundle.LoadAsset<Sprite>(assetName);
        
        if(sprite == null)
        {
            Debug.LogError("LoadAsset Failed");
        }
        // Unload(false) keeps the loaded sprite valid after the bundle is freed.
        bundle.Unload(false);
        return sprite;
    }

    /// <summary>
    /// 检查语言包更新
    /// </summary>
    /// <returns></returns>
    public IEnumerator CheckLanguageResource()
    {


            // Builds localFileDic from the local languages.xml, merges in languages from the
            // server copy when the versions differ, saves the result, then starts a file-list
            // fetch for each non-CN language.
            string dataPath = Util.PersistentDataPath;  //游戏数据电脑端目录。
            string streamingAssetsPath = Util.GetStreamingAssetsPath();
            string url = Util.SourceWebUrl;  //游戏资源库目录。

        XmlDocument local_xml = new XmlDocument();
        XmlDocument remote_xml = new XmlDocument();
        // With no resolver, external entities or DTDs referenced by the downloaded XML are not
        // fetched.
        remote_xml.XmlResolver = null;

        string local_ver = string.Empty;
        

        string filePath = dataPath + commonConfigXml;
        Debug.Log("读取本地：" + commonConfigXml + "  在：" + filePath);
        // Without a local record, localFileDic stays empty and local_ver stays "", so any
        // non-empty server version counts as new.
        if (File.Exists(filePath))  //去指定的路径看看里面有没有文件
        {
            local_xml.Load(filePath);
            
            // Expects a <languages> root; without a version attribute local_ver stays empty.
            XmlNode xmlNode = local_xml.SelectSingleNode("languages");

            for (int i = 0; i < xmlNode.Attributes.Count; i++)
            {
                if (xmlNode.Attributes[i].Name == "version")
                {
                    local_ver = xmlNode.Attributes[i].Value;
                }
            }

            XmlNodeList xmlNodeList = xmlNode.ChildNodes;

            // Every child of the root must be an element, since the loop casts each node to
            // XmlElement.
            foreach (XmlElement item in xmlNodeList)
            {
                if (item.Name == "language")
                {
                    string key = string.Empty;
                    List<string> values = new List<string>();
                    key = item.GetAttribute("simplify");


                    values.Add(item.GetAttribute("downloadstate"));
                    values.Add(item.GetAttribute("usestate"));

                    // Add throws on a repeated simplify code, so each code must appear once in the
                    // file.
                    localFileDic.Add( key, values);


                }
            }
        }

        Dictionary<string, List<string>> remoteFileDic = new Dictionary<string, List<string>>();
        string fileUrl = url + commonConfigXml;
        Debug.Log("读取网络：" + commonConfigXml + "  在：" + fileUrl);
        // The coroutine waits here until the request finishes.
        WWW www = new WWW(fileUrl);
        yield return www;  

        if (www.error != null) //网络读取有问题那么就读本地
        {
            Debug.Log("读取网络：" + fileUrl + " 失败！ error:" + www.error);
            // Falls back to the copy shipped in StreamingAssets.
            fileUrl = Path.Combine(streamingAssetsPath, commonConfigXml).Trim().Replace("\\", "/");
            www = new WWW(fileUrl);
            yield return www;
        }

        Stream stream = new MemoryStream(www.bytes);
        remote_xml.Load(stream);

        XmlNode remoteRoot = remote_xml.SelectSingleNode("languages");
        for (int i = 0; i < remoteRoot.Attributes.Count; i++)
        {
            if (remoteRoot.Attributes[i].Name == "version")
            {
                remote_ver = remoteRoot.Attributes[i].Value;
            }
        }

        XmlNodeList remoteNodes = remoteRoot.ChildNodes;

        foreach (XmlElement item in remoteNodes)
        {
            if (item.Name == "language")
            {
                string key = string.Empty;
                List<string> values = new List<string>();
                key = item.GetAttribute("simplify");

                values.Add (item.GetAttribute("downloadstate"));
                values.Add(item.GetAttribute("usestate"));

                remoteFileDic.Add( key, values);
            }

        }

        // A differing version only adds languages the device doesn't know yet; codes already in
        // localFileDic keep their download state. E.g. local {EN:true} plus remote {EN:false,
        // JP:false} gives {EN:true, JP:false}.
        if (!local_ver.Equals(remote_ver))  //大版本更新
        {
            foreach (KeyValuePair<string, List<string>> kvp in remoteFileDic)
            {
                string key_ = kvp.Key;
                List<string> value_ = kvp.Value;

                if (!localFileDic.ContainsKey( key_))
                {
                    localFileDic.Add( key_, value_);
                }
            }

            //写XML文件  
            SaveLanguageXml(filePath, remote_ver);
        }
        else
        {
            stream.Close();
            remote_xml.RemoveAll();
            remoteFileDic.Clear();
        }

            // Each known language other than CN gets its file list fetched whether or not its pack
            // is downloaded; these coroutines run concurrently over the same shared maps.
            foreach (KeyValuePair<string, List<string>> kvp in localFileDic)
            {



                string key_ = kvp.Key;
                if (key_.Equals(LANGUAGE_CHINESE))
                {
                    continue;
                }
                StartCoroutine(GetUIResoursesInfo(key_));

            }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 删除语言文件
    /// </summary>
    /// <param name="lang"></param>
    public void DeleteLanguage (string lang)
    {
        // Marks the pack not downloaded in memory and in languages.xml, then asks for CN; files
        // under the pack's "<code>_UI" folder are not touched here.
        string dataPath = Util.PersistentDataPath;  //游戏数据电脑端目录。

        

            
        //读取本地
        string filePath = dataPath + commonConfigXml;
        
        //删除语言包
        if (localFileDic.ContainsKey(lang))
        {
            foreach (KeyValuePair<string, List<string>> kvp in localFileDic)
            {
                string key_ = kvp.Key;
                List<string> value_ = kvp.Value;

                if (key_.Equals(lang))
                {
                    value_[0] = "false";
                }
            }

            SaveLanguageXml(filePath, remote_ver);
        }

        // ChangeLanguage applies CN only under its own checks, including that CN is recorded as
        // downloaded.
        ChangeLanguage(LANGUAGE_CHINESE);

        // The indexer adds the key if GetUIResoursesInfo hasn't.
        uiFileDownloadedSizeDic[lang] = 0;
        
    }

    /// <summary>
    /// 获取多语言数据
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetUIResoursesInfo(string lang)
    {

        // Fetches the server's file list for one language (EN reads "en_ui_files.xml"), fills the
        // shared maps and size entries, and writes the list to the persistent folder under the
        // same name.
        string dataPath = Util.PersistentDataPath;  //游戏数据电脑端目录。
        
        string uiFolder = lang + "_UI";
        //下载目录
        string file_targetPath = Path.Combine(dataPath, uiFolder).Trim().Replace('\\', '/');

        string xml_name = lang.ToLower() + "_ui_files.xml";
        string xml_fileUrl = Path.Combine(Util.SourceWebUrl, xml_name).Trim().Replace('\\', '/');
        string xml_targetPath = Path.Combine(dataPath, xml_name).Trim().Replace('\\', '/');

        //清空记录信息
        uiFileDic.Clear();
        // Size entries left by earlier calls are removed along with the file maps.
        local_uiFileDic.Clear();
        download_uiFileDic.Clear();
        uiFileTotalSizeDic.Clear();
        uiFileDownloadedSizeDic.Clear();


        XmlDocument remote_xml = new XmlDocument();
        remote_xml.XmlResolver = null;
        // Stays "0.0" if the list has no version attribute, which then matches local_uiFile_ver
        // and skips the rebuild below.
        string uiFile_ver = "0.0";
        string local_uiFile_ver = "0.0";
        using (WWW www = new WWW(xml_fileUrl))  //远程资源日志
        {

            // Polls once per frame until the request completes.
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (www.isDone)
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    Stream stream = new MemoryStream(www.bytes);
                    remote_xml.Load(stream);
                    string rootName = "files";
                    XmlNode filesNode = remote_xml.SelectSingleNode(rootName);

                    for (int i = 0; i < filesNode.Attributes.Count; i++)
                    {
                        if (filesNode.Attributes[i].Name == "version")
                        {
                            uiFile_ver = filesNode.Attributes[i].Value;
                        }
                    }

                    XmlNodeList fileNodes = filesNode.ChildNodes;

                    uiTotalSize = 0;
                    foreach (XmlElement item in fileNodes)
                    {
                        if (item.Name == "file")
                        {
                            string key = string.Empty;
                            List<string> values = new List<string>();
                            key = item.GetAttribute("path");
                            string md5_ = item.GetAttribute("md5");
                            string size_ = item.GetAttribute("size");
                           
                            values.Add(md5_);
                            values.Add(size_);
                            uiFileDic.Add( key, values);

                            // int.Parse throws on a missing or non-numeric size, which ends this
                            // coroutine.
                            uiTotalSize += int.Parse(size_);
                           
                        }

                    }

                    Debug.Log("语言=" + lang + "  总大小：" + uiTotalSize);

                    uiFileTotalSizeDic.Add(lang, uiTotalSize);
                    uiFileDownloadedSizeDic.Add(lang, 0);
                    // Set only after a successful parse, so a failed request keeps the previous
                    // language here.
                    uiFileLanguage = lang;

                    // With a versioned list, every listed path ends up in download_uiFileDic:
                    // local_uiFileDic was cleared above, so the first loop queues each path and
                    // the second copies each into local_uiFileDic.
                    if (!local_uiFile_ver.Equals(uiFile_ver))
                    {
                        foreach (KeyValuePair<string, List<string>> kvp in uiFileDic)
                        {
                            string key_ = kvp.Key;
                            List<string> value_ = kvp.Value;

                            string f_targetPath = (file_targetPath + "/" + key_).Trim();

                            //local_uiFileDic里面是本次需要操作的数据
                            //local_uiFileDic  <path,{md5,size}>
                            if (!local_uiFileDic.ContainsKey(key_))
                            {
                                if (!download_uiFileDic.ContainsKey(key_))
                                {
                                    download_uiFileDic.Add(key_, value_);
                                }
                            }
                            else
                            {
                                List<string> localValues = new List<string>();

                                bool isLocalContains = localFileDic.TryGetValue(key_, out localValues);

                                if (File.Exists(f_targetPath) && isLocalContains)
                                {
                                    string serverMd5 = value_[0];
                                    string localMd5 = localValues[0];
                                    if (serverMd5 != localMd5)
                                    {
                                        if (!download_uiFileDic.ContainsKey(key_))
                                        {
                                            download_uiFileDic.Add(key_, value_);
                                        }
                                    }
                                }

                            }
                        }

                        foreach (KeyValuePair<string, List<string>> kvp in uiFileDic)
                        {
                            string key_ = kvp.Key;
                            List<string> value_ = kvp.Value;

                            if (!local_uiFileDic.ContainsKey(key_))
                            {
                                local_uiFileDic.Add( key_, value_);

                                if (!download_uiFileDic.ContainsKey(key_))
                                {
                                    download_uiFileDic.Add(key_, value_);
                                }
                            }
                        }

                        //刷新本地版本信息文件
                        XmlDocument xmlDoc = new XmlDocument();
                        XmlElement newRoot = xmlDoc.CreateElement(rootName);
                        // Stamped with local_uiFile_ver, which is "0.0" at this point.
                        newRoot.SetAttribute("version", local_uiFile_ver);

                        //读XML文件 刷新得到的local_uiFileDic更新到本地文件 
                        foreach (KeyValuePair<string, List<string>> kvp in local_uiFileDic)
                        {
                            string key_ = kvp.Key;
                            List<string> value_ = kvp.Value;

                            string md5 = value_[0];
                            string size = value_[1];

                            XmlElement newNode = xmlDoc.CreateElement("file");
                            newNode.SetAttribute("path", key_);
                            newNode.SetAttribute("md5", md5);
                            newNode.SetAttribute("size", size);
                            newRoot.AppendChild(newNode);
                        }
                        xmlDoc.AppendChild(newRoot);

                        //写XML文件  
                        xmlDoc.Save(xml_targetPath);


                    }
                    else
                    {
                        // Without a version change the queue stays empty, so a following
                        // DownloadUIResourses fetches nothing.
                        stream.Close();
                        remote_xml.RemoveAll();
                        uiFileDic.Clear();
                    }


                    Debug.Log("下载成功fileUrl=" + xml_fileUrl + "  保存在：" + xml_targetPath);
                }
                else
                {
                    // On a failed request the maps stay cleared and no size entries are added for
                    // this language.
                    Debug.Log("www err=" + www.error + " fileUrl=" + xml_fileUrl);
                }
            }
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 下载多语言资源
    /// </summary>
    /// <param name="lang"></param>
    /// <returns></returns>
    private IEnumerator DownloadUIResourses(string lang)
    {
        // Downloads each file queued in download_uiFileDic into <persistent>/<code>_UI, e.g. EN
        // and "tex/a.assetbundle" fetch SourceWebUrl/EN_UI/tex/a.assetbundle.
        // uiFileDownloadedSizeDic must already hold lang from GetUIResoursesInfo, or the += and
        // the final log throw.
        string dataPath = Util.PersistentDataPath;  //游戏数据电脑端目录。


        string uiFolder = lang + "_UI";
        //下载目录
        string file_targetPath = Path.Combine(dataPath, uiFolder).Trim().Replace('\\', '/');

        bool failed = false;
        //读取资源文件
        foreach (KeyValuePair<string, List<string>> item in download_uiFileDic)
        {
            string key_ = item.Key;
            List<string> value_ = item.Value;

            //资源下载URL
            string f_url = Path.Combine(Util.SourceWebUrl, uiFolder).Trim().Replace('\\', '/') + "/" + key_;
            //资源的大小
            string size = value_[1];
            //资源下载目录
            string f_targetPath = Path.Combine(file_targetPath, key_).Trim().Replace('\\', '/');

            // An entry such as "../x" that resolves outside the pack folder is passed over without
            // marking the pack failed.
            if (!IsInsideFolder(file_targetPath, f_targetPath))
            {
                Debug.Log("invalid file path=" + key_ + " fileUrl=" + f_url);
                continue;
            }

            // Creates the nested folders the path names, e.g. "tex/" in "tex/a.assetbundle".
            if (!Directory.Exists(Path.GetDirectoryName(f_targetPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(f_targetPath));
            }

            using (WWW www = new WWW(f_url))
            {

                while (!www.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (www.isDone)
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        // Only successful files add bytes, so a failed file leaves the downloaded
                        // count below uiFileTotalSizeDic.
                        uiFileDownloadedSizeDic[lang] += www.bytesDownloaded;


                        byte[] assetBundle = www.bytes;
                        // FileMode.Create overwrites an existing copy.
                        FileStream fileStream = new FileStream(f_targetPath, FileMode.Create);

                        BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                        binaryWriter.Write(assetBundle);
                        binaryWriter.Close();
                        fileStream.Close();
                        Debug.Log("下载成功=" + f_url + "  保存在：" + f_targetPath + "  大小：" + www.bytesDownloaded);

                    }
                    else
                    {
                        Debug.Log("www err=" + www.error + " fileUrl=" + f_url);
                        // The loop carries on with the remaining files after a failure.
                        failed = true;
                    }
                }

            }
        }

        // A pack with a failed file is not marked downloaded; skipped files don't count.
        if (!failed)
        {
            SetLanguageDownloadState(lang);
            // Runs after the record has been saved with the pack marked downloaded.
            UnityAllSceneSingleton<ResourcesManager>.Instance.CheckOutLanguageFile2Dic(lang);
        }

        Debug.Log("已下载大小="+uiFileDownloadedSizeDic[lang] + ",,,,总大小:" + uiFileTotalSizeDic[lang]);
        yield return new WaitForEndOfFrame();
    }



    /// <summary>
    /// Both paths are made absolute, which resolves ".." segments, and the base gets exactly one
    /// trailing separator, so "/d/EN_UI2/x" does not count as inside "/d/EN_UI". The comparison is
    /// ordinal and case-sensitive.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        string fullBase = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// 获取文本数据
    /// </summary>
    /// <param name="Key">key关键字</param>
    /// <returns></returns>
    public string GetText(string Key, string lang)
    {
        // Linear search for the first item with this key; only CN and EN have columns here, so any
        // other language, an unknown key or a missing table gives an empty string.
        if (ed == null)
        {
            return string.Empty;
        }

        foreach (ExcelItem item in ed.excelItem)
        {
            if (Key == item.m_key)
            {
                if (lang == LANGUAGE_CHINESE)
                {
                    return item.m_cn;
                }
                else if (lang == LANGUAGE_ENGLISH)
                {
                    return item.m_en;
                }

            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 获取文本数据
    /// </summary>
    /// <returns></returns>
    private IEnumerator DownloadTextData()
    {
        // Ensures text.assetbundle is in the persistent folder, downloading it only when absent,
        // then loads its "text" ExcelData into ed; an existing file is reused as is.
        Debug.Log("#########GetTextData begin ");

        string dataPath = Util.PersistentDataPath;  //游戏数据电脑端目录。

        string fileUrl = Path.Combine(Util.SourceWebUrl, "text.assetbundle").Trim().Replace('\\', '/');
        string targetPath = Path.Combine(dataPath, "text.assetbundle").Trim().Replace('\\', '/');

        if (File.Exists(targetPath))
        {
        }
        else
        {
            using (WWW www = new WWW(fileUrl))
            {

                while (!www.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (www.isDone)
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        byte[] assetBundle = www.bytes;
                        // CreateNew throws if the file already exists at this point.
                        FileStream fileStream = new FileStream(targetPath, FileMode.CreateNew);

                        BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                        binaryWriter.Write(assetBundle);
                        binaryWriter.Close();
                        fileStream.Close();
                        Debug.Log("下载成功fileUrl=" + fileUrl + "  保存在：" + targetPath);
                    }
                    else
                    {
                        Debug.Log("www err=" + www.error + " fileUrl=" + fileUrl);
                    }
                }

            }
        }

        // After a failed download no file exists, so LoadFromFile returns null and the coroutine
        // stops with ed unchanged.
        AssetBundle bundle = AssetBundle.LoadFromFile(targetPath);
        if (bundle == null)
        {
            Debug.LogError("LoadBundle Failed");
            yield break;
        }
        Debug.Log("bundle.name:" + bundle.GetAllAssetNames()[0]);

        ed = bundle.LoadAsset<ExcelData>("text");
        if (ed == null)
        {
            Debug.LogError("LoadAsset Failed");
        }



        // Unload(false) keeps ed usable after the bundle is freed.
        bundle.Unload(false);

        Debug.Log("#########GetTextData finish ");
    }

    /// <summary>
    /// 下载语言包
    /// </summary>
    /// <param name="lang"></param>
    public IEnumerator DownloadLanguageResource(string lang)
    {
        Debug.Log("DownloadLanguageResource(" + lang + ") languageFileDic.count=" + languageFileDic.Count);


        // The file list left by the last refresh may be another language's.
        if (uiFileLanguage != lang)
        {
            // Yielding the started coroutine makes this one wait until the file list is in place.
            yield return StartCoroutine(GetUIResoursesInfo(lang));
        }
        // The text bundle and the files are started without being awaited, so this coroutine ends
        // a frame later while they may still be running.
        StartCoroutine(DownloadTextData());
        StartCoroutine(DownloadUIResourses(lang));

        yield return new WaitForEndOfFrame();
        Debug.Log("多语言包下载完毕！！");
    }

    /// <summary>
    /// 设置语言包下载状态
    /// </summary>
    /// <param name="lang"></param>
    void SetLanguageDownloadState(string lang)
    {
        // Flags the pack installed in localFileDic and rewrites languages.xml; a code missing from
        // the record changes nothing.
        string dataPath = Util.PersistentDataPath;  //游戏数据电脑端目录。
        string filePath = dataPath + commonConfigXml;
        if (localFileDic.ContainsKey(lang))
        {
            List<string> t_list = new List<string>();
            localFileDic.TryGetValue(lang, out t_list);

            t_list[0] = "true";
            localFileDic[lang] = t_list;
            SaveLanguageXml(filePath, remote_ver);
        }
    }

    /// <summary>
    /// 保存语言包XML文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="version"></param>
    void SaveLanguageXml(string path, string version)
    {
        // Rebuilds the whole file from localFileDic, one <language> per entry with the given
        // version on the root, replacing the previous contents; each entry must hold its two
        // items.
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement newRoot = xmlDoc.CreateElement("languages");
        newRoot.SetAttribute("version", version);

        foreach (KeyValuePair<string, List<string>> kvp in localFileDic)
        {
            string key_ = kvp.Key;
            List<string> value_ = kvp.Value;

            string downloadstate_ = value_[0];
            string usestate_ = value_[1];

            XmlElement newNode = xmlDoc.CreateElement("language");
            newNode.SetAttribute("simplify", key_);
            newNode.SetAttribute("downloadstate", downloadstate_);
            newNode.SetAttribute("usestate", usestate_);
            newRoot.AppendChild(newNode);
        }
        xmlDoc.AppendChild(newRoot);

        //写XML文件  
        xmlDoc.Save(path);
    }




    void Update()
    {

    }
}
