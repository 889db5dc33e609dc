// Stand-in for the Unity engine: objects, components, life cycle messages and coroutines. Headless, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        // A destroyed object equals null; two live references compare by identity.
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null)) return !Alive(b);
            if (ReferenceEquals(b, null)) return !Alive(a);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Engine.Clone(go);
            if (!(original is Component c)) return (T)original.MemberwiseClone();
            GameObject copy = Engine.Clone(c.gameObject);
            return (T)(Object)copy.components[c.gameObject.components.IndexOf(c)];
        }

        public static void Destroy(Object obj)
        {
            if (!obj) return;
            // Sets the destroyed flag on the object, its components and its children at once, so
            // they compare equal to null from here on. In Unity, an object passed to Destroy still
            // compares as live until the end of the current frame.
            Engine.Mark(obj);
            Engine.doomed.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Propagate(this, !was);
        }

        public T GetComponent<T>()
        {
            T[] all = GetComponents<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed) list.Add(found);
            }
            return list.ToArray();
        }

        // Self first, then children depth-first; objects inactive in hierarchy are skipped.
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            foreach (Transform child in transform.children.ToArray())
            {
                if (found != null) break;
                found = child.go.GetComponentInChildren<T>();
            }
            return found;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour script)
            {
                Engine.scripts.Add(script);
                if (activeInHierarchy) Engine.Wake(script);
            }
            return c;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        /// <summary>
        /// A method name that no component defines is silently ignored in this stub. Unity's
        /// SendMessage, with its default RequireReceiver option, logs an error when nothing
        /// receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value) => Array.ForEach(GetComponents<Component>(), c => Engine.Send(c, methodName, value));
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        public override string name
        {
            get => go == null ? base.name : go.name;
            set
            {
                if (go == null) base.name = value;
                else go.name = value;
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: changing it calls neither OnEnable nor OnDisable, and Engine
        /// only reads it when it decides on OnEnable, Start and Update. In Unity, setting enabled
        /// on a MonoBehaviour calls OnEnable or OnDisable at once.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // awoken: Awake ran; started: Start ran; live: OnEnable ran without a matching OnDisable.
        internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            if (!Engine.CanStart(this)) return null;
            MethodInfo method = Engine.Find(GetType(), methodName);
            IEnumerator routine = method == null ? null : Engine.Invoke(this, method, value) as IEnumerator;
            if (routine != null) return Engine.StartRoutine(this, routine, methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(string methodName) => Engine.Stop(this, c => c.method == methodName);
        public void StopCoroutine(Coroutine routine) => Engine.Stop(this, c => c == routine);
        public void StopAllCoroutines() => Engine.Stop(this, null);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal int frame;
        internal bool done;
        internal object wait;
        internal double until;
        // Nested IEnumerators run on the same coroutine; the top one is the innermost.
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal Coroutine() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    // The object registry and the life cycle machinery behind the public types.
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The most-derived declaration of that name, any visibility.
        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name), out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = Array.Find(t.GetMethods(flags), m => m.Name == name);
            }
            return methods[(type, name)] = found;
        }

        // Missing arguments get the parameter's default; exceptions reach the caller unwrapped.
        internal static object Invoke(object target, MethodInfo method, params object[] args)
        {
            ParameterInfo[] ps = method.GetParameters();
            object[] a = new object[ps.Length];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = args != null && i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            }
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, a, null);
        }

        internal static object Send(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name);
            return m == null ? null : Invoke(c, m, args);
        }

        internal static void Wake(MonoBehaviour s)
        {
            if (!s.awoken)
            {
                s.awoken = true;
                Send(s, "Awake");
            }
            if (!s.live && s.enabled && !s.destroyed && s.go.activeInHierarchy)
            {
                s.live = true;
                Send(s, "OnEnable");
            }
        }

        // Called when go's activeInHierarchy has just changed to on.
        internal static void Propagate(GameObject go, bool on)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour s)) continue;
                if (on && go.activeInHierarchy) Wake(s);
                if (on) continue;
                if (s.live)
                {
                    s.live = false;
                    Send(s, "OnDisable");
                }
                Stop(s, null);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.active && child.go.activeInHierarchy == on) Propagate(child.go, on);
            }
        }

        internal static void Mark(Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            if (obj is MonoBehaviour s) Stop(s, null);
            if (!(obj is GameObject go)) return;
            go.components.ForEach(Mark);
            go.transform.children.ForEach(t => Mark(t.go));
        }

        // End of frame: objects marked by Destroy leave the registry; awake scripts get OnDestroy.
        internal static void Flush()
        {
            while (doomed.Count > 0)
            {
                Object[] batch = doomed.ToArray();
                doomed.Clear();
                Array.ForEach(batch, Remove);
            }
        }

        static void Remove(Object o)
        {
            if (o is GameObject go && objects.Remove(go))
            {
                Array.ForEach(go.components.ToArray(), Remove);
                Array.ForEach(go.transform.children.ToArray(), t => Remove(t.go));
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                c.go.components.Remove(c);
                // Only OnDestroy is sent here. Unity first sends OnDisable to a script that is
                // enabled and active when it is destroyed.
                if (c is MonoBehaviour s && scripts.Remove(s) && s.awoken) Send(s, "OnDestroy");
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = Copy(original, null, map);
            root.transform.Pose(original.transform.position, original.transform.rotation, original.transform.localScale);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component src) || src is Transform) continue;
                // Only public, non-readonly instance fields are copied, whatever their type. Unity
                // copies the fields it serializes, which also covers private fields marked
                // SerializeField and leaves out types it cannot serialize.
                foreach (FieldInfo f in src.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (!f.IsInitOnly) f.SetValue(pair.Value, CopyValue(f.GetValue(src), map));
                }
            }
            if (root.activeInHierarchy) Propagate(root, true);
            return root;
        }

        // Builds the copy inactive and without life cycle calls; Clone activates it at the end.
        static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name. Unity's Instantiate names the root copy after the
            // original with "(Clone)" appended.
            GameObject go = new GameObject(src.name) { active = false, layer = src.layer, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.Pose(src.transform.localPosition, src.transform.localRotation, src.transform.localScale);
            go.transform.parentT = parent;
            parent?.children.Add(go.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                k.go = go;
                go.components.Add(k);
                map[c] = k;
                if (k is MonoBehaviour s) scripts.Add(s);
            }
            foreach (Transform child in src.transform.children)
            {
                if (!child.go.destroyed) Copy(child.go, go.transform, map);
            }
            go.active = src.active;
            return go;
        }

        // References into the copied hierarchy point at the copies; arrays and lists are copied.
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : v;
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; a.Rank == 1 && i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            // Any other value, including an instance of a plain serializable class, is shared with
            // the original. Unity's Instantiate gives the copy its own instance of a serializable
            // class field.
            if (!(v is IList list) || !v.GetType().IsGenericType) return v;
            IList items = (IList)Activator.CreateInstance(v.GetType());
            foreach (object item in list)
            {
                items.Add(CopyValue(item, map));
            }
            return items;
        }

        internal static bool CanStart(MonoBehaviour s)
        {
            if (s.go != null && s.go.activeInHierarchy) return true;
            Debug.LogError("Coroutine couldn't be started because the game object '" + s.name + "' is inactive!");
            return false;
        }

        internal static Coroutine StartRoutine(MonoBehaviour s, IEnumerator routine, string method)
        {
            if (routine == null || !CanStart(s)) return null;
            Coroutine c = new Coroutine { owner = s, method = method, frame = frame };
            c.stack.Push(routine);
            routines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine up to its next yield.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    return;
                }
                IEnumerator e = c.stack.Peek();
                bool more = e.MoveNext();
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = e.Current;
                if (c.wait is WaitForSeconds w) c.until = Time.now + w.seconds;
                return;
            }
        }

        // Coroutines started in this frame wait for the next one.
        internal static void Resume()
        {
            int n = routines.Count;
            for (int i = 0; i < n && i < routines.Count; i++)
            {
                Coroutine c = routines[i];
                if (c.done || c.frame == frame) continue;
                if (c.wait is WaitForSeconds && Time.now < c.until - 1e-6) continue;
                if (c.wait is Coroutine other && !other.done) continue;
                Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour s, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in routines)
            {
                if (!ReferenceEquals(c.owner, s) || (match != null && !match(c))) continue;
                c.done = true;
                c.stack.Clear();
            }
        }

        internal static void StartScripts()
        {
            int n = scripts.Count;
            for (int i = 0; i < n && i < scripts.Count; i++)
            {
                MonoBehaviour s = scripts[i];
                if (!s.awoken || s.started || !s.enabled || s.destroyed || !s.go.activeInHierarchy) continue;
                s.started = true;
                if (Send(s, "Start") is IEnumerator routine) StartRoutine(s, routine, "Start");
            }
        }

        internal static void UpdateScripts()
        {
            int n = scripts.Count;
            for (int i = 0; i < n && i < scripts.Count; i++)
            {
                MonoBehaviour s = scripts[i];
                if (s.started && s.enabled && !s.destroyed && s.go.activeInHierarchy) Send(s, "Update");
            }
        }
    }
}
