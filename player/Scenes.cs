// Stand-in for the Unity scenes and the Resources folder: builds, in code, the objects and components
// that the scripts look up by name, path or public field, and registers the prefab and blank art.
using System.IO;
using EasyAR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each Build method creates one scene's objects from scratch, using the names, parents and fields
/// the scripts expect. RegisterAll hands these methods to EngineHost by scene name and registers
/// the Resources entries.
/// </summary>
public static class Scenes
{
    /// <summary>The server stand-in's data folder (stubs/server/www).</summary>
    public static string WwwRoot;

    public static void RegisterAll()
    {
        // Set before any builder can run, since BuildGame reads it to find the mode0 asset bundle.
        WwwRoot = StubServer.Root;
        // Only method groups are passed here; no scene is built by this call.
        EngineHost.RegisterScene(AppConst.SceneLoading, BuildLoading);
        EngineHost.RegisterScene(AppConst.SceneMainMenu, BuildMainMenu);
        EngineHost.RegisterScene(AppConst.SceneGame, BuildGame);
        EngineHost.RegisterScene(AppConst.SceneVerification, BuildVerification);
        RegisterResources();
    }

    // ---------- small builders ----------
    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        // SetParent with false keeps the object's local position, rotation and scale at their
        // defaults instead of adjusting them for the parent. In Unity, a script added to an object
        // built inactive runs Awake only once the object is activated.
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static GameObject Ui(string name, GameObject parent, bool active = true, float w = 100, float h = 100)
    {
        // Created with a RectTransform from the start, so the cast below holds. The size defaults
        // to 100 by 100.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        go.SetActive(active);
        return go;
    }

    static GameObject Img(string name, GameObject parent, bool active = true)
    {
        GameObject go = Ui(name, parent, active);
        // The sprite is named after the object, so show prints sprite= followed by the object's
        // name.
        go.AddComponent<Image>().sprite = Blank(name);
        return go;
    }

    static GameObject Btn(string name, GameObject parent, bool active = true)
    {
        GameObject go = Img(name, parent, active);
        go.AddComponent<Button>();
        return go;
    }

    static Text Label(string name, GameObject parent, string text, string key = null)
    {
        GameObject go = Ui(name, parent);
        // Returns the Text rather than the object, so callers use .gameObject when a field needs
        // the object. With a key, a LanguageText carrying that key is added beside the Text.
        Text t = go.AddComponent<Text>();
        t.text = text;
        if (key != null) go.AddComponent<LanguageText>().Key = key;
        return t;
    }

    static GameObject OnOff(GameObject button)
    {
        // On starts visible and Off starts hidden under the same button.
        Img("On", button);
        Img("Off", button, false);
        return button;
    }

    static Sprite Blank(string name)
    {
        // Makes a 100 by 100 texture. The sprite covers all of it with its pivot at the centre,
        // and both carry the given name.
        Texture2D tex = new Texture2D(100, 100);
        tex.name = name;
        Sprite sp = Sprite.Create(tex, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        sp.name = name;
        return sp;
    }

    static AudioClip Clip(string name, float length)
    {
        // Mono at 44100 Hz, so the sample count is length times 44100. For example, 120 seconds
        // gives 5,292,000 samples and 1 second gives 44,100.
        return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
    }

    static void Common(GameObject camera)
    {
        // Used by the main-menu and game scenes. The given object becomes the MainCamera-tagged
        // camera, and the EventSystem, BgmManager and LanguageManager are created as scene roots,
        // not under the camera.
        camera.AddComponent<Camera>();
        camera.tag = "MainCamera";
        Go("EventSystem").AddComponent<EventSystem>();
        GameObject bgm = Go("BgmManager");
        AudioSource source = bgm.AddComponent<AudioSource>();
        // BgmManager gets a 120-second looping clip on the AudioSource of the same object.
        source.clip = Clip("bgm", 120);
        source.loop = true;
        bgm.AddComponent<BgmManager>();
        LanguageManager lm = Go("LanguageManager").AddComponent<LanguageManager>();
        // Both materials use the Standard shader and differ only in name.
        lm.country_mat1 = new Material(Shader.Find("Standard")) { name = "country_mat1" };
        lm.country_mat2 = new Material(Shader.Find("Standard")) { name = "country_mat2" };
    }

    // ---------- scenes ----------
    static void BuildLoading()
    {
        // The loading scene has only the GlobalManager.
        Go("GlobalManager").AddComponent<GlobalManager>();
    }

    static void BuildVerification()
    {
        // The verification scene has a tagged camera and nothing else.
        Go("Main Camera").AddComponent<Camera>().tag = "MainCamera";
    }

    static void BuildMainMenu()
    {
        // In this scene the plain root object named Main Camera gets the camera components through
        // Common.
        Common(Go("Main Camera"));
        Go("DownloadInfoXML").AddComponent<DownloadInfoXML>();
        GameObject cloud1 = Go("cloud1");
        cloud1.transform.position = new Vector3(0, 3, 5);
        cloud1.AddComponent<CloudScroll>();
        GameObject cloud2 = Go("cloud2");
        cloud2.transform.position = new Vector3(8, 2, 5);
        cloud2.AddComponent<CloudScroll>();

        // The canvas is a 1920 by 1080 root, and everything after it is placed on it or under it.
        GameObject canvas = Ui("Canvas", null, true, 1920, 1080);
        canvas.AddComponent<Canvas>();

        GameObject start = Btn("Button_Start", canvas);
        start.AddComponent<LanguageTexture>().filePath = "Assets/ARGlobe/BuildResources/EN_UI/start.png";
        // The label text is the default string shown. Key 1001 goes to LanguageText, and the help
        // label uses key 1002.
        Label("Text", start, "开始", "1001");
        Label("Text", Btn("Button_Help", canvas), "关于", "1002");
        Btn("languageBtn", canvas);
        OnOff(Btn("Button_Bgm", canvas));

        // Panels built inactive (about, language, both version tips and download) start their
        // scripts only when something activates them. MakerTip, further down, is built active.
        GameObject about = Img("AboutInfo", canvas, false);
        about.AddComponent<AboutInput>();
        Btn("Exit", about);

        GameObject language = Img("LanguagePanel", canvas, false);
        language.AddComponent<LanguagePanelManager>();
        Btn("Exit", language);
        // One entry per language, named by its constant, with a Text label and a hidden used
        // marker.
        foreach (string lang in new[] { LanguageManager.LANGUAGE_CHINESE, LanguageManager.LANGUAGE_ENGLISH })
        {
            GameObject entry = Btn(lang, language);
            Label("Text", entry, lang);
            Img("used", entry, false);
            LanguageButtonManger lbm = entry.AddComponent<LanguageButtonManger>();
            // Only entries other than Chinese get hidden del and download buttons and a progress
            // bar, so the Chinese entry has no such children.
            if (lang != LanguageManager.LANGUAGE_CHINESE)
            {
                Btn("del", entry, false);
                Btn("download", entry, false);
                // The progress bar goes into the LanguageButtonManger field and holds a fill image
                // child.
                lbm.progressbar = Img("progressbar", entry, false);
                Img("fill", lbm.progressbar);
            }
        }

        GameObject tip = Img("NewVersionTip", canvas, false);
        tip.AddComponent<NewVersionInput>();
        Btn("Yes", tip);
        Btn("No", tip);
        GameObject tip2 = Img("NewVersionTip2", canvas, false);
        tip2.AddComponent<NewVersionInput1>();
        Btn("Yes", tip2);

        GameObject downloadNew = Img("DownloadNew", canvas, false);
        // DownloadNewApk sits on the active canvas, not on the hidden DownloadNew panel, and its
        // four fields point at objects inside that panel.
        DownloadNewApk apk = canvas.AddComponent<DownloadNewApk>();
        apk.loadingbarGo = Img("loadingbar", downloadNew);
        apk.progress = Label("progress", downloadNew, "0%").gameObject;
        apk.loadingTip = Label("loadingTip", downloadNew, "正在下载新版本").gameObject;
        apk.size_progress = Label("size_progress", downloadNew, "").gameObject;

        GameObject makerTip = Img("MakerTip", canvas);
        makerTip.AddComponent<MakerTip>();
        Btn("Button1", makerTip);
        Btn("Button2", makerTip);

        // Added after every object it is given already exists. The start button and the five
        // panels reach it as fields, not by a name lookup.
        MainMenuManager mm = canvas.AddComponent<MainMenuManager>();
        mm.NewVersionTipGO = tip;
        mm.NewVersionTip2GO = tip2;
        mm.AboutInfoGO = about;
        mm.DownloadNewGo = downloadNew;
        mm.StartButton = start;
        mm.LanguageGO = language;
        canvas.AddComponent<MainMenuInput>();
    }

    static void BuildGame()
    {
        GameObject earthCamera = Go("EarthCamera");
        // The earth camera sits 4.5 units behind the origin and 0.1 above it.
        earthCamera.transform.position = new Vector3(0, 0.1f, -4.5f);
        earthCamera.AddComponent<Camera>();
        earthCamera.AddComponent<CameraView>();

        // The AR part: tracker, AR camera (the main camera) with its scan edge, the camera device.
        GameObject easyarTemp = Go("easyar_temp");
        // The chain easyar_temp, EasyAR_ImageTracker-1_Cloud, ARCamera, RenderCamera is built in
        // this order. RenderCamera is passed to Common, so it becomes this scene's
        // MainCamera-tagged camera.
        GameObject tracker = Go("EasyAR_ImageTracker-1_Cloud", easyarTemp);
        GameObject arCamera = Go("ARCamera", tracker);
        arCamera.AddComponent<ARCameraBaseBehaviour>();
        GameObject renderCamera = Go("RenderCamera", arCamera);
        Common(renderCamera);
        Go("ScanEdge", renderCamera);
        Go("CameraDevice", tracker).AddComponent<CameraDeviceBaseBehaviour>();
        GameObject startup = Go("EasyAR_Startup");
        startup.AddComponent<EasyArKeyManager>();
        startup.AddComponent<EasyARBehaviour>();

        AudioSource dataSource = Go("DataAudio").AddComponent<AudioSource>();
        dataSource.gameObject.AddComponent<DataAudio>();

        GameObject arRoot = Go("ARRoot");
        GameObject earthRoot = Go("EarthRoot");
        earthRoot.AddComponent<ARGlobe.EarthCommonInput>();
        GameObject dimension2 = Go("Dimension2");
        // Dimension2 is placed 100 units along x, away from the objects at the origin.
        dimension2.transform.position = new Vector3(100, 0, 0);

        // The default globe ships in the scene: the mode0 prefab under earth_temp.
        GameObject earthTemp = Go("earth_temp");
        // The bundle is read from the server data folder at this fixed path, and the prefab named
        // AppConst.defaultMode is loaded from it.
        AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(WwwRoot, "oss.arglobe.example/android/AR_Globe/Android_v1/v0_1/arglobe/prefabs/mode0.assetbundle"));
        GameObject mode0 = UnityEngine.Object.Instantiate(bundle.LoadAsset<GameObject>(AppConst.defaultMode));
        // Unload(false) releases the bundle but leaves the instantiated copy in place.
        bundle.Unload(false);
        // Renaming drops the (Clone) suffix that Instantiate adds, so the object carries the plain
        // mode name.
        mode0.name = AppConst.defaultMode;
        mode0.transform.SetParent(earthTemp.transform, false);

        // Stars starts inactive and is given to GameManager as starsParticle below.
        GameObject stars = Go("Stars", null, false);
        stars.AddComponent<ParticleSystem>();

        GameObject guiRoot = Go("GUIRoot");
        GameObject soundAudio = Go("SoundAudio", guiRoot);
        soundAudio.AddComponent<AudioSource>();
        soundAudio.AddComponent<SoundAudio>();
        GameObject canvas = Ui("Canvas", guiRoot, true, 1920, 1080);
        canvas.AddComponent<Canvas>();

        // Pop-up of a tapped country or object.
        GameObject popUp = Img("PopUpPanel", canvas, false);
        popUp.AddComponent<PopUpPanelInput>();
        // Apart from the back button, every part of this pop-up starts hidden: the selected-object
        // view, the country view with its flag and toggles, the text view and the weather
        // background.
        Btn("Button_Back", popUp);
        GameObject selected = Ui("SelectedGameObject", popUp, false, 800, 600);
        selected.AddComponent<PopUpPanelSelectedInput>();
        Ui("RawImage", selected).AddComponent<RawImage>();
        Btn("Button", selected);
        GameObject country = Ui("CountryGameObject", popUp, false);
        Img("NationalFlag", country);
        GameObject toggleGroup = Ui("ToggleGroup", country);
        ToggleGroup group = toggleGroup.AddComponent<ToggleGroup>();
        // Three toggles share one group, and only Toggle1 starts on; i = 2 and 3 give false.
        for (int i = 1; i <= 3; i++)
        {
            Toggle toggle = Img("Toggle" + i, toggleGroup).AddComponent<Toggle>();
            toggle.group = group;
            toggle.isOn = i == 1;
        }
        country.AddComponent<PopUpPanelCountryInput>();
        // Each pop-up gets its own TextScrollView, so names such as Content and Button_Sound occur
        // more than once in the scene.
        TextScrollView(popUp);
        Img("WeatherBackground", popUp, false);

        // Earth-moon pop-up with its two animations.
        GameObject popUp2 = Img("PopUpPanel2", canvas, false);
        popUp2.AddComponent<PopUpPanel2Input>();
        Btn("Button_Back", popUp2);
        TextScrollView(popUp2);
        EarthMoonAnimation(popUp2, "animation1", "moon");
        EarthMoonAnimation(popUp2, "animation2", "earth");

        GameObject statePanel = Ui("GameStatePanel", canvas);
        // The button names come from this list. The Bgm button gets On and Off children, like the
        // one in the main menu.
        foreach (string name in new[] { "Button_ModeArrow", "Button_Back", "Button_Clear", "Button_Show", "Button_Camera" })
        {
            Btn(name, statePanel);
        }
        OnOff(Btn("Button_Bgm", statePanel));
        statePanel.AddComponent<GameStatePanelInput>();

        GameObject exhibition = Ui("ExhibitionPanel", canvas, false);
        foreach (string name in new[] { "Button_Back2", "Button_Camera2", "Button_Video2", "Button_Switch2" })
        {
            Btn(name, exhibition);
        }
        // The video closes on a tap: the scene wires its button to ExhibitionInput.hideVideo.
        GameObject video = Btn("video_android", exhibition, false);
        ExhibitionInput exhibitionInput = exhibition.AddComponent<ExhibitionInput>();
        // kacha is a hidden image handed to ExhibitionInput through its field.
        exhibitionInput.kacha = Img("kacha", exhibition, false);
        // The listener is attached in code once ExhibitionInput exists, so a tap on the video
        // calls hideVideo.
        video.GetComponent<Button>().onClick.AddListener(exhibitionInput.hideVideo);

        // Solar system planet bar: icons in the order of the mode3 prefab's bodies.
        GameObject solarMenu = Ui("SolarSystemMenuPanel", canvas);
        GameObject bar = Ui("bar", solarMenu, true, 1000, 150);
        GameObject icons = Ui("icons", bar);
        GameObject names = Ui("names", bar);
        // Each body gets two images of the same name, one under icons and one under names, five of
        // each in this order.
        foreach (string body in new[] { "sun", "mercury", "venus", "earth", "mars" })
        {
            Img(body, icons);
            Img(body, names);
        }
        bar.AddComponent<SolarSystemMenuAnimation>();
        solarMenu.AddComponent<SolarSystemMenuInput>();

        GameObject modeBar = Ui("ModeSelectBar", canvas, true, 300, 800);
        modeBar.AddComponent<ModeSelectBarAnimation>();
        GameObject scrollbar = Ui("Scrollbar", modeBar);
        scrollbar.AddComponent<Scrollbar>();
        // Content starts with zero height inside a Viewport under the mode bar.
        GameObject content = Ui("Content", Ui("Viewport", modeBar), true, 300, 0);

        GameObject switching = Ui("SwitchingEffect", canvas, false);
        Img("Image", switching);

        GameObject earthMoonBtn = Ui("earthMoonBtn", canvas, false);
        Btn("earth_btn", earthMoonBtn);
        Btn("moon_btn", earthMoonBtn);

        // The three managers, wired alike.
        GameObject managers = Go("GameManager");
        // All three managers live on one object. The loop gives each the same five roots, and the
        // lines after it set the fields only GameManager or GameManagerEarthMoon has.
        foreach (GameManagerBase gm in new GameManagerBase[] { managers.AddComponent<GameManager>(), managers.AddComponent<GameManagerSolarSystem>(), managers.AddComponent<GameManagerEarthMoon>() })
        {
            gm.arRoot = arRoot;
            gm.earthRoot = earthRoot;
            gm.dimension2 = dimension2;
            gm.guiRoot = guiRoot;
            gm.earthCameraGo = earthCamera;
        }
        GameManager game = managers.GetComponent<GameManager>();
        game.modeSelectBar = modeBar;
        game.modeScrollbar = scrollbar;
        game.modeContent = content;
        game.switchIngEffect = switching;
        game.starsParticle = stars;
        GameManagerEarthMoon earthMoon = managers.GetComponent<GameManagerEarthMoon>();
        earthMoon.earthMoonBtn = earthMoonBtn;
        earthMoon.lightshader = Shader.Find("Standard");
    }

    static void TextScrollView(GameObject panel)
    {
        // The view starts hidden at 800 by 500. Its Text sits in Viewport/Content with zero
        // starting height, and the sound button holds a hidden On image.
        GameObject view = Ui("TextScrollView", panel, false, 800, 500);
        Ui("Content", Ui("Viewport", view), true, 800, 0).AddComponent<Text>();
        Ui("Scrollbar", view).AddComponent<Scrollbar>();
        Img("On", Btn("Button_Sound", view), false);
    }

    /// <summary>Earth-moon pop-up animation, with the narration paths of the mode5 data.</summary>
    static void EarthMoonAnimation(GameObject panel, string name, string body)
    {
        GameObject animation = Img(name, panel, false);
        EarthDataPath data = animation.AddComponent<EarthDataPath>();
        // The sign-audio path is empty, with one text path and one audio path for the body. For
        // example, body moon adds Assets/ARGlobe/Data/EarthMoon/Text/moon.txt and
        // Assets/ARGlobe/Data/EarthMoon/Audio/moon.mp3.
        data.signAudioPath = "";
        data.descriptionPath.Add("Assets/ARGlobe/Data/EarthMoon/Text/" + body + ".txt");
        data.audioPath.Add("Assets/ARGlobe/Data/EarthMoon/Audio/" + body + ".mp3");
    }

    static void RegisterResources()
    {
        Resources.Register("attach", Clip("attach", 1));
        // Registers keys ui/mode0 to ui/mode7, eight sprites.
        for (int i = 0; i < 8; i++) Resources.Register("ui/mode" + i, Blank("mode" + i));
        // Registers keys ui/switch/R1 to ui/switch/R11, eleven sprites.
        for (int i = 1; i <= 11; i++) Resources.Register("ui/switch/R" + i, Blank("R" + i));
        for (int a = 1; a <= 2; a++)
        {
            // Two sets of twelve, 24 sprites in all. For example, a = 2 and i = 5 registers key
            // ui/earthmoon_animation/2/5 with a sprite named 2/5.
            for (int i = 1; i <= 12; i++) Resources.Register("ui/earthmoon_animation/" + a + "/" + i, Blank(a + "/" + i));
        }
        // The ButtonMode method is handed to BuildPrefab and is not called directly here.
        Resources.Register("ui/Button_Mode", EngineHost.BuildPrefab(ButtonMode));
    }

    /// <summary>The mode button prefab: Comingsoon, and Download with its button, bar and size text.</summary>
    static GameObject ButtonMode()
    {
        GameObject root = Btn("Button_Mode", null);
        ((RectTransform)root.transform).sizeDelta = new Vector2(300, 100);
        root.AddComponent<ModeData>();
        // Comingsoon and Download start hidden. Download holds a button, a progressbar image with
        // a progress image inside it, and an empty InfoText label.
        Img("Comingsoon", root, false);
        GameObject download = Ui("Download", root, false);
        download.AddComponent<ModeDownLoadButtonInput>();
        Btn("Button", download);
        Img("progress", Img("progressbar", download));
        Label("InfoText", download, "");
        return root;
    }
}
