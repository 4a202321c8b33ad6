// Stand-in of Unity's built-in components and assets that the client scripts use (CanvasGroup,
// Animator, ParticleSystem, Texture): plain state only.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>Keeps the parameters it is given; plays nothing.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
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
