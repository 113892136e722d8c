/*
 * Runs a country pop-up's toggle group. Awake collects the toggles under ToggleGroup, attaches a
 * value listener to each and hooks two GameManager events: the max-toggle event disables toggles
 * past a given count, and switchToggleEvent forwards the chosen zero-based index to
 * SwitchCountryDescription. OnEnable makes every toggle interactable and selects the first one
 * each time the panel opens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopUpPanelCountryInput : MonoBehaviour
{
    private Toggle[] allToggles;

    public delegate void SwitchToggle(int index);
    public event SwitchToggle switchToggleEvent;

    void Awake()
    {
        allToggles = transform.Find("ToggleGroup").gameObject.GetComponentsInChildren<Toggle>();
        foreach (Toggle tog in allToggles)
        {
            GameObject sender = tog.gameObject;
            // The sender is copied into a loop-local variable so each lambda reports its own
            // toggle.
            tog.onValueChanged.AddListener((bool isOn) => { OnValueChanged(isOn, sender); });
        }
        RegisterEvent();
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // When the first toggle goes from off to on here, OnValueChanged raises index 0, so the
        // description resets too.
        for (int i = 0; i < allToggles.Length; i++)
        {
            Toggle toggle = allToggles[i];
            toggle.interactable = true;
            if (i == 0)
            {
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }

        }
    }

    void RegisterEvent()
    {
        GameManager.Instance.setMaxToggleNumEvent += new GameManager.SetMaxToggleNum(SetMaxToggleNum);
        switchToggleEvent += new SwitchToggle(GameManager.Instance.SwitchCountryDescription);
    }

    void UnRegisterEvent()
    {
        // Removing with a new delegate works because delegates compare equal by target and method.
        GameManager.Instance.setMaxToggleNumEvent -= new GameManager.SetMaxToggleNum(SetMaxToggleNum);
        switchToggleEvent -= new SwitchToggle(GameManager.Instance.SwitchCountryDescription);
    }

    void OnDestroy()
    {
        UnRegisterEvent();
    }

    /// <summary>
    /// Only ever disables toggles: with three toggles and num 2, i = 2 gives 3 &gt; 2, so only the
    /// third is disabled; they are re-enabled only in OnEnable.
    /// </summary>
    void SetMaxToggleNum(int num)
    {
        for (int i = 0; i < allToggles.Length; i++)
        {
            Toggle toggle = allToggles[i];
            if (i + 1 > num)
            {
                toggle.interactable = false;
            }
        }
    }

    void OnValueChanged(bool ison, GameObject sender)
    {
        if (ison)
        {
            // Only names Toggle1 to Toggle3 raise the event, and turning a toggle off raises
            // nothing.
            switch (sender.name)
            {
                case "Toggle1":
                    switchToggleEvent(0);
                    break;
                case "Toggle2":
                    switchToggleEvent(1);
                    break;
                case "Toggle3":
                    switchToggleEvent(2);
                    break;
            }

        }
    }


}
