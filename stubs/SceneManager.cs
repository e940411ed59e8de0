// Stand-in for the Unity engine's player loop (UnityEngine.SceneManagement): it loads a scene built
// in code and runs its frames on a fixed step: mouse messages, Start, Update, coroutines, then the
// objects destroyed during the frame. Messages are sent by their names, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Every frame advances time by this fixed step scaled by timeScale, unlike Unity, where
        /// deltaTime follows the real frame time.
        /// </summary>
        public const float frameStep = 1f / 60f;

        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<GameObject> destroyed = new List<GameObject>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static GameObject hovered;

        /// <summary>
        /// Unloads the scene before, resets time, input, the sound and analytics logs and the
        /// cursor, then loads these roots (prefabs stay out) and wakes them in the order given.
        /// </summary>
        public static void LoadScene(params GameObject[] sceneRoots)
        {
            foreach (GameObject root in roots.ToList())
            {
                DestroyNow(root);
            }
            coroutines.Clear();
            destroyed.Clear();
            hovered = null;
            Time.Reset();
            Input.Reset();
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            AudioSource.played.Clear();
            Analytics.Analytics.events.Clear();
            roots.AddRange(sceneRoots);
            foreach (GameObject root in sceneRoots)
            {
                Wake(root);
            }
        }

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = frameStep * Time.timeScale;
            Time.scaledTime += Time.deltaTime;
            Time.realTime += frameStep;

            SendMouseMessages();

            List<Behaviour> behaviours = Objects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToList();
            foreach (Behaviour b in behaviours.Where(b => !b.started && Runs(b)))
            {
                b.started = true;
                Send(b, "Start", new object[0]);
            }
            foreach (Behaviour b in behaviours.Where(b => b.started && Runs(b)))
            {
                Send(b, "Update", new object[0]);
            }

            foreach (Coroutine c in coroutines.ToList().Where(coroutines.Contains))
            {
                if (!c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                }
                else if (Ready(c))
                {
                    Advance(c);
                }
            }

            foreach (GameObject o in destroyed.ToList())
            {
                DestroyNow(o);
            }
            destroyed.Clear();
            Input.EndFrame();
        }

        private static bool Runs(Behaviour b)
        {
            return b.enabled && b.gameObject.activeInHierarchy;
        }

        private static void SendMouseMessages()
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }
            Vector3 point = cam.ScreenToWorldPoint(Input.mousePosition);
            // Only an enabled BoxCollider2D is tested, and the last such object in hierarchy order
            // wins, unlike Unity, whose mouse events reach any collider.
            GameObject over = Objects().LastOrDefault(o => o.activeInHierarchy && o.GetComponent<BoxCollider2D>() is BoxCollider2D box && box.enabled && box.OverlapPoint(point));
            if (over != hovered)
            {
                if (hovered != null)
                {
                    SendToAll(hovered, "OnMouseExit");
                }
                hovered = over;
                if (over != null)
                {
                    SendToAll(over, "OnMouseEnter");
                }
            }
            // Only OnMouseEnter, OnMouseExit and OnMouseDown are sent here, while Unity also sends
            // OnMouseUp, OnMouseOver, OnMouseDrag and OnMouseUpAsButton.
            if (over != null && Input.GetKeyDown(KeyCode.Mouse0))
            {
                SendToAll(over, "OnMouseDown");
            }
        }

        /// <summary>
        /// Sends a message to every script of the object, as animation events and mouse events are.
        /// </summary>
        internal static void SendToAll(GameObject target, string message)
        {
            foreach (Behaviour b in target.components.OfType<Behaviour>().ToList())
            {
                Send(b, message, new object[0]);
            }
        }

        /// <summary>
        /// Calls the method of that name, public or private, declared on the component's class or a
        /// base class; nothing when there is none.
        /// </summary>
        internal static object Send(Component target, string message, object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message, args.Length), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                methods[(type, message, args.Length)] = method;
            }
            try
            {
                return method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static IEnumerable<GameObject> Objects()
        {
            return roots.ToList().SelectMany(r => r.Hierarchy());
        }

        internal static bool IsLoaded(GameObject o)
        {
            Transform t = o.transform;
            while (t.parent != null)
            {
                t = t.parent;
            }
            return roots.Contains(t.gameObject);
        }

        internal static void Add(GameObject o)
        {
            roots.Add(o);
            Wake(o);
        }

        /// <summary>
        /// Awake, once, for the scripts of an active object and of its active children.
        /// </summary>
        internal static void Wake(GameObject o)
        {
            if (!o.activeInHierarchy)
            {
                return;
            }
            // OnEnable is never sent in this stub, while Unity calls it after Awake for each
            // enabled script.
            foreach (Behaviour b in o.components.OfType<Behaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Send(b, "Awake", new object[0]);
            }
            foreach (Transform child in o.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localAngle = original.transform.localAngle;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component c = (Component)Activator.CreateInstance(component.GetType(), true);
                // Only public fields are copied, and a list or array field is shared with the
                // original, unlike Unity's Instantiate, which also copies serialized private
                // fields and gives the copy its own lists.
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    field.SetValue(c, field.GetValue(component));
                }
                c.gameObject = copy;
                copy.components.Add(c);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        internal static void Destroy(GameObject o)
        {
            destroyed.Add(o);
        }

        private static void DestroyNow(GameObject o)
        {
            if (o.destroyed)
            {
                return;
            }
            foreach (GameObject x in o.Hierarchy().ToList())
            {
                foreach (Behaviour b in x.components.OfType<Behaviour>().Where(b => b.awoken))
                {
                    Send(b, "OnDestroy", new object[0]);
                }
                x.components.ForEach(c => c.destroyed = true);
                x.destroyed = true;
            }
            coroutines.RemoveAll(c => c.owner.gameObject.destroyed);
            o.transform.parent = null;
            roots.Remove(o);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            coroutines.RemoveAll(match);
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.waitingFor)
            {
                case Coroutine inner:
                    return inner.done;
                case WaitForSeconds _:
                    return Time.scaledTime >= c.resumeTime;
                case WaitForSecondsRealtime _:
                    return Time.realTime >= c.resumeTime;
                default:
                    return c.yieldFrame < Time.frameCount;
            }
        }

        private static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.waitingFor = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            if (c.waitingFor is WaitForSeconds wait)
            {
                c.resumeTime = Time.scaledTime + wait.seconds;
            }
            else if (c.waitingFor is WaitForSecondsRealtime realtimeWait)
            {
                c.resumeTime = Time.realTime + realtimeWait.seconds;
            }
        }
    }
}
