/*
 * Sets the static instance when Start runs and, if a new version is flagged, shows one of two
 * update tips depending on AppConst.ForcedUpdating.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour {

	private static MainMenuManager _Instance = null;
	public GameObject NewVersionTipGO;
	public GameObject AboutInfoGO;
	public GameObject DownloadNewGo;
	public GameObject StartButton;
	public GameObject NewVersionTip2GO;
	public GameObject LanguageGO;

	public MainMenuManager()
	{
	}

	void Start () {
		_Instance = this;

		if (GlobalManager.newVersionUpdate) {
			if(AppConst.ForcedUpdating)
			{
				NewVersionTip2GO.SetActive(true);
			}
			else
			{
				NewVersionTipGO.SetActive(true);
			}
		}
	}

	#region 事件支持操作

	/// <summary>
	/// Null until some instance's Start has run; the instance whose Start ran last is returned.
	/// </summary>
	public static MainMenuManager Instance
	{
		get {
			return _Instance;
		}
	}
		
	#endregion
}
