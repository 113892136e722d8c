/*
 * Plays audio clips on one AudioSource on this object, either one at a time or as a queued list.
 * Clips come either directly or through asynchronous asset bundle loads whose callbacks play them
 * or append them to the list. PlayList is a coroutine that plays the queued clips in order, and
 * Update reports to two game managers each frame the source is silent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUpWindowAudio : MonoBehaviour
{
    public bool playlistFlag = false;
    float playTime = 0.0f;

    private AudioSource source;

    List<AudioClip> audioList;

    void Awake()
    {
        source = this.gameObject.GetComponent<AudioSource>();
        // Adds an AudioSource when the object has none, so every later method can use source.
        if (null == source)
        {
            source = this.gameObject.AddComponent<AudioSource>();
        }
        audioList = new List<AudioClip>();
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnDestroy()
    {
        Debug.Log("PopUpWindowAudio OnDestroy ()");
        Clear();
    }

    public void Clear()
    {
        source.Stop();
        source.clip = null;
        audioList.Clear();
    }

    /// <summary>
    /// Clips are appended in the order their loads complete, not the order of the calls.
    /// </summary>
    public void AddAsyncAudioList(string ab_name, string asset_name)
    {
        StartCoroutine(UnityAllSceneSingleton<ResourcesManager>.Instance.LoadFileFromAssetBundleAsync<AudioClip>(ab_name, asset_name,
       (audioClip) =>
       {
           AddAudio(audioClip as AudioClip);
       }
       ));
    }

    public void PlayAsyncAudio(string ab_name, string asset_name)
    {
        StartCoroutine(UnityAllSceneSingleton<ResourcesManager>.Instance.LoadFileFromAssetBundleAsync<AudioClip>(ab_name, asset_name,
       (audioClip) =>
       {
           PlayAudioClip(audioClip as AudioClip);
       }
       ));
    }

    /// <summary>
    /// Only loads the clip at full volume; playback starts later through the source.
    /// </summary>
    public void PreferAudio(AudioClip ac)
    {
        source.clip = ac;
        source.volume = 1f;
    }

    public void PlayAsyncAudio(AudioClip ac)
    {
        source.clip = ac;
        source.volume = 1f;
        source.Play();
        playlistFlag = true;
    }

    void AddAudio(AudioClip ac)
    {
        audioList.Add(ac);
    }

    void PlayAudioClip(AudioClip ac, float delay = 0f)
    {
        source.clip = ac;
        source.volume = 1f;
        source.PlayDelayed(delay);
        playTime = 0f;
    }

    public void StopAudioClip()
    {
        source.Stop();
        source.clip = null;
    }

    public bool IsPlaying()
    {
        return source.isPlaying;
    }

    /// <summary>
    /// The clip count is read once, so clips added while the list runs are not played in this run.
    /// Three clips give indexes 3-3=0, 3-2=1, 3-1=2, each started with a 0.2 second delay.
    /// </summary>
    public IEnumerator PlayList()
    {
        int count = audioList.Count;
        int listCount = count;
        while (count > 0)
        {
            Debug.Log("ource.isPlaying=" + source.isPlaying);
            AudioClip ac = audioList[listCount - count];
            count--;
            PlayAudioClip(ac, 0.2f);
            // The next clip waits until this one has finished.
            while (source.isPlaying)
            {
                yield return null;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        //播放完成后切换按钮 
        if (!source.isPlaying)
        {
            // Runs every frame while nothing plays, not once per finished clip.
            GameManager.Instance.SoundBtnManager(false);
            GameManagerEarthMoon.Instance.SoundBtnManager(false);
        }
    }
}
