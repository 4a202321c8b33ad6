/*
 * Fades this object's CanvasGroup in or out and reports when the fade is finished through a
 * promise.
 */
using Promises;
using UnityEngine;

public class HotSeatBlend : zfMonoBehaviourSingleton<HotSeatBlend>
{
    // Use this for initialization
    void Start()
    {
        
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    public Promise Show(bool show)
    {
        var def = new Deferred();
        var group = GetComponent<CanvasGroup>();
        // The fade lasts half the shared GUI movement duration. The promise resolves in the
        // tween's completion callback, so callers can chain after the fade ends.
        Go.to(group, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0).onComplete(tween => def.Resolve()));
        return def.Promise();
    }
}
