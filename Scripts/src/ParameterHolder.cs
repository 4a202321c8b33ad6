using UnityEngine;

/// <summary>
/// Tuning values shared by the screens.
/// </summary>
public class ParameterHolder : zfMonoBehaviourSingleton<ParameterHolder>
{
    /// <summary>
    /// The time unit of the UI's movements, in seconds.
    /// </summary>
    public float GUIMovementDuration = 0.4f;
}
