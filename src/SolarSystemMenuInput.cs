/*
 * Builds a dock-like bar of planet icons. Start spaces the icons evenly across the bar,
 * precomputes a scale for each distance from the hovered icon, and attaches pointer handlers.
 * Hovering enlarges the hovered icon, scales the others by their distance and lifts each in
 * proportion to its scale. Selection is passed to GameManagerSolarSystem using the object list it
 * sends through SendGameObject. That list is matched to the icons by index, so both must come in
 * the same order and length.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SolarSystemMenuInput : MonoBehaviour
{
    private GameObject bar;
    private GameObject icon_root;
    private GameObject name_root;
    /// <summary>
    /// The icon under the pointer, set on enter and down and cleared on exit; a release selects
    /// only while it is set.
    /// </summary>
    private GameObject currentSelectedItem;
    private List<GameObject> itemsList;
    private List<GameObject> GameObjctList;
    private List<UIDepth> uidepthList;
    private List<Vector2> oldPostion;
    /// <summary>
    /// Indexed by distance from the hovered icon, not by icon position.
    /// </summary>
    private List<float> scaleList;

    public float maxScale = 1.3f;   //最大缩放比例
    public float minScale = 0.8f;   //可见部分的最小尺寸
    public float jumpDistance = 30; //跳动的距离

    void Start()
    {
        float startTime = Time.realtimeSinceStartup;
        bar = transform.Find("bar").gameObject;
        icon_root = bar.transform.Find("icons").gameObject;
        name_root = bar.transform.Find("names").gameObject;
        itemsList = new List<GameObject>();
        uidepthList = new List<UIDepth>();
        oldPostion = new List<Vector2>();
        scaleList = new List<float>();
        Image[] images = icon_root.GetComponentsInChildren<Image>();
        Image[] nameImages = name_root.GetComponentsInChildren<Image>();
        RectTransform barRtf = bar.transform as RectTransform;
        // With maxScale 1.3 and 5 icons the step is 0.26, giving 1.04 and then 0.78 clamped to
        // 0.8, and 0.8 for every further icon.
        float stepScale = maxScale / images.Length;//每个物件的缩放比例步长
        float scale = maxScale;
        float dis = 60f;//水平方向间隔距离
        // The bar width minus a 60 margin on each side is split into equal slots, e.g. width 1000
        // with 5 icons gives 176, so the centres are at 148, 324, 500 and so on.
        float step = (barRtf.sizeDelta.x - dis * 2) / images.Length;

        for (int i = 0; i < images.Length; i++)
        {
            GameObject item = images[i].gameObject;
            RectTransform rtf = item.transform as RectTransform;
            itemsList.Add(item);
            EventTriggerListener.Get(item).onDown = OnButtonDown;
            EventTriggerListener.Get(item).onUp = OnButtonUp;
            EventTriggerListener.Get(item).onEnter = OnButtonEnter;
            EventTriggerListener.Get(item).onExit = OnButtonExit;
            // y is the icon's original height and x (after layout below) its even place, which the
            // hover offsets build on.
            oldPostion.Add(rtf.anchoredPosition);
            UIDepth uiDepthCom = item.GetComponent<UIDepth>();
            // Every icon gets a UIDepth, so hover can raise it above its neighbours.
            if (uiDepthCom == null)
            {
                uiDepthCom = item.AddComponent<UIDepth>();
            }
            uidepthList.Add(uiDepthCom);
            scale -= stepScale;
            if (scale <= minScale)//物件的缩放有最小尺寸
            {
                scale = minScale;
            }
            scaleList.Add(scale);
            rtf.anchoredPosition = new Vector2(dis + (i + 0.5f) * step, oldPostion[i].y);
            oldPostion[i] = rtf.anchoredPosition;

            // The name images are paired with the icons by child order, placed at the icon's x and
            // 20 above its bottom edge.
            GameObject textItem = nameImages[i].gameObject;
            RectTransform textRtf = textItem.transform as RectTransform;
            textRtf.anchoredPosition = new Vector2(rtf.anchoredPosition.x, rtf.anchoredPosition.y - rtf.sizeDelta.y / 2f + 20f);
        }

        // Subscribed here and removed in OnDestroy; until the list arrives, the handlers have
        // nothing to index.
        GameManagerSolarSystem.Instance.SendGameObject += new GameManagerSolarSystem.SendGameObjectEventHandler(ReceiveGameObjectList);
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log(" SolarSystemMenuInput  Start  " + elapsedTime + " seconds");

    }

    void OnEnable()
    {
        Debug.Log("SolarSystemMenuInput OnEnable ()");
    }

    void OnDisable()
    {
        Debug.Log("SolarSystemMenuInput OnDisable ()");
    }

    void OnDestroy()
    {
        Debug.Log("SolarSystemMenuInput OnDestroy ()");
        GameManagerSolarSystem.Instance.SendGameObject -= new GameManagerSolarSystem.SendGameObjectEventHandler(ReceiveGameObjectList);
    }

    void ReceiveGameObjectList(List<GameObject> list)
    {
        Debug.Log("SolarSystemMenuInput ReceiveGameObjectList ()");
        GameObjctList = list;

    }

    /// <summary>
    /// Selects the object matching the last entered or pressed icon, if the pointer has not left
    /// it.
    /// </summary>
    void OnButtonUp(GameObject clickedGo)
    {
        if (currentSelectedItem != null)
        {
            int currentIndex = itemsList.IndexOf(currentSelectedItem);
            GameManagerSolarSystem.Instance.SelectedSolarSystemOnBar(GameObjctList[currentIndex]);
        }



    }

    void OnButtonEnter(GameObject clickedGo)
    {

        // The hovered icon gets order 1, maxScale and a lift of (1.3 - 1) * 30 = 9; a neighbour at
        // 1.04 rises 1.2, and icons at 0.8 drop 6 below their base height.
        int hitIndex = itemsList.IndexOf(clickedGo);
        for (int i = 0; i < itemsList.Count; i++)
        {
            if (i == hitIndex)
            {
                currentSelectedItem = clickedGo;

                if (currentSelectedItem != null)
                {
                    GameObject go = GameObjctList[hitIndex];


                    GameManagerSolarSystem.Instance.SelectedSolarSystemOnBar(go);
                }

                uidepthList[i].SetOrder(1);
                RectTransform rt = itemsList[i].transform as RectTransform;
                rt.localScale = new Vector3(maxScale, maxScale, minScale);
                rt.anchoredPosition = new Vector2(oldPostion[i].x, oldPostion[i].y + (maxScale - 1) * jumpDistance);
            }
            else
            {
                uidepthList[i].SetOrder(0);
                float scale = scaleList[Mathf.Abs(hitIndex - i)];
                RectTransform rt = itemsList[i].transform as RectTransform;
                rt.localScale = new Vector3(scale, scale, minScale);
                rt.anchoredPosition = new Vector2(oldPostion[i].x, oldPostion[i].y + (scale - 1) * jumpDistance);
            }
        }

    }

    void OnButtonExit(GameObject clickedGo)
    {
        //清空上一次选中的物体
        currentSelectedItem = null;

    }

    /// <summary>
    /// Marks the icon as current only if its matching object in the received list is not null.
    /// </summary>
    void OnButtonDown(GameObject clickedGo)
    {
        GameObject go = GameObjctList[itemsList.IndexOf(clickedGo)];

        if (go != null)
        {
            currentSelectedItem = clickedGo;
        }

    }

}
