using UnityEngine;
using UnityEngine.UI;

public class ModeSelectInput : MonoBehaviour
{
    void Start()
    {
        Debug.Log("ModeSelectInput Start()!!!!!!");

        // Only active children are included; buttons inactive at Start get no listener.
        ModeData[] modelData = GetComponentsInChildren<ModeData>();
        for (int i = 0; i < modelData.Length; i++)
        {
            GameObject btnObj = modelData[i].gameObject;

            Button btn = btnObj.GetComponent<Button>();
            // btnObj is declared inside the loop, so each listener captures its own button.
            btn.onClick.AddListener(delegate { OnClick(btnObj); });

            Debug.Log("btnObj.name=" + btnObj.name);
        }
    }

    void OnClick(GameObject sender)
    {
        ModeData modelData = sender.GetComponent<ModeData>();
        if (modelData != null)
        {
            Debug.Log("modeData.modeName=" + modelData.modeName);
            // The coroutine runs on this component, so it stops if this GameObject is deactivated
            // or destroyed.
            StartCoroutine(GameManager.Instance.SwitchModeAndGenerate(modelData.modeName));
        }
        else
        {
            Debug.Log("modeData == null");
        }
    }
}
