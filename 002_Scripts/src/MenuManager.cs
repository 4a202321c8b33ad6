using UnityEngine;

/// <summary>
/// The IXS main menu.
/// </summary>
public class MenuManager : MenuManagerBase
{
    /// <summary>
    /// Extra menu backgrounds, hidden when a game starts; may be missing.
    /// </summary>
    public GameObject AdditionalBackgrounds;
}
