// Replacement of the maker's client framework: the two singleton bases of its components. An
// instance registers itself on Awake; before that the instance is null. Small working replacement
// written from its callers; only the called members.
using UnityEngine;

/// <summary>A component of which one instance exists, reachable as Instance or _.</summary>
public class zfMonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    public static T _
    {
        get { return Instance; }
    }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}

/// <summary>The framework's older singleton base, reachable as Instance.</summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
