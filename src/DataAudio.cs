using UnityEngine;

public class DataAudio : MonoBehaviour
{

    /// <summary>
    /// Set by Awake; the most recently awakened instance wins.
    /// </summary>
    private static DataAudio _Instance;

    AudioSource source;

    public static DataAudio Instance
    {
        get
        {
            return _Instance;
        }
    }

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        _Instance = this;
        // Requires an AudioSource on this object; none is added here.
        source = this.gameObject.GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {

    }

    public bool IsPlaying()
    {
        return source.isPlaying;
    }

    /// <summary>
    /// Volume resets to full on every call; delay is in seconds.
    /// </summary>
    public void PlayAudioClip(AudioClip ac, float delay = 0f)
    {
        source.clip = ac;
        source.volume = 1f;
        source.PlayDelayed(delay);
    }

    public void StopAudioClip()
    {
        source.Stop();
        source.clip = null;
    }

    void OnDestroy()
    {
        Debug.Log("SolarSystemMenuInput OnDestroy ()");
        source.Stop();
        source.clip = null;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
