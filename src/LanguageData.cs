using UnityEngine;

/// <summary>
/// Carries no behaviour; only its presence as a component can matter.
/// </summary>
public class LanguageData : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
