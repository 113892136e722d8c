/*
 * Switches the AR globe between display modes and keeps the shown globe tied to the tracked image.
 * Initialize runs from the base start hook. It backs up earthRoot's pose, builds one mode button
 * per ResourcesManager mode entry, and readies the AR camera and the switching-effect sprites.
 * SwitchModeAndGenerate destroys the current mode object and has ResourcesManager build the new
 * one under earthRoot, then SwitchMode hands over between the solar-system and earth-moon helpers.
 * Each FixedUpdate eases earthRoot onto the first active image target, or back to the backed-up
 * pose about a second after losing it. Tapping an object opens a pop-up whose asset bundles are
 * recorded so ClearPopUpWindow can unload them.
 */
using EasyAR;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// GameManager主要进行各种游戏状态进行切换
/// 包括游戏各种模式切换
/// </summary>
public class GameManager : GameManagerBase
{
    /// <summary>
    /// Set in Awake, so Instance stays null until this component has woken, and a second instance
    /// would replace the first.
    /// </summary>
    private static GameManager _Instance;

    /// <summary>
    /// Gets a ModeSelectInput component added by InitializeEarth if it does not already have one.
    /// </summary>
    public GameObject modeSelectBar;

    /// <summary>
    /// Its Scrollbar value is set to 1 by InitializeEarth after each mode button is created.
    /// </summary>
    public GameObject modeScrollbar;

    /// <summary>
    /// Cleared at the start of InitializeEarth; nothing in this class adds entries.
    /// </summary>
    public Dictionary<string, GameObject> earthDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Signature of the event raised by ShowPopUpWindow with the number of description pages of the
    /// selected object.
    /// </summary>
    public delegate void SetMaxToggleNum(int num);

    /// <summary>
    /// 自定义事件
    /// </summary>
    public event SetMaxToggleNum setMaxToggleNumEvent;

    /// <summary>
    /// Parent of the generated mode buttons; InitializeEarth grows its height by one button slot
    /// per mode.
    /// </summary>
    public GameObject modeContent;
    public GameObject makerTip;

    /// <summary>
    /// Overlay shown while a mode switch runs; its child "Image" is stepped through the switchSp
    /// frames by UpdateSwitchingEffect.
    /// </summary>
    public GameObject switchIngEffect;

    /// <summary>
    /// Activated only in Aviation mode, on attach or after a switch, and hidden when a switch
    /// starts.
    /// </summary>
    public GameObject starsParticle;

    /// <summary>
    /// Scan-edge object under the AR render camera; visible while no globe is attached (HideEarth)
    /// and hidden by AttachToTarget and the auto-show paths.
    /// </summary>
    GameObject scanEffectGo;

    static Transform guiTransform;

    /// <summary>
    /// The active mode's object under earthRoot. Many branches compare its name with the AppConst
    /// mode names, so each mode object must be named after its mode.
    /// </summary>
    public static GameObject currentEarth;

    /// <summary>
    /// Created once in Initialize under dimension2. CleanDimension2Children spares it, and
    /// ShowPopUpWindow and SelectedGoExhibition reconfigure its Camera for render-to-texture or
    /// direct display.
    /// </summary>
    public static GameObject rttCameraGo;
    /// <summary>
    /// Clone of the tapped object placed under a d_ hierarchy in dimension2; it is destroyed with
    /// the rest of dimension2's children by CleanDimension2Children.
    /// </summary>
    public static GameObject rttCloneGo;

    /// <summary>
    /// FixedUpdate returns at once until Initialize sets this after the end of the first frame.
    /// </summary>
    public bool GameUpdateFlag
    {
        get { return _GameUpdateFlag; }
        set { _GameUpdateFlag = value; }
    }

    private bool _GameUpdateFlag;

    private static readonly int MAX_SWITCHINGEFFECT_FRAME = 12;

    /// <summary>
    /// While true, Update animates the switching effect. SwitchModeAndGenerate sets it, and only
    /// its auto-show branch clears it.
    /// </summary>
    bool isSwitchingMode;

    /// <summary>
    /// Static state of the switching animation: the image being changed, the 11 frames loaded in
    /// Initialize, the current frame index and the time since the last frame change.
    /// </summary>
    static Image switchingImage;
    static Sprite[] switchSp = new Sprite[11];
    static int switchIngEffectFrame;
    static float switchingEffectTime;

    /// <summary>
    /// Object created for or reused as the current mode under earthRoot; InitializeEarth destroys
    /// the previous one before rebuilding.
    /// </summary>
    GameObject generatedEarthGo;

    //切换时备份的earth位置信息
    Vector3 earthBackupPostion;
    /// <summary>
    /// Captured once in Initialize. HideEarth, DetachToTarget and AutoShowEarth restore earthRoot
    /// toward these values.
    /// </summary>
    Quaternion earthBackupRotation;
    Vector3 earthBackupScale;

    /// <summary>
    /// Copied from the active target's TargetData each FixedUpdate. DetachToTarget adds longitude
    /// to the backed-up yaw; latitude is only stored.
    /// </summary>
    float longitude;
    float latitude;

    private bool isTackoff;

    /// <summary>
    /// Scale of the object before ScaleSelectedGo's press enlarged it; the release restores it and
    /// then zeroes it.
    /// </summary>
    Vector3 childrenBackupScale;

    [HideInInspector]
    public bool popupWindowFlag;

    /// <summary>
    /// True for every FixedUpdate step that found an active target. It stops the earth-moon
    /// self-rotation while attached, and because it is false only on the first attaching step, it
    /// limits the Leave calls to that step.
    /// </summary>
    public bool isAttachingTarget;

    [HideInInspector]
    public float smoothTime = 0.5f;

    /// <summary>
    /// Empty until the first SwitchMode. SwitchModeAndGenerate uses it to find and destroy the old
    /// mode's child of earthRoot, so it must match that child's name.
    /// </summary>
    string currentMode = string.Empty;

    public static GameManager Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// Assigns the singleton during Awake, so other components can use Instance from their own
    /// Start onward.
    /// </summary>
    void Awake()
    {
        _Instance = this;
    }

    /// <summary>
    /// Base-class start hook; Initialize runs as a coroutine because it must wait for the end of
    /// the first frame.
    /// </summary>
    protected override void ChildStart()
	{
		StartCoroutine(Initialize());
    }

    /// <summary>
    /// Waits for the end of the frame, then does all setup in one step without yielding again, and
    /// logs the real time taken. rttCameraGo is created before InitializeEarth because that
    /// method's SwitchMode clears dimension2's children and spares only the object rttCameraGo
    /// already refers to.
    /// </summary>
    public IEnumerator Initialize()
    {
        float startTime = Time.realtimeSinceStartup; 

        yield return new WaitForEndOfFrame();

        // Set before the rest of setup, but FixedUpdate cannot run in between because the
        // coroutine does not yield again.
        GameUpdateFlag = true;

        // Pose snapshot of earthRoot that every later reset returns to; it is taken before any
        // mode is generated.
        earthBackupPostion = earthRoot.transform.position;
        earthBackupRotation = earthRoot.transform.rotation;
        earthBackupScale = earthRoot.transform.localScale;

        guiTransform = guiRoot.transform;

        rttCameraGo = new GameObject("rttCamera");
        rttCameraGo.transform.parent = dimension2.transform;

        rttCameraGo.transform.localPosition = Vector3.zero;

        InitializeEarth();

        InitializeEasyAR();

        // Loads sprites "ui/switch/R1" to "R11" into switchSp, using the type of the image's
        // current sprite as the load type, so that image must already have a sprite.
        switchingImage = switchIngEffect.transform.Find("Image").GetComponent<Image>();
        for (int i = 0; i < switchSp.Length; ++i)
        {
            switchSp[i] = Resources.Load("ui/switch/R" + (i + 1), switchingImage.sprite.GetType()) as Sprite;
        }

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log(" GameManager  Initialize  " + elapsedTime + " seconds");
    }


    /// <summary>
    /// Moves the cloud image tracker out of the temporary "easyar_temp" object into arRoot before
    /// destroying the temporary, so the tracker survives. It then turns on reality rendering for
    /// the first AR camera and finds the scan-edge object by its full path under the tracker.
    /// </summary>
    protected void InitializeEasyAR()
    {
        GameObject easyarTemp = GameObject.Find("easyar_temp");
        GameObject easyar_tracker = easyarTemp.transform.Find("EasyAR_ImageTracker-1_Cloud").gameObject;
        easyar_tracker.transform.parent = arRoot.transform;
        DestroyObject(easyarTemp);

        ARCameraBaseBehaviour cm = ARBuilder.Instance.ARCameraBehaviours[0];
        cm.RenderReality = true;

        scanEffectGo = arRoot.transform.Find("EasyAR_ImageTracker-1_Cloud/ARCamera/RenderCamera/ScanEdge").gameObject;
    }

    /// <summary>
    /// Sets up the default mode from the "earth_temp" scene object. If earthRoot already has a
    /// child of that name, that child is reused; otherwise the default is reparented under
    /// earthRoot. The method then creates one mode button per entry of ResourcesManager.modeDic, in
    /// that dictionary's enumeration order, and finally destroys earth_temp. The default object was
    /// moved out before that destroy, so it survives.
    /// </summary>
    protected void InitializeEarth()
    {
        Debug.Log(" InitializeEarth   begin!!");
        GameObject earthTemp = GameObject.Find("earth_temp");
        earthDic.Clear();

        DestroyImmediate(generatedEarthGo);
        generatedEarthGo = null;

        // If earth_temp has no child named after the default mode, no mode is switched to here,
        // and currentEarth keeps its previous value.
        Transform defaultTransform = earthTemp.transform.Find(AppConst.defaultMode);
        if (defaultTransform != null)
        {
            Transform earthTransform = earthRoot.transform.Find(AppConst.defaultMode);

            if (earthTransform == null)
            {
                defaultTransform.SetParent(earthRoot.transform);
                generatedEarthGo = defaultTransform.gameObject;
            }
            else
            {
                generatedEarthGo = earthTransform.gameObject;
            }

            currentEarth = generatedEarthGo;

            if (generatedEarthGo != null)
            {
                // Runs the normal SwitchMode path, so the default mode gets its helper setup and
                // tap colliders like any later switch.
                SwitchMode(AppConst.defaultMode);
            }
        }

        Debug.Log("########### childcount = " + earthRoot.transform.childCount);
        int objIndex = 0;

        // pathList[0] is the mode's prefab path relative to the persistent data folder. The size
        // list is read here but not used further in this loop.
        foreach (KeyValuePair<string, List<string>> pair in ResourcesManager.Instance.modeDic)
        {
            string mode = pair.Key;
            List<string> pathList = pair.Value;
            List<string> sizeList = ResourcesManager.Instance.modeSizeDic[mode];

            string prefab_path = pathList[0];
            string mode_prefab_path = Util.PersistentDataPath + pathList[0];
            Debug.Log("mode_prefab_path=" + mode_prefab_path);

            // Button n is anchored at y = -104 - (h + 25) * n, with h the prefab height. For
            // example, with h = 100, buttons 0, 1 and 2 sit at -104, -229 and -354.
            Vector2 pos = new Vector2(0, -104);
            Vector2 ui_size = Vector2.zero;

            float delta_y = 25;

            string go_name = "Button_Mode";
            string path = "ui/" + go_name;

            // Loads and instantiates the button prefab and looks up its Comingsoon and Download
            // badges.
            GameObject go = Instantiate(Resources.Load<GameObject>(path));
            Transform comingSoonTransform = go.transform.Find("Comingsoon");
            Transform downloadTransform = go.transform.Find("Download");

            if (go == null)
            {
                Debug.LogError("从Resources文件夹中创建游戏对象失败，path=" + path);
            }
            else
            {
                // Names the button Button_Mode0, Button_Mode1 and so on, and places it under
                // modeContent with zero local position and unit scale before its layout is set.
                go.name = go_name + objIndex;
                go.transform.SetParent(modeContent.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                RectTransform rect = go.transform as RectTransform;
                ui_size = rect.sizeDelta;
                rect.anchoredPosition = pos + new Vector2(0, -(ui_size.y + delta_y) * objIndex);

                Image img = go.transform.GetComponent<Image>();
                // Sprite and ModeData name use the button's position in the loop ("mode0",
                // "mode1"...), not the dictionary key, so modeDic's order decides which picture
                // each mode gets.
                img.sprite = Resources.Load<Sprite>("ui/mode" + objIndex);
                // For any language other than Chinese, a LanguageTexture is attached with the
                // English image path for the same index.
                if (!LanguageManager.Instance.GetLanguage().Equals(LanguageManager.LANGUAGE_CHINESE))
                {
                    LanguageTexture lgt = go.AddComponent<LanguageTexture>();
                    lgt.filePath = "Assets/ARGlobe/BuildResources/EN_UI/mode" + objIndex + ".png";
                }
                
                img.SetNativeSize();

                ModeData md = go.transform.GetComponent<ModeData>();
                md.modeName = "mode" + objIndex;

                //comingsoon
                if (!File.Exists(mode_prefab_path) || !GlobalManager.Instance.IsDownloadedAllResource(mode))
                {
                    Button btn = go.transform.GetComponent<Button>();
                    btn.interactable = false;

                    if (string.IsNullOrEmpty(prefab_path))
                    {
                        comingSoonTransform.gameObject.SetActive(true);
                    }
                    else
                    {
                        downloadTransform.gameObject.SetActive(true);
                    }
                }
            }

            RectTransform contentRect = modeContent.transform as RectTransform;
            // Content height is (h + 25) * count + 25. For example, with three buttons of height
            // 100 it becomes 125 * 3 + 25 = 400.
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, ((ui_size.y + delta_y) * (objIndex + 1) + delta_y));

            objIndex++;

            // Inside the loop, but guarded, so only one ModeSelectInput is ever added.
            if(modeSelectBar.GetComponent<ModeSelectInput>() == null)
            {
                modeSelectBar.AddComponent<ModeSelectInput>();
            }

            modeScrollbar.GetComponent<Scrollbar>().value = 1;
        }

        // Destroys the temporary holder after the default mode object has been moved out of it.
        DestroyObject(earthTemp);

        Debug.Log(" InitializeEarth   successed!!");
    }

    /// <summary>
    /// Coroutine that replaces the current mode object. The switching effect is shown only if the
    /// old globe was visible. The old object is found by currentMode and destroyed, then
    /// ResourcesManager must create a child named after the new mode under earthRoot. If
    /// AutoShowSwitch is off or the globe was hidden, the new globe stays inactive and
    /// isSwitchingMode stays true until AttachToTarget activates it. With no currentEarth, it just
    /// yields once.
    /// </summary>
    public IEnumerator SwitchModeAndGenerate(string mode)
    {
        if (currentEarth != null)
        {
            bool isShowing = false;
            if (currentEarth.activeSelf)
            {
                HideStars();
                isShowing = true;
                ShowSwitchingEffect();
            }

            isSwitchingMode = true;
            currentEarth.SetActive(false);

            // HideEarth turns the scan effect on and puts earthRoot back to its backed-up pose
            // before the new mode is built.
            Instance.HideEarth();

            //释放资源
            DestroyImmediate(earthRoot.transform.Find(currentMode).gameObject);
            yield return StartCoroutine(ResourcesManager.Instance.AssetBundleInit());
            yield return StartCoroutine(ResourcesManager.Instance.GenerateModePrefab(mode, this.earthRoot));

            // Looks up the generated child by the new mode's name; the name checks elsewhere in
            // this class depend on that name.
            generatedEarthGo = earthRoot.transform.Find(mode).gameObject;
            currentEarth = generatedEarthGo;

            if (generatedEarthGo != null)
            {
                Debug.Log("generatedEarthGo succ!!");
                // Run before the auto-show block, so helpers and colliders are ready when the
                // globe is shown.
                SwitchMode(mode);

                // Auto-show: ends the switching state, hides the scan effect, shows the new globe
                // and turns the effect overlay off in one step.
                if (AppConst.AutoShowSwitch && isShowing)
                {
                    isShowing = false;

                    isSwitchingMode = false;
                    scanEffectGo.SetActive(false);
                    currentEarth.SetActive(true);

                    HideSwitchingEffect();
                }

                // Stars appear only if the new globe is visible and the new mode is Aviation.
                if (currentEarth.activeSelf && currentMode == AppConst.ModeName_Aviation)
                {
                    ShowStars();
                }
            }

            // Removes the object named AssetBundleManager once generation is done; the next switch
            // calls AssetBundleInit again before generating.
            DestroyImmediate(GameObject.Find("AssetBundleManager"));
        }
        else
        {
            yield return 0;
        }

    }

    /// <summary>
    /// The leave step runs before currentMode changes because it checks the old mode; the init step
    /// then checks the new one. Between them all of Dimension2's children are cleared, which also
    /// removes any pop-up clone. lostTargetTime = 0 and fitFinishFlag = false make FixedUpdate, if
    /// no target is seen, count up and ease the new globe into place. Country mode then gets its
    /// English textures and names applied, and the tap colliders are added last.
    /// </summary>
    void SwitchMode(string mode)
    {
        Debug.Log(" wanna Switch mode :" + mode);

        Debug.Log("切换至=>" + mode);

        if (currentMode == AppConst.ModeName_SolarSystem)
        {
            GameManagerSolarSystem.Instance.LeaveSolarSystem();
        }
        else if (currentMode == AppConst.ModeName_EarthMoon)
        {
            GameManagerEarthMoon.Instance.LeaveSolarSystem();
            GameManagerEarthMoon.Instance.HideButton();
        }

        currentMode = mode;
        CleanDimension2Children();

        if (currentMode == AppConst.ModeName_SolarSystem)
        {
            GameManagerSolarSystem.Instance.InitSolarSystem();
        }
        else if (currentMode == AppConst.ModeName_EarthMoon)
        {
            GameManagerEarthMoon.Instance.InitSolarSystem();
            GameManagerEarthMoon.Instance.InitButton();

            GameManagerEarthMoon.Instance.ShowButton();
        }

        lostTargetTime = 0;
        fitFinishFlag = false;

        if (currentMode == AppConst.ModeName_Country)
        {
            LanguageManager.Instance.OperateCountryTextureEN(currentEarth);
            LanguageManager.Instance.OperateCountryNameEN(currentEarth);
        }

        Debug.Log("切换完成 =>" + currentEarth.name);

        AddBoxColliderToCurrentEarth(currentEarth);
    }

    /// <summary>
    /// Resets the frame index and timer so each switch starts the animation from its first frame.
    /// </summary>
    void ShowSwitchingEffect()
    {
        switchingEffectTime = 0;
        switchIngEffectFrame = 0;
        switchIngEffect.SetActive(true);
    }

    /// <summary>
    /// Also resets the timer and index, so a hidden effect restarts cleanly next time.
    /// </summary>
    void HideSwitchingEffect()
    {
        switchingEffectTime = 0;
        switchIngEffectFrame = 0;
        switchIngEffect.SetActive(false);
    }

    /// <summary>
    /// Called from Update while switching. Each time more than 0.1 s has built up, the timer
    /// restarts and the image advances one frame. The index runs from 0 to switchSp.Length - 2 (0
    /// to 9 with 11 sprites); the tick after the last shown frame only resets the index to 0.
    /// </summary>
    void UpdateSwitchingEffect()
    {
        switchingEffectTime += Time.deltaTime;
        if (switchingEffectTime > 0.1f)
        {
            switchingEffectTime = 0;

            if (switchIngEffectFrame < switchSp.Length - 1)
            {
                switchingImage.sprite = switchSp[switchIngEffectFrame];
                ++switchIngEffectFrame;
            }
            else
            {
                switchIngEffectFrame = 0;
            }
        }
    }

    void ShowStars()
    {
        starsParticle.SetActive(true);
    }

    public void HideStars()
    {
        starsParticle.SetActive(false);
    }

    /// <summary>
    /// Finds "Dimension2" by name and removes every descendant except rttCameraGo. Objects are
    /// gathered first and destroyed afterwards, so the hierarchy is not changed while its transform
    /// array is walked. After that it releases unused assets and forces a garbage collection.
    /// </summary>
    public void CleanDimension2Children()
    {
        GameObject dimension2 = GameObject.Find("Dimension2");
        //clear children
        Transform[] transList = dimension2.GetComponentsInChildren<Transform>();
        List<GameObject> toDestroy = new List<GameObject>();
        foreach (Transform t in transList)
        {
            if (t.gameObject != dimension2 && t.gameObject != rttCameraGo)
            {
                toDestroy.Add(t.gameObject);
            }

        }

        foreach (GameObject t in toDestroy)
        {
            DestroyImmediate(t);
        }

        toDestroy.Clear();

        Resources.UnloadUnusedAssets();

        System.GC.Collect();
    }

    /// <summary>
    /// Index of the shown description page; it selects from both descriptionPath and audioPath.
    /// </summary>
    private int descriptionIndex;

    private int audioIndex;

    /// <summary>
    /// Data of the currently selected object, set by ShowPopUpWindow and cleared when the pop-up
    /// closes; SwitchCountryDescription reads it.
    /// </summary>
    private EarthDataPath earthDataPath;
    PopUpWindowAudio popUpWindowAudio;
    GameObject soundAudioGo;
    SoundAudio soundAudio;
    GameObject soundAudioBtn;
    /// <summary>
    /// Handle of the latest audio-load coroutine started for a description page.
    /// </summary>
    Coroutine loadSoundCoroutine;

    /// <summary>
    /// Shows description page index of the open pop-up: it loads its text synchronously and its
    /// audio asynchronously from asset bundles. Indices at or beyond descriptionPath.Count are
    /// ignored. For a valid index, audioPath must have at least as many entries, because it is read
    /// with the same index. earthDataPath, popUpWindowAudio and soundAudioBtn must already be set
    /// by ShowPopUpWindow.
    /// </summary>
    public void SwitchCountryDescription(int index)
    {
        descriptionIndex = index;
        Debug.Log("====descriptionIndex=" + descriptionIndex);

        GameObject popUpPanel = guiRoot.transform.Find("Canvas/PopUpPanel").gameObject;
        GameObject textScrollview = popUpPanel.transform.Find("TextScrollView").gameObject;

        //国家描述
        if (descriptionIndex < earthDataPath.descriptionPath.Count)
        {
            string path = earthDataPath.descriptionPath[descriptionIndex];

            if (path.Length > 0)
            {
                // Asset path to bundle and asset name: strip "Assets/", keep the text before the
                // first '.', lowercase it, and take the last path segment as the asset. For
                // example, "Assets/Data/Text/China.txt" gives bundle "data/text/china" and asset
                // "china".
                path = path.Replace("Assets/", string.Empty);
                string[] sArray = path.Split('.');
                string abName = sArray[0].ToLowerInvariant();
                string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                TextAsset textAsset = ResourcesManager.Instance.LoadFileFromAssetBundle<TextAsset>(abName, assetName);

                // Each bundle name is recorded once so ClearPopUpWindow can unload it. The value
                // is the asset name.
                if (!popupWindowRemoveableABDic.ContainsKey(abName))
                {
                    popupWindowRemoveableABDic.Add(abName, assetName);
                }

                if (textAsset != null)
                {
                    textScrollview.SetActive(true);

                    // The scrollbar is reset only if it is active and enabled; AdjustTextPostion
                    // resets it again after layout.
                    Scrollbar scrollbar = textScrollview.transform.GetComponentInChildren<Scrollbar>();
                    if (scrollbar != null)
                    {
                        if (scrollbar.isActiveAndEnabled)
                            scrollbar.value = 1;
                    }

                    Transform content = textScrollview.transform.Find("Viewport/Content");
                    Text t = content.GetComponent<Text>();
                    t.text = textAsset.text;

                    RectTransform contentRect = (RectTransform)content;
                    // Positioning is deferred to the end of the frame, after the new text has been
                    // applied to the layout.
                    StartCoroutine(AdjustTextPostion(textScrollview, contentRect));
                }
            }

            //国家描述 音频
            path = earthDataPath.audioPath[descriptionIndex];

            if (path.Length > 0)
            {
                // Stops the previous page's clip before the new one starts loading, so two page
                // clips do not overlap.
                popUpWindowAudio.StopAudioClip();

                path = path.Replace("Assets/", string.Empty);
                string[] sArray = path.Split('.');
                string abName = sArray[0].ToLowerInvariant();
                string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                loadSoundCoroutine = StartCoroutine(
                      ResourcesManager.Instance.LoadFileFromAssetBundleAsync<AudioClip>(abName, assetName,
                      delegate (Object audioClip)
                      {
                          SetManualAudioButton(audioClip as AudioClip, soundAudioBtn, true);
                      }
                      )
                );

                // The button's old listeners are cleared on every page switch; the load callback
                // adds the new page's listener.
                RemoveManualAudioButtonListener(soundAudioBtn);

                if (!popupWindowRemoveableABDic.ContainsKey(abName))
                {
                    popupWindowRemoveableABDic.Add(abName, assetName);
                }
            }
            else
            {
                // No audio for this page. SetManualAudioButton returns at once when show is false,
                // so the button keeps its current state.
                popUpWindowAudio.StopAudioClip();

                SetManualAudioButton(null, soundAudioBtn, false);
            }
        }
    }

    /// <summary>
    /// 清楚背景音乐
    /// </summary>
    public void ClearPopUpSoundEffect()
    {
        soundAudio.StopAudioClip();
        soundAudio.ClearAudioClip();
        soundAudio = null;
    }



    /// <summary>
    /// 清除弹窗
    /// </summary>
    public void ClearPopUpWindow()
    {
        SoundBtnManager(false);
        RemoveManualAudioButtonListener(soundAudioBtn);

        popUpWindowAudio.StopAudioClip();
        popUpWindowAudio.Clear();

        DestroyImmediate(popUpAudioGo);
        popUpAudioGo = null;

        DestroyImmediate(popUpWindowAudio);
        popUpWindowAudio = null;

        soundAudioGo = null;

        DataAudio.Instance.StopAudioClip();

        foreach (KeyValuePair<string, string> pair in popupWindowRemoveableABDic)
        {
            string abName = pair.Key;

            ResourcesManager.Instance.UnloadAssetBundle(abName);
        }

        popupWindowRemoveableABDic.Clear();

        Resources.UnloadUnusedAssets();

        System.GC.Collect();
    }

    /// <summary>
    /// Bundles loaded for the open pop-up, keyed by bundle name with the asset name as value. Each
    /// add is guarded by ContainsKey, so a bundle shared by several paths is recorded and unloaded
    /// once.
    /// </summary>
    Dictionary<string, string> popupWindowRemoveableABDic = new Dictionary<string, string>();

    /// <summary>
    /// 声音按键管理
    /// </summary>
    public void SoundBtnManager(bool show)
    {
        if (soundAudioBtn == null)
        {
            return;
        }

        GameObject onGo = null;

        Image[] images = soundAudioBtn.transform.GetComponentsInChildren<Image>(true);

        foreach (Image img in images)
        {
            if (img.name == "On")
            {
                onGo = img.gameObject;
            }
        }

        if (show)
        {
            onGo.SetActive(true);
        }
        else
        {
            onGo.SetActive(false);
        }
    }

    /// <summary>
    /// Click handler that toggles playback: it plays the clip if the pop-up audio is idle and stops
    /// it otherwise, keeping the "On" indicator in step.
    /// </summary>
    private void OnManualAudioButtonClick(GameObject soundBtn, AudioClip ac)
    {
        if (!popUpWindowAudio.IsPlaying())
        {
            Debug.Log("play");

            popUpWindowAudio.PlayAsyncAudio(ac);
            SoundBtnManager(true);
        }
        else
        {
            Debug.Log("stop");

            popUpWindowAudio.StopAudioClip();
            SoundBtnManager(false);
        }
    }

    /// <summary>
    /// Removes every onClick listener, including any added in the Inspector.
    /// </summary>
    private void RemoveManualAudioButtonListener(GameObject soundBtn)
    {
        Button btn = soundBtn.GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Callback target of the audio loads. It does nothing without a button or pop-up audio, or
    /// when show is false. A null clip, for a failed load or a non-AudioClip result, hides the
    /// button. Otherwise it plays the clip at once, shows the button with the indicator on, and
    /// wires a single click listener bound to this clip.
    /// </summary>
    void SetManualAudioButton(AudioClip ac, GameObject soundBtn, bool show)
    {
        if (soundBtn == null || popUpWindowAudio == null)
        {
            return;
        }

        if (show == false)
        {
            return;
        }

        if (ac == null)
        {
            soundBtn.SetActive(false);
            return;
        }

        popUpWindowAudio.PreferAudio(ac);
        popUpWindowAudio.PlayAsyncAudio(ac);

        soundBtn.SetActive(true);
        // Two loads can be pending (the first tab's toggle and the pop-up itself); one listener only.
        RemoveManualAudioButtonListener(soundBtn);
        soundBtn.GetComponent<Button>().onClick.AddListener(delegate { OnManualAudioButtonClick(soundBtn, ac); });
        SoundBtnManager(true);
    }

    /// <summary>
    /// Holder object for the PopUpWindowAudio, rebuilt on every ShowPopUpWindow call and destroyed
    /// by ClearPopUpWindow.
    /// </summary>
    GameObject popUpAudioGo;

    /// <summary>
    /// selectedGameObject中国家相关解说
    /// </summary>
    /// <param name="selectGo"></param>
    /// <param name="show"></param>
    public void ShowPopUpWindow(GameObject selectGo, bool show)
    {
        GameObject popUpPanel = guiRoot.transform.Find("Canvas/PopUpPanel").gameObject;

        soundAudioGo = guiRoot.transform.Find("SoundAudio").gameObject;
        soundAudio = soundAudioGo.GetComponent<SoundAudio>();

        // The previous holder and its audio component are destroyed before a new one is made, so
        // each opening starts with a fresh PopUpWindowAudio.
        DestroyImmediate(popUpAudioGo);
        popUpAudioGo = new GameObject("popUpAudioGo");

        popUpAudioGo.transform.SetParent(popUpPanel.transform);
        // The holder was just created, so this check always succeeds and a new PopUpWindowAudio is
        // added every time.
        if (popUpAudioGo.GetComponent<PopUpWindowAudio>() == null)
        {
            popUpWindowAudio = popUpAudioGo.AddComponent<PopUpWindowAudio>();
        }

        GameObject selectedGameObject = popUpPanel.transform.Find("SelectedGameObject").gameObject;
        GameObject countryGameObject = popUpPanel.transform.Find("CountryGameObject").gameObject;
        GameObject textScrollview = popUpPanel.transform.Find("TextScrollView").gameObject;
        soundAudioBtn = popUpPanel.transform.Find("TextScrollView/Button_Sound").gameObject;
        soundAudioBtn.SetActive(false);

        //隐藏
        selectedGameObject.SetActive(false);
        countryGameObject.SetActive(false);
        textScrollview.SetActive(false);

        if (show)
        {
            if (selectGo != null)
            {
                popUpPanel.SetActive(true);

                // The data component is passed to LanguageManager before the null check below.
                earthDataPath = selectGo.GetComponent<EarthDataPath>();
                LanguageManager.Instance.OperateEarthData(earthDataPath);

                if (earthDataPath != null)
                {
                    if (currentEarth.name == AppConst.ModeName_Country)
                    {
                        GameObject nationalFlagGo = countryGameObject.transform.Find("NationalFlag").gameObject;
                        Image nationalFlagImage = nationalFlagGo.GetComponent<Image>();
                        // The old flag is cleared first so a failed load leaves an empty flag
                        // rather than the previous country's.
                        nationalFlagImage.sprite = null;

                        //国旗
                        string path = earthDataPath.flagPath;

                        if (path.Length > 0)
                        {
                            path = path.Replace("Assets/", string.Empty);
                            string[] sArray = path.Split('.');
                            string abName = sArray[0].ToLowerInvariant();
                            string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                            Texture2D flagTexture = ResourcesManager.Instance.LoadFileFromAssetBundle<Texture2D>(abName, assetName);

                            if (!popupWindowRemoveableABDic.ContainsKey(abName))
                            {
                                popupWindowRemoveableABDic.Add(abName, assetName);
                            }

                            if (flagTexture != null)
                            {
                                Sprite flagSprite = Sprite.Create(flagTexture, new Rect(0f, 0f, flagTexture.width, flagTexture.height), new Vector2(0.5f, 0.5f));

                                nationalFlagImage.sprite = flagSprite;

                                // Width is fixed at 650.
                                float new_w = 650;
                                // Width is fixed at 650 and height keeps the flag's aspect ratio.
                                // For example, a 300×200 flag becomes 650×433.3.
                                float new_h = flagTexture.height * new_w / flagTexture.width;

                                RectTransform r_trans = (RectTransform)nationalFlagImage.transform;
                                r_trans.sizeDelta = new Vector2(new_w, new_h);
                            }
                        }

                        //国旗 音频
                        path = earthDataPath.signAudioPath;
                        if (path.Length > 0)
                        {
                            path = path.Replace("Assets/", string.Empty);
                            string[] sArray = path.Split('.');
                            string abName = sArray[0].ToLowerInvariant();
                            string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                            // The sign audio is queued on the pop-up audio component by bundle and
                            // asset name rather than loaded here.
                            popUpWindowAudio.AddAsyncAudioList(abName, assetName);

                            if (!popupWindowRemoveableABDic.ContainsKey(abName))
                            {
                                popupWindowRemoveableABDic.Add(abName, assetName);
                            }
                        }

                        countryGameObject.SetActive(true);
                    }
                    else
                    {
                        //RTT原理
                        if (earthDataPath.selectGameObject != null)
                        {
                            rttCameraGo.transform.parent = dimension2.transform;
                            rttCameraGo.transform.localPosition = Vector3.zero;

                            GameObject hierarchy_root = new GameObject("d_earth_root");
                            hierarchy_root.transform.SetParent(dimension2.transform);
                            hierarchy_root.transform.localPosition = Vector3.zero;
                            hierarchy_root.transform.localScale = Vector3.one;

                            GameObject hierarchy_current = new GameObject("d_" + currentEarth.name);
                            hierarchy_current.transform.SetParent(hierarchy_root.transform);
                            hierarchy_current.transform.localPosition = Vector3.zero;
                            hierarchy_current.transform.localScale = currentEarth.transform.localScale;

                            GameObject hierarchy_parent = new GameObject("d_" + selectGo.transform.parent.name);
                            hierarchy_parent.transform.SetParent(hierarchy_current.transform);
                            hierarchy_parent.transform.localPosition = Vector3.zero;
                            hierarchy_parent.transform.localScale = selectGo.transform.parent.localScale;

                            //克隆被选中物体 选出到 selectGameObject 里进行转换
                            rttCloneGo = Instantiate(selectGo);
                            rttCloneGo.name = "cloneGameObject";
                            rttCloneGo.transform.SetParent(hierarchy_parent.transform);
                            rttCloneGo.transform.localPosition = Vector3.zero;
                            rttCloneGo.transform.localRotation = selectGo.transform.localRotation;
                            rttCloneGo.transform.localScale = selectGo.transform.localScale;

                            // The render camera draws only layer 9 onto a transparent white
                            // background. At depth 2 it renders after cameras of lower depth.
                            Camera rttCamera = rttCameraGo.GetComponent<Camera>();
                            if (rttCamera == null)
                            {
                                rttCamera = rttCameraGo.AddComponent<Camera>();
                            }
                            rttCamera.nearClipPlane = 0.1f;
                            rttCamera.farClipPlane = 500;
                            rttCamera.depth = 2;
                            rttCamera.cullingMask = 1 << 9;
                            rttCamera.clearFlags = CameraClearFlags.SolidColor;
                            rttCamera.backgroundColor = new Color(1, 1, 1, 0);

                            // In solar-system and earth-moon modes the clone is turned toward the
                            // camera, with its local +Z mapped onto the camera-to-clone direction,
                            // and then tilted -90° about its own X. The camera is then pulled back
                            // far enough to frame the clone.
                            if (currentEarth.name == AppConst.ModeName_SolarSystem || currentEarth.name == AppConst.ModeName_EarthMoon)
                            {
                                Vector3 srcF = new Vector3(0f, 0f, 1f);

                                // For the "earth" object all descendants of the clone are removed.
                                // Index 0 is skipped because GetComponentsInChildren lists the
                                // clone itself first.
                                if (selectGo.name == "earth")
                                {
                                    Transform[] ts = rttCloneGo.GetComponentsInChildren<Transform>();

                                    for (int i = 0; i < ts.Length; i++)
                                    {
                                        if (i > 0)
                                        {
                                            DestroyImmediate(ts[i].gameObject);
                                        }
                                    }
                                }

                                // Needs the clone to have a Renderer, and uses the earth-moon
                                // helper's shader in both of these modes.
                                rttCloneGo.GetComponent<Renderer>().material.shader = GameManagerEarthMoon.Instance.lightshader;

                                Vector3 dirF = rttCloneGo.transform.position - rttCameraGo.transform.position;
                                rttCloneGo.transform.localRotation = Quaternion.FromToRotation(srcF, dirF);

                                rttCloneGo.transform.Rotate(new Vector3(-90, 0, 0), Space.Self);

                                float newdis = 0;
                                BoxCollider bc = rttCloneGo.GetComponent<BoxCollider>();
                                if (bc != null)
                                {
                                    Vector3 srcBoundsCenter = bc.center;
                                    Vector3 srcBoundsSize = bc.size;

                                    // Corners of the collider's -Z face in world space. Points 0–1
                                    // are its bottom edge and points 2–3 its top edge, so
                                    // srcBoundsHeight is the world length of the top edge along
                                    // the collider's local X.
                                    Vector3[] srcBoundsPoints = new Vector3[4];
                                    srcBoundsPoints[0] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(-srcBoundsSize.x, -srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
                                    srcBoundsPoints[1] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(srcBoundsSize.x, -srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
                                    srcBoundsPoints[2] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(-srcBoundsSize.x, srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
                                    srcBoundsPoints[3] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(srcBoundsSize.x, srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);

                                    float srcBoundsWidth = Vector3.Distance(srcBoundsPoints[0], srcBoundsPoints[1]);
                                    float srcBoundsHeight = Vector3.Distance(srcBoundsPoints[2], srcBoundsPoints[3]);

                                    float srcFov = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
                                    float k = 1.5f;
                                    // Distance at which that length, times 1.5, fills the main
                                    // camera's vertical view: d = L * 1.5 / 2 / tan(fov / 2). For
                                    // example, L = 2 and fov = 60° gives 1.5 / 0.577 ≈ 2.6.
                                    // Without a BoxCollider the distance stays 0.
                                    newdis = srcBoundsHeight * k * 0.5f / Mathf.Tan(srcFov);
                                }

                                // The camera sits 0.2 above the clone and newdis behind it along
                                // world -Z, then looks at the clone.
                                Vector3 newPosition = rttCloneGo.transform.position + new Vector3(0, 0.2f, -newdis);

                                rttCameraGo.transform.position = newPosition;
                                rttCameraGo.transform.LookAt(rttCloneGo.transform.position + new Vector3(0, 0, 0));
                            }
                            else if (currentEarth.name == AppConst.ModeName_Aviation)
                            {
                                //关闭运动
                                MoveByEllipse mbe = rttCloneGo.transform.GetComponent<MoveByEllipse>();
                                if (mbe != null)
                                {
                                    mbe.enabled = false;
                                }

                                Vector3 srcF = new Vector3(0f, 0f, 1f);
                                Vector3 dirF = rttCloneGo.transform.position - rttCameraGo.transform.position;
                                rttCloneGo.transform.localRotation = Quaternion.FromToRotation(srcF, dirF);

                                // In Aviation and other modes the camera is placed 0.5 above and 1
                                // ahead of the clone along world +Z, then aimed at it.
                                rttCameraGo.transform.position = rttCloneGo.transform.position + new Vector3(0, 0.5f, 1f);
                                rttCameraGo.transform.LookAt(rttCloneGo.transform.position + new Vector3(0, 0, 0));
                            }
                            else
                            {
                                Vector3 srcF = new Vector3(0f, 0f, 1f);
                                Vector3 dirF = rttCloneGo.transform.position - rttCameraGo.transform.position;
                                rttCloneGo.transform.localRotation = Quaternion.FromToRotation(srcF, dirF);

                                rttCameraGo.transform.position = rttCloneGo.transform.position + new Vector3(0, 0.5f, 1f);
                                rttCameraGo.transform.LookAt(rttCloneGo.transform.position + new Vector3(0, 0, 0));
                            }

                            RectTransform selectedRect = selectedGameObject.transform as RectTransform;

                            // A new texture matching the SelectedGameObject panel's size, with a
                            // 24-bit depth buffer, is created on every opening and shown through
                            // the panel's RawImage.
                            RenderTexture renderTexture = new RenderTexture((int)selectedRect.sizeDelta.x, (int)selectedRect.sizeDelta.y, 24);
                            renderTexture.antiAliasing = 1;
                            rttCamera.targetTexture = renderTexture;

                            RawImage ri = selectedGameObject.transform.Find("RawImage").GetComponent<RawImage>();
                            ri.texture = rttCamera.targetTexture;

                            if (currentEarth.name == AppConst.ModeName_Weather)
                            {
                                // Weather mode replaces the transparent background with an opaque
                                // blue and turns on the weather backdrop; other modes hide that
                                // backdrop.
                                rttCamera.backgroundColor = new Color(106 / 255f, 160 / 255f, 224 / 255f);

                                GameObject weatherBackground = popUpPanel.transform.Find("WeatherBackground").gameObject;
                                weatherBackground.SetActive(true);
                            }
                            else
                            {
                                GameObject weatherBackground = popUpPanel.transform.Find("WeatherBackground").gameObject;
                                weatherBackground.SetActive(false);
                            }
                        }

                        //注册的国家识别音 删除对象时删除
                        string path = earthDataPath.signAudioPath;

                        if (path.Length > 0)
                        {
                            path = path.Replace("Assets/", string.Empty);
                            string[] sArray = path.Split('.');
                            string abName = sArray[0].ToLowerInvariant();
                            string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                            if (!popupWindowRemoveableABDic.ContainsKey(abName))
                            {
                                popupWindowRemoveableABDic.Add(abName, assetName);
                            }
                        }

                        selectedGameObject.SetActive(true);
                    }

                    // Description page 0 is shown first. setMaxToggleNumEvent needs a subscriber,
                    // since raising a C# event with none throws. audioPath must also have an entry
                    // 0 whenever descriptions exist.
                    descriptionIndex = 0;

                    //显示国家描述 和 选中物体的描述
                    if (earthDataPath.descriptionPath.Count > 0)
                    {
                        descriptionIndex = 0;

                        Debug.Log("data.descriptions.Count=" + earthDataPath.descriptionPath.Count + ",CountryDescriptionIndex=" + descriptionIndex);
                        setMaxToggleNumEvent(earthDataPath.descriptionPath.Count);

                        string path = earthDataPath.descriptionPath[descriptionIndex];

                        if (path.Length > 0)
                        {
                            path = path.Replace("Assets/", string.Empty);
                            string[] sArray = path.Split('.');
                            string abName = sArray[0].ToLowerInvariant();
                            string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                            TextAsset textAsset = ResourcesManager.Instance.LoadFileFromAssetBundle<TextAsset>(abName, assetName);

                            if (!popupWindowRemoveableABDic.ContainsKey(abName))
                            {
                                popupWindowRemoveableABDic.Add(abName, assetName);
                            }

                            if (textAsset != null)
                            {
                                textScrollview.SetActive(true);
                                Transform content = textScrollview.transform.Find("Viewport/Content");
                                Text t = content.GetComponent<Text>();
                                t.text = textAsset.text;

                                RectTransform contentRect = (RectTransform)content;
                                // Like SwitchCountryDescription, the text is positioned only after
                                // the frame's layout.
                                StartCoroutine(AdjustTextPostion(textScrollview, contentRect));
                            }
                        }

                        path = earthDataPath.audioPath[descriptionIndex];

                        if (path.Length > 0)
                        {
                            path = path.Replace("Assets/", string.Empty);
                            string[] sArray = path.Split('.');
                            string abName = sArray[0].ToLowerInvariant();
                            string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                            loadSoundCoroutine = StartCoroutine(
                                  ResourcesManager.Instance.LoadFileFromAssetBundleAsync<AudioClip>(abName, assetName,
                                  delegate (Object audioClip)
                                  {
                                      SetManualAudioButton(audioClip as AudioClip, soundAudioBtn, true);
                                  }
                                  )
                            );

                            if (!popupWindowRemoveableABDic.ContainsKey(abName))
                            {
                                popupWindowRemoveableABDic.Add(abName, assetName);
                            }
                        }
                        else
                        {
                            // With no page audio, this call returns early because show is false.
                            SetManualAudioButton(null, soundAudioBtn, false);
                        }
                    }


                    // Background sound for the object, played by bundle and asset name on the
                    // SoundAudio under guiRoot; with no path, any previous clip is cleared.
                    string soundPath = earthDataPath.soundAudioPath;
                    if (soundPath.Length > 0)
                    {
                        soundPath = soundPath.Replace("Assets/", string.Empty);
                        string[] sArray = soundPath.Split('.');
                        string abName = sArray[0].ToLowerInvariant();
                        string assetName = abName.Substring(abName.LastIndexOf("/") + 1);

                        soundAudio.PlayAsyncAudio(abName, assetName);

                        if (!popupWindowRemoveableABDic.ContainsKey(abName))
                        {
                            popupWindowRemoveableABDic.Add(abName, assetName);
                        }
                    }
                    else
                    {
                        soundAudio.ClearAudioClip();
                    }
                }
                else
                {
                    selectedGameObject.SetActive(false);
                    countryGameObject.SetActive(false);
                    textScrollview.SetActive(false);
                    Debug.Log("Not found EarthData.cs scripts on GameObject: " + selectGo.name);
                }
            }

            // The pop-up replaces the globe view: the mode helper is left, and earthRoot is hidden
            // for as long as the pop-up is open.
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.LeaveSolarSystem();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.LeaveSolarSystem();
            }

            earthRoot.SetActive(false);

            
        }
        else
        {
            // Closing: the helper's bar is restored before the panel is cleared and the globe is
            // shown again.
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystemBar();

            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystemBar();
            }

            //清除文本信息
            Transform content = textScrollview.transform.Find("Viewport/Content");
            RectTransform contentRect = (RectTransform)content;
            // Zero height and origin position keep the next text from inheriting this text's
            // scroll layout.
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, 0);
            contentRect.anchoredPosition = new Vector2(0, 0);

            ClearPopUpWindow();

            // Only the local parameter is cleared; the selected object itself is untouched.
            selectGo = null;
            descriptionIndex = 0;
            earthDataPath = null;

            //隐藏
            selectedGameObject.SetActive(false);
            countryGameObject.SetActive(false);
            textScrollview.SetActive(false);
            popUpPanel.SetActive(false);

            
            earthRoot.SetActive(true);
        }
    }

    /// <summary>
    /// 调整文本的位置
    /// </summary>
    public IEnumerator AdjustTextPostion(GameObject textGo, RectTransform r_trans)
    {

        yield return new WaitForEndOfFrame();

        if (textGo != null)
        {
            Vector2 viewPortSize = ((RectTransform)(textGo.transform)).sizeDelta;

            float delta_y = 0;

            if (r_trans.sizeDelta.y > viewPortSize.y)
            {
                delta_y = -(r_trans.sizeDelta.y - viewPortSize.y) / 2f;
            }

            r_trans.anchoredPosition = new Vector2(r_trans.anchoredPosition.x, delta_y);

            Debug.Log("r_trans.sizeDelta=" + r_trans.sizeDelta + ", viewPortSize=" + viewPortSize + ", delta_y=" + delta_y + ",r_trans.anchoredPosition=" + r_trans.anchoredPosition);

            Scrollbar scrollbar = textGo.transform.GetComponentInChildren<Scrollbar>();
            if (scrollbar != null)
            {
                if (scrollbar.isActiveAndEnabled)
                    scrollbar.value = 1;
            }
        }
    }

    /// <summary>
    /// Shows the clone full-screen on the exhibition panel, or goes back to the game panel. The
    /// parameter hides the static rttCloneGo field. Country mode and a null clone skip the camera
    /// setup but still swap panels.
    /// </summary>
    public void SelectedGoExhibition(GameObject rttCloneGo, bool show)
    {
        GameObject gameStatePanel = guiRoot.transform.Find("Canvas/GameStatePanel").gameObject;
        GameObject exhibitionPanel = guiRoot.transform.Find("Canvas/ExhibitionPanel").gameObject;

        if (show)
        {
            if (rttCloneGo != null && currentEarth.name != AppConst.ModeName_Country)
            {
                rttCameraGo.transform.parent = dimension2.transform;
                rttCameraGo.transform.localPosition = Vector3.zero;

                Camera rttCamera = rttCameraGo.GetComponent<Camera>();
                if (rttCamera == null)
                {
                    rttCamera = rttCameraGo.AddComponent<Camera>();
                }
                // Renders straight to the screen instead of a texture. It clears only depth and
                // draws layer 9 over what cameras of lower depth have drawn.
                rttCamera.nearClipPlane = 0.1f;
                rttCamera.farClipPlane = 500;
                rttCamera.depth = 0;
                rttCamera.cullingMask = 1 << 9;
                rttCamera.clearFlags = CameraClearFlags.Depth;
                rttCamera.targetTexture = null;

                // Same framing as in ShowPopUpWindow. The clone faces the camera with a -90° tilt,
                // and the camera is placed at 1.5 × the collider's top-edge length / 2 / tan(fov /
                // 2) behind it and 0.2 above.
                if (currentEarth.name == AppConst.ModeName_SolarSystem || currentEarth.name == AppConst.ModeName_EarthMoon)
                {
                    //调整Sphere 对准 Camera
                    Vector3 srcF = new Vector3(0f, 0f, 1f);
                    Vector3 dirF = rttCloneGo.transform.position - rttCameraGo.transform.position;
                    rttCloneGo.transform.localRotation = Quaternion.FromToRotation(srcF, dirF);

                    rttCloneGo.transform.Rotate(new Vector3(-90, 0, 0), Space.Self);

                    float newdis = 0;
                    BoxCollider bc = rttCloneGo.GetComponent<BoxCollider>();
                    if (bc != null)
                    {
                        Vector3 srcBoundsCenter = bc.center;
                        Vector3 srcBoundsSize = bc.size;

                        Vector3[] srcBoundsPoints = new Vector3[4];
                        srcBoundsPoints[0] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(-srcBoundsSize.x, -srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
                        srcBoundsPoints[1] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(srcBoundsSize.x, -srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
                        srcBoundsPoints[2] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(-srcBoundsSize.x, srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
                        srcBoundsPoints[3] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(srcBoundsSize.x, srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);

                        float srcBoundsWidth = Vector3.Distance(srcBoundsPoints[0], srcBoundsPoints[1]);
                        float srcBoundsHeight = Vector3.Distance(srcBoundsPoints[2], srcBoundsPoints[3]);

                        float srcFov = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
                        float k = 1.5f;
                        newdis = srcBoundsHeight * k * 0.5f / Mathf.Tan(srcFov);
                    }

                    Vector3 newPosition = rttCloneGo.transform.position + new Vector3(0, 0.2f, -newdis);

                    rttCameraGo.transform.position = newPosition;
                    rttCameraGo.transform.LookAt(rttCloneGo.transform.position + new Vector3(0, 0, 0));
                }
                else
                {
                    Vector3 srcF = new Vector3(0f, 0f, 1f);
                    Vector3 dirF = rttCloneGo.transform.position - rttCameraGo.transform.position;
                    rttCloneGo.transform.localRotation = Quaternion.FromToRotation(srcF, dirF);

                    rttCameraGo.transform.position = rttCloneGo.transform.position + new Vector3(0, 0.5f, 1f);
                    rttCameraGo.transform.LookAt(rttCloneGo.transform.position + new Vector3(0, 0, 0));
                }
            }

            //Hide Scan
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                // While exhibiting, the mode helper is left and, for earth-moon, its button
                // hidden; the hide branch below restores both.
                GameManagerSolarSystem.Instance.LeaveSolarSystem();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.LeaveSolarSystem();
                GameManagerEarthMoon.Instance.HideButton();
            }


            gameStatePanel.SetActive(false);
            exhibitionPanel.SetActive(true);
            earthRoot.SetActive(false);
        }
        else
        {
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystemBar();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystemBar();
                GameManagerEarthMoon.Instance.ShowButton();
            }

            gameStatePanel.SetActive(true);
            exhibitionPanel.SetActive(false);

            earthRoot.SetActive(true);
        }
    }

    /// <summary>
    /// 截屏
    /// </summary>
    /// <returns></returns>
    public IEnumerator Capture()
    {
        //Capture Camera
        Camera rttCamera = rttCameraGo.GetComponent<Camera>();
        if (rttCamera == null)
        {
            rttCamera = rttCameraGo.AddComponent<Camera>();
        }

        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // The cameras render in argument order into the same texture, so the render camera draws
        // over the main camera's image.
        Texture2D t2d = CaptureCamera(rect, Camera.main, rttCamera);

        yield return t2d;
        Destroy(t2d);

        yield return new WaitForSeconds(1.0f);

        ShareManager.Instance.ShowShareMenu();
    }

    /// <summary>
    /// 截图保存到 系统相册
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="camera"></param>
    /// <returns></returns>
    private Texture2D CaptureCamera(Rect rect, params Camera[] camera)
    {
        //创建一个RenderTexture对象  
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 24);
        //临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
        for (int i = 0; i < camera.Length; i++)
        {
            camera[i].targetTexture = rt;
            camera[i].Render();
        }

        //激活这个rt, 并从中中读取像素。  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        //重置相关参数，以使用camera继续在屏幕上显示  
        for (int i = 0; i < camera.Length; i++)
        {
            camera[i].targetTexture = null;
        }
        RenderTexture.active = null;
        Destroy(rt);
        //最后将这些纹理数据成一个png图片文件  
        byte[] bytes = screenShot.EncodeToPNG();
        string filename = Application.persistentDataPath + "/screenshot.png";
        System.IO.File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", filename));

        //存储到相册
        System.DateTime now = System.DateTime.Now;
        // Unpadded day, hour, minute and second. For example, the 5th at 09:07:03 gives
        // "image5973.png", so different moments can give the same name.
        string fileName = string.Format("image{0}{1}{2}{3}.png", now.Day, now.Hour, now.Minute, now.Second);

        // On Android the file goes to a fixed DCIM folder, created if missing, and the path is
        // handed to the Java plugin. On iPhone it goes to persistent data. Other platforms keep
        // only screenshot.png.
        if (Application.platform == RuntimePlatform.Android)
        {
            string androidDir = string.Format("/sdcard/DCIM/ARPhoto");
            string path = androidDir + "/" + fileName;

            if (!System.IO.Directory.Exists(androidDir))
            {
                System.IO.Directory.CreateDirectory(androidDir);
            }

            System.IO.File.WriteAllBytes(path, bytes);

            Call_SendToUnity(path);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string path = Application.persistentDataPath + "/" + fileName;
            Debug.Log("photo_album_path=" + path);

            System.IO.File.WriteAllBytes(path, bytes);
        }

        return screenShot;
    }

    /// <summary>
    /// Creates the named Java plugin object, calls its SendToUnity with the file path, and disposes
    /// it through using. AndroidJavaObject works only on Android, which is the only branch that
    /// calls this.
    /// </summary>
    public void Call_SendToUnity(string path)
    {
        using (AndroidJavaObject jo = new AndroidJavaObject("com.album.albumplugin.AlbumPlugin"))
        {
            jo.Call("SendToUnity", path);
        }
    }

    /// <summary>
    /// 点击放大所选中的物体
    /// </summary>
    /// <param name="go"></param>
    /// <param name="click"></param>
    public void ScaleSelectedGo(GameObject go, bool click)
    {
        if (go != null && go.name != "Sphere01")
        {
            GameManagerSolarSystem.Instance.ClearLookAtGo();
            GameManagerEarthMoon.Instance.ClearLookAtGo();
            if (click)
            {
                if (currentEarth.name != AppConst.ModeName_Country && currentEarth.name != AppConst.ModeName_SolarSystem && currentEarth.name != AppConst.ModeName_EarthMoon)
                {
                    childrenBackupScale = go.transform.localScale;
                    go.transform.localScale = go.transform.localScale * 1.5f;
                }
            }
            else
            {
                if (currentEarth.name != AppConst.ModeName_Country && currentEarth.name != AppConst.ModeName_SolarSystem && currentEarth.name != AppConst.ModeName_EarthMoon)
                {
                    go.transform.localScale = childrenBackupScale;
                    childrenBackupScale = Vector3.zero;
                }

                ShowPopUpWindow(go, true);
            }
        }
    }

    /// <summary>
    /// Adds a BoxCollider to every direct child of &lt;mode&gt;/Sphere01 under earthRoot that lacks
    /// one, skipping "youting", so those children can be tapped. Deeper descendants get none. The
    /// mode object must have a Sphere01 child.
    /// </summary>
    private void AddBoxColliderToCurrentEarth(GameObject earth)
    {
        GameObject sphere = earthRoot.transform.Find(earth.name + "/Sphere01").gameObject;

        //添加box碰撞体
        if (sphere != null)
        {
            Transform[] transList = sphere.GetComponentsInChildren<Transform>();

            // Starts at 1 to skip sphere itself, and only direct children get colliders, so they can
            // be tapped. "youting" is excluded.
            for (int i = 1; i < transList.Length; i++)
            {
                Transform child = transList[i];

                if (child.parent == sphere.transform)
                {
                    if (child.name == "youting")
                    {
                        continue;
                    }

                    if (child.gameObject.GetComponent<BoxCollider>() == null)
                    {
                        child.gameObject.AddComponent<BoxCollider>();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns to the scanning state: the scan edge is shown, the globe hidden, and earthRoot reset
    /// to the pose saved in Initialize.
    /// </summary>
    public void HideEarth()
    {
        scanEffectGo.SetActive(true);
        currentEarth.SetActive(false);

        earthRoot.transform.position = earthBackupPostion;
        earthRoot.transform.localScale = earthBackupScale;
        earthRoot.transform.rotation = earthBackupRotation;
    }

    /// <summary>
    /// Seconds counted by FixedUpdate since the target was lost; reaching 1 starts DetachToTarget.
    /// </summary>
    float lostTargetTime;

    /// <summary>
    /// Ties the globe to the tracked target. A visible globe is eased toward the target each step:
    /// position and rotation move by deltaTime × 4 of the remaining gap, scale by deltaTime × 10.
    /// At a 0.02 s step that is 8% and 20%. A hidden globe is shown, snapped onto the target and
    /// greeted with the "attach" sound. The earth camera copies the main camera's pose and FOV; the
    /// main camera then draws layers 8 and 9, and the earth camera draws nothing.
    /// </summary>
    void AttachToTarget(GameObject targetobj)
    {
        scanEffectGo.SetActive(false);

        if (currentEarth != null)
        {
            if (currentEarth.activeSelf)
            {
                earthRoot.transform.position = Vector3.Lerp(earthRoot.transform.position, targetobj.transform.position, Time.deltaTime * 4);
                earthRoot.transform.localScale = Vector3.Lerp(earthRoot.transform.localScale, targetobj.transform.localScale, Time.deltaTime * 10);
                earthRoot.transform.rotation = Quaternion.Lerp(earthRoot.transform.rotation, targetobj.transform.rotation, Time.deltaTime * 4);
            }
            else
            {
                currentEarth.SetActive(true);
                earthRoot.transform.position = targetobj.transform.position;
                earthRoot.transform.localScale = targetobj.transform.localScale;
                earthRoot.transform.rotation = targetobj.transform.rotation;

                DataAudio.Instance.StopAudioClip();
                DataAudio.Instance.PlayAudioClip(Resources.Load<AudioClip>("attach"), 0.0f);
            }
        }

        Camera mainCamera = Camera.main;
        earthCameraGo.transform.position = mainCamera.gameObject.transform.position;
        earthCameraGo.transform.rotation = mainCamera.gameObject.transform.rotation;

        mainCamera.cullingMask = 1 << 8 | 1 << 9;
        GameManagerBase.earthCamera.cullingMask = 0;

        //相机FOV校准
        GameManagerBase.earthCamera.fieldOfView = mainCamera.fieldOfView;

        if (currentMode == AppConst.ModeName_Aviation)
        {
            ShowStars();
        }
    }

    /// <summary>
    /// True once the detached view is fitted; while true and no target is seen, FixedUpdate does
    /// nothing further. Starting true means nothing is detached before the first attach.
    /// </summary>
    bool fitFinishFlag = true;

    /// <summary>
    /// Reverses the layer split (main camera layer 8, earth camera layer 9) and eases earthRoot
    /// back to its saved pose, with the saved yaw plus the last target's longitude. The earth
    /// camera is eased toward a point 0.1 above and 4.5 behind earthRoot along world -Z. Once
    /// within 0.1 of it, position, scale and camera snap into place, fitFinishFlag stops further
    /// calls, and the helpers restart their bar and default focus. Rotation is not snapped.
    /// </summary>
    void DetachToTarget()
    {
        //Backup Camera detected
        Camera mainCamera = Camera.main;
        mainCamera.cullingMask = 1 << 8;
        GameManagerBase.earthCamera.cullingMask = 1 << 9;

        //相机FOV校准
        GameManagerBase.earthCamera.fieldOfView = mainCamera.fieldOfView;

        earthRoot.transform.position = Vector3.Lerp(earthRoot.transform.position, earthBackupPostion, Time.deltaTime * 4);
        earthRoot.transform.localScale = Vector3.Lerp(earthRoot.transform.localScale, earthBackupScale, Time.deltaTime * 4);
        earthRoot.transform.rotation = Quaternion.Lerp(earthRoot.transform.rotation, Quaternion.Euler(earthBackupRotation.eulerAngles.x, earthBackupRotation.eulerAngles.y + longitude, earthBackupRotation.eulerAngles.z), Time.deltaTime * 2);

        Vector3 targetPosition = earthRoot.transform.position + new Vector3(0, 0.1f, -4.5f);
        earthCameraGo.transform.position = Vector3.Lerp(earthCameraGo.transform.position, targetPosition, Time.deltaTime * 4);
        earthCameraGo.transform.LookAt(earthRoot.transform.position);

        //                  Displacement
        float distance = Vector3.Distance(targetPosition, earthCameraGo.transform.position);
        if (distance < 0.1f)
        {
            fitFinishFlag = true;

            earthRoot.transform.position = earthBackupPostion;
            earthRoot.transform.localScale = earthBackupScale;

            targetPosition = earthRoot.transform.position + new Vector3(0, 0.1f, -4.5f);

            earthCameraGo.transform.position = targetPosition;
            earthCameraGo.transform.LookAt(earthRoot.transform.position);

            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystemBar();
                GameManagerSolarSystem.Instance.SetLookAtSun();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystemBar();
                GameManagerEarthMoon.Instance.SetLookAtEarth();
            }
        }
    }

    /// <summary>
    /// Frames lookatObject with the earth camera using the same distance formula as the pop-up
    /// view. The camera's current distance is stored in CameraView.upperDistance before the move.
    /// Objects without a BoxCollider are left unframed.
    /// </summary>
    public void FitToScreenSize(GameObject lookatObject)
    {
        BoxCollider bc = lookatObject.GetComponent<BoxCollider>();

        if (bc != null)
        {
            float distance = Vector3.Distance(earthCameraGo.transform.position, lookatObject.transform.position);
            CameraView.Instance.upperDistance = distance;

            Vector3 srcBoundsCenter = bc.center;
            Vector3 srcBoundsSize = bc.size;

            Vector3[] srcBoundsPoints = new Vector3[4];
            srcBoundsPoints[0] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(-srcBoundsSize.x, -srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
            srcBoundsPoints[1] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(srcBoundsSize.x, -srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
            srcBoundsPoints[2] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(-srcBoundsSize.x, srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);
            srcBoundsPoints[3] = bc.transform.TransformPoint(srcBoundsCenter + (new Vector3(srcBoundsSize.x, srcBoundsSize.y, -srcBoundsSize.z)) * 0.5f);

            float srcBoundsWidth = Vector3.Distance(srcBoundsPoints[0], srcBoundsPoints[1]);
            float srcBoundsHeight = Vector3.Distance(srcBoundsPoints[2], srcBoundsPoints[3]);

            float srcFov = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float k = 1.5f;
            float dist = srcBoundsHeight * k * 0.5f / Mathf.Tan(srcFov);

            Vector3 newPosition = lookatObject.transform.position + new Vector3(0, 0.2f, -dist);

            earthCameraGo.transform.position = newPosition;
            earthCameraGo.transform.LookAt(lookatObject.transform.position, Vector3.up);
        }
    }

    private void SwitchARTracker(bool enable)
    {
    }

    /// <summary>
    /// Shows the globe without a target: the scan edge is hidden, earthRoot gets its saved position
    /// and scale, and the earth camera sits 0.1 above and 4.5 behind. Rotation is left as is.
    /// fitFinishFlag is set so FixedUpdate does not start easing afterwards.
    /// </summary>
    public void AutoShowEarth()
    {
        if (currentEarth != null)
        {
            scanEffectGo.SetActive(false);
            currentEarth.SetActive(true);

            fitFinishFlag = true;

            earthRoot.transform.position = earthBackupPostion;
            earthRoot.transform.localScale = earthBackupScale;

            Vector3 targetPosition = earthRoot.transform.position + new Vector3(0, 0.1f, -4.5f);

            earthCameraGo.transform.position = targetPosition;
            earthCameraGo.transform.LookAt(earthRoot.transform.position);

            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystemBar();
                GameManagerSolarSystem.Instance.SetLookAtSun();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystemBar();
                GameManagerEarthMoon.Instance.SetLookAtEarth();
            }
        }
    }

    /// <summary>
    /// The switching animation is advanced per rendered frame, while the globe logic runs in
    /// FixedUpdate.
    /// </summary>
    void Update()
    {
        if (isSwitchingMode)
        {
            UpdateSwitchingEffect();
        }
    }

    /// <summary>
    /// Each step first runs the active mode's helper updates. It then takes the first active image
    /// target, in dictionary order, as the anchor: the target's first descendant after itself
    /// (ts[1]), so a target needs at least one child. A found target attaches and resets the lost
    /// timer. Otherwise, after about a second, DetachToTarget runs every step until fitFinishFlag
    /// is set.
    /// </summary>
    void FixedUpdate()
    {
        if (!GameUpdateFlag)
        {
            return;
        }

        if (currentEarth != null)
        {
            // The earth-moon pop-up update runs even while the globe is hidden.
            if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.updatePopupWindow();
            }

            if (currentEarth.activeSelf)
            {
                if (currentEarth.name == AppConst.ModeName_SolarSystem)
                {
                    if (!GameManagerSolarSystem.Instance.isLookAtGoNull())
                    {
                        // Outside free mode the camera refits to the solar helper's focus every
                        // step; focusing on the sun switches free mode on.
                        if (!GameManagerSolarSystem.Instance.Freedom_Mode)
                        {
                            FitToScreenSize(GameManagerSolarSystem.Instance.GetLookAtGo());

                            if (GameManagerSolarSystem.Instance.isLookingAtSun())
                            {
                                GameManagerSolarSystem.Instance.Freedom_Mode = true;
                            }
                        }
                    }

                    //太陽系能检测到Target 就一直更新Solarsystem
                    GameManagerSolarSystem.Instance.updateSolarSystem();
                }
                else if (currentEarth.name == AppConst.ModeName_EarthMoon)
                {
                    //自转
                    if (!isAttachingTarget)
                    {
                        GameManagerEarthMoon.Instance.UpdateAutogiration();
                    }

                    // With a focus object set, revolution is updated and the camera refitted each
                    // step; moon motion updates regardless.
                    if (!GameManagerEarthMoon.Instance.isLookAtGoNull())
                    {
                        GameManagerEarthMoon.Instance.UpdateRevolution();
                        FitToScreenSize(GameManagerEarthMoon.Instance.GetLookAtGo());
                    }

                    //公转
                    GameManagerEarthMoon.Instance.UpdateMoonRevolutionAndAutogiration();
                }
            }
        }

        GameObject lookatObject = null;

        foreach (KeyValuePair<string, EasyImageTargetBehaviour> pair in ResourcesManager.Instance.imageTargetDic)
        {
            GameObject go = pair.Value.gameObject;

            if (go.activeSelf)
            {
                TargetData TargetDataScript = go.GetComponent<TargetData>();

                if (TargetDataScript != null)
                {
                    // Overwritten by every step with an active target that has TargetData, so the
                    // last target seen decides the detach yaw.
                    longitude = TargetDataScript.longitude;
                    latitude = TargetDataScript.latitude;
                }

                Transform[] ts = go.GetComponentsInChildren<Transform>();
                lookatObject = ts[1].gameObject;

                break;
            }

        }

        if (lookatObject != null)
        {
            // Runs only on the step attaching begins, because isAttachingTarget is set true below
            // for every later step.
            if (!isAttachingTarget)
            {

                if (currentEarth != null)
                {
                    if (currentEarth.name == AppConst.ModeName_SolarSystem)
                    {
                        GameManagerSolarSystem.Instance.LeaveSolarSystem();
                    }
                    else if (currentEarth.name == AppConst.ModeName_EarthMoon)
                    {
                        GameManagerEarthMoon.Instance.LeaveSolarSystem();
                        GameManagerEarthMoon.Instance.ResetEarthPos();
                    }
                }
            }

            // Gives the anchor its parent's local scale, so AttachToTarget's scale target follows
            // the image target's scale.
            lookatObject.transform.localScale = lookatObject.transform.parent.localScale;

            AttachToTarget(lookatObject);
            lostTargetTime = 0;
            fitFinishFlag = false;

            isAttachingTarget = true;
        }
        else
        {
            isAttachingTarget = false;
            if (fitFinishFlag)
                return;

            if (currentEarth != null)
            {
                if (currentEarth.activeSelf)
                {
                    // Time.deltaTime inside FixedUpdate is the fixed step, so with 0.02 s about 50
                    // steps pass before detaching starts.
                    if (lostTargetTime < 1f)
                    {
                        lostTargetTime += Time.deltaTime;
                    }
                    else
                    {
                        DetachToTarget();
                    }
                }
            }
        }
    }
}
