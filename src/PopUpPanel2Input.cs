/*
 * Closes the second pop-up through GameManagerEarthMoon when its child Button_Back is clicked; the
 * handler finds the child again to compare it with the sender.
 */
using UnityEngine;

public class PopUpPanel2Input : MonoBehaviour
{
    void Start()
    {
        GameObject btnBack = transform.Find("Button_Back").gameObject;
        EventTriggerListener.Get(btnBack).onClick = OnButtonClick;
    }

    private void OnButtonClick(GameObject go)
    {
        if (go == transform.Find("Button_Back").gameObject)//关闭面板
        {
            Debug.Log("PopUpPanel2 Button_Back OnClick()");
            GameManagerEarthMoon.Instance.ShowPopUpWindow2(0,false);
        }
    }

    void Update()
    {
    }
}
