/*
 * Singleton behind the language panel: Start wires the scene's "Exit" object to hide the main
 * menu's language panel, and Select, which ChangeLanguage calls, shows the selection mark only on
 * child buttons named after the chosen language code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// 语言包面板的管理
/// </summary>
public class LanguagePanelManager : MonoBehaviour
{
    private static LanguagePanelManager _Instance;

    public static LanguagePanelManager Instance { get { return _Instance; } }

    void Awake()
    {
        _Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        GameObject Exit_GO = GameObject.Find("Exit");
        EventTriggerListener.Get(Exit_GO).onClick = OnButtonClick;
    }

    /// <summary>
    /// 选择语言
    /// </summary>
    /// <param name="lang"></param>
    public void Select(string lang)
    {
        // Inactive buttons are included, so the mark is right when the panel is shown again.
        LanguageButtonManger[] buttons = this.GetComponentsInChildren<LanguageButtonManger>(true);

        foreach (LanguageButtonManger button in buttons)
        {
            if (button.name.Equals(lang))
            {
                button.ShowSelectFlag(true);
            }
            else
            {
                button.ShowSelectFlag(false);
            }
        }
    }

    void OnButtonClick(GameObject sender)
    {
        switch (sender.name)
        {

            case "Exit":
                if (MainMenuManager.Instance.LanguageGO.activeSelf)
                {
                    MainMenuManager.Instance.LanguageGO.SetActive(false);
                }
                break;

            default:
                break;
        }
    }


    void Update()
    {

    }
}
