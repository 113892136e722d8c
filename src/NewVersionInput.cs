/*
 * Handles the optional update prompt. Start looks up scene objects named after the enum values Yes
 * and No and routes their clicks here. Yes hides the tip, then on Android asks a Java plugin to
 * download and install the APK and on iPhone opens the store URL. No only hides the tip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NewVersionInput : MonoBehaviour
{
    enum ButtonName
    {
        Yes,
        No
    }
    void Start()
    {
        // The enum names double as the GameObject names to find, so adding a value requires a
        // matching object in the scene.
        string[] buttonNames = Enum.GetNames(typeof(ButtonName));
        for (int i = 0; i < buttonNames.Length; i++)
        {
            GameObject btnObj = GameObject.Find(buttonNames[i]);
            EventTriggerListener.Get(btnObj).onClick = OnButtonClick;
        }

    }

    private void OnButtonClick(GameObject go)
    {
        if (go == GameObject.Find(ButtonName.Yes.ToString()))//是
        {
            MainMenuManager.Instance.NewVersionTipGO.SetActive(false);

            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaObject AJO = new AndroidJavaObject("com.album.downloadandinstallapk.Downloadandinstallapk"))
                {
                    // Only the major version is used: with RemoteBuildVersion "3.2.1" this gives
                    // "_v3", an APK named AppName + "_v3", and the URL ApkUrl + "_v3/" + AppName +
                    // "_v3.apk".
                    string _endStringA = "_v" + AppConst.RemoteBuildVersion.Split('.')[0];
                    string _apk_name = AppConst.AppName + _endStringA;
                    string _url = AppConst.ApkUrl + _endStringA + "/" + _apk_name + ".apk";
                    AJO.Call("CallAndroidDownloadAndInstallApk", new object[] { _url, _apk_name });
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("open app store:" + AppConst.IapUrl);
                Application.OpenURL(AppConst.IapUrl);
            }
        }
        else if (go == GameObject.Find(ButtonName.No.ToString()))//否
        {
            MainMenuManager.Instance.NewVersionTipGO.SetActive(false);

        }
    }


}
