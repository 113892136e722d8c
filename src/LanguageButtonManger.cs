/*
 * Drives one language row in a language menu, where the row's GameObject name is the language key
 * passed to LanguageManager. Start hooks every child Button to OnClick and sets which controls
 * show from the download state. OnClick then selects, deletes or starts downloading that language.
 * Update polls LanguageManager each frame to show the delete control once files are present, or to
 * fill the progress bar while they are not. The Chinese row skips all download, delete and
 * progress handling.
 */
using UnityEngine;
using UnityEngine.UI;
public class LanguageButtonManger : MonoBehaviour {

    public enum ChildrenName
    {
        Text,
        used,
        del,
        download,
        progressbar
    }

    /// <summary>
    /// Cached in Start; the Show methods find the del and download buttons by name here, so those
    /// buttons must be direct Button components with exactly those names.
    /// </summary>
    private Button[] buttons;
    /// <summary>
    /// Filled in Start with this transform and all descendants, inactive ones included, so name
    /// lookups also reach hidden children.
    /// </summary>
    public Transform[] childrenTrans;
    public GameObject progressbar;
    private Image barIamge;

    // Use this for initialization
    void Start () {  
        if (gameObject.name != LanguageManager.LANGUAGE_CHINESE)
        {
            // The search includes the progressbar object itself, so index 1 takes the second Image
            // found rather than the first. This assumes that Image is the fill image.
            barIamge = progressbar.GetComponentsInChildren<Image>(true)[1];
            Debug.Log(",,,barImage.name=" + barIamge.name);
            barIamge.fillAmount = 0;
        }
        
        // Because the root transform is included, SetButtonInteractable's name match finds the
        // row's own Button, whose name equals the language key.
        childrenTrans = transform.GetComponentsInChildren<Transform>(true);
        buttons = GetComponentsInChildren<Button>(true);
        foreach (Button btn in buttons)
        {
            // Each listener passes the button it was added for, so OnClick can branch on that
            // button's name.
            btn.onClick.AddListener(delegate () { OnClick(btn.gameObject); });
        }

        if (gameObject.name != LanguageManager.LANGUAGE_CHINESE)
        {
            if (LanguageManager.Instance.IsLanguageDownloaded(gameObject.name))
            {
                ShowDeleteButton(true);
                ShowDownloadButton(false);
                ShowProgressbar(false);
                SetButtonInteractable(true);
            }
            else
            {
                ShowDownloadButton(true);
                SetButtonInteractable(false);
            }
        }
        
        // Runs for every row, including Chinese, so exactly the current language shows its used
        // marker.
        if (LanguageManager.Instance.GetLanguage().Equals(gameObject.name))
        {            
            ShowSelectFlag(true);
        }
        else
        {
            ShowSelectFlag(false);
        }
    }
    private void OnEnable()
    {
    }
    public  void OnClick(GameObject sender)
    {
        // A sender named like the row is the row's own button, so clicking it switches the app
        // language to this key.
        if (sender.name.Equals(gameObject.name))
        {
            LanguageManager.Instance.ChangeLanguage(gameObject.name);
        }
        else if (sender.name.Equals(ChildrenName.del.ToString()))
        {
            Debug.Log(ChildrenName.del.ToString());
            LanguageManager.Instance.DeleteLanguage(gameObject.name);

            // The row button is disabled again, so a deleted language can't be selected until it
            // is downloaded.
            ShowDeleteButton(false);
            ShowDownloadButton(true);
            SetButtonInteractable(false);
        }
        else if (sender.name.Equals(ChildrenName.download.ToString()))
        {
            Debug.Log(ChildrenName.download.ToString());
            // The coroutine runs on this component, so deactivating the row stops the download it
            // started.
            StartCoroutine(LanguageManager.Instance.DownloadLanguageResource(gameObject.name));
            ShowProgressbar(true);
            ShowDownloadButton(false);
        }
        else {
            Debug.Log("none");
        }
    } 
    /// <summary>
    /// Only objects named like the row match, and each match must carry a Button, or GetComponent
    /// returns null and the assignment throws.
    /// </summary>
    private void SetButtonInteractable(bool interactable)
    {
        foreach (Transform child in childrenTrans)
        {
            if (child.name.Equals(gameObject.name))
            {
                Button button = child.GetComponent<Button>();
                button.interactable = interactable;
            }
        }
    }
    public void ShowSelectFlag(bool show)
    {
        foreach (Transform child in childrenTrans)
        {
            if (child.name.Equals(ChildrenName.used.ToString()))
            {
                child.gameObject.SetActive(show);              
            }
        }
    }
    public void ShowDeleteButton(bool show)
    {
        foreach (Button btn in buttons)
        {
            if (btn.name.Equals(ChildrenName.del.ToString()))
            {
                btn.transform.gameObject.SetActive(show);                 
            }
        }
    }
    public void ShowDownloadButton(bool show)
    {
        foreach (Button btn in buttons)
        {
            if (btn.name.Equals(ChildrenName.download.ToString()))
            {
                btn.transform.gameObject.SetActive(show);
            }
        }
    }
    public void ShowProgressbar(bool show)
    {
        progressbar.SetActive(show);
        
    }

    /// <summary>
    /// Re-applies the downloaded state every frame, which is how the row reacts when a download
    /// started in OnClick finishes. The download button's visibility is left alone here.
    /// </summary>
    private void Update()
    {
        if (gameObject.name != LanguageManager.LANGUAGE_CHINESE)
        {
            if (LanguageManager.Instance.IsLanguageDownloaded(gameObject.name))
            {
                ShowDeleteButton(true);                
                ShowProgressbar(false);
                SetButtonInteractable(true);
            }
            else
            {
                // Both sizes are looked up by language key, so a missing key throws. With 300 of
                // 1200 units downloaded, the fill is 300 / 1200 = 0.25.
                barIamge.fillAmount = (float)LanguageManager.Instance.uiFileDownloadedSizeDic[gameObject.name]
                                    / (float)LanguageManager.Instance.uiFileTotalSizeDic[gameObject.name];
            }
        }        
    }
}
