// Stand-in of Unity's player loop (not a Unity API): the frame stepper that the host and the tests
// drive, and the lifecycle, coroutine, copy and destroy work behind the object model.
// - Step(deltaTime) runs one frame: advances Time, calls Start on behaviours that have not started,
//   Update on every enabled behaviour of an active object, then resumes coroutines (after
//   `yield return null`/any other value: the next step; WaitForSeconds: the first step whose clock
//   has passed it; a yielded IEnumerator or Coroutine: when that one ends). Keys pressed through
//   Input.PressKey are cleared at the end of the step.
// - Messages (Awake, OnEnable, OnDisable, Start, Update, OnDestroy) are found by reflection on
//   public or non-public instance methods. An exception thrown by one is logged to stderr and kept
//   in Exceptions, and the frame goes on, as in Unity.
// - Placeholders: AddComponent fills each serialized field (public, or [SerializeField]) of a
//   script that is still null, so that scripts written for a scene do not meet nulls: a GameObject
//   or an engine component (Transform, Text, Image, CanvasGroup ...) gets a blank child object
//   named after the field, holding that component; an array of objects gets an empty array; an
//   AnimationCurve a new curve. Fields typed as scripts are left null. The host overwrites what it
//   needs.
// - Reset() forgets every object and coroutine, the clock, pressed keys and PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static double clock;

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            Time.frameCount++;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && !mb.destroyed && !mb.started)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && !mb.destroyed && mb.started)
                {
                    Send(mb, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.frame < Time.frameCount && (c.waitFor != null ? c.waitFor.done : clock >= c.resumeAt - 1e-6))
                {
                    Advance(c);
                }
            }
            Input.keysDown.Clear();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            foreach (Coroutine c in coroutines)
            {
                c.done = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            Exceptions.Clear();
            clock = 0;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Input.keysDown.Clear();
            PlayerPrefs.DeleteAll();
        }

        internal static object Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            try
            {
                return method?.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        private static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.gameObject.activeInHierarchy || mb.destroyed)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Send(mb, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour mb)
        {
            if (mb.live)
            {
                mb.live = false;
                Send(mb, "OnDisable");
            }
            StopAll(mb);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled)
            {
                if (mb.awoken)
                {
                    Wake(mb);
                }
            }
            else if (mb.live)
            {
                mb.live = false;
                Send(mb, "OnDisable");
            }
        }

        /// <summary>Runs Awake/OnEnable or OnDisable where an object's activeInHierarchy changed.</summary>
        internal static void Changed(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now != was)
            {
                Walk(go, now);
            }
        }

        private static void Walk(GameObject go, bool on)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (on)
                    {
                        Wake(mb);
                    }
                    else
                    {
                        Sleep(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    Walk(child.gameObject, on);
                }
            }
        }

        internal static void Advance(Coroutine c)
        {
            c.waitFor = null;
            c.resumeAt = 0;
            object yielded;
            try
            {
                if (!c.routine.MoveNext())
                {
                    Finish(c);
                    return;
                }
                yielded = c.routine.Current;
            }
            catch (Exception e)
            {
                Report(e);
                Finish(c);
                return;
            }
            if (c.done)
            {
                return;
            }
            c.frame = Time.frameCount;
            if (yielded is WaitForSeconds wait)
            {
                c.resumeAt = clock + wait.seconds;
            }
            else if (yielded is IEnumerator inner)
            {
                c.waitFor = c.owner.StartCoroutine(inner);
            }
            else if (yielded is Coroutine other)
            {
                c.waitFor = other;
            }
            if (c.waitFor != null)
            {
                c.waitFor.waiter = c;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            Coroutine waiter = c.waiter;
            if (waiter != null && !waiter.done && waiter.waitFor == c)
            {
                Advance(waiter);
            }
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null && !c.done)
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, mb))
                {
                    Stop(c);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            // A Transform is ignored here without any message, while Unity refuses to destroy a
            // Transform and logs an error. Any Object that is neither a GameObject nor a component
            // is only marked destroyed, so it compares equal to null afterwards.
            if (obj == null || obj is Transform)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Walk(go, false);
                }
                Die(go);
                go.transform.Link(null);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                }
                Drop(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Die(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Drop(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Die(child.gameObject);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void Drop(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopAll(mb);
                behaviours.Remove(mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void Fill(Component c)
        {
            Assembly engine = typeof(Engine).Assembly;
            if (c.GetType().Assembly == engine)
            {
                return;
            }
            // Unity's AddComponent leaves such references null. Here they are filled, so scripts
            // run outside a scene still get usable objects.
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType()))
                {
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t == typeof(AnimationCurve))
                {
                    f.SetValue(c, new AnimationCurve());
                }
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && t.Assembly == engine && !t.IsAbstract)
                {
                    GameObject blank = new GameObject(f.Name);
                    blank.transform.SetParent(c.transform, false);
                    f.SetValue(c, t == typeof(GameObject) ? blank : blank.AddComponent(t));
                }
            }
        }

        /// <summary>
        /// Instantiate: copies the tree, then the serialized fields of every component, re-pointing
        /// references into the copied tree; then Awake/OnEnable as the copy is active.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            // Only GameObjects and components can be copied. Any other Object, such as a Texture,
            // fails this cast with an InvalidCastException, whereas Unity's Instantiate copies any
            // Object.
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    foreach (FieldInfo f in SerializedFields(from.GetType()))
                    {
                        f.SetValue(pair.Value, Remap(f.GetValue(from), map));
                    }
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.Link(parent);
            if (copy.activeInHierarchy)
            {
                Walk(copy, true);
            }
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.Attach(c.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                array = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Remap(array.GetValue(i), map), i);
                }
                return array;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Values other than Objects, arrays and generic lists are assigned as they are. A
            // serializable class instance held in a field is therefore shared between the original
            // and the copy, whereas Unity's Instantiate gives the copy its own instance.
            return value;
        }
    }
}
