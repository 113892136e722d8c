/*
 * Stores the same kind of per-object data as EarthData, but as path strings: a flag image path,
 * name audio and sound effect paths, and two path lists, plus static label texts.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class EarthDataPath : MonoBehaviour {
    private GameObject _selectGameObject;
    /// <summary>
    /// Returns null before this component's Start has run.
    /// </summary>
    public GameObject selectGameObject {
        get { return _selectGameObject; }
    }

    //国旗图片
    [HideInInspector]
    public static string flagLabelName = "国旗图片路径";
    [Header("国旗图片")]
    [SerializeField] public string flagPath;
    //名称音频
    [HideInInspector]
    public static string signAudioLabelName = "名称音频路径";
    [Header("名称音频")]
    [SerializeField] public string signAudioPath;
    //音效
    [HideInInspector]
    public static string soundAudioLabelName = "音效音频路径";
    [Header("音效")]
    [SerializeField] public string soundAudioPath;
    
    //动态描述信息资源
    [HideInInspector] 
    public static string descriptionLabelName = "文本文件路径(1详细 2概况 3国旗)";
    [HideInInspector] [SerializeField] public int descriptionSize = 1;
    [Header("说明文本 (1详细 2概况 3国旗)")][SerializeField] 
    public List<string> descriptionPath = new List<string>();
    
    //动态声音资源
    [HideInInspector]
    public static string audioLabelName = "音频文件路径(与文本文件对应，如果没有就空着)";
    [HideInInspector] [SerializeField] public int audioSize = 1;
    [Header("音频文件 (1名称 2详细 3效果)")][SerializeField] 
    public List<string> audioPath = new List<string>();
    
    void Start() {
        _selectGameObject = gameObject;
    }
}
