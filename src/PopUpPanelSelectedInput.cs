/*
 * Lets the user inspect the selected object in a render-texture view. Awake picks touch or mouse
 * control by platform, and OnEnable takes the camera and clone from GameManager's static fields.
 * Update orbits the camera around the clone's position on the vertical axis and zooms by stepping
 * fieldOfView and orthographicSize. Closing hides the pop-up and hands the clone back to
 * SelectedGoExhibition, and OnDisable resets the field of view.
 */
using UnityEngine;

public class PopUpPanelSelectedInput : MonoBehaviour
{

    public enum ControlType
    {
        mouseControl,
        touchControl
    }
    ControlType controlType;
    GameObject rttCameraGo;
    GameObject rttCloneGo;

    Camera rttCamera;

    float cameraScaleSize;
    /// <summary>
    /// The two fingers' positions from the previous frame, used as the baseline for pinch distance.
    /// </summary>
    Touch oldTouch1;
    Touch oldTouch2;

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            controlType = ControlType.touchControl;
        }
        else
        {
            controlType = ControlType.mouseControl;
        }
        // Hooked in Awake and unhooked in OnDestroy, so the empty handler stays subscribed while
        // the panel is only disabled.
        RegisterEvent();
    }

    void Start()
    {
        GameObject btnBack = transform.Find("Button").gameObject;
        EventTriggerListener.Get(btnBack).onClick = OnButtonClick;
    }

    private void OnButtonClick(GameObject go)
    {
        if (go == transform.Find("Button").gameObject)//关闭面板
        {
            Debug.Log("PopUpPanelSelectedInput Button OnClick()");
            GameManager.Instance.ShowPopUpWindow(null,false);
            GameManager.Instance.SelectedGoExhibition(GameManager.rttCloneGo, true);
        }
    }

    void OnEnable()
    {
        Debug.Log(" OnEnable");
        // The references are refreshed on each enable, so Update uses whatever GameManager holds
        // when the panel opens.
        rttCameraGo = GameManager.rttCameraGo;
        rttCloneGo = GameManager.rttCloneGo;
    }

    void OnDisable()
    {
        Debug.Log(" OnDisable");
        Camera cam = rttCameraGo.GetComponent<Camera>();
        // Only fieldOfView returns to 60 when the panel closes; orthographicSize keeps its last
        // zoom.
        cam.fieldOfView = 60f;
        rttCameraGo = null;
        rttCloneGo = null;
        rttCamera = null;

    }

    void RegisterEvent()
    {
        GameManager.Instance.setMaxToggleNumEvent += new GameManager.SetMaxToggleNum(SetMaxToggleNum);
    }

    void UnRegisterEvent()
    {
        GameManager.Instance.setMaxToggleNumEvent -= new GameManager.SetMaxToggleNum(SetMaxToggleNum);
    }

    void SetMaxToggleNum(int num)
    {
    }

    void OnDestroy()
    {
        UnRegisterEvent();
    }

    void Update()
    {
        if (controlType == ControlType.mouseControl)
        {
            float speed = 2f;
            if (Input.GetMouseButton(0))
            {
                float mouseX = Input.GetAxis("Mouse X") * speed;
                float mouseY = Input.GetAxis("Mouse Y") * speed;
                // Only mostly-horizontal drags rotate, by Mouse X times 2 degrees, e.g. an axis
                // value of 0.5 turns the camera 1 degree around the clone.
                if (Mathf.Abs(mouseX) > Mathf.Abs(mouseY))
                {
                    rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, Vector3.up, mouseX);
                }
            }
            else
            {
                Camera rttCamera = rttCameraGo.GetComponent<Camera>();
                if (Input.GetAxis("Mouse ScrollWheel") < 0)//0.1 Input.GetAxis("Mouse ScrollWheel") 获取鼠标滚轮的滑动量 往后滚是-0.1 ，往前滚是0.1 
                {
                    // The check comes before the step, so the field of view can reach 82 (from 60:
                    // 62, 64, ... 80, 82) and orthographicSize can reach 20.5.
                    if (rttCamera.fieldOfView <= 80)
                        rttCamera.fieldOfView += 2f;
                    if (rttCamera.orthographicSize <= 20)
                        rttCamera.orthographicSize += 0.5f;
                }
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    // Zooming in stops at a field of view of 30 (from 60 in steps of 2), while
                    // orthographicSize can fall to 0.5 (1 - 0.5).
                    if (rttCamera.fieldOfView > 30f)
                        rttCamera.fieldOfView -= 2f;
                    if (rttCamera.orthographicSize >= 1)
                        rttCamera.orthographicSize -= 0.5f;
                }
            }
        }
        else if (controlType == ControlType.touchControl)
        {
            float touchSpeed = 1f;
            if (Input.touchCount == 0)//1.没有任何触摸
            {
                return;
            }
            else if (Input.touchCount == 1)//2.单指
            {
                // One finger rotates like the mouse, using the pixel delta times 1 as degrees,
                // again only when horizontal movement dominates.
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    Touch touch = Input.GetTouch(0);
                    Vector2 deltaPos = touch.deltaPosition;
                    if (Mathf.Abs(deltaPos.x) > Mathf.Abs(deltaPos.y))
                    {
                        rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, Vector3.up, deltaPos.x * touchSpeed);
                    }


                }
            }
            else//3.多指
            {
                Touch bTouch1 = Input.GetTouch(0);
                Touch bTouch2 = Input.GetTouch(1);

                // When the second finger has just landed, its positions become the baseline and
                // the frame is skipped, so the distance is never compared with older touches.
                if (bTouch2.phase == TouchPhase.Began)
                {
                    oldTouch2 = bTouch2;
                    oldTouch1 = bTouch1;
                    return;
                }
                float oldDis = Vector2.Distance(oldTouch1.position, oldTouch2.position);
                float newDis = Vector2.Distance(bTouch1.position, bTouch2.position);

                // Only the sign of the distance change matters: each frame zooms by a fixed 2
                // degrees or 0.5, whatever the pinch size, within the same limits as the scroll
                // wheel.
                float offset = newDis - oldDis;
                Camera rttCamera = rttCameraGo.GetComponent<Camera>();
                if (offset < 0)
                {
                    if (rttCamera.fieldOfView <= 80)
                        rttCamera.fieldOfView += 2f;
                    if (rttCamera.orthographicSize <= 20)
                        rttCamera.orthographicSize += 0.5f;
                }
                if (offset > 0)
                {
                    if (rttCamera.fieldOfView > 30f)
                        rttCamera.fieldOfView -= 2f;
                    if (rttCamera.orthographicSize >= 1)
                        rttCamera.orthographicSize -= 0.5f;
                }

                // Stores this frame's touches as the baseline for the next frame.
                oldTouch1 = bTouch1;
                oldTouch2 = bTouch2;
            }
        }
    }
}
