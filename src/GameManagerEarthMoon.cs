/*
 * Drives the earth-moon scene under earthRoot and its info popup. InitSolarSystem scans the active
 * children of the Sphere01 node into name-keyed dictionaries. The motion methods read those
 * dictionaries each frame to turn earth and moon by Time.deltaTime and to aim the sun light and
 * sun particles. Before InitSolarSystem runs, the dictionaries are empty, so every lookup fails
 * and those methods do nothing. The earth and moon buttons open ShowPopUpWindow2, which loads text
 * and audio from asset bundles and records each bundle path. On close, ClearPopUpWindow unloads
 * those bundles.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using System;

public class GameManagerEarthMoon : GameManagerBase
{

    /// <summary>
    /// Set in Awake, so it is null before then, and a later Awake of another instance replaces it.
    /// </summary>
    private static GameManagerEarthMoon _Instance;
    public static GameManagerEarthMoon Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// Keys are GameObject names. InitSolarSystem fills it with the active direct children of
    /// Sphere01, and a repeated name makes Add throw there.
    /// </summary>
    public Dictionary<string, Transform> SolarSystemDic = new Dictionary<string, Transform>();//太阳系
    /// <summary>
    /// Holds only the nodes named earth or moon from earth's own subtree; the moon motion and the
    /// earth-moon line read it.
    /// </summary>
    public Dictionary<string, Transform> EarthMoonSystemDic = new Dictionary<string, Transform>();//地月

    public Shader lightshader;

    /// <summary>
    /// Target set by SetLookAtEarth, read through GetLookAtGo and isLookAtGoNull, and cleared by
    /// ClearLookAtGo and LeaveSolarSystem.
    /// </summary>
    private GameObject currentSolarSystemLookAtGo;
    /// <summary>
    /// Keeps its default value until InitSolarSystem finds an active earth.
    /// </summary>
    private Vector3 earth_pos_bak;
    private Quaternion earth_rotation_bak;

    private void Awake()
    {
        _Instance = this;
    }

    protected override void ChildStart()
    {

    }

    /// <summary>
    /// If InitSolarSystem found no earth, nothing changes and any earlier target stays.
    /// </summary>
    public void SetLookAtEarth()
    {
        Transform earth = null;
        if (SolarSystemDic.TryGetValue("earth", out earth))
        {
            currentSolarSystemLookAtGo = earth.gameObject;
        }
    }

    public GameObject GetLookAtGo()
    {
        return this.currentSolarSystemLookAtGo;

    }

    public bool isLookAtGoNull()
    {
        return this.currentSolarSystemLookAtGo == null;
    }

    public void ClearLookAtGo()
    {
        this.currentSolarSystemLookAtGo = null;
    }


    public void IntoSolarSystem()
    {

    }

    public void LeaveSolarSystem()
    {
        ClearLookAtGo();
        ShowSolarSystemMenu(false);
        // Drops the cached center_point2 reference; the next InitSolarSystem looks it up again.
        earthMoonSystemLine = null;
    }


    /// <summary>
    /// center_point2, cached by InitLineEarthMoonSystem; UpdateMoonRevolutionAndAutogiration looks
    /// up the same node again by path.
    /// </summary>
    GameObject earthMoonSystemLine;

    public void InitSolarSystem()
    {
        GameObject sphere = earthRoot.transform.Find(AppConst.ModeName_EarthMoon + "/Sphere01").gameObject; //太阳系
        if (sphere != null)
        {
            Transform[] ts = sphere.GetComponentsInChildren<Transform>();
            // Both dictionaries are rebuilt from scratch, so calling this again discards the
            // earlier entries.
            SolarSystemDic = new Dictionary<string, Transform>();
            EarthMoonSystemDic = new Dictionary<string, Transform>();
            // Index 0 is Sphere01 itself, so the loop starts at 1. Deeper nodes are visited too,
            // but only direct children of Sphere01 are kept.
            for (int i = 1; i < ts.Length; i++)
            {
                Transform child = ts[i];
                // activeSelf is checked on each node, so a child that is disabled on its own is
                // skipped.
                if (child.gameObject.activeSelf == false)
                {
                    continue;
                }
                if (child.parent == sphere.transform)
                {
                    this.SolarSystemDic.Add(child.name, child);
                    if (child.name == "earth")
                    {
                        // Starting pose of earth. ResetEarthPos puts it back from these values.
                        earth_pos_bak = child.position;
                        earth_rotation_bak = child.rotation;
                        // earthTransforms[0] is earth itself. Only nodes named earth or moon are kept, and a
                        // second node with either name makes Add throw.
                        Transform[] earthTransforms = child.GetComponentsInChildren<Transform>();
                        for (int j = 0; j < earthTransforms.Length; j++)
                        {
                            if (earthTransforms[j].name == "earth" || earthTransforms[j].name == "moon")
                            {
                                this.EarthMoonSystemDic.Add(earthTransforms[j].name, earthTransforms[j]);
                            }

                        }
                    }
                }

            }
            // The lines need both dictionaries filled, so they are set up only after the scan.
            InitLineSolarSystem();
            InitLineEarthMoonSystem();
            // Re-arms the one-time attachment of center_point2 to earth in
            // UpdateMoonRevolutionAndAutogiration.
            awakeFlag = false;
        }
    }

    /// <summary>
    /// Centers center_point1 on the sun whenever a sun entry exists. Its TrollDrawLine radius is
    /// set only when earth also exists and the component is present.
    /// </summary>
    private void InitLineSolarSystem()
    {
        Transform sun = null;
        if (SolarSystemDic.TryGetValue("sun", out sun))
        {
            GameObject go = earthRoot.transform.Find(AppConst.ModeName_EarthMoon + "/center_point1").gameObject;

            go.transform.position = sun.position;
            Transform earth = null;
            if (SolarSystemDic.TryGetValue("earth", out earth))
            {
                float radius = 0;
                // The point is moved in world space, but the radius is measured between local
                // positions. For example, local (0,0,0) and (3,0,4) give a radius of 5.
                radius = Vector3.Distance(go.transform.localPosition, earth.transform.localPosition);
                TrollDrawLine tdl = go.GetComponent<TrollDrawLine>();
                if (tdl != null)
                {
                    tdl.radius = radius;
                }
            }
        }
    }
    /// <summary>
    /// Same idea for the moon orbit: center_point2 is cached in earthMoonSystemLine and its radius
    /// is the local distance to the moon. The point itself is not moved.
    /// </summary>
    private void InitLineEarthMoonSystem()
    {
        Transform earth = null;
        if (EarthMoonSystemDic.TryGetValue("earth", out earth))
        {
            this.earthMoonSystemLine = earthRoot.transform.Find(AppConst.ModeName_EarthMoon + "/center_point2").gameObject;
            Transform moon = null;
            if (EarthMoonSystemDic.TryGetValue("moon", out moon))
            {
                float radius = 0;
                radius = Vector3.Distance(this.earthMoonSystemLine.transform.localPosition, moon.transform.localPosition);
                TrollDrawLine tdl = this.earthMoonSystemLine.GetComponent<TrollDrawLine>();
                if (tdl != null)
                {
                    tdl.radius = radius;
                }
            }
        }
    }

    private void HandleEarthMoonLine()
    {

    }

    /// <summary>
    /// Does nothing if no earth entry was found.
    /// </summary>
    public void ResetEarthPos()
    {
        Transform earth = null;
        if (SolarSystemDic.TryGetValue("earth", out earth))
        {
            // Earth goes back to its saved starting pose.
            earth.position = earth_pos_bak;
            earth.rotation = earth_rotation_bak;
        }
    }

    public void ShowSolarSystemMenu(bool show)
    {

    }

    public void SelectedSolarSystemOnBar(GameObject go)
    {

    }
    public GameObject earthMoonBtn;
    /// <summary>
    /// Both buttons share OnButtonClick, which tells them apart by finding the children again.
    /// Assigning onClick replaces the earlier handler instead of adding another.
    /// </summary>
    public void InitButton()
    {
        GameObject earthBtn = this.earthMoonBtn.transform.Find("earth_btn").gameObject;
        EventTriggerListener.Get(earthBtn).onClick = OnButtonClick;
        GameObject moonBtn = this.earthMoonBtn.transform.Find("moon_btn").gameObject;
        EventTriggerListener.Get(moonBtn).onClick = OnButtonClick;
    }

    public void HideButton()
    {
        earthMoonBtn.SetActive(false);
    }

    public void ShowButton()
    {
        earthMoonBtn.SetActive(true);
    }

    /// <summary>
    /// earth_btn opens the animation2 popup and moon_btn opens the animation1 popup; any other
    /// object is ignored.
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        if (go == this.earthMoonBtn.transform.Find("earth_btn").gameObject)
        {
            Debug.Log(" earth_btn OnClick()");
            ShowPopUpWindow2(2, true);
        }
        else if (go == this.earthMoonBtn.transform.Find("moon_btn").gameObject)
        {
            Debug.Log(" moon_btn OnClick()");
            ShowPopUpWindow2(1, true);
        }
    }

    public void InitSolarSystemBar()
    {

    }

    public delegate void SendGameObjectEventHandler(List<GameObject> goList);

    //定义事件
    public event SendGameObjectEventHandler SendGameObject;
    public void OnSendGameObject(List<GameObject> goList)
    {

    }

    private void CleanSolarSystemMenu()
    {

    }

    /// <summary>
    /// Becomes false after InitSolarSystem and true once center_point2 has been attached to earth.
    /// </summary>
    bool awakeFlag;
    /// <summary>
    /// 月球太阳系的月球自转公转
    /// </summary>
    public void UpdateMoonRevolutionAndAutogiration()
    {

        //首次加载太阳系的月球时候会弧度转圈儿
        if (awakeFlag == false)
        {
            // Retried every frame, refreshing the radius, until the moon line's TrollDrawLine is
            // active and enabled. Then center_point2 is reparented under earth, tilted 90 degrees
            // about X with unit scale, so it follows earth from then on.
            Transform earth = null;
            if (EarthMoonSystemDic.TryGetValue("earth", out earth))
            {
                GameObject go = earthRoot.transform.Find(AppConst.ModeName_EarthMoon + "/center_point2").gameObject;
                Transform moon = null;
                if (EarthMoonSystemDic.TryGetValue("moon", out moon))
                {
                    float radius = 0;
                    radius = Vector3.Distance(go.transform.localPosition, moon.transform.localPosition);
                    TrollDrawLine tdl = go.GetComponent<TrollDrawLine>();
                    if (tdl != null)
                    {
                        tdl.radius = radius;
                        if (tdl.isActiveAndEnabled)
                        {

                            awakeFlag = true;
                            go.transform.SetParent(earth);
                            go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                            go.transform.localScale = Vector3.one;
                        }
                    }
                }
            }
        }
        // The moon motion needs sun, earth and moon. The light needs sun and earth, and the
        // particles need only the sun.
        Transform sun = null;
        if (SolarSystemDic.TryGetValue("sun", out sun))
        {
            Transform earth = null;
            if (EarthMoonSystemDic.TryGetValue("earth", out earth))
            {
                Vector3 from = earth.position;
                Transform moon = null;
                if (EarthMoonSystemDic.TryGetValue("moon", out moon))
                {
                    // Each second the moon spins 10 degrees about its own Y and orbits earth's
                    // position 30 degrees about earth's forward axis, both negative. At 0.02 s per
                    // frame that is 0.2 and 0.6 degrees per frame.
                    moon.Rotate(0f, -10 * Time.deltaTime, 0, Space.Self);
                    moon.RotateAround(from, earth.forward, -30.0f * Time.deltaTime);
                }
                // A child named sun_light under sun is expected here; it is aimed at earth every
                // frame.
                Transform sun_light = sun.Find("sun_light");
                sun_light.LookAt(from);

            }
            //粒子系统看向摄像头
            ParticleSystem[] pss = sun.GetComponentsInChildren<ParticleSystem>();
            // Every particle system under the sun is turned toward the earth camera each frame.
            foreach (ParticleSystem ps in pss)
            {
                ps.transform.LookAt(earthCameraGo.transform);
            }
        }
    }


    /// <summary>
    /// 太阳系的原来的公转
    /// </summary>
    public void UpdateRevolution()
    {
        Transform sun = null;
        if (SolarSystemDic.TryGetValue("sun", out sun))
        {
            Transform earth = null;
            if (SolarSystemDic.TryGetValue("earth", out earth))
            {
                // Earth orbits the sun's position about the sun's forward axis at 10 degrees per
                // second, so a full turn takes 36 seconds.
                earth.RotateAround(sun.position, sun.forward, -10.0f * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// 太阳系的原来的自转
    /// </summary>
    public void UpdateAutogiration()
    {
        Transform sun = null;
        if (SolarSystemDic.TryGetValue("sun", out sun))
        {
            Transform earth = null;
            if (SolarSystemDic.TryGetValue("earth", out earth))
            {
                // Earth spins about its local Z at 15 degrees per second, which is 24 seconds per
                // turn.
                earth.Rotate(0, 0, -15 * Time.deltaTime, Space.Self);
            }
        }
    }

    public void updateSolarSystem()
    {


    }

    #region 展览资料
    /// <summary>
    /// Sprite numbers are shown in this order, one per step. There are 15 entries, at indices 0 to
    /// 14.
    /// </summary>
    private int[] frameList = new int[] { 1, 2, 3, 4, 5, 6, 7, 6, 7, 6, 8, 9, 10, 11, 12 };

    /// <summary>
    /// 更新图标
    /// </summary>
    public void updatePopupWindow()
    {
        // Steps only while a popup animation is open. The animation2 child reads folder 2; any
        // other child reads folder 1.
        if (animation != null)
        {
            int animation_index = 1;
            if (animation.name == "animation2")
            {
                animation_index = 2;
            }
            // time is reset to 0 rather than reduced, so steps come at least 0.2 s apart. At 60
            // fps, the 13th frame (about 0.217 s) triggers a step.
            time += Time.deltaTime;
            if (time > 0.2f)
            {
                time = 0;
                Image image = animation.transform.GetComponent<Image>();
                if (image == null)
                {
                    return;
                }
                // The load uses the current sprite's type, so the Image must already hold a
                // sprite. The frame index is not reset between popups, so a new popup continues
                // the cycle where the last one stopped.
                image.sprite = Resources.Load("ui/earthmoon_animation/" + animation_index + "/" + frameList[exhibitionButtonFrame], image.sprite.GetType()) as Sprite;
                image.SetNativeSize();
                exhibitionButtonFrame++;
                // Wraps after the 15th entry, so one full cycle is 15 steps, taking about 3 s or
                // more.
                if (exhibitionButtonFrame >= frameList.Length)
                {
                    exhibitionButtonFrame = 0;
                }
            }
        }
    }
    private float time;
    private int exhibitionButtonFrame;//更新动画
    /// <summary>
    /// Data component of the open animation child; it is null while the popup is closed.
    /// </summary>
    private EarthDataPath earthDataPath;
    /// <summary>
    /// 隐藏和显示
    /// </summary>
    GameObject soundAudioBtn;
    /// <summary>
    /// Host object for PopUpWindowAudio. It is recreated on every ShowPopUpWindow2 call and
    /// destroyed by ClearPopUpWindow.
    /// </summary>
    private GameObject popUpAudioGo;
    private PopUpWindowAudio popUpWindowAudio;
    /// <summary>
    /// The key is the bundle path and the value is the asset name; ClearPopUpWindow unloads every
    /// path listed here.
    /// </summary>
    private Dictionary<string, string> popupWindowRemoveableABDic = new Dictionary<string, string>();//资源路径和prefab拼起来的字符串
    /// <summary>
    /// Toggles the sound button's child Image named On, searching inactive children too; if several
    /// match, the last one found is used. Returns without effect until a popup has set the button.
    /// </summary>
    public void SoundBtnManager(bool show)
    {
        if (soundAudioBtn == null)
        {
            return;
        }
        GameObject actived_go = null;
        Image[] images = soundAudioBtn.transform.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].name == "On")
            {
                actived_go = images[i].gameObject;
            }
        }
        if (show)
        {
            actived_go.SetActive(true);
        }
        else
        {
            actived_go.SetActive(false);
        }
    }
    /// <summary>
    /// 播放or暂停
    /// </summary>
    /// <param name="ac"></param>
    void OnManualAudioButtonClick(AudioClip ac)
    {
        // Works as a toggle: when idle it starts the clip and shows On; otherwise it stops
        // playback and hides On.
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
    /// Removes every listener from the sound button's Button, including the toggle added by
    /// SetManualAudioButton.
    /// </summary>
    void RemoveManualAudioButtonListener(GameObject soundBtn)
    {
        Button btn = soundBtn.GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// 添加点击
    /// </summary>
    /// <param name="ac"></param>
    /// <param name="soundBtn"></param>
    /// <param name="show"></param>
    void SetManualAudioButton(AudioClip ac, GameObject soundBtn, bool show)
    {
        // Nothing happens when the button or audio component is missing or show is false. A null
        // clip hides the button instead.
        if (soundBtn == null || popUpWindowAudio == null)
        {
            return;
        }
        if (!show)
        {
            return;
        }
        if (ac == null)
        {
            soundBtn.SetActive(false);
            return;
        }

        // The clip starts playing as soon as it arrives, before the user presses anything.
        popUpWindowAudio.PreferAudio(ac);
        popUpWindowAudio.PlayAsyncAudio(ac);

        soundBtn.SetActive(true);
        // Old listeners are removed first, so a reopened popup holds one toggle bound to the
        // current clip.
        RemoveManualAudioButtonListener(soundBtn);
        soundBtn.GetComponent<Button>().onClick.AddListener(delegate { OnManualAudioButtonClick(ac); });
        SoundBtnManager(true);
    }


    /// <summary>
    /// 显示进度条窗口 btn_index：按钮序列号，show：开关标志
    /// </summary>
    GameObject animation;
    int descriptionIndex = 0;//当前要显示的解说
    /// <summary>
    /// btn_index picks the child animation1 or animation2. show false closes the popup and shows
    /// the 3D scene again.
    /// </summary>
    public void ShowPopUpWindow2(int btn_index, bool show)
    {
        // Every call, whether opening or closing, first destroys the previous audio host and
        // builds a new one. It also hides the sound button and description until content is found.
        GameObject popUpPanel = guiRoot.transform.Find("Canvas/PopUpPanel2").gameObject;
        GameObject descriptionScroll = popUpPanel.transform.Find("TextScrollView").gameObject;//解说词
        //init
        GameObject.DestroyImmediate(popUpAudioGo);//把之前弄出来的销毁
        popUpAudioGo = new GameObject("popUpAudioGo");
        popUpAudioGo.transform.SetParent(popUpPanel.transform);
        // A new GameObject has only a Transform, so this check always adds the component.
        if (popUpAudioGo.GetComponent<PopUpWindowAudio>() == null)
        {
            popUpWindowAudio = popUpAudioGo.AddComponent<PopUpWindowAudio>();
        }

        soundAudioBtn = popUpPanel.transform.Find("TextScrollView/Button_Sound").gameObject;
        soundAudioBtn.SetActive(false);
        descriptionScroll.SetActive(false);
        if (show)
        {
            // btn_index is appended to the name: 1 gives animation1 and 2 gives animation2.
            animation = popUpPanel.transform.Find("animation" + btn_index).gameObject;
            popUpPanel.SetActive(true);
            earthDataPath = animation.GetComponent<EarthDataPath>();
            if (earthDataPath != null)
            {
                LanguageManager.Instance.OperateEarthData(earthDataPath);
                #region load music and add button listener
                //注意！打包之前在这里做一个处理看是否有解说音频路径，有的话就初始化一个解说按钮可以播放解说音频，没有的话 ，就把解说按钮禁用就好
                string path = earthDataPath.signAudioPath;
                // An empty signAudioPath skips the sign audio.
                if (path.Length > 0)
                {
                    // Example of the path steps: Assets/Audio/Intro.mp3 becomes Audio/Intro.mp3,
                    // then Audio/Intro, then audio/intro, with asset name intro. Every Assets/ is
                    // removed, and only the text before the first dot is kept.
                    path = path.Replace("Assets/", string.Empty);
                    string[] parts = path.Split('.');
                    string resPath = parts[0].ToLowerInvariant();
                    string prefab = resPath.Substring(resPath.LastIndexOf("/") + 1);



                    popUpWindowAudio.AddAsyncAudioList(resPath, prefab);
                    // ContainsKey keeps Add from throwing when the same bundle path appears again.
                    if (!popupWindowRemoveableABDic.ContainsKey(resPath))
                    {
                        popupWindowRemoveableABDic.Add(resPath, prefab);
                    }
                }
                #endregion
                #region add button listener
                animation.SetActive(true);
                #endregion
                descriptionIndex = 0;//设置为0表示初始显示前面这里显示的是第0段解说,可交互
                // Only the first description and the first audio entries are used. audioPath[0] is
                // also read here, so audioPath must hold an entry whenever descriptionPath does.
                if (earthDataPath.descriptionPath.Count > 0)
                {
                    descriptionIndex = 0;
                    path = earthDataPath.descriptionPath[descriptionIndex];
                    //解说文本
                    if (path.Length > 0)
                    {
                        path = path.Replace("Assets/", string.Empty);
                        string[] parts = path.Split('.');
                        string resPath = parts[0].ToLowerInvariant();
                        string prefab = resPath.Substring(resPath.LastIndexOf("/") + 1);
                        // The text loads synchronously, while the audio below loads in a
                        // coroutine.
                        TextAsset text = UnityAllSceneSingleton<ResourcesManager>.Instance.LoadFileFromAssetBundle<TextAsset>(resPath, prefab);
                        if (!popupWindowRemoveableABDic.ContainsKey(resPath))
                        {
                            popupWindowRemoveableABDic.Add(resPath, prefab);
                        }
                        if (text != null)
                        {
                            descriptionScroll.SetActive(true);
                            Scrollbar scrollBar = descriptionScroll.transform.GetComponentInChildren<Scrollbar>();
                            if (scrollBar != null && scrollBar.isActiveAndEnabled == true)
                            {
                                // The scroll value is reset to 1 each time the description is
                                // shown.
                                scrollBar.value = 1;
                            }
                            Transform ts = descriptionScroll.transform.Find("Viewport/Content");
                            Text te = ts.GetComponent<Text>();
                            te.text = text.text;

                        }
                    }
                    //解说音频
                    path = earthDataPath.audioPath[descriptionIndex];
                    if (path.Length > 0)
                    {
                        path = path.Replace("Assets/", string.Empty);
                        string[] parts = path.Split('.');
                        string resPath = parts[0].ToLowerInvariant();
                        string prefab = resPath.Substring(resPath.LastIndexOf("/") + 1);
                        // The callback runs once the clip has loaded and binds the sound button to
                        // that clip.
                        StartCoroutine(UnityAllSceneSingleton<ResourcesManager>.Instance.LoadFileFromAssetBundleAsync<AudioClip>(resPath, prefab, audioClip =>
                        {
                            SetManualAudioButton(audioClip as AudioClip, soundAudioBtn, true);
                        }));
                        if (!popupWindowRemoveableABDic.ContainsKey(resPath))
                        {
                            popupWindowRemoveableABDic.Add(resPath, prefab);
                        }

                    }
                    else
                    {
                        // With no audio path, the button stays hidden from the earlier step,
                        // because show false returns early.
                        SetManualAudioButton(null, soundAudioBtn, false);

                    }
                }
            }
            // The 3D scene is hidden while the popup is open; the close branch activates it again.
            earthRoot.SetActive(false);//把地球本体放地球目录下的东西全部放到不激活状态，会不会更吃资源，设置为直接隐藏
        }
        else
        {
        	#region Clear PopUpWindow
            // Audio stops and bundles unload before the panel is hidden.
            ClearPopUpWindow();
            #endregion
            descriptionIndex = 0;//下一次开窗重新设置为0表示初始显示前面这里显示的是第0段解说,可交互
            earthDataPath = null;
            descriptionScroll.SetActive(false);
            if (animation != null)
            {
                animation.SetActive(false);
                animation = null;
            }
            popUpPanel.SetActive(false);
            earthRoot.SetActive(true);

        }

    }
    #endregion
    #region ClearPopUpWindow
    /// <summary>
    /// Stops and clears the popup audio, destroys its host, and unloads every bundle path recorded
    /// while the popup was open. It then frees unused assets and forces a GC. soundAudioBtn and
    /// popUpWindowAudio are used without null checks, so an open popup is expected.
    /// </summary>
    public void ClearPopUpWindow()
    {
        SoundBtnManager(false);

        RemoveManualAudioButtonListener(soundAudioBtn);

        popUpWindowAudio.StopAudioClip();
        popUpWindowAudio.Clear();
        GameObject.DestroyImmediate(popUpAudioGo);
        popUpAudioGo = null;
        GameObject.DestroyImmediate(popUpWindowAudio);
        popUpWindowAudio = null;

        foreach (KeyValuePair<string, string> entry in popupWindowRemoveableABDic)
        {
            string resPath = entry.Key;
            UnityAllSceneSingleton<ResourcesManager>.Instance.UnloadAssetBundle(resPath);
        }
        popupWindowRemoveableABDic.Clear();
        // Runs after the bundles are unloaded, so assets they no longer hold can be freed.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    #endregion

}
