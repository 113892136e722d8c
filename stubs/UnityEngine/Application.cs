// Stand-in for Unity's Application, RuntimePlatform, NetworkReachability, Screen and SystemInfo (UnityEngine): host-settable platform, version, folders and network state; OpenURL and Quit recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity, where platform, version, internetReachability and persistentDataPath are
        /// read-only, this stub lets them be set.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; set; }

        static string persistent = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set { persistent = Path.GetFullPath(value).TrimEnd('/', '\\'); }
        }

        static string streaming;
        public static string streamingAssetsPath
        {
            get
            {
                if (streaming != null) return streaming;
                foreach (string b in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    string candidate = Path.Combine(b, "Assets", "StreamingAssets");
                    if (Directory.Exists(candidate)) return streaming = Path.GetFullPath(candidate).Replace('\\', '/');
                }
                return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets").Replace('\\', '/');
            }
        }

        static Application()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Only records the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Only sets QuitRequested; Unity shuts the player down.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>Host side (EngineHost.Reset): a fresh app state on the given persistent folder.</summary>
        public static void HostReset(string persistentDataPath)
        {
            platform = RuntimePlatform.LinuxPlayer;
            version = "1.0";
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.persistentDataPath = persistentDataPath;
            OpenedUrls.Clear();
            QuitRequested = false;
            PlayerPrefs.Reload();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here; in Unity, Screen.width and Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes("device:" + Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }
}
