/*
 * Handles the forced update prompt, which has only a Yes button and no way to dismiss it. Yes
 * hides the tip. On Android it also hides the start button, shows the download display and calls
 * the plugin's forced download-and-install method. On iPhone it opens the store URL.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NewVersionInput1 : MonoBehaviour
{
    enum ButtonName
    {
        Yes
    }
    void Start()
    {
        string[] buttonNames = Enum.GetNames(typeof(ButtonName));
        for (int i = 0; i < buttonNames.Length; i++)
        {
            GameObject btnObj = GameObject.Find(buttonNames[i]);
            EventTriggerListener.Get(btnObj).onClick = OnButtonClick;

        }
    }
    string remoteVerExt;
    string apk_name;
    string fullUrl;
    private void OnButtonClick(GameObject go)
    {
        if (go == GameObject.Find(ButtonName.Yes.ToString()))//是
        {
            MainMenuManager.Instance.NewVersionTip2GO.SetActive(false);

            if (Application.platform == RuntimePlatform.Android)
            {
                // Swaps the start button for the download display before the Java call, so the
                // menu cannot be started from here while the download runs.
                MainMenuManager.Instance.StartButton.SetActive(false);
                MainMenuManager.Instance.DownloadNewGo.SetActive(true);

                using (AndroidJavaObject AJO = new AndroidJavaObject("com.album.downloadandinstallapk.Downloadandinstallapk"))
                {
                    // The name and URL follow the same major-version pattern as the optional
                    // prompt, e.g. "3.2.1" gives ApkUrl + "_v3/" + AppName + "_v3.apk".
                    string _endStringA = "_v" + AppConst.RemoteBuildVersion.Split('.')[0];
                    string _apk_name = AppConst.AppName + _endStringA;
                    string _url = AppConst.ApkUrl + _endStringA + "/" + _apk_name + ".apk";
                    AJO.Call("CallAndroidDownloadAndInstallApkForced", new object[] { _url, _apk_name });
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("open app store:" + AppConst.IapUrl);
                Application.OpenURL(AppConst.IapUrl);
            }
        }


    }


}
