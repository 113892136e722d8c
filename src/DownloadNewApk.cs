/*
 * Shows APK download progress on Android by polling a Java bridge every frame. Update creates a
 * bridge object, reads the downloaded and total byte counts, and drives the fill bar, the
 * percentage and the size label. Start must cache the Image and Text components before these
 * updates. On quit the bridge is asked to remove the download. The static instance holds the first
 * component to wake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Android 改进下载器
/// </summary>
public class DownloadNewApk : MonoBehaviour
{
    public static DownloadNewApk instance;
    //网络文件路径
    private string remoteApkPath;

    //本地文件路径
    private string localApkPath;

    //文件大小
    private long fileSize;

    public GameObject loadingbarGo;
    public GameObject progress;
    public GameObject loadingTip;
    public GameObject size_progress;//下载进度条
    private Image loadingBarImg;
    private Text progressText;
    private Text size_progressText;
    private Text loadingTipText;
    private long downloadedSize;//已下载大小
    private long totalSize;//文件总大小

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        loadingBarImg = loadingbarGo.GetComponent<Image>();
        progressText = progress.GetComponent<Text>();
        size_progressText = size_progress.GetComponent<Text>();
        loadingTipText = loadingTip.GetComponent<Text>();
    }

    void OnApplicationQuit()
    {
        Debug.Log("Application ending after " + Time.time + " seconds");

        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaObject jBridge = new AndroidJavaObject("com.album.downloadandinstallapk.Downloadandinstallapk"))
            {
                jBridge.Call("CallRemoveDownload");
            }
        }
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaObject jBridge = new AndroidJavaObject("com.album.downloadandinstallapk.Downloadandinstallapk"))
            {
                downloadedSize = jBridge.Call<long>("CallGetDownloadedSize");
                totalSize = jBridge.Call<long>("CallGetTotalSize");
            }
            // A total of zero or less is treated as unknown size, so the size label is hidden and
            // the bar reset, which makes the percentage read 0%.
            if (totalSize > 0)
            {
                size_progress.SetActive(true);
                size_progressText.text = "已下载 " + GlobalManager.SizeConvert(downloadedSize) + " / 共 " + GlobalManager.SizeConvert(totalSize);
                // The float cast avoids integer division, which would give 0 until the download
                // completes. For example, 5,000,000 of 20,000,000 bytes gives 0.25.
                loadingBarImg.fillAmount = (float)downloadedSize / totalSize;
            }
            else
            {
                size_progress.SetActive(false);
                loadingBarImg.fillAmount = 0;
            }
            // The cast truncates, so a fill of 0.456 shows 45%.
            progressText.text = ((int)(loadingBarImg.fillAmount * 100)).ToString() + "%";
        }
    }
}
