using System.Collections.Generic;
using RenbeVik.GMConsole;
using UnityEngine;

/// <summary>
/// The game's sound effects and menu music.
/// </summary>
public class SoundPalette : SingletonMono<SoundPalette>
{
    [SerializeField]
    private List<AudioSource> sources = new List<AudioSource>();

    /// <summary>
    /// Stops every sound; fadeTime is the fade-out's length in seconds, which the sources here don't
    /// fade.
    /// </summary>
    public void StopAll(float fadeTime)
    {
        foreach (AudioSource source in sources)
        {
            source.Stop();
        }
    }
}
