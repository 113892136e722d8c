/*
 * Runs the exhibit view: four on-screen buttons, a video panel that replaces them, and mouse or
 * touch input that orbits and zooms the camera GameManager uses for the cloned exhibit. OnEnable
 * takes that camera and clone from GameManager's static fields and starts SoundAudio. OnDisable
 * resets the camera's field of view and drops the references, and Update does nothing while the
 * clone reference is null. Clicks are routed by comparing the sender with buttons looked up by
 * their enum names, and a press that hits any collider stops and replays the SoundAudio clip.
 */
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 展品
/// </summary>
public class ExhibitionInput : MonoBehaviour
{
    private static ExhibitionInput _Instance;

    /// <summary>
    /// Set in Awake, so it is null before this component first wakes, and with several instances it
    /// holds the last one to wake.
    /// </summary>
    public static ExhibitionInput Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// Each name must exactly match a direct child's name, because Start and the show and hide
    /// helpers look children up by these strings with transform.Find.
    /// </summary>
    private enum ButtonName
    {
        Button_Back2,
        Button_Camera2,
        Button_Video2,
        Button_Switch2
    }

    /// <summary>
    /// Activated when the capture button is clicked, just before the capture coroutine starts.
    /// </summary>
    public GameObject kacha;

    /// <summary>
    /// 视频
    /// </summary>
    private GameObject video;

    /// <summary>
    /// MAC,WINDOWS PLANTFORM
    /// </summary>
    public enum ControlType
    {
        mouseControl,
        touchControl
    }

    /// <summary>
    /// Chosen in Awake from the platform: touch on Android and iOS players, mouse elsewhere.
    /// </summary>
    private ControlType controlType;

    /// <summary>
    /// Both are taken from GameManager in OnEnable and cleared in OnDisable; Update and RayToObject
    /// need both to be set.
    /// </summary>
    private GameObject rttCameraGo = null;
    private GameObject rttCloneGo = null;
    private Camera rttCamera = null;
    private float cameraScaleSize = 0f;
    /// <summary>
    /// Found under GameManager's GUI root in OnEnable; the back button clears its clip, and a hit
    /// on any collider replays it.
    /// </summary>
    private GameObject soundAudioGo = null;
    private SoundAudio soundAudio = null;

    /// <summary>
    /// 双指操作
    /// </summary>
    private Touch oldTouch1;
    /// <summary>
    /// Previous-frame positions of the two pinch fingers, reset when the second finger lands.
    /// </summary>
    private Touch oldTouch2;

    private void Awake()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)  //android, IPhonePlayer
        {
            controlType = ControlType.touchControl;
        }
        else
        {
            controlType = ControlType.mouseControl;
        }

        _Instance = this;
    }

    void Start()
    {
        string[] enumNames = System.Enum.GetNames(typeof(ButtonName));

        // Only buttons active at this point get the click handler; a button inactive now gets
        // none, even when showAllButton later shows it.
        for (int i = 0; i < enumNames.Length; i++)
        {
            GameObject goTmp = transform.Find(enumNames[i]).gameObject;

            if (goTmp.activeSelf)
            {
                EventTriggerListener.Get(goTmp).onClick = OnButtonClick;
            }
        }

        //View
        Debug.Log("UNITY_ANDROID plantform video_android");

        // The video panel is the child named video_android on every platform; hideVideo and
        // showVideo toggle it.
        video = transform.Find("video_android").gameObject;
    }

    void OnEnable()
    {
        Debug.Log(" OnEnable");

        // The references are read again on every enable, so each opening of the view works on
        // whatever camera and clone GameManager holds at that moment.
        rttCameraGo = GameManager.rttCameraGo;
        rttCloneGo = GameManager.rttCloneGo;  //clone出来的对象

        soundAudioGo = GameManager.Instance.guiRoot.transform.Find("SoundAudio").gameObject;
        soundAudio = soundAudioGo.GetComponent<SoundAudio>();
        soundAudio.PlayAudioClip(0f);
    }

    void OnDisable()
    {
        Debug.Log(" OnDisable");

        // Resetting the field of view to 60 makes the next visit start from the same zoom;
        // clearing the references then makes Update return early.
        Camera camera = rttCameraGo.GetComponent<Camera>();
        camera.fieldOfView = 60;

        rttCameraGo = null;
        rttCloneGo = null;
        rttCamera = null;
    }

    /// <summary>
    /// Only active buttons are hidden, while showAllButton activates all four, so one hide and show
    /// cycle leaves every button visible.
    /// </summary>
    void hideAllButton()
    {
        string[] enumNames = System.Enum.GetNames(typeof(ButtonName));

        for (int i = 0; i < enumNames.Length; i++)
        {
            GameObject goTmp = transform.Find(enumNames[i]).gameObject;

            if (goTmp.activeSelf)
            {
                goTmp.SetActive(false);
            }
        }
    }

    void showAllButton()
    {
        string[] enumNames = System.Enum.GetNames(typeof(ButtonName));

        for (int i = 0; i < enumNames.Length; i++)
        {
            GameObject goTmp = transform.Find(enumNames[i]).gameObject;

            goTmp.SetActive(true);
        }
    }

    public void hideVideo()
    {
        video.SetActive(false);
        showAllButton();
    }

    /// <summary>
    /// Buttons and video are shown one at a time: the buttons are hidden before the video appears,
    /// and hideVideo brings all four back.
    /// </summary>
    public void showVideo()
    {
        hideAllButton();
        video.SetActive(true);
    }

    void OnButtonClick(GameObject go)
    {
        // GameObject.Find searches the whole scene for an active object with that name, so each
        // button name must be unique among active objects, and an inactive button never matches.
        if (go == GameObject.Find(ButtonName.Button_Back2.ToString()))
        {
            // Leaving the exhibit clears GameManager's selection and dimension-2 children, then
            // the sound clip and the pop-up sound effect.
            GameManager.Instance.SelectedGoExhibition(null, false);
            GameManager.Instance.CleanDimension2Children();

            soundAudio.ClearAudioClip();

            GameManager.Instance.ClearPopUpSoundEffect();
        }
        else if (go == GameObject.Find(ButtonName.Button_Camera2.ToString()))
        {
            kacha.SetActive(true);

            // The capture coroutine runs on this component, so it stops if this object is
            // deactivated before it finishes.
            StartCoroutine(GameManager.Instance.Capture());
        }
        else if (go == GameObject.Find(ButtonName.Button_Video2.ToString()))
        {
            showVideo();
        }
        else if (go == GameObject.Find(ButtonName.Button_Switch2.ToString()))
        {
            // Default and CameraDevice are treated alike and switch to OpenGLDevice with
            // horizontal flip; any other type switches to CameraDevice without flip.
            if (ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == CameraDeviceBaseBehaviour.DeviceType.Default
               || ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == CameraDeviceBaseBehaviour.DeviceType.CameraDevice)
            {
                // The device is closed before its type changes and reopened afterwards, so the new
                // type takes effect on OpenAndStart; the flip is set once it has started.
                ARBuilder.Instance.CameraDeviceBehaviours[0].Close();
                ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType = CameraDeviceBaseBehaviour.DeviceType.OpenGLDevice;
                ARBuilder.Instance.CameraDeviceBehaviours[0].OpenAndStart();
                ARBuilder.Instance.CameraDeviceBehaviours[0].HorizontalFlip = true;
            }
            else
            {
                ARBuilder.Instance.CameraDeviceBehaviours[0].Close();
                ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType = CameraDeviceBaseBehaviour.DeviceType.CameraDevice;
                ARBuilder.Instance.CameraDeviceBehaviours[0].OpenAndStart();
                ARBuilder.Instance.CameraDeviceBehaviours[0].HorizontalFlip = false;
            }
        }
    }

    void Update()
    {
        // The clone is null before OnEnable, after OnDisable, and whenever GameManager holds none;
        // input is ignored then.
        if (rttCloneGo == null)
        {
            return;
        }


        if (controlType == ControlType.mouseControl)
        {
            //mouse控制
            float speed_mouse = 2f;

            // While the left button is held, the camera orbits the clone's position at 2 degrees
            // per unit of mouse axis, along the larger axis only.
            if (Input.GetMouseButton(0))
            {
                float mouse_x = Input.GetAxis("Mouse X") * speed_mouse;
                float mouse_y = Input.GetAxis("Mouse Y") * speed_mouse;

                //tab
                if (Mathf.Abs(mouse_x) > Mathf.Abs(mouse_y))
                {
                    rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, Vector3.up, mouse_x);
                }
                else
                {
                    rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, -rttCameraGo.transform.right, mouse_y);
                }

                // GetMouseButton is also true in the frame GetMouseButtonDown fires, so this check
                // runs inside the held block; a press that hits any collider stops and replays the
                // clip.
                if (Input.GetMouseButtonDown(0))
                {
                    GameObject goTmp = RayToObject(Input.mousePosition);

                    if (goTmp != null)
                    {
                        soundAudio.StopAudioClip();
                        soundAudio.PlayAudioClip(0f);

                        goTmp = null;
                    }
                }
            }
            else
            {
                //scroll
                Camera camera = rttCameraGo.GetComponent<Camera>();

                // The zoom steps match the globe's: 2 degrees of field of view and 0.5 of
                // orthographic size per scroll frame, with the limit checked before each step, so
                // field of view tops out at 92 and size at 20.5.
                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    if (camera.fieldOfView <= 90)
                    {
                        camera.fieldOfView += 2;
                    }

                    if (camera.orthographicSize <= 20)
                    {
                        camera.orthographicSize += 0.5f;
                    }
                }
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    if (camera.fieldOfView > 20)
                    {
                        camera.fieldOfView -= 2;
                    }

                    if (camera.orthographicSize >= 1)
                    {
                        camera.orthographicSize -= 0.5f;
                    }
                }
            }

        }
        else if (controlType == ControlType.touchControl)
        {
            //单指操作
            float speed_single_x = 1f;

            // Touch rotation uses 1 degree per pixel of finger movement: a 15-pixel vertical drag
            // tilts the camera 15 degrees about its left axis.
            if (Input.touchCount == 0)
            {
                return;
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    Touch finger = Input.GetTouch(0);
                    Vector2 delta = finger.deltaPosition;

                    //tab
                    if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                    {
                        rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, Vector3.up, delta.x * speed_single_x);
                    }
                    else
                    {
                        rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, -rttCameraGo.transform.right, delta.y * speed_single_x);
                    }
                }

                // A touch that has just begun is raycast, and a hit replays the clip; the Ended
                // phase does nothing here.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    GameObject goTmp = RayToObject(Input.mousePosition);
                    if (goTmp != null)
                    {
                        soundAudio.StopAudioClip();
                        soundAudio.PlayAudioClip(0f);

                        goTmp = null;
                    }
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {

                }
            }
            else 
            {
                // Two or more fingers pinch-zoom, using only the first two touches.
                Touch fingurTmp1 = Input.GetTouch(0);
                Touch fingurTmp2 = Input.GetTouch(1);

                // On the frame the second finger lands, the stored positions may belong to an
                // earlier pinch, so they are replaced and the zoom step is skipped.
                if (fingurTmp2.phase == TouchPhase.Began)
                {
                    oldTouch2 = fingurTmp2;
                    oldTouch1 = fingurTmp1;
                    return;
                }

                float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
                float newDistance = Vector2.Distance(fingurTmp1.position, fingurTmp2.position);
                // Only the sign of the change is used; each frame moves the zoom one fixed step in
                // that direction.
                float offset = newDistance - oldDistance;

                Camera camera = rttCameraGo.GetComponent<Camera>();
                if (offset < 0)
                {
                    if (camera.fieldOfView <= 90)
                    {
                        camera.fieldOfView += 2;
                    }
                    if (camera.orthographicSize <= 20)
                    {
                        camera.orthographicSize += 0.5f;
                    }
                }
                if (offset > 0)
                {
                    if (camera.fieldOfView > 20)
                    {
                        camera.fieldOfView -= 2;
                    }
                    if (camera.orthographicSize >= 1)
                    {
                        camera.orthographicSize -= 0.5f;
                    }
                }

                oldTouch1 = fingurTmp1;
                oldTouch2 = fingurTmp2;
            }
        }
    }

    /// <summary>
    /// 射线选择物体
    /// </summary>
    /// <param name="screenPos"></param>
    /// <returns></returns>
    GameObject RayToObject(Vector3 screenPos)
    {
        // Rays are cast through the exhibit's render camera rather than the main camera; the
        // nearest collider on the default raycast layers is returned, or null when nothing is hit.
        Camera camera = rttCameraGo.GetComponent<Camera>();

        Ray ray = camera.ScreenPointToRay(screenPos);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            return hit.transform.gameObject;
        }

        return null;
    }
}
