using UnityEngine;

/// <summary>
/// Plays one-shot sounds.
/// </summary>
public static class SoundManager
{
    public static void PlaySound(AudioClip clip)
    {
        AudioSource.PlayClipAtPoint(clip, Vector3.zero);
    }
}
