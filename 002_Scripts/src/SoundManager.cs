using _GarvoVoLibs;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by their key. The engine stand-in has no audio, so the sounds are only
/// logged.
/// </summary>
public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public void Play(string clip)
    {
        Db.Log("Sound: " + clip);
    }

    public void StopPlayingGameMusic()
    {
        Db.Log("Sound: game music off");
    }
}
