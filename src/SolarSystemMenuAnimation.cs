/*
 * Slides a menu between its scene position and a spot one unit lower, and exposes the most recent
 * instance through a static property. Start stores both positions and snaps the menu down. PopUp
 * and PopDown only flip popState. FixedUpdate then eases the menu up, or snaps it down and
 * deactivates it.
 */
using UnityEngine;

public class SolarSystemMenuAnimation : MonoBehaviour {
    public  enum ControlType { mouseControl, touchControl };

    static SolarSystemMenuAnimation _Instance;

    private Vector3 popupPostion;
    private Vector3 popdownPostion;
    private Vector3 popDistance = new Vector3(0,1f,0);
    private float popSpeed=0.3f;
    private bool popState;
    private float showTime;
    private ControlType controlType;

    //请保证只打开本脚本在使用SolarSystemMenuAnimation
    public static SolarSystemMenuAnimation Instance
    {
        get
        {
            return _Instance;
        }
    }
    void Awake()
    {
        // A later instance to wake overwrites this, so Instance points to the last one awakened.
        _Instance = this;
    }
	// Use this for initialization
	void Start () {
        popupPostion = transform.position;
        // Only the y part of popDistance is used, so the lowered spot is exactly one unit below.
        popdownPostion = new Vector3(transform.position.x, transform.position.y - popDistance.y, transform.position.z);
        transform.position = popdownPostion;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            controlType = ControlType.touchControl;
        }
        else
        {
            controlType = ControlType.mouseControl;
        }
    }
    //如果在SolarSystemAR开启多个此脚本，弹上弹下将不灵敏
    //这里是demo,没有没有开启多个SolarSystemMenuAnimation脚本
    public void PopUp()
    {
        showTime = 0;
        popState = true;
        Debug.Log("SolarSystemMenuAnimation PopUp ()");
    }
    public void PopDown()
    {
        showTime = 0;
        popState = false;
        Debug.Log("SolarSystemMenuAnimation PopDown ()");
    }
    public void FixedUpdate()
    {
        if (popState)
        {
            // Moves 30% of the remaining gap per physics step. A gap of 1 becomes 0.7, then 0.49.
            transform.position = Vector3.Lerp(transform.position, popupPostion, popSpeed);
        }
        else
        {
            transform.position = popdownPostion;
            // Deactivating stops FixedUpdate, so PopUp only has an effect once the object is
            // active again.
            gameObject.SetActive(false);
        }
    }
}
