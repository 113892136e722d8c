using UnityEngine;

public class GameManagerBase : MonoBehaviour {

	//与开发者建立的空物体，主要控制生成图位置
	public GameObject arRoot;
	//地球目录点
	public GameObject earthRoot;
	//地图目录点
	public GameObject dimension2;
	//UI界面控制
	public GameObject guiRoot;
	//地球摄像机位置，
	public GameObject earthCameraGo;
	//地球摄像机
	public static Camera earthCamera = null;
	
	// Use this for initialization
	void Start () {
		// earthCamera is static, so the most recent Start of any subclass decides which camera it
		// holds.
		earthCamera = earthCameraGo.GetComponent<Camera>();
		Debug.Log("Base earthCamera :" + earthCamera);
		// Runs after earthCamera is set, so subclass setup can already use it.
		ChildStart();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	protected virtual void ChildStart(){}
}
