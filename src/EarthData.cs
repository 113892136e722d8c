/*
 * Holds one texture and ordered lists of text assets and audio clips set in the Inspector, and
 * exposes its own GameObject once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class EarthData : MonoBehaviour {
    public Texture2D texture;
    private GameObject _selectGameObject;
    /// <summary>
    /// Returns null until Start runs.
    /// </summary>
    public GameObject selectGameObject {
        get { return _selectGameObject; }
    }

    //动态描述信息资源
    [HideInInspector] [SerializeField] public int descriptionsSize = 1;
    [Header("说明文本 1详细 2概况 3国旗")] public List<TextAsset> descriptions = new List<TextAsset>();
    
    //动态声音资源
    [HideInInspector] [SerializeField] public int audioSize = 1;
    [Header("音频文件 1名称 2详细 3效果")] public List<AudioClip> audios = new List<AudioClip>();
    
    void Start() {
        _selectGameObject = gameObject;
    }
    

}
