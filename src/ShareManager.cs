/*
 * Shares the saved screenshot by calling ShareImage on an Android Java plugin class. Instance
 * creates a hosting object on first use, and Awake also registers a copy placed in a scene.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// 分享截图：把 GameManager.Capture 保存的 screenshot.png 交给系统分享（安卓插件）。
/// 用到时才创建。
/// </summary>
public class ShareManager : MonoBehaviour
{
    private static ShareManager _Instance;

    private const string SHARE_PLUGIN = "com.arglobe.share.SharePlugin";

    public static ShareManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                // The created object is not kept across scenes, so after a scene change Instance
                // builds a new one.
                GameObject go = new GameObject("ShareManager");
                _Instance = go.AddComponent<ShareManager>();
            }
            return _Instance;
        }
    }

    void Awake()
    {
        _Instance = this;
    }

    public void ShowShareMenu()
    {
        // 与 GameManager.CaptureCamera 保存的路径一致
        string path = Application.persistentDataPath + "/screenshot.png";
        if (!File.Exists(path))
        {
            Debug.LogError("没有找到截图: " + path);
            return;
        }

        Debug.Log("分享截图: " + path);
        // Disposing at the end of the using block releases the Java object reference.
        using (AndroidJavaObject jo = new AndroidJavaObject(SHARE_PLUGIN))
        {
            jo.Call("ShareImage", path);
        }
    }
}
