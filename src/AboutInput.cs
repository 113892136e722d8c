/*
 * Hides the about panel when the object named Exit is clicked; Start wires the listener, and the
 * handler finds Exit again to match the sender.
 */
using UnityEngine;
using UnityEngine.UI;

public class AboutInput : MonoBehaviour {


    void Start () {
        GameObject btnBack = GameObject.Find("Exit");
        EventTriggerListener.Get(btnBack).onClick = OnButtonClick;
    }

    private void OnButtonClick(GameObject go)
    {
        if(go == GameObject.Find("Exit"))
        {
            if (MainMenuManager.Instance.AboutInfoGO.activeSelf)
            {
                MainMenuManager.Instance.AboutInfoGO.SetActive(false);
            }
        }
    }
}
