/*
 * End-to-end checks of the AR globe game. Each test opens SceneGame on a fresh install for a
 * chosen platform, drives it with the host's text commands (clicks, mouse and touch input,
 * scrolls, waits, AR target events) and asserts on scene objects, audio sources, cameras and the
 * AR engine's state. Game starts every test. Download fetches mode packs and waits until their
 * buttons turn interactable. Tap turns a mouse or touch position into a full press and release.
 * OpenExhibition chains a download, a mode switch, a tap and the preview's button to reach the
 * exhibition panel.
 */
using System;
using System.IO;
using System.Linq;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    // A second after a mode is set, the resting earth camera takes the AR camera's fov and aim once.
    const string OnChina = "mouse 1049 630", Sound = "TextScrollView/Button_Sound", Settle = "wait 1.1";

    /// <summary>
    /// App.Start makes a new persistent-data folder, so no download or setting carries over from
    /// another test; the scene then gets five frames before the first command.
    /// </summary>
    static void Game(string platform = "LinuxPlayer")
    {
        App.Start();
        App.Run("platform " + platform, "scene SceneGame", "frames 5");
    }

    /// <summary>
    /// All Download clicks go out before the single wait, and a pack counts as ready when its mode
    /// button turns interactable; the wait gives up after App.Until's default of 10 s and fails the
    /// test.
    /// </summary>
    static void Download(params int[] modes)
    {
        foreach (int i in modes) App.Run("click Button_Mode" + i + "/Download/Button");
        Assert.True(App.Until(() => modes.All(i => App.Find("Button_Mode" + i).GetComponent<Button>().interactable)));
    }

    /// <summary>"mouse X Y": a click there; "touch X Y": a touch that begins and ends there.</summary>
    static void Tap(string at)
    {
        // Substring(5) keeps the space and coordinates, so "touch 1049 630" becomes "touch began
        // 1049 630" then "touch ended 1049 630"; a mouse string is sent as is to place the pointer
        // before the press and release.
        if (at.StartsWith("touch")) App.Run("touch began" + at.Substring(5), "touch ended" + at.Substring(5), "frames 3");
        else App.Run(at, "press", "release", "frames 3");
    }

    static bool Active(string name) => App.Find(name).activeInHierarchy;
    static AudioSource Audio(string name) => App.Find(name).GetComponent<AudioSource>();

    /// <summary>
    /// Checks both that the source is playing and which clip it holds, so a different clip playing
    /// on the same source fails.
    /// </summary>
    static bool Playing(string name, string clip) => Audio(name).isPlaying && Audio(name).clip.name == clip;
    /// <summary>
    /// Waits up to 10 s for GameManager.currentEarth to be the named mode's object and active in
    /// the hierarchy, because switching modes may load it over several frames.
    /// </summary>
    static bool Shown(string mode) =>
        App.Until(() => GameManager.currentEarth != null && GameManager.currentEarth.name == mode && GameManager.currentEarth.activeInHierarchy);

    static Transform Earth => App.Find("EarthRoot").transform;
    static Camera EarthCamera => App.Find("EarthCamera").GetComponent<Camera>();

    /// <summary>mode1 downloaded and shown, Tiananmen tapped, its preview's Button clicked.</summary>
    static void OpenExhibition(string tap = OnChina)
    {
        Download(1);
        App.Run("click Button_Mode1");
        Assert.True(Shown("mode1"));
        Tap(tap);
        App.Run("click SelectedGameObject/Button", "frames 2");
        Assert.True(Active("ExhibitionPanel"));
    }

    [Fact]
    public void TargetSnapsFollowsThenEasesBackByLongitude()
    {
        Game();
        // Button_Clear hides the globe first, so the target's first sighting must show mode0 again
        // and hide ScanEdge, and the earth snaps straight to the target's position (1, 2, 3).
        App.Run("click Button_Clear", "target ImageTarget_center120 found 1 2 3", "frames 1");
        Assert.Equal(new Vector3(1, 2, 3), Earth.position);
        Assert.True(Active("EarthRoot/mode0") && !Active("ScanEdge"));
        Assert.True(Playing("DataAudio", "attach"));
        // The target moves to x = 2, and after five frames the earth is only part of the way
        // there: strictly between 1 and 2 with a margin of 0.05, so it follows smoothly rather
        // than snapping.
        App.Run("target ImageTarget_center120 found 2 2 3", "frames 5");
        Assert.InRange(Earth.position.x, 1.05f, 1.95f);
        Vector3 held = Earth.position;
        // For half a second after the target is lost the earth stays where it was.
        App.Run("target ImageTarget_center120 lost", "wait 0.5");
        Assert.Equal(held, Earth.position);
        // Within 5 s it is back at the origin, with its yaw left between 90 and 120.5 degrees.
        Assert.True(App.Until(() => Earth.position == Vector3.zero, 5));
        Assert.InRange(Earth.eulerAngles.y, 90f, 120.5f);
    }

    [Fact]
    public void ClearHidesTheGlobeAndShowBringsItBack()
    {
        Game();
        App.Run("click Button_Clear");
        Assert.False(Active("EarthRoot/mode0"));
        Assert.True(Active("ScanEdge"));
        App.Run("click Button_Show");
        Assert.True(Active("EarthRoot/mode0"));
        Assert.False(Active("ScanEdge"));
        // Show also puts the earth camera back at its resting position (0, 0.1, -4.5).
        Assert.Equal(new Vector3(0, 0.1f, -4.5f), EarthCamera.transform.position);
    }

    [Fact]
    public void MouseAndTouchTurnAndZoomTheGlobe()
    {
        Game();
        // Settle waits out the one-time aim change, so the drag below starts from the camera's
        // resting yaw.
        App.Run(Settle);
        App.Run("drag 10 0", "release", "frames 1");
        // A 10 px mouse drag turns the earth camera to a yaw of 20 degrees, and one scroll step
        // narrows the field of view to 58.
        Assert.Equal(20f, EarthCamera.transform.eulerAngles.y, 1);
        App.Run("scroll 1");
        Assert.Equal(58f, EarthCamera.fieldOfView);
        // A new Android scene settles again, and the single touch move turns the camera to 30
        // degrees.
        App.Run("platform Android", "scene SceneGame", Settle, "touch moved 100 100 50 0");
        Assert.Equal(30f, EarthCamera.transform.eulerAngles.y, 1);
        // One finger stays still while the second touch begins at (200, 200) and moves to (400,
        // 400), spreading the two apart; this pinch zooms in to the same 58 as one scroll step.
        App.Run("touch stationary 100 100 began 200 200", "touch stationary 100 100 moved 400 400");
        Assert.Equal(58f, EarthCamera.fieldOfView);
    }

    [Fact]
    public void ZoomLimitsAndPointerOnUiLeavesTheGlobe()
    {
        Game();
        App.Run(Settle);
        // 25 steps in stop at a field of view of 20, and 40 steps out stop at 92, so the zoom is
        // held within 20 to 92.
        for (int i = 0; i < 25; i++) App.Run("scroll 1");
        Assert.Equal(20f, EarthCamera.fieldOfView);
        for (int i = 0; i < 40; i++) App.Run("scroll -1");
        Assert.Equal(92f, EarthCamera.fieldOfView);
        // With the pointer over Button_Show, the scroll no longer reaches the globe and the field
        // of view stays at 92.
        App.Run("enter Button_Show", "scroll 1");
        Assert.Equal(92f, EarthCamera.fieldOfView);
    }

    [Fact]
    public void CountryPopUpFlagTextNarrationTabsSoundBack()
    {
        Game();
        Download(0);
        Tap(OnChina);
        Assert.True(Active("PopUpPanel") && !Active("EarthRoot"));
        Image flag = App.Find("NationalFlag").GetComponent<Image>();
        Assert.Equal("china", flag.sprite.name);
        // The flag is set to width 650 with the height following the 300 by 200 ratio: 650 × 200 /
        // 300 ≈ 433.3.
        Assert.Equal(new Vector2(650, 650 * 200 / 300f), ((RectTransform)flag.transform).sizeDelta);
        Text text = App.Find("PopUpPanel/TextScrollView/Viewport/Content").GetComponent<Text>();
        Assert.StartsWith("中国位于亚洲", text.text);
        Assert.True(Playing("popUpAudioGo", "china_1") && Active(Sound + "/On"));
        // Tab 2 swaps both the text and the narration clip, from china_1 to china_2.
        App.Run("click Toggle2", "frames 2");
        Assert.StartsWith("面积", text.text);
        Assert.True(Playing("popUpAudioGo", "china_2"));
        // The sound button toggles both the narration and its On marker; after it is turned back
        // on, the On marker must go inactive by itself within 3 s.
        App.Run("click " + Sound);
        Assert.False(Audio("popUpAudioGo").isPlaying || Active(Sound + "/On"));
        App.Run("click " + Sound);
        Assert.True(Audio("popUpAudioGo").isPlaying && Active(Sound + "/On"));
        Assert.True(App.Until(() => !Active(Sound + "/On"), 3));
        App.Run("click PopUpPanel/Button_Back", "frames 1");
        Assert.True(!Active("PopUpPanel") && Active("EarthRoot"));
        // The flag bundle can be loaded again only because Button_Back unloaded the pop-up's copy;
        // the test unloads its own copy in turn.
        AssetBundle again = AssetBundle.LoadFromFile(App.Folder + "/arglobe/data/country/flag/china.assetbundle");
        Assert.NotNull(again);   // unloaded by the pop-up, so it loads again
        again.Unload(true);
    }

    [Fact]
    public void ReopenedPopUpIsOnFirstTabWithOneSoundListener()
    {
        Game();
        Download(0);
        Tap(OnChina);
        App.Run("click Toggle3", "frames 2", "click PopUpPanel/Button_Back", "frames 1");
        Tap(OnChina);
        // Reopening starts on tab 1 with china_1 even though tab 3 was left selected.
        Assert.True(App.Find("Toggle1").GetComponent<Toggle>().isOn);
        Assert.False(App.Find("Toggle3").GetComponent<Toggle>().isOn);
        Assert.True(Playing("popUpAudioGo", "china_1"));
        // One click must stop the narration; if the button's listener had been added again on
        // reopening, the click would toggle twice and the sound would keep playing.
        App.Run("click " + Sound);
        Assert.False(Audio("popUpAudioGo").isPlaying);
    }

    [Fact]
    public void TapOnNothingOrOnMissingPackShowsNoContent()
    {
        Game();
        // A tap on empty space opens nothing.
        Tap("mouse 100 100");
        Assert.False(Active("PopUpPanel"));
        Tap(OnChina);   // mode0's pack is not downloaded
        Assert.True(Active("PopUpPanel"));
        // Without mode0's pack the panel still opens, but with no flag sprite and the text view
        // hidden.
        Assert.Null(App.Find("NationalFlag").GetComponent<Image>().sprite);
        Assert.False(Active("PopUpPanel/TextScrollView"));
    }

    [Fact]
    public void ObjectTapGrowsThenPreviewsWithSoundAndWeather()
    {
        Game();
        Download(1, 4);
        App.Run("click Button_Mode1");
        Assert.True(Shown("mode1"));
        Transform tiananmen = App.Find("EarthRoot/mode1/Sphere01/tiananmen").transform;
        // Released over a button, the press still ends.
        App.Run(OnChina, "press", "frames 1", "enter Button_Show", "release", "frames 1");
        Assert.Equal(0.25f, tiananmen.localScale.x, 3);
        App.Run("click PopUpPanel/Button_Back", "frames 1");
        App.Run(OnChina, "press", "frames 1");
        Assert.Equal(0.375f, tiananmen.localScale.x, 3);
        // After a full click the preview appears instead of the country panel, with a copy of the
        // object under Dimension2 and the rttCamera's render texture shown in the RawImage.
        App.Run("release", "frames 3");
        Assert.Equal(0.25f, tiananmen.localScale.x, 3);
        Assert.True(Active("SelectedGameObject") && !Active("CountryGameObject") && !Active("WeatherBackground"));
        Assert.NotNull(App.Find("Dimension2/d_earth_root/d_mode1/d_Sphere01/cloneGameObject"));
        Assert.Same(App.Find("rttCamera").GetComponent<Camera>().targetTexture, App.Find("SelectedGameObject/RawImage").GetComponent<RawImage>().texture);
        Assert.True(Playing("SoundAudio", "tiananmen_sound"));
        App.Run("click PopUpPanel/Button_Back", "frames 1", "click Button_Mode4");
        Assert.True(Shown("mode4"));
        // In mode4 a tap at (1060, 600) shows the weather background and plays rain_sound.
        Tap("mouse 1060 600");
        Assert.True(Active("WeatherBackground"));
        Assert.True(Playing("SoundAudio", "rain_sound"));
    }

    [Fact]
    public void ExhibitionTurnZoomSoundVideoBack()
    {
        Game();
        OpenExhibition();
        Assert.False(Active("GameStatePanel") || Active("PopUpPanel") || Active("EarthRoot"));
        Transform camera = App.Find("rttCamera").transform, clone = App.Find("cloneGameObject").transform;
        float distance = Vector3.Distance(camera.position, clone.position);
        // A 10 px drag orbits rttCamera to a yaw of 200 degrees while its distance to the copy
        // stays the same to three decimals, and one scroll step narrows its field of view to 58.
        App.Run("drag 10 0", "release", "frames 1", "scroll 1");
        Assert.Equal(200f, camera.eulerAngles.y, 1);
        Assert.Equal(distance, Vector3.Distance(camera.position, clone.position), 3);
        Assert.Equal(58f, camera.GetComponent<Camera>().fieldOfView);
        Audio("SoundAudio").Stop();
        // Clicking the copy at screen centre plays its sound again after it was stopped.
        App.Run("mouse 960 540", "press", "frames 1", "release");
        Assert.True(Playing("SoundAudio", "tiananmen_sound"));
        App.Run("click Button_Video2");
        Assert.True(Active("video_android") && !Active("Button_Back2"));
        App.Run("click video_android");
        Assert.True(!Active("video_android") && Active("Button_Back2"));
        // Back from the exhibition restores the game panel and globe, stops the sound and leaves
        // Dimension2 with a single child.
        App.Run("click Button_Back2", "frames 1");
        Assert.True(!Active("ExhibitionPanel") && Active("GameStatePanel") && Active("EarthRoot"));
        Assert.False(Audio("SoundAudio").isPlaying);
        Assert.Equal(1, App.Find("Dimension2").transform.childCount);
    }

    [Fact]
    public void ScreenshotIsSavedToTheAlbumAndShared()
    {
        Game("Android");
        OpenExhibition("touch 1049 630");
        Audio("SoundAudio").Stop();
        // On Android a touch replaces the mouse click to replay the sound.
        Tap("touch 960 540");   // a touch on the copy replays its sound
        Assert.True(Playing("SoundAudio", "tiananmen_sound"));
        App.Run("click Button_Camera2");
        string png = Path.Combine(App.Folder, "screenshot.png");
        Assert.True(App.Until(() => com.arglobe.share.SharePlugin.SharedImages.Contains(png), 3));
        Assert.True(Active("kacha"));
        // The first eight bytes are the standard PNG signature, so the saved file is a real PNG.
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, File.ReadAllBytes(png).Take(8));
        string photo = com.album.albumplugin.AlbumPlugin.Photos.Last();
        Assert.StartsWith("/sdcard/DCIM/ARPhoto/image", photo);
        Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(photo));
        // The album copy is written outside the test's temporary folder, so it is deleted here.
        File.Delete(photo);
    }

    [Fact]
    public void CameraButtonsSwitchTheDevice()
    {
        Game();
        CameraDeviceBaseBehaviour device = ARBuilder.Instance.CameraDeviceBehaviours[0];
        // The first click opens the device flipped as an OpenGL device at 1920 × 1080, and the
        // second switches it back to a camera device.
        App.Run("click Button_Camera");
        Assert.True(device.IsOpen && device.HorizontalFlip);
        Assert.Equal(CameraDeviceBaseBehaviour.DeviceType.OpenGLDevice, device.CameraDeviceType);
        Assert.Equal(new Vector2(1920, 1080), device.CameraSize);
        App.Run("click Button_Camera");
        Assert.Equal(CameraDeviceBaseBehaviour.DeviceType.CameraDevice, device.CameraDeviceType);
        OpenExhibition();
        // Button_Switch2 in the exhibition does the same, and its second click turns the flip off
        // again.
        App.Run("click Button_Switch2");
        Assert.True(device.IsOpen && device.HorizontalFlip);
        Assert.Equal(CameraDeviceBaseBehaviour.DeviceType.OpenGLDevice, device.CameraDeviceType);
        App.Run("click Button_Switch2");
        Assert.False(device.HorizontalFlip);
    }

    [Fact]
    public void BackAsksCancelClosesOkReturnsToTheMainMenu()
    {
        Game();
        App.Run("click Button_Back", "frames 1");
        // The confirmation is drawn as an immediate-mode GUI label, and cancelling leaves nothing
        // drawn.
        Assert.Contains("Label: 是否返回主界面", GUI.Drawn);
        App.Run("click 取消", "frames 1");
        Assert.Empty(GUI.Drawn);
        App.Run("click Button_Back", "frames 1", "click 确定");
        // The main menu counts as loaded once Button_Start exists, and the game panel must then be
        // gone.
        Assert.True(App.Until(() => App.Find("Button_Start") != null));
        Assert.Null(App.Find("GameStatePanel"));
    }

    [Fact]
    public void PauseResumeAndQuitReachTheAREngine()
    {
        Game();
        App.Run("pause");
        Assert.True(Engine.IsPaused);
        App.Run("resume");
        Assert.False(Engine.IsPaused);
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is captured to read the engine's quit message; finally puts the old
        // writer back even if quit throws.
        Console.SetOut(log);
        try { App.Run("quit"); }
        finally { Console.SetOut(console); }
        Assert.Contains("EasyAR engine quit", log.ToString());
    }
}
