/*
 * Runs the solar-system scene under earthRoot. InitSolarSystem scans Sphere01 into name-keyed
 * dictionaries and gives each entry's center_point node a TrollDrawLine radius. updateSolarSystem
 * then spins and orbits every entry each frame and moves earth's descendants around earth.
 * InitSolarSystemBar sends the entries to SendGameObject subscribers, selects the first one and
 * pops up the menu. The selected body is the look-at target, which updateSolarSystem checks to
 * clear Freedom_Mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameManagerSolarSystem : GameManagerBase
{
    /// <summary>
    /// Set in Awake, so it is null before then.
    /// </summary>
    private static GameManagerSolarSystem _Instance;
    public static GameManagerSolarSystem Instance
    {
        get
        {
            return _Instance;
        }
    }

    private GameObject currentSolarSystemLookAtGo;

    public Dictionary<string, Transform> SolarSystemDic = new Dictionary<string, Transform>();//太阳系
    public Dictionary<string, Transform> EarthMoonSystemDic = new Dictionary<string, Transform>();//地月

    /// <summary>
    /// updateSolarSystem clears it whenever the look-at target is not the sun.
    /// </summary>
    private Boolean _freedom_mode;

    public Boolean Freedom_Mode
    {
        get
        {
            return _freedom_mode;
        }
        set
        {
            _freedom_mode = value;
        }
    }

    private void Awake()
    {
        _Instance = this;
    }

    protected override void ChildStart()
    {

    }

    /// <summary>
    /// Returns false when there is no sun entry.
    /// </summary>
    public Boolean isLookingAtSun()
    {
        Transform sun = null;
        if (SolarSystemDic.TryGetValue("sun", out sun))
        {
            return currentSolarSystemLookAtGo == sun.gameObject;
        }
        return false;
    }

    public void SetLookAtSun()
    {
        Transform sun = null;
        if (SolarSystemDic.TryGetValue("sun", out sun))
        {
            this.currentSolarSystemLookAtGo = sun.gameObject;
        }
    }

    public GameObject GetLookAtGo()
    {
        return this.currentSolarSystemLookAtGo;

    }

    public bool isLookAtGoNull()
    {
        return this.currentSolarSystemLookAtGo == null;
    }

    public void ClearLookAtGo()
    {
        this.currentSolarSystemLookAtGo = null;
    }


    public void IntoSolarSystem()
    {
    }

    public void LeaveSolarSystem()
    {
        ClearLookAtGo();
        ShowSolarSystemMenu(false);
    }


    public void InitSolarSystem()
    {
        GameObject sphere = earthRoot.transform.Find(AppConst.ModeName_SolarSystem + "/Sphere01").gameObject; //太阳系
        if(sphere != null)
        {
            Transform[] ts = sphere.GetComponentsInChildren<Transform>();
            SolarSystemDic = new Dictionary<string, Transform>();
            EarthMoonSystemDic = new Dictionary<string, Transform>();
            // ts[0] is Sphere01 itself, so the scan starts at 1.
            for (int i = 1; i < ts.Length; i++)
            {
                Transform child = ts[i];
                if (child.gameObject.activeSelf == false)
                {
                    continue;
                }
                // descendants[0] is the child itself. Any active descendant that has children is added
                // under its own name, not only direct children.
                Transform[] descendants = child.GetComponentsInChildren<Transform>();
                // For earth, every descendant also goes into EarthMoonSystemDic. Leaf nodes are
                // added only when they sit directly under Sphere01. A repeated name makes Add
                // throw.
                if(descendants.Length > 1)
                {
                    Transform element = descendants[0];
                    this.SolarSystemDic.Add(element.name, element);
                    if(element.name == "earth")
                    {
                        for (int j = 1; j < descendants.Length; j++)
                        {
                            this.EarthMoonSystemDic.Add(descendants[j].name, descendants[j]);
                        }
                    }
                }
                else if(child.parent == sphere.transform)
                {
                    this.SolarSystemDic.Add(child.name, child);
                }
            }
            InitLine();
        }
    }

    /// <summary>
    /// Pairs entries with center_point1, center_point2 and so on in enumeration order, so the scene
    /// needs one such node per entry. For example, the third entry gets center_point3 and a radius
    /// equal to the local distance between them; a missing TrollDrawLine is added.
    /// </summary>
    private void InitLine()
    {
        int i = 0;
        foreach (KeyValuePair<string, Transform> entry in SolarSystemDic)
        {
            GameObject go = earthRoot.transform.Find(AppConst.ModeName_SolarSystem + "/center_point" + (i + 1)).gameObject;
            Transform element = entry.Value;
            float radius = Vector3.Distance(go.transform.localPosition, element.localPosition);
            TrollDrawLine tdl = go.GetComponent<TrollDrawLine>();
            if (tdl != null)
            {
                tdl.radius = radius;
            }
            else
            {
                tdl = go.AddComponent<TrollDrawLine>();
                tdl.radius = radius;
            }
            i++;
        }
    }

    public void ShowSolarSystemMenu(bool show)
    {
        GameObject SolarSystemMenu = guiRoot.transform.Find("Canvas/SolarSystemMenuPanel").gameObject;
        GameObject SolarSystemBarGo = SolarSystemMenu.transform.Find("bar").gameObject;
        if (show)
        {
            //首次打开太阳系的时候设置好selectup的显示      
            SolarSystemMenuAnimation.Instance.PopUp();
        }
        else
        {
            // PopDown runs only while the bar is active.
            if (SolarSystemBarGo.activeSelf)
                SolarSystemMenuAnimation.Instance.PopDown();
        }
    }

    /// <summary>
    /// Matches by name; a null or unmatched object leaves the target unchanged.
    /// </summary>
    public void SelectedSolarSystemOnBar(GameObject go)
    {
        if (go != null)
        {
            foreach (KeyValuePair<string, Transform> entry in SolarSystemDic)
            {
                Transform element = entry.Value;
                if (element.gameObject.name == go.name)
                {
                    this.currentSolarSystemLookAtGo = element.gameObject;
                }
            }
        }
    }

    public void InitSolarSystemBar()
    {
        GameObject SolarSystemMenu = guiRoot.transform.Find("Canvas/SolarSystemMenuPanel").gameObject;
        GameObject SolarSystemBarGo = SolarSystemMenu.transform.Find("bar").gameObject;

        GameObject sphere = earthRoot.transform.Find(AppConst.ModeName_SolarSystem + "/Sphere01").gameObject; //太阳系
        if (sphere != null)
        {
            List<GameObject> goList = new List<GameObject>();
            foreach (KeyValuePair<string, Transform> entry in SolarSystemDic)
            {
                goList.Add(entry.Value.gameObject);
            }
            OnSendGameObject(goList);
            // InitSolarSystem must have run first and found at least one entry, because goList[0]
            // is selected.
            SelectedSolarSystemOnBar(goList[0]);
            SolarSystemBarGo.SetActive(true);
            ShowSolarSystemMenu(true);
        }
        else
        {
            Debug.LogError(AppConst.ModeName_SolarSystem + "/Sphere01 not found!");
        }
    }

    public delegate void SendGameObjectEventHandler(List<GameObject> goList);

    //定义事件
    public event SendGameObjectEventHandler SendGameObject;
    /// <summary>
    /// Raises SendGameObject only when it has subscribers.
    /// </summary>
    public void OnSendGameObject(List<GameObject> goList)
    {
        if (SendGameObject != null)
        {
            SendGameObject(goList);
        }
    }

    private void CleanSolarSystemMenu()
    {

    }

    /// <summary>
    /// 太阳系的公转
    /// </summary>
    public void UpdateRevolution()
    {


    }

    /// <summary>
    /// 行星公转绕太阳，月球绕地球，也顺带把自转也解决了
    /// </summary>
    public void updateSolarSystem()
    {
        GameObject sphere = earthRoot.transform.Find(AppConst.ModeName_SolarSystem + "/Sphere01").gameObject; //太阳系
        if (sphere != null)
        {
            // Sphere01's position is the orbit center. to starts there and becomes earth's
            // position, so with no earth entry the moons circle the center.
            Vector3 from = sphere.transform.position;
            Vector3 to = from;

            float speed = 50f;
            int j = 0;
            // Each entry orbits at (speed - j/10·speed) degrees per second, negated, where j is
            // the enumeration index. j=0 turns 50, j=3 turns 35 and j=10 does not orbit; later
            // entries reverse. The sun is included and orbits the center like the rest.
            foreach (KeyValuePair<string, Transform> entry in this.SolarSystemDic)
            {
                Transform element = entry.Value;

                //自转
                if (element.name != "sun")
                {
                    // Every body except the sun spins 100 degrees per second about its local Z;
                    // venus turns the opposite way.
                    float spinSpeed = 10 * 10f;
                    if (element.name == "venus")
                    {
                        element.Rotate(0, 0, spinSpeed * Time.deltaTime, Space.Self);
                    }
                    else
                    {
                        element.Rotate(0, 0, -spinSpeed * Time.deltaTime, Space.Self);
                    }
                }
                //公转
                element.RotateAround(from, element.parent.forward, -(speed - j / 10.0f * speed) * Time.deltaTime);
                if (element.name == "earth")
                {
                    to = element.position;
                }
                j++;
            }

            j = 0;

            // Each earth descendant orbits earth's position at 100 degrees per second about its
            // parent's forward axis.
            foreach (KeyValuePair<string, Transform> entry in EarthMoonSystemDic)
            {
                Transform element = entry.Value;
                element.RotateAround(to, element.parent.forward, -100 * Time.deltaTime);
                j++;
            }
            //粒子系统看向摄像头
            ParticleSystem[] pss = sphere.transform.Find("sun").GetComponentsInChildren<ParticleSystem>();
            // A child named sun under Sphere01 is expected here; its particle systems face the
            // earth camera.
            foreach (ParticleSystem ps in pss)
            {
                ps.transform.LookAt(earthCameraGo.transform);
            }
            if (!isLookingAtSun())
            {
                Freedom_Mode = false;
            }
        }
    }
}
