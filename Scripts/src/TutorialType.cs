/// <summary>
/// The kinds of guided game, as MainGameScreenManager.Tutorial holds them.
/// </summary>
public enum TutorialType
{
    Tutorial,
    Story
}
