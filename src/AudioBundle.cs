using System.Collections;
using UnityEngine;

/// <summary>
/// A sound loaded by URL, starting at once. PlayLoop loops it through AudioScript, or as soon as
/// it arrives.
/// </summary>
public class AudioBundle
{
    private AudioClip clip;
    private bool playWhenLoaded;

    public AudioBundle(string url)
    {
        QueueCoroutineManager.Instance.RunNow(Load(url));
    }

    private IEnumerator Load(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        clip = www.GetAudioClip();
        if (playWhenLoaded)
        {
            PlayLoop();
        }
    }

    public void PlayLoop()
    {
        playWhenLoaded = clip == null;
        if (clip != null)
        {
            AudioScript.Instance.PlayLoop(clip);
        }
    }
}
