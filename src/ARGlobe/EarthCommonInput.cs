/*
 * Turns mouse or touch input into rotation and zoom of GameManager's globe camera, and marks the
 * object under the pointer while it is pressed. Start picks the input mode once from the platform.
 * Update runs every frame, but only while GameManager's update flag is set. A drag orbits the
 * camera around this object's position, and a scroll or pinch steps the camera's field of view and
 * orthographic size. A press raycasts for an object, which ScaleSelectedGo receives with true on
 * press and again with false on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ARGlobe
{
    public class EarthCommonInput : MonoBehaviour
    {
        /// <summary>
        /// 双指操作
        /// </summary>
        private Touch oldTouch1;
        /// <summary>
        /// Two-finger positions from the previous frame; a pinch compares the current positions
        /// with these, so they are reset when the second finger lands.
        /// </summary>
        private Touch oldTouch2;

        /// <summary>
        /// Replaced in Start; until then the mouse path is the one chosen.
        /// </summary>
        private ControlType controlType = ControlType.mouseControl;

        /// <summary>
        /// 可选中物体
        /// </summary>
        private GameObject selectedGo = null;

        void Start()
        {               
            // The timing covers only the platform check and is only written to the log.
            float startTime = Time.realtimeSinceStartup;

            // Android and iOS players get touch control; every other platform, the editor
            // included, uses the mouse.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)  //android, IPhonePlayer
            {
                controlType = ControlType.touchControl;
            }
            else
            {
                controlType = ControlType.mouseControl;
            }

            float elapsedTime = Time.realtimeSinceStartup - startTime;

            Debug.Log(" EarthCommonInput  Start  " + elapsedTime + " seconds");
        }

        void Update()
        {
            // While the flag is off no input is read at all, releases included.
            if (!GameManager.Instance.GameUpdateFlag)
            {
                return;
            }

            if (controlType == ControlType.mouseControl)
            {
                // Presses that land on UI are not passed to the globe; a release there still ends
                // the press begun on the globe.
                if (EventSystem.current.IsPointerOverGameObject() && !Input.GetMouseButtonUp(0))
                {
                    return;
                }

                //mouse控制
                float speed_mouse = 2f;

                // While the left button is held, each frame's mouse axis movement is scaled by 2
                // into degrees, and only the larger axis is applied, so a diagonal drag turns one
                // way at a time. Example: Mouse X 0.5 and Mouse Y 0.2 give a 1 degree turn about
                // world up.
                if (Input.GetMouseButton(0))
                {
                    float mouse_x = Input.GetAxis("Mouse X") * speed_mouse;
                    float mouse_y = Input.GetAxis("Mouse Y") * speed_mouse;

                    //tab
                    if (Mathf.Abs(mouse_x) > Mathf.Abs(mouse_y))
                    {
                        GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, Vector3.up, mouse_x);
                    }
                    else
                    {
                        // Vertical drags turn about the camera's own left axis, which follows the
                        // camera, so the tilt is always relative to the current view.
                        GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, -GameManager.Instance.earthCameraGo.transform.right, mouse_y);
                    }
                }
                else
                {
                    //scroll
                    Camera earthCamera = GameManager.Instance.earthCameraGo.GetComponent<Camera>();

                    // Scrolling with a negative axis value zooms out by 2 degrees of field of view
                    // and 0.5 of orthographic size per frame; both change, so the zoom works in
                    // either projection. The limit is checked before the step, so field of view
                    // can reach 92 (from 90) and orthographic size 20.5.
                    if (Input.GetAxis("Mouse ScrollWheel") < 0)
                    {
                        if (earthCamera.fieldOfView <= 90)
                        {
                            earthCamera.fieldOfView += 2;
                        }
                        if (earthCamera.orthographicSize <= 20)
                        {
                            earthCamera.orthographicSize += 0.5f;
                        }
                    }
                    if (Input.GetAxis("Mouse ScrollWheel") > 0)
                    {
                        // Zooming in steps only while field of view is above 20 and size is at
                        // least 1: from 22 one step gives 20 and stops further steps, and size can
                        // fall to 0.5.
                        if (earthCamera.fieldOfView > 20)
                        {
                            earthCamera.fieldOfView -= 2;
                        }
                        if (earthCamera.orthographicSize >= 1)
                        {
                            earthCamera.orthographicSize -= 0.5f;
                        }
                    }
                }

                // The press is raycast in the frame the button goes down, after that frame's drag
                // step; the hit object, or null, is remembered and passed with true.
                if (Input.GetMouseButtonDown(0))
                {
                    selectedGo = RayToObject(Input.mousePosition);
                    GameManager.Instance.ScaleSelectedGo(selectedGo, true);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // Release passes the remembered object with false and forgets it, so
                    // ScaleSelectedGo sees a true and a false call for the same object.
                    GameManager.Instance.ScaleSelectedGo(selectedGo, false);
                    selectedGo = null;
                }
            }
            else if (controlType == ControlType.touchControl)
            {
                // No touches means nothing to rotate, zoom or release this frame.
                if (Input.touchCount <= 0)
                {
                    return;
                }

                // Only the first touch is checked against UI; a single touch ending there still
                // ends the press begun on the globe.
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) && (Input.touchCount > 1 || Input.GetTouch(0).phase != TouchPhase.Ended))
                {
                    return;
                }

                //单指操作
                float speed_single_x = 0.6f;

                // One finger: a Moved frame rotates by its pixel delta times 0.6 degrees, again
                // along the larger axis only; a 10-pixel horizontal swipe turns the camera 6
                // degrees about world up.
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        Touch finger = Input.GetTouch(0);
                        Vector2 delta = finger.deltaPosition;

                        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                        {
                            GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, Vector3.up, delta.x * speed_single_x);
                        }
                        else
                        {
                            GameManager.Instance.earthCameraGo.transform.RotateAround(transform.position, -GameManager.Instance.earthCameraGo.transform.right, delta.y * speed_single_x);
                        }
                    }

                    // Began and Ended mirror mouse down and up: the touch position is raycast on
                    // Began, and the same object is released on Ended.
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        Debug.Log("TouchPhase.Began");

                        selectedGo = RayToObject(Input.GetTouch(0).position);
                        GameManager.Instance.ScaleSelectedGo(selectedGo, true);
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        Debug.Log("TouchPhase.Ended");

                        GameManager.Instance.ScaleSelectedGo(selectedGo, false);
                        selectedGo = null;
                    }
                }
                //双指操作
                else
                {
                    // With two or more fingers, only the first two are read.
                    Touch fingurTmp1 = Input.GetTouch(0);
                    Touch fingurTmp2 = Input.GetTouch(1);

                    // On the frame the second finger lands, the stored positions may belong to an
                    // earlier pinch, so both are replaced and no zoom is applied.
                    if (fingurTmp2.phase == TouchPhase.Began)
                    {
                        oldTouch2 = fingurTmp2;
                        oldTouch1 = fingurTmp1;
                        return;
                    }

                    float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
                    float newDistance = Vector2.Distance(fingurTmp1.position, fingurTmp2.position);
                    // Only the sign of the distance change matters: fingers moving apart zoom in
                    // and together zoom out, each frame by the same fixed step as the scroll
                    // wheel, however far they moved.
                    float offset = newDistance - oldDistance;

                    Camera earthCamera = GameManager.Instance.earthCameraGo.GetComponent<Camera>();
                    if (offset < 0)
                    {
                        if (earthCamera.fieldOfView <= 90)
                        {
                            earthCamera.fieldOfView += 2;
                        }
                        if (earthCamera.orthographicSize <= 20)
                        {
                            earthCamera.orthographicSize += 0.5f;
                        }
                    }
                    if (offset > 0)
                    {
                        if (earthCamera.fieldOfView > 20)
                        {
                            earthCamera.fieldOfView -= 2;
                        }
                        if (earthCamera.orthographicSize >= 1)
                        {
                            earthCamera.orthographicSize -= 0.5f;
                        }
                    }

                    // Storing this frame's touches makes the next frame's offset a per-frame
                    // change rather than a total since the pinch began.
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
            // The main camera is used while GameManager is attaching a target; otherwise the globe
            // camera is used.
            Camera camera = Camera.main;
            if (!GameManager.Instance.isAttachingTarget)
            {
                camera = GameManager.Instance.earthCameraGo.GetComponent<Camera>();
            }

            // The screen point becomes a ray through the chosen camera; Physics.Raycast reports
            // the nearest collider on the default raycast layers at any distance, and null is
            // returned when nothing is hit.
            Ray ray = camera.ScreenPointToRay(screenPos);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                return hit.transform.gameObject;
            }

            return null;
        }
    }
}
