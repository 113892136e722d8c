/*
 * Tip panel that wires two scene buttons on Start. The first hides the panel and opens an external
 * web page, and the second only hides it.
 */
using UnityEngine;
using EasyAR;
using UnityEngine.UI;

public class MakerTip : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // GameObject.Find returns null unless an active object has this name, so both buttons must
        // exist and be active at Start.
        GameObject btnObj1 = GameObject.Find("Button1");
        Button b = btnObj1.GetComponent<Button>();
        b.onClick.AddListener(() => { OnClick(btnObj1); });

        GameObject btnObj2 = GameObject.Find("Button2");
        Button b2 = btnObj2.GetComponent<Button>();
        b2.onClick.AddListener(() => { OnClick(btnObj2); });
    }
	
    public void hideAppleTip()
    {
        this.gameObject.SetActive(false);
    }

    public void showScanImg()
    {
        hideAppleTip();
        Application.OpenURL("http://oss.arglobe.example/htmls/earth.html");
    }

    public void OnClick(GameObject sender)
    {
        // Dispatches on the sender's object name, so renaming a button in the scene silently
        // disconnects it.
        switch (sender.name)
        {
            case "Button1":
                showScanImg();
                break;
            case "Button2":
                hideAppleTip();
                break;
        }

    }
}
