// Stand-in for the Unity player host: starts the server stand-in, points the HTTP proxy at it, begins
// the app as it begins on a phone, and carries out the typed commands (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using EasyAR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Destination for the output of show, tree, gui and unknown commands. It is a public field, so
    /// a caller can point it at another writer to capture that output; failures caught in Program
    /// still go to Console.
    /// </summary>
    public static TextWriter Out = Console.Out;
    /// <summary>
    /// Null until the first Start. It doubles as the flag that keeps later Start calls from
    /// launching a second server.
    /// </summary>
    static string serverUrl;

    /// <summary>Starts the server stand-in once, resets the engine on a persistent-data folder and
    /// opens the main menu through the loading scene, as the app does.</summary>
    public static void Start(string persistentDataPath)
    {
        // Only the first Start launches StubServer and sets the proxies. A later Start with
        // another folder reuses the same server and only resets the engine, the scenes and the
        // main menu.
        if (serverUrl == null)
        {
            serverUrl = StubServer.Start();
            // Set both ways, so code that reads the http_proxy variable and HttpClient instances
            // that use the default proxy both go to the same server URL.
            Environment.SetEnvironmentVariable("http_proxy", serverUrl);
            HttpClient.DefaultProxy = new WebProxy(serverUrl);
        }
        Directory.CreateDirectory(persistentDataPath);
        EngineHost.Reset(persistentDataPath);
        Scenes.RegisterAll();
        OpenScene(AppConst.SceneMainMenu);
    }

    static void OpenScene(string name)
    {
        // Starts the scene change as a coroutine, then drives frames until the active scene
        // carries the requested name, with 15 passed as RunUntil's limit. Two extra frames follow
        // before the next command runs.
        SceneMgr.Instance.StartCoroutine(SceneMgr.Instance.ChangeScene(name, true));
        EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == name, 15);
        EngineHost.Frames(2);
    }

    /// <summary>Carries out one command line; false once the app has quit.</summary>
    public static bool Run(string line)
    {
        // A false from Execute means the quit command, which has already called ApplicationQuit,
        // so the call is not repeated here.
        if (!Execute(line)) return false;
        // As on a phone, Application.Quit ends the app, and the scripts get OnApplicationQuit.
        if (!Application.QuitRequested) return true;
        EngineHost.ApplicationQuit();
        return false;
    }

    static bool Execute(string line)
    {
        // Splitting drops repeated spaces. a[0] is the command word and later entries are
        // arguments read by index, so a missing argument throws IndexOutOfRangeException, which
        // Program prints as a failed command.
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        // rest keeps the inner spacing after the command word, so names with spaces work: "click
        // Main Camera" gives a[0] = "click" and rest = "Main Camera".
        string rest = line.Trim().Substring(a[0].Length).Trim();
        switch (a[0])
        {
            // Commands that return inside the switch skip the trailing frame. frames and wait
            // advance time themselves, and the state and print commands need no frame.
            case "frames": EngineHost.Frames(int.Parse(a[1])); return true;
            case "wait": EngineHost.Wait(F(a[1])); return true;
            case "click":
                // GameObject.Find sees only active objects. When nothing matches, the same text
                // goes to GUI.ClickButton, so click also reaches buttons drawn through GUI rather
                // than as objects.
                GameObject target = GameObject.Find(rest);
                if (target != null) EngineHost.Click(target);
                else GUI.ClickButton(rest);
                break;
            // These four use Find, which also reaches inactive objects and throws when no object
            // has the name.
            case "down": EngineHost.PointerDown(Find(rest)); break;
            case "up": EngineHost.PointerUp(Find(rest)); break;
            case "enter": EngineHost.PointerEnter(Find(rest)); break;
            case "exit": EngineHost.PointerExit(Find(rest)); break;
            case "mouse": Input.SetMousePosition(new Vector3(F(a[1]), F(a[2]), 0)); break;
            case "press": Input.SetMouseButton(0, true); break;
            case "release": Input.SetMouseButton(0, false); break;
            // drag presses the left button itself, so no separate press line is needed before it.
            case "drag":
                Input.SetMouseButton(0, true);
                Input.SetAxis("Mouse X", F(a[1]));
                Input.SetAxis("Mouse Y", F(a[2]));
                break;
            case "scroll": Input.SetAxis("Mouse ScrollWheel", F(a[1])); break;
            case "touch": Input.SetTouches(Touches(a)); break;
            // KeyCode names match case-sensitively, as in "key Escape"; an unknown name makes
            // Enum.Parse throw.
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); break;
            case "platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), a[1]); return true;
            case "net":
                // Any word other than wifi or mobile, as in "net off", leaves the app with no
                // reachability.
                Application.internetReachability = a[1] == "wifi" ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : a[1] == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.NotReachable;
                return true;
            case "target":
                // "target NAME found X Y Z" reports NAME as found at that position. Any third word
                // other than found reports it lost and needs no coordinates.
                if (a[2] == "found") EasyImageTargetBehaviour.Found(a[1], new Vector3(F(a[3]), F(a[4]), F(a[5])));
                else EasyImageTargetBehaviour.Lost(a[1]);
                break;
            case "scene": OpenScene(a[1]); return true;
            case "pause": EngineHost.ApplicationPause(true); break;
            case "resume": EngineHost.ApplicationPause(false); break;
            case "show": Out.WriteLine(Show(Find(rest))); return true;
            case "tree":
                // With an argument, only that object's subtree is printed; without one, every root
                // from EngineHost.Roots is printed.
                foreach (GameObject root in a.Length > 1 ? new[] { Find(rest) }.ToList() : EngineHost.Roots()) Tree(root.transform, "");
                return true;
            case "gui": foreach (string drawn in GUI.Drawn) Out.WriteLine(drawn); return true;
            case "quit": EngineHost.ApplicationQuit(); return false;
            default: Out.WriteLine("unknown command: " + a[0]); return true;
        }
        // Input commands that break out of the switch get exactly one frame, so the scripts see
        // the input before the next command.
        EngineHost.Frame();
        return true;
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on machines whose locale uses a comma for
    /// decimals.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Find(string name)
    {
        // Active objects first, as several panels reuse names such as Button_Back.
        GameObject go = GameObject.Find(name) ?? EngineHost.FindAny(name);
        // The message reaches the console through Program's catch, which keeps the command loop
        // running.
        if (go == null) throw new ArgumentException("no object named " + name);
        return go;
    }

    /// <summary>"touch PHASE X Y [DX DY] [PHASE X Y [DX DY]]": one touch per phase word.</summary>
    static Touch[] Touches(string[] a)
    {
        var touches = new System.Collections.Generic.List<Touch>();
        // i advances inside the body: three tokens for the phase and position, and two more when a
        // delta follows.
        for (int i = 1; i < a.Length;)
        {
            Touch t = new Touch();
            // Finger ids are the touch's index on the line, starting at 0.
            t.fingerId = touches.Count;
            t.phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), a[i], true);
            t.position = new Vector2(F(a[i + 1]), F(a[i + 2]));
            i += 3;
            // A delta is taken only when two tokens remain and the next one is a number, which a
            // phase word never is. "touch moved 10 20 5 0 began 30 40" gives finger 0 moved at
            // (10,20) with delta (5,0) and finger 1 began at (30,40).
            if (i + 1 < a.Length && float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx))
            {
                t.deltaPosition = new Vector2(dx, F(a[i + 1]));
                i += 2;
            }
            touches.Add(t);
        }
        return touches.ToArray();
    }

    public static string Show(GameObject go)
    {
        Transform t = go.transform;
        StringBuilder sb = new StringBuilder();
        // Position is printed with two decimals in invariant culture. Rotation and scale use the
        // vectors' own ToString.
        sb.Append(go.name).Append(" active=").Append(go.activeSelf).Append(" inHierarchy=").Append(go.activeInHierarchy)
          .Append(" position=").Append(string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", t.position.x, t.position.y, t.position.z)).Append(" rotation=").Append(t.eulerAngles).Append(" scale=").Append(t.localScale);
        // Each of these loops adds its fields once per component of that type, and nothing when
        // the object has none.
        foreach (Text text in go.GetComponents<Text>()) sb.Append(" text=\"").Append(text.text).Append('"');
        foreach (Image image in go.GetComponents<Image>())
            sb.Append(" sprite=").Append(image.sprite == null ? "null" : image.sprite.name).Append(" fill=").Append(image.fillAmount);
        foreach (Selectable s in go.GetComponents<Selectable>()) sb.Append(" interactable=").Append(s.interactable);
        foreach (Toggle toggle in go.GetComponents<Toggle>()) sb.Append(" isOn=").Append(toggle.isOn);
        foreach (Camera camera in go.GetComponents<Camera>()) sb.Append(" fov=").Append(camera.fieldOfView);
        foreach (AudioSource source in go.GetComponents<AudioSource>())
            sb.Append(" playing=").Append(source.isPlaying).Append(" clip=").Append(source.clip == null ? "null" : source.clip.name);
        return sb.ToString();
    }

    static void Tree(Transform t, string indent)
    {
        // Two spaces mark each level of depth. The brackets list component type names, leaving out
        // Transform and subclasses such as RectTransform, and "(inactive)" reflects activeSelf
        // only.
        Out.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + " ["
            + string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]");
        for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), indent + "  ");
    }
}
