/*
 * Drives a download control placed under a mode button. Start finds the child button, progress bar
 * and info text, and creates a downloader object beside this control that carries a
 * ModeResourcesManager. It asks that manager to work out the files for the parent's ModeData mode,
 * shows their total size, and listens for completion. A click starts the download unless the
 * network is unreachable; Update then turns the per-request byte counts into the bar's fill and a
 * percentage, and completion makes the mode button interactable and destroys the downloader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModeDownLoadButtonInput : MonoBehaviour
{
    private GameObject downloader;

    private GameObject modeButton;
    private GameObject downloadButton;
    private GameObject progressbar;
    private GameObject infoTextGo;

    private Text infoText;
    private Image progressImg;

    private ModeResourcesManager modeResourcesManager;

    private string mode_name;

    void Start()
    {
        downloadButton = transform.Find("Button").gameObject;
        EventTriggerListener.Get(downloadButton).onClick = OnButtonClick;

        progressbar = transform.Find("progressbar").gameObject;
        progressImg = progressbar.transform.Find("progress").GetComponent<Image>();
        infoTextGo = transform.Find("InfoText").gameObject;
        infoText = infoTextGo.GetComponent<Text>();

        downloadButton.SetActive(true);
        progressbar.SetActive(false);

        modeButton = transform.parent.gameObject;

        // The downloader is a new sibling under the mode button, not a child of this object, so
        // OnDownloadFinish destroys it explicitly.
        downloader = new GameObject("downloader");
        downloader.transform.SetParent(transform.parent);

        modeResourcesManager = downloader.GetComponent<ModeResourcesManager>();
        if (modeResourcesManager == null)
        {
            modeResourcesManager = downloader.AddComponent<ModeResourcesManager>();
        }

        mode_name = modeButton.GetComponent<ModeData>().modeName;
        modeResourcesManager.CalculateList(mode_name);

        // The label shows the total size before any download; Update overwrites it with a
        // percentage once the bar is visible.
        infoText.text = SizeConvert(modeResourcesManager.totalDownloadSize);

        modeResourcesManager.finishDelegateEvent += OnDownloadFinish;
    }

    //下载完成
    private void OnDownloadFinish()
    {
        Debug.Log(modeButton.GetComponent<ModeData>().modeName + "  OnDownloadFinish");

        Button button = modeButton.GetComponent<Button>();
        button.interactable = true;

        progressbar.SetActive(false);
        infoTextGo.SetActive(false);

        // Completion removes the scene object named AssetBundleManager and the downloader
        // immediately, not at the end of the frame.
        DestroyImmediate(GameObject.Find("AssetBundleManager"));
        DestroyImmediate(downloader);
    }

    /// <summary>
    /// Picks the largest of Mb, Kb or Bytes that keeps the value at 0.01 or more, printed with two
    /// decimals. Example: 5000 bytes is 0.0048 Mb, so it becomes 4.88Kb; 2097152 gives 2.00Mb; zero
    /// or any negative value falls through to Bytes.
    /// </summary>
    public static string SizeConvert(long byteNum)
    {
        string unit = "Mb";
        double number = byteNum / (1024.0 * 1024.0);

        if (number < 0.01f)
        {
            unit = "Kb";
            number = byteNum / 1024.0;

            if (number < 0.01f)
            {
                unit = "Bytes";
                number = byteNum;
            }
        }

        return number.ToString("F2") + unit;
    }

    void OnButtonClick(GameObject go)
    {
        Debug.Log("mode_name=" + mode_name);

        //网络不可用
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Any box left from an earlier offline click is closed and removed, so only one is
            // shown.
            if (gameObject.GetComponent<GUIMessageBoxManager>() != null)
            {
                GUIMessageBoxManager.Instance.Close();
                Destroy(gameObject.GetComponent<GUIMessageBoxManager>());
            }

            gameObject.AddComponent<GUIMessageBoxManager>();
            GUIMessageBoxManager.Instance.Show(new Vector2(0f, 0f), new Vector2(1000f, 300f), "当前网络不可用，请检查并开启网络连接。", delegate ()
            {
                OnMessageButton(0);
            }, 1);

            return;
        }

        // Swapping the button for the progress bar is what starts Update's progress display.
        modeResourcesManager.BegainDownloadMode(mode_name);

        downloadButton.SetActive(false);
        progressbar.SetActive(true);
    }

    private void OnMessageButton(int index)
    {
        GUIMessageBoxManager.Instance.Close();
        Destroy(gameObject.GetComponent<GUIMessageBoxManager>());
    }

    private void Update()
    {
        if (progressbar.activeSelf && modeResourcesManager.totalDownloadSize > 0)
        {
            // The finished total is rebuilt from zero each frame by summing every request's
            // downloaded bytes, so earlier frames are not counted twice; the size check keeps the
            // division from being by zero. Example: 3 MB of 4 MB gives fill 0.75 and the text 75%.
            modeResourcesManager.finishDownloadSize = 0;

            foreach (KeyValuePair<string, long> item in modeResourcesManager.wwwDownloadedSizeDic)
            {
                modeResourcesManager.finishDownloadSize += item.Value;
            }

            progressImg.fillAmount = modeResourcesManager.finishDownloadSize * 1.0f / modeResourcesManager.totalDownloadSize;
            infoText.text = (int)(progressImg.fillAmount * 100) + "%";
        }
    }   
}
