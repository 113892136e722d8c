/*
 * Swaps the Image's sprite for the current language: Start keeps the starting sprite, which is
 * restored for CN, while other languages load one through GetSprite from filePath. The reload
 * happens on the first Update and after each language change, and a null from GetSprite is
 * assigned as is.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class LanguageTexture : MonoBehaviour
{
    private Sprite sprite;
    [HideInInspector]
    public static string LabelName = "Texture Path";
    [Header("图片")]
    [SerializeField]
    public string filePath;

    private bool needsRefresh = true;

    void Start()
    {

        sprite = transform.GetComponent<Image>().sprite;
        LanguageManager.Instance.refreshDelegateEvent += Refresh;
    }

    public void Refresh()
    {
        needsRefresh = true;
    }

    void Update()
    {
        if (needsRefresh)
        {
            needsRefresh = false;
            Image image = transform.GetComponent<Image>();

            if (LanguageManager.Instance.GetLanguage().Equals (LanguageManager.LANGUAGE_CHINESE))
            {
                image.sprite = sprite;
            }
            else
            {
                Sprite mSprite = LanguageManager.Instance.GetSprite(filePath);

                if(image == null)
                {
                    return;
                }

                image.sprite = mSprite;
            }
        }
    }



}
