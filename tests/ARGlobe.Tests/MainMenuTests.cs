/*
 * Exercises the main menu end to end: each test starts the app with App.Start, drives it with
 * scripted App.Run commands (scene, platform, network, clicks, keys, frames) and reads the
 * resulting scene through the small lookup helpers below. App.Until polls frames until a condition
 * holds, and the asserts wrap it to fail when it returns false. App.Restart(App.Folder) relaunches
 * on the same data folder, so saved choices and downloads carry over. App.Start is called again
 * where a test needs to begin from scratch. Static flags such as AppConst.ForcedUpdating and
 * GlobalManager.getUserActive outlive a test, so tests that set them put them back in a finally
 * block.
 */
using System.IO;
using com.album.downloadandinstallapk;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Uses activeInHierarchy, so an object under an inactive parent counts as hidden; tests that
    /// need the object's own flag call activeSelf directly.
    /// </summary>
    static bool Active(string name) { return App.Find(name).activeInHierarchy; }
    static string Text(string path) { return App.Find(path).GetComponent<Text>().text; }
    static string Sprite(string name) { return App.Find(name).GetComponent<Image>().sprite.name; }
    static string Scene() { return SceneManager.GetActiveScene().name; }
    /// <summary>
    /// GUI.Drawn records what was drawn, each entry prefixed by its kind ("Label: ", "Button: "),
    /// so a box's message is matched with the label prefix.
    /// </summary>
    static bool BoxShows(string text) { return GUI.Drawn.Contains("Label: " + text); }

    [Fact]
    public void UpdatePromptYesOnAndroidDownloadsTheApk()
    {
        // The static remote version survives earlier tests in the same process, so it is reset
        // before starting for the prompt to depend only on this run.
        AppConst.RemoteBuildVersion = "1.0";        // as in a fresh process
        App.Start();
        Assert.False(Active("NewVersionTip"));      // info.xml not read yet on the first menu
        // Re-entering the menu scene is what makes the new-version tip appear once the version
        // info has been read.
        App.Run("scene SceneMainMenu");
        Assert.True(Active("NewVersionTip"));
        App.Run("platform Android", "click Yes");
        Assert.False(Active("NewVersionTip"));
        // Yes on Android must request the v2 package; only the URL's tail is checked.
        Assert.EndsWith("/Android_v2/AR_Globe_v2.apk", Downloadandinstallapk.LastUrl);
        Assert.True(App.Until(() => Downloadandinstallapk.Finished));
        // Two more frames let the progress texts catch up after the plug-in reports it has
        // finished.
        App.Run("frames 2");
        Assert.Equal("100%", Text("progress"));
        Assert.Equal("已下载 0.10Mb / 共 0.10Mb", Text("size_progress"));
        // The saved file must be exactly as long as the one served from the test web root, so a
        // truncated download fails here.
        Assert.Equal(new FileInfo(Path.Combine(Scenes.WwwRoot, "oss.arglobe.example/android/AR_Globe/Android_v2/AR_Globe_v2.apk")).Length,
            new FileInfo(Downloadandinstallapk.FilePath).Length);
        App.Run("quit");                             // quitting asks the plug-in to remove the download
        Assert.True(Downloadandinstallapk.Cancelled);
    }

    [Fact]
    public void ForcedUpdateShowsTheDownloadViewAndIosOpensTheStore()
    {
        App.Start();
        try
        {
            // The whole body sits in try/finally so the static flag is cleared even when an assert
            // throws, keeping it out of later tests.
            AppConst.ForcedUpdating = true;          // as a forced="true" info.xml would have set it
            App.Run("scene SceneMainMenu");
            Assert.False(Active("NewVersionTip"));
            Assert.True(Active("NewVersionTip2"));
            // With a forced update, Yes must start a forced download, hide the start button and
            // show the download view instead.
            App.Run("platform Android", "click Yes");
            Assert.True(Downloadandinstallapk.LastForced);
            Assert.False(Active("Button_Start"));
            Assert.True(Active("DownloadNew"));

            AppConst.ForcedUpdating = false;
            // Back to a normal prompt on iPhone: No only closes the tip and opens nothing.
            App.Run("scene SceneMainMenu", "platform IPhonePlayer", "click No");
            Assert.False(Active("NewVersionTip"));
            Assert.Empty(Application.OpenedUrls);
            App.Run("scene SceneMainMenu", "click Yes");
            // Yes on iPhone opens the store URL, and exactly one URL is opened.
            Assert.Equal(AppConst.IapUrl, Assert.Single(Application.OpenedUrls));
        }
        finally
        {
            AppConst.ForcedUpdating = false;
        }
    }

    [Fact]
    public void StartWithoutActivationNeedsTheNetworkToVerify()
    {
        App.Start();
        // With no network and the user not activated, the box offers only 确定, which the absence of
        // a 取消 button confirms.
        App.Run("net none", "click Button_Start", "frames 1");
        Assert.True(BoxShows("当前网络不可用,应用程序需要联网进行验证"));
        Assert.DoesNotContain("Button: 取消", GUI.Drawn);
        App.Run("click 取消", "frames 1");           // no such button: the box stays
        Assert.True(BoxShows("当前网络不可用,应用程序需要联网进行验证"));
        // Closing the box leaves both the GUI empty and the app on the main menu.
        App.Run("click 确定", "frames 1");
        Assert.Empty(GUI.Drawn);
        Assert.Equal(AppConst.SceneMainMenu, Scene());

        // On mobile data the box adds 取消, and 确定 goes on to the verification scene.
        App.Run("net mobile", "click Button_Start", "frames 1");
        Assert.Contains("Button: 取消", GUI.Drawn);
        App.Run("click 确定", "frames 3");
        Assert.Equal(AppConst.SceneVerification, Scene());

        // A fresh start uses the default network, so Start goes straight to verification with no
        // box.
        App.Start();
        App.Run("click Button_Start", "frames 3");   // LAN
        Assert.Equal(AppConst.SceneVerification, Scene());
    }

    [Fact]
    public void StartWhenActivatedEntersTheGame()
    {
        App.Start();
        try
        {
            App.Run("frames 10");
            // The activation flag is set only after ten frames have run, and the finally block
            // clears it again for later tests.
            GlobalManager.getUserActive = true;
            App.Run("net none", "click Button_Start", "frames 1");
            Assert.True(BoxShows("当前网络不可用,无法获取更新,是否继续?"));
            App.Run("click 取消", "frames 1");
            Assert.Empty(GUI.Drawn);
            // After 取消 on the no-network box closes it, the mobile-data box asks again and 确定
            // loads the game scene.
            App.Run("net mobile", "click Button_Start", "frames 1");
            Assert.True(BoxShows("当前正在移动网络，是否继续？"));
            App.Run("click 确定");
            Assert.True(App.Until(() => Scene() == AppConst.SceneGame));

            App.Start();
            App.Run("frames 10");
            GlobalManager.getUserActive = true;
            // On the default network an activated start shows no box and enters the game directly.
            App.Run("click Button_Start");
            Assert.True(App.Until(() => Scene() == AppConst.SceneGame));
        }
        finally
        {
            GlobalManager.getUserActive = false;
        }
    }

    [Fact]
    public void AboutAndLanguagePanelsOpenAndClose()
    {
        App.Start();
        // Both panels share an object named Exit, and each click on it closes whichever panel is
        // open.
        App.Run("click Button_Help");
        Assert.True(Active("AboutInfo"));
        App.Run("click Exit");
        Assert.False(Active("AboutInfo"));
        App.Run("click languageBtn");
        Assert.True(Active("LanguagePanel"));
        App.Run("click Exit");
        Assert.False(Active("LanguagePanel"));
    }

    [Fact]
    public void MusicChoiceIsKeptAcrossStartsAndInTheGame()
    {
        App.Start();
        // Background music plays on a fresh start, and the Button_Bgm toggle stops it and hides
        // the button's On child.
        AudioSource bgm = App.Find("BgmManager").GetComponent<AudioSource>();
        Assert.True(bgm.isPlaying);
        App.Run("click Button_Bgm");
        Assert.False(bgm.isPlaying);
        Assert.False(Active("Button_Bgm/On"));

        // A restart on the same folder must keep the music off, and the game scene's button must
        // show the same state.
        App.Restart(App.Folder);
        Assert.False(App.Find("BgmManager").GetComponent<AudioSource>().isPlaying);
        Assert.False(App.Find("Button_Bgm/On").activeSelf);
        App.Run("scene SceneGame", "frames 2");
        Assert.False(App.Find("Button_Bgm/On").activeSelf);
        App.Run("click Button_Bgm");
        Assert.True(App.Find("BgmManager").GetComponent<AudioSource>().isPlaying);
        Assert.True(Active("Button_Bgm/On"));

        // Switching music back on from the game scene is also saved: the next restart plays it.
        App.Restart(App.Folder);
        Assert.True(App.Find("BgmManager").GetComponent<AudioSource>().isPlaying);
        Assert.True(Active("Button_Bgm/On"));
    }

    [Fact]
    public void EnglishPackDownloadChooseKeepAndDelete()
    {
        App.Start();
        App.Run("frames 5", "click languageBtn");
        Assert.True(Active("EN/download"));
        // Before the pack is downloaded, clicking EN changes neither the used mark nor the start
        // label.
        App.Run("click EN", "frames 1");             // not downloaded yet: nothing happens
        Assert.False(Active("EN/used"));
        Assert.Equal("开始", Text("Button_Start/Text"));

        App.Run("click download");
        Image fill = App.Find("EN/progressbar/fill").GetComponent<Image>();
        // The fill is caught mid-way, strictly between 0 and 1, to prove progress is shown during
        // the download.
        Assert.True(App.Until(() => fill.fillAmount > 0 && fill.fillAmount < 1));
        Assert.True(App.Until(() => Active("EN/del")));
        Assert.False(Active("EN/progressbar"));
        // Both the shared text bundle and the per-button UI bundle must land in the data folder.
        Assert.True(File.Exists(Path.Combine(App.Folder, "text.assetbundle")));
        Assert.True(File.Exists(Path.Combine(App.Folder, "EN_UI/arglobe/buildresources/en_ui/start.assetbundle")));
        // Choosing English swaps both the button texts and the start button's sprite.
        App.Run("click EN", "frames 1");
        Assert.Equal("Start", Text("Button_Start/Text"));
        Assert.Equal("About", Text("Button_Help/Text"));
        Assert.Equal("start", Sprite("Button_Start"));
        Assert.True(Active("EN/used"));
        Assert.False(Active("CN/used"));

        // The language choice survives a restart on the same folder.
        App.Restart(App.Folder);
        App.Run("frames 1");
        Assert.Equal("Start", Text("Button_Start/Text"));
        Assert.Equal("start", Sprite("Button_Start"));

        // Deleting the pack falls back to Chinese, restores the built-in sprite, disables the EN
        // button and writes downloadstate false to languages.xml.
        App.Run("frames 5", "click languageBtn", "click del", "frames 1");
        Assert.Equal("开始", Text("Button_Start/Text"));
        Assert.Equal("Button_Start", Sprite("Button_Start"));
        Assert.True(Active("EN/download"));
        Assert.False(App.Find("EN").GetComponent<Button>().interactable);
        Assert.True(Active("CN/used"));
        Assert.Contains("simplify=\"EN\" downloadstate=\"false\"", File.ReadAllText(Path.Combine(App.Folder, "languages.xml")));
    }

    [Fact]
    public void EnglishPackWithAFileMissingIsNotMarkedDownloadedAndAMissingBundleLeavesTheImage()
    {
        App.Start();
        string data = Path.Combine(Scenes.WwwRoot, "oss.arglobe.example/android/AR_Globe/Android_v1/");
        string[] gone = { "text.assetbundle", "EN_UI/arglobe/buildresources/en_ui/mode0.assetbundle" };
        // Console output is captured so the test can wait for the download log line and scan the
        // log for exceptions at the end.
        TextWriter console = System.Console.Out;
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        try
        {
            // Two files are renamed on the server side so the download runs with them missing.
            foreach (string name in gone) File.Move(data + name, data + name + ".off");
            try
            {
                App.Run("frames 5", "click languageBtn", "click download");
                Assert.True(App.Until(() => log.ToString().Contains("已下载大小")));
                App.Run("frames 2");
            }
            finally
            {
                // The inner finally restores the server files before any assert, so later steps
                // and tests see a full server.
                foreach (string name in gone) File.Move(data + name + ".off", data + name);
            }
            // A partial download must leave no delete button and keep downloadstate false.
            Assert.False(Active("EN/del"));
            Assert.Contains("simplify=\"EN\" downloadstate=\"false\"", File.ReadAllText(Path.Combine(App.Folder, "languages.xml")));

            // Downloaded in full after a restart; a bundle lost since leaves its image blank.
            App.Restart(App.Folder);
            App.Run("frames 5", "click languageBtn", "click download");
            Assert.True(App.Until(() => Active("EN/del")));
            // A bundle removed after a complete download: selecting English still sets the text
            // but leaves the start button's sprite null.
            File.Delete(Path.Combine(App.Folder, "EN_UI/arglobe/buildresources/en_ui/start.assetbundle"));
            App.Run("click EN", "frames 1");
            Assert.Equal("Start", Text("Button_Start/Text"));
            Assert.Null(App.Find("Button_Start").GetComponent<Image>().sprite);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        // Checked after the console is restored, over the whole captured log.
        Assert.DoesNotContain("NullReferenceException", log.ToString());
    }

    [Fact]
    public void BackKeyOnAndroidAsksBeforeQuitting()
    {
        App.Start();
        // Escape off Android draws nothing.
        App.Run("key Escape", "frames 1");           // not Android: no prompt
        Assert.Empty(GUI.Drawn);
        App.Run("platform Android", "key Escape", "frames 1");
        Assert.True(BoxShows("是否退出AR地球仪?"));
        App.Run("click 取消", "frames 1");
        Assert.Empty(GUI.Drawn);
        Assert.False(Application.QuitRequested);
        // Escape again, then 确定, must request the quit.
        App.Run("key Escape", "frames 1", "click 确定");
        Assert.True(Application.QuitRequested);

        App.Start();
        // In the game scene the same key asks to return, and 确定 loads the main menu.
        App.Run("platform Android", "scene SceneGame", "key Escape", "frames 1");
        Assert.True(BoxShows("是否返回主界面"));
        App.Run("click 确定");
        Assert.True(App.Until(() => Scene() == AppConst.SceneMainMenu));
    }

    [Fact]
    public void CloudsScrollLeftAndWrap()
    {
        App.Start();
        Transform cloud = App.Find("cloud1").transform;
        float x = cloud.position.x;
        App.Run("frames 10");
        Assert.True(cloud.position.x < x);
        // The cloud is placed just left of where it starts from, and after two frames it must have
        // wrapped to the right side, past 10.5.
        cloud.position = new Vector3(-10.99f, cloud.position.y, cloud.position.z);
        App.Run("frames 2");
        Assert.True(cloud.position.x > 10.5f);
    }

    [Fact]
    public void MakerTipButtons()
    {
        App.Start();
        // Button2 closes the tip without opening anything; a fresh start then checks Button1,
        // which closes it and opens exactly one page.
        App.Run("click Button2");
        Assert.False(Active("MakerTip"));
        Assert.Empty(Application.OpenedUrls);
        App.Start();
        App.Run("click Button1");
        Assert.False(Active("MakerTip"));
        Assert.Equal("http://oss.arglobe.example/htmls/earth.html", Assert.Single(Application.OpenedUrls));
    }
}
