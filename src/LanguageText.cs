/*
 * Fills the Text on its object from the text table for its Key, on the first Update and again
 * after each language change; an empty result leaves the current text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文本挂载脚本
/// </summary>
public class LanguageText : MonoBehaviour
{
    public string Key;

    private bool needsRefresh = true;

    void Start()
    {
        LanguageManager.Instance.refreshDelegateEvent += Refresh;
    }

    /// <summary>
    /// 刷新文本
    /// </summary>
    public void Refresh()
    {
        needsRefresh = true;
    }

    void Update()
    {
        if (needsRefresh)
        {
            needsRefresh = false;
            Text l_Text = transform.GetComponent<Text>();
            string text = LanguageManager.Instance.GetText(Key, LanguageManager.Instance.GetLanguage());
            if (!string.IsNullOrEmpty(text))
            {
                l_Text.text = text;
            }
        }
    }
}
