// Stand-in of Unity's built-in components and assets that the client scripts use (CanvasGroup,
// Animator, ParticleSystem, Texture): plain state only.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>Plays nothing.</summary>
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
        }
    }

    public class Texture : Object
    {
    }
}
