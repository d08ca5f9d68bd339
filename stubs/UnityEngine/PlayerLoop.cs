// Stand-in for Unity's player (the engine loop that runs the scripts) and its Time, Random, Debug and PlayerPrefs.
// The host builds a scene with GameObject/AddComponent, then calls PlayerLoop.Frame(deltaTime) once per frame.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // A fresh player: no objects, clocks at zero, Random seeded, PlayerPrefs empty, no microphone recording
        public static void Reset(int seed = 0)
        {
            components.Clear();
            coroutines.Clear();
            destroys.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Random.InitState(seed);
            PlayerPrefs.DeleteAll();
            Microphone.End(null);
        }

        // One frame in Unity's order: Start (for scripts not started yet), physics (each Rigidbody moves by its velocity),
        // Update, coroutines, LateUpdate, end-of-frame coroutines, then the destroys that are due
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Microphone.Record();
            foreach (Component c in Running())
            {
                if (c.running && !c.started)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
            // Physics runs once per frame with the frame's deltaTime, whereas Unity steps it on
            // its fixed timestep, zero or more times per frame.
            foreach (Rigidbody body in Running().OfType<Rigidbody>())
            {
                body.transform.position += body.velocity * deltaTime;
            }
            foreach (Component c in Running())
            {
                if (c.running && c.started)
                {
                    Send(c, "Update");
                }
            }
            Resume(false);
            foreach (Component c in Running())
            {
                if (c.running && c.started)
                {
                    Send(c, "LateUpdate");
                }
            }
            Resume(true);
            while (destroys.Any(d => d.due <= Time.time))
            {
                var entry = destroys.First(d => d.due <= Time.time);
                destroys.Remove(entry);
                DestroyNow(entry.target);
            }
        }

        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame(deltaTime);
            }
        }

        internal static IEnumerable<T> All<T>() => components.OfType<T>();

        private static List<Component> Running() => components.Where(c => c.running).ToList();

        internal static void Register(Component c)
        {
            foreach (FieldInfo field in SerializedFields(c.GetType()).Where(f => f.GetValue(c) is null))
            {
                // Unity's serializer never leaves these null
                Type t = field.FieldType;
                if (t.IsArray)
                {
                    field.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (typeof(IList).IsAssignableFrom(t) || t == typeof(Gradient))
                {
                    field.SetValue(c, Activator.CreateInstance(t));
                }
            }
            components.Add(c);
        }

        // Awake (once) and OnEnable for components that have become active in the hierarchy, OnDisable for those that stopped
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                bool run = go.activeInHierarchy && !c.destroyed;
                if (run && !c.running)
                {
                    c.running = true;
                    if (!c.awoken)
                    {
                        c.awoken = true;
                        Send(c, "Awake");
                    }
                    Send(c, "OnEnable");
                }
                else if (!run && c.running)
                {
                    c.running = false;
                    Send(c, "OnDisable");
                    StopCoroutines(c as MonoBehaviour, null);
                }
            }
            foreach (Transform child in go.transform)
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Destroy(Object target, float delay) => destroys.Add((target, Time.time + delay));

        /// <summary>
        /// Destroying a component or GameObject sends OnDisable through Refresh but never
        /// OnDestroy, which Unity calls on destroyed scripts.
        /// </summary>
        private static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed)
            {
                return;
            }
            if (target is Component component)
            {
                component.destroyed = true;
                Refresh(component.gameObject);
                components.Remove(component);
                return;
            }
            if (!(target is GameObject go))
            {
                // An asset (a Mesh): it is only marked destroyed
                target.destroyed = true;
                return;
            }
            go.destroyed = true;
            Refresh(go);
            MarkDestroyed(go);
            go.transform.SetParentKeepLocal(null);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                components.Remove(c);
            }
            foreach (Transform child in go.transform)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // The most derived declaration of a message or coroutine method, whatever its access
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Component) && found is null; t = t.BaseType)
            {
                found = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name);
            }
            return methods[(type, name)] = found;
        }

        // Calls a message as Unity does: found by name on the runtime type; an exception is logged and the loop goes on
        private static void Send(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m is null || m.GetParameters().Length != 0)
            {
                return;
            }
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{c.GetType().Name}.{message} on {c.name}: {e.InnerException}");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.Where(co => co.owner == owner && (methodName == null || co.methodName == methodName)))
            {
                co.done = true;
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.done && (!co.owner.running || co.owner.destroyed))
                {
                    co.done = true;
                }
                if (!co.done && co.atEndOfFrame == endOfFrame && co.resumeFrame <= Time.frameCount)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        private static void Step(Coroutine co)
        {
            try
            {
                co.done = !co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError($"Coroutine {co.methodName} on {co.owner.name}: {e}");
                co.done = true;
            }
            // Any yielded value other than WaitForEndOfFrame resumes the coroutine on the next
            // frame. Unity instead waits out the instruction's own condition, for example the
            // seconds of a WaitForSeconds or the end of a yielded nested coroutine.
            co.atEndOfFrame = !co.done && co.routine.Current is WaitForEndOfFrame;
            co.resumeFrame = co.atEndOfFrame ? Time.frameCount : Time.frameCount + 1;
        }

        // Public fields and [SerializeField] ones, as Unity's serializer sees them
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void CopySerialized(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object clone) ? clone : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
                default:
                    return value;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>
        /// NextDouble is below 1, so unlike Unity's float Range, this never returns maxInclusive
        /// when it is above minInclusive.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
    }

    // The player's log goes to standard error
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    // Kept in memory for the life of the player
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value) => values[key] = value;

        public static void DeleteAll() => values.Clear();
    }
}
