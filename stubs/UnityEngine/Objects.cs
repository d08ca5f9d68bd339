// Stand-in for UnityEngine's scene objects (Object, GameObject, Component, Transform, MonoBehaviour, coroutines):
// the members 003_Particle calls, plus AddComponent, SetActive and Transform.parent for the host that builds the scene.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;

        /// <summary>
        /// This stub takes any number of types in one attribute, where Unity's constructors take
        /// one, two or three.
        /// </summary>
        public RequireComponent(params Type[] types)
        {
            this.types = types;
        }
    }

    public class Object
    {
        /// <summary>
        /// Here name is a plain field each object keeps for itself. A component copies its
        /// GameObject's name when it is added or cloned, so renaming the GameObject later, as
        /// Instantiate does with "(Clone)", leaves its components' names unchanged. In Unity, a
        /// component's name is always its GameObject's name.
        /// </summary>
        public string name;

        // Set once Destroy has taken effect: from then on the object compares equal to null, as in Unity
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        // Clones the whole GameObject of original (components and serialized fields; references inside it point into
        // the clone) and returns the clone's match of original
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneTree(map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    PlayerLoop.CopySerialized(c, (Component)pair.Value, map);
                }
            }
            clone.transform.parent = parent;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (GameObject go in map.Values.OfType<GameObject>())
            {
                go.building = false;
            }
            PlayerLoop.Refresh(clone);
            return (T)map[original];
        }

        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.Destroy(obj, t);

        // The active components of type T in the scene
        public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.All<T>().Where(c => (c as Component).running).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        // True while Instantiate is still copying it: no messages are sent to it yet
        internal bool building;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this, name = name };
            components.Add(transform);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            activeSelf && !building && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in required.types)
                {
                    if (GetComponent(t) is null)
                    {
                        AddComponent(t);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            PlayerLoop.Register(component);
            PlayerLoop.Refresh(this);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public void SetActive(bool value)
        {
            activeSelf = value;
            PlayerLoop.Refresh(this);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { building = true, activeSelf = activeSelf };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = clone;
                copy.name = name;
                clone.components.Add(copy);
                PlayerLoop.Register(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform)
            {
                child.gameObject.CloneTree(map).transform.SetParentKeepLocal(clone.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        // Lifecycle state kept by the player loop
        internal bool awoken;
        internal bool running;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        // Setting the parent keeps the world position and rotation, as Unity's Transform.parent does
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                SetParentKeepLocal(value);
                position = p;
                rotation = r;
                PlayerLoop.Refresh(gameObject);
            }
        }

        internal void SetParentKeepLocal(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        private Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent is null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                Vector3 s = parent.lossyScale;
                localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public void LookAt(Vector3 worldPosition)
        {
            if ((worldPosition - position).magnitude > 0f)
            {
                rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void Translate(Vector3 translation) => position = position + rotation * translation;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = PlayerLoop.FindMethod(GetType(), methodName);
            if (method is null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started: no such method on {GetType().Name}");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return PlayerLoop.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName) => PlayerLoop.StopCoroutines(this, methodName);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal int resumeFrame;
        internal bool atEndOfFrame;
        internal bool done;
    }

    public class WaitForEndOfFrame
    {
    }
}
