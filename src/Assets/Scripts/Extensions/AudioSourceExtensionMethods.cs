using System.Collections;
using UnityEngine;

/// <summary>
/// Provides common extensions for <see cref="AudioSource"/>.
/// </summary>
public static class AudioExtensionMethods
{
    /// <summary>
    /// Slowly fades the volume to its new value.
    /// </summary>
    public static IEnumerator FadeVolume(this AudioSource source, float newVolume, float duration)
    {
        // The speed is chosen so the whole change takes duration seconds. For example, 0.2 to 1
        // over 2 seconds moves 0.4 per second. A zero duration gives infinite speed, so the volume
        // snaps in one frame.
        var speed = Mathf.Abs(newVolume - source.volume) / duration;
        while (source.volume != newVolume)
        {
            source.volume = Mathf.MoveTowards(source.volume, newVolume, speed * Time.deltaTime);
            yield return null;
        }
    }
}
