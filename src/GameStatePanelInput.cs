/*
 * Wires the in-game panel's buttons and the Android back key. Start finds each button by its enum
 * name anywhere in the scene, attaches one shared click handler, and sets the music button's On
 * and Off images from BgmManager. Clicks open the mode bar, ask before returning to the main menu,
 * hide or show the earth, swap the AR camera device, or toggle music. Update shows the music
 * button only while the mode bar is popped down.
 */
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

public class GameStatePanelInput : MonoBehaviour
{
    /// <summary>
    /// Names are matched against scene objects with GameObject.Find, so each must belong to one
    /// active object; Start skips any that are missing.
    /// </summary>
    private enum ButtonName
    {
        Button_ModeArrow,
        Button_Back,
        Button_Clear,
        Button_Show,
        Button_Camera,
        Button_Bgm
    }

    /// <summary>
    /// Set in Start when the music button is found; it stays null otherwise, and ShowBgmButton then
    /// does nothing.
    /// </summary>
    GameObject button_bgm_go = null;
    
    void Start()
    {
        string[] enumNames = System.Enum.GetNames(typeof(ButtonName));

        for (int i = 0; i < enumNames.Length; i++)
        {
            GameObject goTmp = GameObject.Find(enumNames[i]);

            if (goTmp == null)
            {
                continue;
            }

            EventTriggerListener.Get(goTmp).onClick = OnButtonClick;

            // Once the music button is identified, its images are set to show whether music is
            // already playing when the panel starts.
            if (goTmp == GameObject.Find(ButtonName.Button_Bgm.ToString()))
            {
                button_bgm_go = goTmp;

                if (BgmManager.Instance.IsBgmOn())
                {
                    SwitchBgmButton(goTmp, true);
                }
                else
                {
                    SwitchBgmButton(goTmp, false);
                }
            }
        }
    }

    void OnButtonClick(GameObject go)
    {
        if (go == GameObject.Find(ButtonName.Button_ModeArrow.ToString()))
        {
            Debug.Log("Button_ModeArrow OnClick()");

            ModeSelectBarAnimation.Instance.PopUp();
        }
        else if (go == GameObject.Find(ButtonName.Button_Back.ToString()))
        {
            Debug.Log("Button_Back OnClick()");

            // The fixed prompt is used when the localized text for key 1015 in the current
            // language is null or empty.
            string text = "是否返回主界面";
            string localized = LanguageManager.Instance.GetText("1015", LanguageManager.Instance.GetLanguage());
            if (!string.IsNullOrEmpty(localized))
            {
                text = localized;
            }

            // A message box component is added to this object before Show is called through
            // GUIMessageBoxManager.Instance; the first callback runs Back and the second runs
            // Cancel, and both close the box.
            gameObject.AddComponent<GUIMessageBoxManager>();
            GUIMessageBoxManager.Instance.Show(new Vector2(0f, 0f), new Vector2(800f, 300f), text, delegate ()
            {
                Back();
            }, delegate ()
            {
                Cancel();
            }, 2);
        }
        else if (go == GameObject.Find(ButtonName.Button_Clear.ToString()))
        {
            Debug.Log("Button_Clear OnClick()");

            // Clear hides both the earth and the stars; Show only asks GameManager to display the
            // earth automatically.
            GameManager.Instance.HideEarth();
            GameManager.Instance.HideStars();
        }
        else if (go == GameObject.Find(ButtonName.Button_Show.ToString()))
        {
            Debug.Log("Button_Show OnClick()");

            GameManager.Instance.AutoShowEarth();
        }
        else if (go == GameObject.Find(ButtonName.Button_Camera.ToString()))
        {
            Debug.Log("Button_Camera OnClick()");

            // Default and CameraDevice are treated alike and switch to OpenGLDevice flipped; any
            // other type switches to CameraDevice unflipped.
            if (ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == CameraDeviceBaseBehaviour.DeviceType.Default
               || ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == CameraDeviceBaseBehaviour.DeviceType.CameraDevice)
            {
                ARBuilder.Instance.CameraDeviceBehaviours[0].Close();
                ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType = CameraDeviceBaseBehaviour.DeviceType.OpenGLDevice;
                // The size is set after Close and before OpenAndStart, so the reopened device is
                // asked for 1920 by 1080.
                ARBuilder.Instance.CameraDeviceBehaviours[0].CameraSize = new Vector2(1920, 1080);
                ARBuilder.Instance.CameraDeviceBehaviours[0].OpenAndStart();
                ARBuilder.Instance.CameraDeviceBehaviours[0].HorizontalFlip = true;
            }
            else
            {
                ARBuilder.Instance.CameraDeviceBehaviours[0].Close();
                ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType = CameraDeviceBaseBehaviour.DeviceType.CameraDevice;
                ARBuilder.Instance.CameraDeviceBehaviours[0].CameraSize = new Vector2(1920, 1080);
                ARBuilder.Instance.CameraDeviceBehaviours[0].OpenAndStart();
                ARBuilder.Instance.CameraDeviceBehaviours[0].HorizontalFlip = false;
            }
        }
        else if (go == GameObject.Find(ButtonName.Button_Bgm.ToString()))
        {
            Debug.Log("Button_Bgm OnClick()");
            
            //bgm
            if (BgmManager.Instance.IsBgmOn())
            {
                BgmManager.Instance.StopAudioClip();
                SwitchBgmButton(go, false);
            }
            else
            {
                BgmManager.Instance.PlayAudioClip();
                SwitchBgmButton(go, true);
            }
        }
    }

    private void SwitchBgmButton(GameObject sender, bool showOn)
    {
        GameObject go_on = null;
        GameObject go_off = null;

        // Inactive children are included, so whichever of On or Off is hidden is still found; both
        // must exist, or their reference stays null for SetActive below.
        Image[] images = sender.transform.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++)
        {
            if (images[i].name == ("On"))
            {
                go_on = images[i].gameObject;
            }
            else if (images[i].name == ("Off"))
            {
                go_off = images[i].gameObject;
            }
        }

        if (showOn)
        {
            go_on.SetActive(true);
            go_off.SetActive(false);
        }
        else
        {
            go_on.SetActive(false);
            go_off.SetActive(true);
        }
    }

    private void ShowBgmButton(bool showflag)
    {
        if (button_bgm_go != null)
        {
            button_bgm_go.SetActive(showflag);
        }
    }

    public void Update()
    {
        // Escape is handled only on Android players, where the system back button raises it, and
        // it opens the same confirmation as the back button.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                string text = "是否返回主界面";
                string localized = LanguageManager.Instance.GetText("1015", LanguageManager.Instance.GetLanguage());
                if (!string.IsNullOrEmpty(localized))
                {
                    text = localized;
                }

                gameObject.AddComponent<GUIMessageBoxManager>();
                GUIMessageBoxManager.Instance.Show(new Vector2(0f, 0f), new Vector2(800f, 300f), text, delegate ()
                {
                    Back();
                }, delegate ()
                {
                    Cancel();
                }, 2);
            }
        }

        //bgm button
        if (ModeSelectBarAnimation.Instance.IsPopDown())
        {
            // Checked every frame, so the music button hides while the mode bar is popped up and
            // returns when it is popped down.
            ShowBgmButton(true);
        }
        else
        {
            ShowBgmButton(false);
        }
    }

    /// <summary>
    /// 确定返回
    /// </summary>
    private void Back()
    {
        // The box is closed first, then the main-menu scene change starts as a coroutine on this
        // component.
        GUIMessageBoxManager.Instance.Close();
        StartCoroutine(UnityAllSceneSingleton<SceneMgr>.Instance.ChangeScene(AppConst.SceneMainMenu, true));
    }

    /// <summary>
    /// 取消返回
    /// </summary>
    private void Cancel()
    {
        GUIMessageBoxManager.Instance.Close();
    }
}
