/*
 * Drives the main menu buttons, which are matched by GameObject name. Start decides between the
 * game scene and the verification scene from the verification flags and the network type. On
 * mobile data or with no network it asks the user first in a message box, whose buttons come back
 * through OnMessageButton. It also opens the about and language panels, toggles the background
 * music and its On image, and asks for confirmation before quitting when Escape is pressed on
 * Android.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MainMenuInput : MonoBehaviour
{
    private static GUIMessageBoxManager.Button2Delegate bs;
    /// <summary>
    /// Start and Help are used without a null check, while the language and music buttons are
    /// optional and wired only when found; each listener captures its own GameObject so OnClick can
    /// switch on its name.
    /// </summary>
    void Start()
    {
        GameObject btnObj1 = GameObject.Find("Button_Start");
        Button btn1 = btnObj1.GetComponent<Button>();
        btn1.onClick.AddListener(delegate () { OnClick(btnObj1); });

        GameObject btnObj2 = GameObject.Find("Button_Help");
        Button btn2 = btnObj2.GetComponent<Button>();
        btn2.onClick.AddListener(delegate () { OnClick(btnObj2); });

        GameObject btnObj3 = GameObject.Find("languageBtn");//语言
        if (btnObj3 != null)
        {
            Button btn3 = btnObj3.GetComponent<Button>();
            btn3.onClick.AddListener(delegate () { OnClick(btnObj3); });
        }

        GameObject btnObj4 = GameObject.Find("Button_Bgm");//音乐
        if (btnObj4 != null)
        {
            Button btn4 = btnObj4.GetComponent<Button>();
            btn4.onClick.AddListener(delegate () { OnClick(btnObj4); });
            // The On image follows whether the source is playing right now, not the saved flag.
            if (BgmManager.Instance.IsBgmOn())
            {
                SwitchBgmButton(btnObj4, true);
            }
            else
            {
                SwitchBgmButton(btnObj4, false);
            }

        }

    }


    /// <summary>
    /// Receives message-box answers: 0 only closes the box, 1 loads the game scene and 2 loads the
    /// verification scene; the box is always closed before any scene change.
    /// </summary>
    void OnMessageButton(int index)
    {
        GUIMessageBoxManager.Instance.Close();
        switch (index)
        {
            case 0:
                break;
            case 1:
                StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));
                break;
            case 2:
                StartCoroutine(SceneMgr.Instance.ChangeScene("SceneVerification", false));//校验
                break;
        }
    }

    void exit()
    {
        Application.Quit();
    }
    /// <summary>
    /// On Android the back key arrives as Escape; text 1016 in the current language replaces the
    /// built-in message when it is non-empty; confirming quits and cancelling closes the box.
    /// </summary>
    public void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            string message = "是否退出";
            message = message + AppConst.AppName_CN + "?";
            string localized = LanguageManager.Instance.GetText("1016", LanguageManager.Instance.GetLanguage());
            if (!string.IsNullOrEmpty(localized))
            {
                message = localized;
            }
            // A new GUIMessageBoxManager component is added on each press before its Instance is
            // used.
            this.gameObject.AddComponent<GUIMessageBoxManager>();
            GUIMessageBoxManager.Instance.Show(new Vector2(0.0f, 0.0f), new Vector2(800f, 300f), message,
            delegate { exit(); },
            delegate { GUIMessageBoxManager.Instance.Close(); },
            2);

        }
    }


    /// <summary>
    /// Dispatches on the sender's name, so renaming a button in the scene silently disconnects it
    /// here.
    /// </summary>
    public void OnClick(GameObject sender)
    {
        switch (sender.name)
        {
            case "Button_Start"://开始
                
                // Verification comes from the locally stored flag when UseLocalResult is set,
                // otherwise from the user-active flag; DEBUG_VERIFICATION skips the check
                // entirely.
                bool getResutlt = false;
                if (GlobalManager.UseLocalResult)
                {
                    getResutlt = GlobalManager.VerifyFlag;
                }
                else
                {
                    getResutlt = GlobalManager.getUserActive;
                }
                if (getResutlt || AppConst.DEBUG_VERIFICATION)
                {
                    // Verified users on a local network go straight to the game, while carrier
                    // data or no network first shows a two-button box whose confirm also loads the
                    // game.
                    if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));

                    }
                    else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        Debug.Log("Network is reachable via carrier data network 网络通过运营商数据网络是可达的");
                        this.gameObject.AddComponent<GUIMessageBoxManager>();
                        GUIMessageBoxManager.Instance.Show(new Vector2(0.0f, 0.0f), new Vector2(1000f, 300f), "当前正在移动网络，是否继续？",
                        delegate { OnMessageButton(1); },
                        delegate { OnMessageButton(0); },
                        2);
                    }
                    else if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        Debug.Log("Network is not reachable 网络不可达");
                        this.gameObject.AddComponent<GUIMessageBoxManager>();
                        GUIMessageBoxManager.Instance.Show(new Vector2(0.0f, 0.0f), new Vector2(1000f, 300f), "当前网络不可用,无法获取更新,是否继续?",
                        delegate { OnMessageButton(1); },
                        delegate { OnMessageButton(0); },
                        2);
                    }
                }
                else
                {

                    // Unverified users on a local network go to verification; on carrier data they
                    // are asked first (answer 2), and with no network the one-button box only
                    // closes, leaving them on the menu.
                    if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneVerification", false));
                    }
                    else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        this.gameObject.AddComponent<GUIMessageBoxManager>();
                        GUIMessageBoxManager.Instance.Show(new Vector2(0.0f, 0.0f), new Vector2(1000f, 500f), "应用需要使用网络进行验证\n 当前使用的是移动网络",
                        delegate { OnMessageButton(2); },
                        delegate { OnMessageButton(0); },
                        2);
                    }
                    else if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        this.gameObject.AddComponent<GUIMessageBoxManager>();
                        GUIMessageBoxManager.Instance.Show(new Vector2(0.0f, 0.0f), new Vector2(1000f, 300f), "当前网络不可用,应用程序需要联网进行验证",
                        delegate { OnMessageButton(0); },
                        1);
                    }
                }


                break;
            case "Button_Help"://作者

                // The about panel is hidden again by AboutInput's Exit button.
                if (!MainMenuManager.Instance.AboutInfoGO.activeSelf)
                {
                    MainMenuManager.Instance.AboutInfoGO.SetActive(true);
                }
                Debug.Log("Button_Help OnClick()");
                break;

            case "languageBtn"://语言
                if (!MainMenuManager.Instance.LanguageGO.activeSelf)
                {
                    MainMenuManager.Instance.LanguageGO.SetActive(true);
                }
                break;

            case "Button_Bgm":
                // Toggles on the actual playing state; Play and Stop also persist the flag, so the
                // choice survives a restart.
                if (BgmManager.Instance.IsBgmOn())
                {
                    BgmManager.Instance.StopAudioClip();
                    SwitchBgmButton(sender, false);
                }
                else
                {
                    BgmManager.Instance.PlayAudioClip();
                    SwitchBgmButton(sender, true);
                }

                break;
        }
    }

    /// <summary>
    /// Searches child Images including inactive ones, because the On image may currently be hidden;
    /// if several are named On, the last one found is used.
    /// </summary>
    private void SwitchBgmButton(GameObject sender, bool showOn)
    {
        GameObject on = null;
        Image[] images = sender.transform.GetComponentsInChildren<Image>(true);
        foreach (Image image in images)
        {
            if (image.name == "On")
            {
                on = image.gameObject;
            }
        }
        if (showOn)
        {
            on.SetActive(true);
        }
        else
        {
            on.SetActive(false);
        }
    }

}
