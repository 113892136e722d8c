/*
 * Closes the main pop-up when Button_Back is clicked, then has GameManager clear the Dimension2
 * children and the pop-up sound effect, in that order.
 */
using UnityEngine;

public class PopUpPanelInput : MonoBehaviour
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
            Debug.Log("PopUpPanel Button_Back OnClick()");
            GameManager.Instance.ShowPopUpWindow(null,false);
            GameManager.Instance.CleanDimension2Children();
            GameManager.Instance.ClearPopUpSoundEffect();
        }
    }

    void Update()
    {
    }
}
