/*
 * Moves a bar between a raised and a lowered local position. Start takes the scene position as
 * raised, computes the lowered one and snaps there. PopUp flips the target, and FixedUpdate eases
 * toward it. Other scripts reach the bar through Instance, which stays null until Awake has run.
 */
using UnityEngine;

/// <summary>
/// 模式选择栏的升降（仿 SolarSystemMenuAnimation）：开始时降下，PopUp 在升起和降下之间切换，
/// FixedUpdate 每步向目标位置插值。与太阳系菜单不同，降下后不会关闭自己。
/// </summary>
public class ModeSelectBarAnimation : MonoBehaviour
{
    static ModeSelectBarAnimation _Instance;

    private Vector3 popupPostion;
    private Vector3 popdownPostion;
    private float popSpeed = 0.3f;
    //true: 升起
    private bool popState;

    public static ModeSelectBarAnimation Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }

    void Start()
    {
        // 场景中的位置是升起的位置，向下移动一个栏高（非 UI 对象为 1 个单位）是降下的位置
        float popDistance = 1f;
        RectTransform rtf = transform as RectTransform;
        if (rtf != null && rtf.sizeDelta.y > 0)
        {
            popDistance = rtf.sizeDelta.y;
        }

        popupPostion = transform.localPosition;
        popdownPostion = new Vector3(popupPostion.x, popupPostion.y - popDistance, popupPostion.z);
        transform.localPosition = popdownPostion;
        popState = false;
    }

    /// <summary>
    /// 降下时升起，升起时降下
    /// </summary>
    public void PopUp()
    {
        popState = !popState;
        Debug.Log("ModeSelectBarAnimation PopUp() up=" + popState);
    }

    public bool IsPopDown()
    {
        // This reports the target state, not where the bar is now: right after PopUp it already
        // returns false while the bar is still near the bottom.
        return !popState;
    }

    void FixedUpdate()
    {
        Vector3 target = popState ? popupPostion : popdownPostion;
        // A fixed factor of 0.3 covers 30% of the remaining gap each physics step. A gap of 100
        // units shrinks to 70, then 49, so the bar approaches the target without landing exactly
        // on it.
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, popSpeed);
    }
}
