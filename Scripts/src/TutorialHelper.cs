using UnityEngine;

/// <summary>
/// Moves the tutorial on when the player has done what a step asks.
/// </summary>
public class TutorialHelper : zfMonoBehaviourSingleton<TutorialHelper>
{
    public void AdvanceTutorial(bool instant)
    {
        MainGameScreenManager.Instance.AdvanceTutorial();
    }
}
