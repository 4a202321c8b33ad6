// Replacement of the maker's client framework: the UI transition player (zfUGUITweener) and the
// global queue of screen transitions. A transition whose name starts with "Enter" fades the
// object's CanvasGroup in and lets it take clicks, any other fades it out; the callback runs when
// the fade ends. Small working replacement written from its callers; only the called members.
using System;
using System.Collections.Generic;
using UnityEngine;

public class zfUGUITweener : MonoBehaviour
{
    private const float Duration = 0.4f;

    public void StartTransition(string name, Action onComplete = null)
    {
        var group = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
        bool enter = name.StartsWith("Enter");
        group.interactable = enter;
        group.blocksRaycasts = enter;
        Go.to(group, Duration, new GoTweenConfig().floatProp("alpha", enter ? 1f : 0f).onComplete(t => onComplete?.Invoke()));
    }
}

/// <summary>Plays named transitions one after another on its tweener.</summary>
public class zfTransitionQueueManager : zfMonoBehaviourSingleton<zfTransitionQueueManager>
{
    private readonly Queue<string> queue = new Queue<string>();
    private bool playing;

    public void Play(string transition)
    {
        queue.Enqueue(transition);
        if (!playing) PlayNext();
    }

    private void PlayNext()
    {
        playing = queue.Count > 0;
        if (playing) (GetComponent<zfUGUITweener>() ?? gameObject.AddComponent<zfUGUITweener>()).StartTransition(queue.Dequeue(), PlayNext);
    }
}
