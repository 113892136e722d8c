/*
 * Holds a mode name set in the Inspector; every method is empty.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ModeData : MonoBehaviour {
    public string modeName;

    void Start() {
    }

    private void CheckLocalResource() {
        
    }

    void Update() {
    }
}
