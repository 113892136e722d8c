/*
 * Tests the game scene's mode bar: the eight mode buttons, downloading a mode's files, saving what
 * was downloaded, and switching the globe between downloaded modes. A mode counts as ready when
 * its button becomes interactable, which is what Download waits for with App.Until. Some tests
 * move server files aside or edit the saved file list, then restart on the same data folder to see
 * how the app judges what it has. Console output is captured where the download log is needed, and
 * renamed server files are always restored in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ModeTests
{
    /// <summary>
    /// Saved path of one of mode1's files; the hash-named folder is also the name of the zip it is
    /// unpacked from.
    /// </summary>
    const string Tiananmen = "arglobe/data/building/text/29d6e5abf1f4393e59b0cf0813530469/tiananmen.assetbundle";

    static void EnterGame()
    {
        // Five frames give the game scene time to build the mode bar before a test looks at it.
        App.Run("scene SceneGame", "frames 5");
    }

    static GameObject Mode(int i, string child = null)
    {
        // Builds "Button_Mode{i}" or "Button_Mode{i}/{child}"; for example Mode(1,
        // "Download/InfoText") finds "Button_Mode1/Download/InfoText".
        return App.Find("Button_Mode" + i + (child == null ? "" : "/" + child));
    }

    static bool Ready(int i)
    {
        // An interactable mode button is the sign that the mode's files are all present.
        return Mode(i).GetComponent<Button>().interactable;
    }

    /// <summary>Clicks the modes' Download buttons and runs frames until every one is ready.</summary>
    static void Download(params int[] modes)
    {
        foreach (int i in modes) App.Run("click Button_Mode" + i + "/Download/Button");
        Assert.True(App.Until(() => modes.All(Ready)));
    }

    static Texture CountryTexture()
    {
        // The china object in the default globe; its texture is null until the country texture is
        // loaded.
        return App.Find("EarthRoot/mode0/Sphere01/china").GetComponent<MeshRenderer>().material.mainTexture;
    }

    [Fact]
    public void StartUpShowsTheDefaultGlobeAndOneButtonPerMode()
    {
        App.Start();
        EnterGame();

        Assert.True(App.Find("EarthRoot/mode0").activeInHierarchy);
        Assert.Null(GameObject.Find("earth_temp"));
        Assert.Equal(8, App.Find("ModeSelectBar/Viewport/Content").transform.childCount);
        for (int i = 0; i < 8; i++)
        {
            Assert.False(Ready(i));
            // Mode 6 is the only one shown as coming soon; every other mode offers a Download
            // button.
            Assert.Equal(i == 6, Mode(i, "Comingsoon").activeSelf);
            Assert.Equal(i != 6, Mode(i, "Download").activeSelf);
        }
        // mode1's seven files of files.xml (its zip by zipsize): 1889 bytes.
        Assert.Equal("1.84Kb", Mode(1, "Download/InfoText").GetComponent<Text>().text);
        Assert.Null(CountryTexture());
        // Entering the game also configures the AR builder with the project key and the scene's
        // camera device.
        Assert.Equal(GlobalManager.EasyARKey, ARBuilder.Instance.Key);
        Assert.Same(App.Find("CameraDevice"), ARBuilder.Instance.CameraDeviceBehaviours[0].gameObject);
    }

    [Fact]
    public void WithoutTheServerTheListsAndLanguagesComeFromLocalCopies()
    {
        App.Start();
        string data = Path.Combine(Scenes.WwwRoot, "oss.arglobe.example/android/AR_Globe/Android_v1/");
        string[] lists = { "files.xml", "imagetargets.xml", "languages.xml" };
        // Moving the three lists aside makes the server unable to serve them, so the app must fall
        // back to what it already has.
        foreach (string name in lists) File.Move(data + name, data + name + ".off");
        try
        {
            App.Restart(App.Folder);                 // the copies saved by the first start
            EnterGame();
            Assert.Equal(8, App.Find("ModeSelectBar/Viewport/Content").transform.childCount);
            // Nineteen image targets come from the locally saved imagetargets.xml.
            Assert.Equal(19, ResourcesManager.Instance.imageTargetDic.Count);

            App.Start();                             // a new install: the shipped languages.xml
            App.Run("frames 5");
            Assert.Contains(LanguageManager.LANGUAGE_ENGLISH, LanguageManager.Instance.GetLanguageInfo().Keys);
        }
        finally
        {
            // The lists are restored even when an assert fails so other tests keep a complete
            // server.
            foreach (string name in lists) File.Move(data + name + ".off", data + name);
        }
    }

    [Fact]
    public void ModeDownloadFetchesTwoAtATimeUnzipsAndStaysReadyAfterRestart()
    {
        App.Start();
        EnterGame();
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            App.Run("click Button_Mode1/Download/Button");
            // While downloading, the Download button hides and the progress bar shows.
            Assert.False(Mode(1, "Download/Button").activeSelf);
            Assert.True(Mode(1, "Download/progressbar").activeSelf);
            Assert.True(App.Until(() => Ready(1)));
        }
        finally
        {
            Console.SetOut(console);
        }

        // At most two requests in flight, and two at once at some point.
        int inFlight = 0, most = 0;
        foreach (string line in log.ToString().Split('\n'))
        {
            // Each start line raises the count of requests in flight and each success line lowers
            // it; the peak must be exactly 2, so requests overlap but never exceed two.
            if (line.StartsWith("开始WWW下载")) most = Math.Max(most, ++inFlight);
            if (line.StartsWith("下载成功")) inFlight--;
        }
        Assert.Equal(2, most);
        // After completion the info text shows a whole percentage with no leading zero, such as
        // 100%.
        Assert.Matches(new Regex("^[1-9][0-9]*%$"), Mode(1, "Download/InfoText").GetComponent<Text>().text);
        Assert.False(Mode(1, "Download/progressbar").activeSelf);
        Assert.True(File.Exists(Path.Combine(App.Folder, Tiananmen)));
        // The zip is unpacked into its folder and then removed.
        Assert.False(File.Exists(Path.Combine(App.Folder, "arglobe/data/building/text/29d6e5abf1f4393e59b0cf0813530469.zip")));

        // After a restart the downloaded mode is ready without its Download view, while mode 2,
        // never downloaded, is not.
        App.Restart(App.Folder);
        EnterGame();
        Assert.True(Ready(1));
        Assert.False(Mode(1, "Download").activeSelf);
        Assert.False(Ready(2));
    }

    [Fact]
    public void ModeDownloadTakesAUrlTwoItemsMatchAndAZipTheServerDoesNotList()
    {
        App.Start();
        EnterGame();
        // Adds a folder prefix that more than one remote file matches and drops tiananmen from the
        // server list, leaving its zip unlisted; the mode must still become ready and fetch
        // eiffel_tower.
        ResourcesManager.Instance.modeDic["mode1"].Add("arglobe/data/building/text/");
        ResourcesManager.Instance.remoteFileDic.Remove(Tiananmen);
        Download(1);
        Assert.True(File.Exists(Path.Combine(App.Folder, "arglobe/data/building/text/eiffel_tower.assetbundle")));
    }

    [Fact]
    public void DownloadWithoutNetworkShowsTheBoxAndFetchesNothing()
    {
        App.Start();
        EnterGame();
        // With no network the box appears and the Download button stays in place with no progress
        // bar.
        App.Run("net none", "click Button_Mode1/Download/Button", "frames 2");
        Assert.Contains("Label: 当前网络不可用，请检查并开启网络连接。", GUI.Drawn);
        Assert.True(Mode(1, "Download/Button").activeSelf);
        Assert.False(Mode(1, "Download/progressbar").activeSelf);
        App.Run("click 确定", "frames 2");
        Assert.DoesNotContain("Label: 当前网络不可用，请检查并开启网络连接。", GUI.Drawn);
        // Half a second later nothing has been written to the data folder.
        App.Run("wait 0.5");
        Assert.False(Directory.Exists(Path.Combine(App.Folder, "arglobe")));
        Assert.False(Ready(1));
    }

    [Fact]
    public void DownloadedModeIsOfferedAgainWhenItsFileChangedOnTheServerOrItsPrefabIsGone()
    {
        App.Start();
        EnterGame();
        Download(1, 3);

        // The server's md5 of a noted file differs from the one noted at download time.
        string noted = Path.Combine(App.Folder, AppConst.localFilesXml);
        // Replacing the noted md5 with "0" makes it differ from the server's value, and the mode3
        // prefab is removed; after a restart both modes must be offered again.
        File.WriteAllText(noted, File.ReadAllText(noted).Replace("md5=\"29d6e5abf1f4393e59b0cf0813530469\"", "md5=\"0\""));
        File.Delete(Path.Combine(App.Folder, "arglobe/prefabs/mode3.assetbundle"));

        App.Restart(App.Folder);
        EnterGame();
        Assert.False(Ready(1));
        Assert.True(Mode(1, "Download").activeSelf);
        Assert.False(Ready(3));
        Assert.True(Mode(3, "Download").activeSelf);
    }

    [Fact]
    public void ModeSwitchLoadsThePrefabUnderTheGlobeShowsStarsInAviationAndGoesBack()
    {
        App.Start();
        EnterGame();
        Download(0, 7);

        App.Run("click Button_Mode7");
        // The switching effect shows at once and hides a couple of frames after the new globe is
        // in place.
        Assert.True(App.Find("SwitchingEffect").activeSelf);
        Assert.True(App.Until(() => App.Find("EarthRoot/mode7") != null, 2));
        App.Run("frames 2");
        Assert.False(App.Find("SwitchingEffect").activeSelf);
        Transform earthRoot = App.Find("EarthRoot").transform;
        // EarthRoot holds only the new mode, so the previous globe has been removed.
        Assert.Equal(1, earthRoot.childCount);
        Assert.True(earthRoot.Find("mode7").gameObject.activeSelf);
        Assert.NotNull(earthRoot.Find("mode7/Sphere01/airliner").GetComponent<BoxCollider>());
        Assert.NotNull(earthRoot.Find("mode7/Sphere01/helicopter").GetComponent<BoxCollider>());
        // The stars show in the aviation mode and hide as soon as another mode is chosen.
        Assert.True(App.Find("Stars").activeSelf);

        App.Run("click Button_Mode0");
        Assert.False(App.Find("Stars").activeSelf);
        Assert.True(App.Until(() => App.Find("EarthRoot/mode0") != null, 2));
        App.Run("frames 2");
        Assert.Equal(1, earthRoot.childCount);
        Assert.NotNull(earthRoot.Find("mode0/Sphere01/china").GetComponent<BoxCollider>());
        // In mode 0 only some objects are clickable: china gets a collider and youting does not.
        Assert.Null(earthRoot.Find("mode0/Sphere01/youting").GetComponent<BoxCollider>());
    }

    [Fact]
    public void CountryModeInEnglishTakesTheEnglishTexture()
    {
        App.Start();
        // The download is clicked only once the EN size is known.
        Assert.True(App.Until(() => LanguageManager.Instance.uiFileTotalSizeDic.ContainsKey("EN")));
        App.Run("click languageBtn", "click LanguagePanel/EN/download");
        Assert.True(App.Until(() => LanguageManager.Instance.IsLanguageDownloaded("EN")));
        App.Run("frames 2", "click LanguagePanel/EN", "click LanguagePanel/Exit");
        EnterGame();
        // With English chosen before entering the game, the country mode loads the English
        // texture.
        Assert.Equal("country text", CountryTexture().name);
    }

    [Fact]
    public void ModeArrowRaisesAndLowersTheBarAndHidesMusicWhileUp()
    {
        App.Start();
        EnterGame();
        Transform bar = App.Find("ModeSelectBar").transform;
        float down = bar.localPosition.y;
        GameObject bgm = App.Find("Button_Bgm");
        Assert.True(bgm.activeSelf);

        // Thirty frames let the bar finish sliding up by more than 700 units; the music button
        // hides while the bar is raised and returns when it comes back down.
        App.Run("click Button_ModeArrow", "frames 30");
        Assert.True(bar.localPosition.y > down + 700);
        Assert.False(bgm.activeSelf);

        App.Run("click Button_ModeArrow", "frames 30");
        Assert.True(bar.localPosition.y < down + 1);
        Assert.True(bgm.activeSelf);
    }
}
