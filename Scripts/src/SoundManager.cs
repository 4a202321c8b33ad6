using _GarvoVoLibs;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by their key.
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
