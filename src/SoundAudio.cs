/*
 * Plays one sound at a time through a globally reachable instance, loading the clip from an asset
 * bundle before playing it. A flag drops new load requests while one is still pending.
 */
using UnityEngine;

public class SoundAudio : MonoBehaviour{

    private static SoundAudio _Instance;

    AudioSource source;
    AudioClip audio_clip;

    private bool loadingFlag = false;

    public static SoundAudio Instance
    {
        get
        {
            return _Instance;
        }
    }

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Whichever instance wakes last becomes Instance.
        _Instance = this;
        source = this.gameObject.GetComponent<AudioSource>();
    }

    void OnDestroy()
    {
        source.Stop();
        source.clip = null;
    }


    public void PlayAsyncAudio(string ab_name, string asset_name)
    {
        if (!loadingFlag)
        {
            loadingFlag = true;
            StartCoroutine(UnityAllSceneSingleton<ResourcesManager>.Instance.LoadFileFromAssetBundleAsync<AudioClip>(ab_name, asset_name,
            (audioClip) =>
            {
                // A failed load plays nothing, but the flag is still cleared, so later requests go
                // through.
                if (audioClip != null)
                {
                    audio_clip = audioClip as AudioClip;

                    PlayAudioClip();
                }
                loadingFlag = false;
            }
            ));
        }

    }

    public void PlayAudioClip(float delay = 0f)
    {
        source.clip = audio_clip;
        source.volume = 1f;
        source.PlayDelayed(delay);
    }

    public void StopAudioClip()
    {
        // Keeps audio_clip, so PlayAudioClip can replay the same sound; ClearAudioClip drops it.
        source.Stop();
    }

    public void ClearAudioClip()
    {
        source.Stop();
        audio_clip = null;
        source.clip = null;
    }

    // Update is called once per frame
    void Update()
    {
    }

}
