// Stand-in for the Unity engine's object model and life cycle (UnityEngine): game objects, their
// components and transforms, the messages sent to scripts by name, coroutines, Instantiate and
// Destroy. It is not the engine: nothing is drawn; SceneManager runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies the prefab's hierarchy and its components' public fields into the scene, then
        /// wakes the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = SceneManager.Copy(original, null);
            SceneManager.Add(copy);
            return copy;
        }

        /// <summary>
        /// The object goes at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            SceneManager.Destroy(obj);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && SceneManager.IsLoaded(this))
            {
                SceneManager.Wake(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (SceneManager.IsLoaded(this))
            {
                SceneManager.Wake(this);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components and its active children's, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return Hierarchy().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too here, unlike Unity, whose GetComponentInParent
            // skips components on inactive game objects by default.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T component = t.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }

        /// <summary>
        /// An active object of the scene by name, or by a path of names ("Main Camera/Background").
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return SceneManager.Objects().FirstOrDefault(o => o.activeInHierarchy && EndsWithPath(o.transform, path, path.Length - 1));
        }

        private static bool EndsWithPath(Transform t, string[] path, int last)
        {
            if (t == null || t.gameObject.name != path[last])
            {
                return false;
            }
            return last == 0 || EndsWithPath(t.parent, path, last - 1);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object carries gives an empty array here, whereas Unity throws when
            // the tag is not defined in its tag list.
            return SceneManager.Objects().Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                foreach (GameObject o in child.gameObject.Hierarchy())
                {
                    yield return o;
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it sends no OnEnable or OnDisable, unlike Unity, where
        /// switching a behaviour's enabled sends those messages.
        /// </summary>
        public bool enabled = true;
        internal bool awoken;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return SceneManager.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object[] args = value == null ? new object[0] : new[] { value };
            return SceneManager.StartCoroutine(this, (IEnumerator)SceneManager.Send(this, methodName, args), methodName);
        }

        /// <summary>
        /// Stops the coroutines of this behaviour that were started by that name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            SceneManager.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            SceneManager.StopCoroutines(c => c.owner == this);
        }

        public void Invoke(string methodName, float time)
        {
            // Runs as an unnamed coroutine here, so StopAllCoroutines cancels a pending Invoke; in
            // Unity, Invoke is separate from coroutines and only CancelInvoke stops it.
            StartCoroutine(InvokeAfter(methodName, time));
        }

        private IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            SceneManager.Send(this, methodName, new object[0]);
        }
    }

    /// <summary>
    /// A 2D transform: position and scale, and a rotation about z only.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal float localAngle;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // Setting parent keeps localPosition, localScale and localAngle, so the world
                // position moves with the new parent; Unity's parent setter keeps the world
                // position instead.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }

        public Vector3 lossyScale
        {
            get { return parent == null ? localScale : Vector3.Scale(localScale, parent.lossyScale); }
        }

        private float angle
        {
            get { return parent == null ? localAngle : localAngle + parent.angle; }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Rotate(Vector3.Scale(parent.lossyScale, localPosition), parent.angle); }
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = parent.lossyScale;
                Vector3 local = Rotate(value - parent.position, -parent.angle);
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        /// <summary>
        /// Only z turns; it reads back in [0, 360).
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return new Vector3(0, 0, ((angle % 360f) + 360f) % 360f); }
            set { localAngle = value.z - (parent == null ? 0 : parent.angle); }
        }

        public Transform FindChild(string name)
        {
            // Matches direct children by exact name only, while Unity's Transform.FindChild and
            // Find also accept a path with '/'.
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        private static Vector3 Rotate(Vector3 v, float degrees)
        {
            float r = degrees * Mathf.PI / 180f;
            return new Vector3(v.x * Mathf.Cos(r) - v.y * Mathf.Sin(r), v.x * Mathf.Sin(r) + v.y * Mathf.Cos(r), v.z);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal object waitingFor;
        internal double resumeTime;
        internal int yieldFrame;
        internal bool done;
    }

    /// <summary>
    /// Resumes on the next frame.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Waits in scaled time, so a time scale of 0 holds it.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only constructs the object here; Unity's CreateInstance also sends Awake and
            // OnEnable to the new instance.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute
    {
    }
}
