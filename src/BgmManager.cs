/*
 * Holds the background music source as a scene-wide singleton set in Start, and stores the on/off
 * choice in PlayerPrefs under a key ending in the channel, so every play or stop is remembered for
 * the next launch.
 */
using UnityEngine;

public class BgmManager : MonoBehaviour
{
    private static BgmManager _Instance = null;

    public static BgmManager Instance { get { return _Instance; } }

    private AudioSource source;
    private AudioClip audio_clip;

    void Start()
    {
        _Instance = this;
        source = GetComponent<AudioSource>();
        // With no saved value the default is 1, so music starts on.
        GlobalManager.BgmFlag = (PlayerPrefs.GetInt("BgmFlag" + AppConst.Channel, 1) == 1) ? true : false;
        if (GlobalManager.BgmFlag)
        {
            PlayAudioClip();
        }
    }

    public bool IsBgmOn()
    {
        return source.isPlaying;
    }

    public void PlayAudioClip()
    {
        source.volume = 1f;
        source.Play();
        PlayerPrefs.SetInt("BgmFlag" + AppConst.Channel, 1);
    }

    public void StopAudioClip()
    {
        source.Stop();
        PlayerPrefs.SetInt("BgmFlag" + AppConst.Channel, 0);
    }
}
