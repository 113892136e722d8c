/*
 * Copies GlobalManager.EasyARKey onto the EasyAR behaviour of the same GameObject during Awake,
 * logging only whether the key is set.
 */
using UnityEngine;

public class EasyArKeyManager : MonoBehaviour {

    void Awake()
    {
        var easyAR = gameObject.GetComponent<EasyAR.EasyARBehaviour>();
        easyAR.Key = GlobalManager.EasyARKey;
        Debug.Log("GlobalManager.EasyARKey set=" + !string.IsNullOrEmpty(GlobalManager.EasyARKey));
    }

	// Update is called once per frame
	void Update () {
	
	}
}
