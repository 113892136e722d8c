/*
 * Gives every active ModeData child's Button a click listener that starts GameManager's mode
 * switch with that child's mode name, and logs when the sender lacks ModeData.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeSelectInput : MonoBehaviour
{
    void Start()
    {
        Debug.Log("ModeSelectInput Start()!!!!!!");

        ModeData[] modeDatas = GetComponentsInChildren<ModeData>();
        for (int i = 0; i < modeDatas.Length; i++)
        {
            GameObject btnObj = modeDatas[i].gameObject;

            Button btn = btnObj.GetComponent<Button>();
            // btnObj is declared inside the loop, so each listener captures its own button.
            btn.onClick.AddListener(delegate { OnClick(btnObj); });

            Debug.Log("btnObj.name=" + btnObj.name);
        }
    }

    void OnClick(GameObject sender)
    {
        ModeData modeData = sender.GetComponent<ModeData>();
        if (modeData != null)
        {
            Debug.Log("modeData.modeName=" + modeData.modeName);
            StartCoroutine(GameManager.Instance.SwitchModeAndGenerate(modeData.modeName));
        }
        else
        {
            Debug.Log("modeData == null");
        }
    }
}
