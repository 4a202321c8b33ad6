// Replacement of the GoKit tween library (Go, GoTween, GoTweenConfig, GoEaseType): small working
// replacement with the members that the client scripts call. Go.to moves the named properties or
// fields of its target (float, Vector2, Vector3 or Color) from their values at the tween's first
// frame to the end values over its duration, on Engine.Step frames after the one it was made in,
// then sets the end values and calls onComplete. A tween whose target is destroyed just stops.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
    Linear,
    CircIn,
    CircOut,
    /// <summary>Swings around the start value and ends on it.</summary>
    Punch
}

public abstract class AbstractGoTween
{
}

public class GoTween : AbstractGoTween
{
    private readonly object target;
    private readonly float duration;
    private readonly GoTweenConfig config;
    private readonly int frame = Time.frameCount;
    private float elapsed;
    private readonly MemberInfo[] members;
    private object[] start;
    private object[] delta;
    private object[] end;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        members = config.props.ConvertAll(p => (MemberInfo)target.GetType().GetProperty(p.name) ?? target.GetType().GetField(p.name)
            ?? throw new MissingMemberException(target.GetType().Name, p.name)).ToArray();
    }

    internal bool Dead => target is UnityEngine.Object o && o == null;

    /// <summary>Returns true when the tween has reached its end.</summary>
    internal bool Tick(float deltaTime)
    {
        if (frame == Time.frameCount)
        {
            return false;
        }
        int count = members.Length;
        if (start == null)
        {
            start = new object[count];
            delta = new object[count];
            end = new object[count];
            for (int i = 0; i < count; i++)
            {
                (_, object value, bool relative) = config.props[i];
                start[i] = members[i] is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)members[i]).GetValue(target);
                end[i] = relative ? (dynamic)start[i] + (dynamic)value : value;
                delta[i] = relative ? value : (dynamic)value - (dynamic)start[i];
            }
        }
        elapsed += deltaTime;
        float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
        float eased = Ease(config.ease, t);
        for (int i = 0; i < count; i++)
        {
            object value = eased == 1f ? end[i] : eased == 0f ? start[i] : (dynamic)start[i] + (dynamic)delta[i] * eased;
            if (members[i] is PropertyInfo p)
            {
                p.SetValue(target, value);
            }
            else
            {
                ((FieldInfo)members[i]).SetValue(target, value);
            }
        }
        return t >= 1f;
    }

    internal void Complete()
    {
        config.complete?.Invoke(this);
    }

    private static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.CircIn:
                return 1f - (float)Math.Sqrt(1f - t * t);
            case GoEaseType.CircOut:
                return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
            case GoEaseType.Punch:
                return t <= 0f || t >= 1f ? 0f : (float)(Math.Pow(2, -10 * t) * Math.Sin(t * 2 * Math.PI / 0.3));
            default:
                return t;
        }
    }
}

public class GoTweenConfig
{
    internal readonly List<(string name, object value, bool relative)> props = new List<(string, object, bool)>();
    internal GoEaseType ease = GoEaseType.Linear;
    internal Action<AbstractGoTween> complete;

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) => Add(propertyName, endValue, isRelative);
    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false) => Add(propertyName, endValue, isRelative);
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) => Add(propertyName, endValue, isRelative);
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) => Add("localPosition", endValue, isRelative);
    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) => Add("position", endValue, isRelative);
    public GoTweenConfig scale(float endValue, bool isRelative = false) => Add("localScale", new Vector3(endValue, endValue, endValue), isRelative);

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        ease = easeType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        complete = onComplete;
        return this;
    }

    private GoTweenConfig Add(string name, object value, bool relative)
    {
        props.Add((name, value, relative));
        return this;
    }
}

/// <summary>Runs the tweens from its Update, on a hidden object made at the first Go.to.</summary>
public class Go : MonoBehaviour
{
    private static Go instance;
    private readonly List<GoTween> tweens = new List<GoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (instance == null)
        {
            instance = new GameObject("[GoKit]").AddComponent<Go>();
        }
        GoTween tween = new GoTween(target, duration, config);
        instance.tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (GoTween tween in tweens.ToArray())
        {
            if (tween.Dead)
            {
                tweens.Remove(tween);
            }
            else if (tween.Tick(Time.deltaTime))
            {
                tweens.Remove(tween);
                tween.Complete();
            }
        }
    }
}
