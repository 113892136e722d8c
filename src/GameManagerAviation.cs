using UnityEngine;

/// <summary>
/// Empty component with no behaviour; attaching it changes nothing.
/// </summary>
public class GameManagerAviation : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
