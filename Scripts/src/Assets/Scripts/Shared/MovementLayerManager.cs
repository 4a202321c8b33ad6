namespace Assets.Scripts.Shared
{
    /// <summary>
    /// The screen layer that tokens and tiles fly on, above every panel.
    /// </summary>
    public class MovementLayerManager : zfMonoBehaviourSingleton<MovementLayerManager>
    {
    }
}
