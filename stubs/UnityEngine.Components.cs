// Stand-in for the Unity engine's built-in components and services (UnityEngine): time, input,
// screen, camera, renderers, materials, particles, colliders, audio, animator, cursor and
// application. Nothing is drawn or heard: each keeps the state the game's scripts set and read, and
// the sounds started and the cursor set can be read back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Advanced by SceneManager.Step, one fixed frame at a time.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1f;
        internal static double scaledTime;
        internal static double realTime;

        public static float time
        {
            get { return (float)scaledTime; }
        }

        public static float deltaTime { get; internal set; }

        public static float smoothDeltaTime
        {
            // Returns the raw deltaTime with no smoothing, unlike Unity, whose smoothDeltaTime is
            // a smoothed average over recent frames.
            get { return deltaTime; }
        }

        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeScale = 1f;
            scaledTime = 0;
            realTime = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Escape, Mouse0
    }

    /// <summary>
    /// The host sets keys and buttons with SetKey and the pointer with mousePosition (pixels); a
    /// key set down reads as down for the next frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                held.Remove(key);
            }
            else if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes stand in for the screen here, while Unity's Screen.width and
        /// height are read-only and report the real window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            // Uses orthographic math around the camera position and ignores rotation, while
            // Unity's ScreenToWorldPoint applies the camera's full projection and transform.
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * unitsPerPixel, p.y + (screen.y - Screen.height / 2f) * unitsPerPixel, p.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            Vector3 p = transform.position;
            return new Vector3(Screen.width / 2f + (world.x - p.x) * pixelsPerUnit, Screen.height / 2f + (world.y - p.y) * pixelsPerUnit, world.z - p.z);
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : new Color(0, 0, 0, 0);
        }
    }

    public class MeshRenderer : Component
    {
        public string sortingLayerName = "Default";
        private Material ownMaterial;

        /// <summary>
        /// This renderer's own material, made on first use.
        /// </summary>
        public Material material
        {
            // Creates a new empty Material, whereas Unity's renderer.material returns a copy of
            // the shared material, keeping its properties.
            get { return ownMaterial ?? (ownMaterial = new Material()); }
        }
    }

    /// <summary>
    /// Its modules write through to the system, as the engine's do.
    /// </summary>
    public class ParticleSystem : Component
    {
        private Color startColor = Color.white;
        private float radius = 1f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Color startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float radius
            {
                get { return system.radius; }
                set { system.radius = value; }
            }
        }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 center = transform.position;
            Vector3 scale = transform.lossyScale;
            // Ignores the collider's offset, rotation and enabled state, all of which Unity's
            // OverlapPoint takes into account.
            return Mathf.Abs(point.x - center.x) <= size.x * scale.x / 2f && Mathf.Abs(point.y - center.y) <= size.y * scale.y / 2f;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>
    /// Nothing is heard; every clip started is added to played.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public static readonly List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip;
        public bool loop;
        private bool playing;
        private double endTime;

        /// <summary>
        /// A looping clip plays until Stop; another one for its length.
        /// </summary>
        public bool isPlaying
        {
            get { return playing && (loop || Time.realTime < endTime); }
        }

        public void Play()
        {
            playing = true;
            endTime = Time.realTime + (clip == null ? 0 : clip.length);
            played.Add(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// A state of an animator's controller, entered by the trigger or bool parameter of its name.
    /// When its length has played, it ends and sends its animation event, if any, to the object.
    /// </summary>
    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        public string animationEvent;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public List<AnimatorState> states = new List<AnimatorState>();
        private AnimatorState current;
        private float stateTime;

        public void SetBool(string name, bool value)
        {
            // A false value is dropped here, while Unity stores it as the parameter value, and the
            // controller's transitions can react to it.
            if (value)
            {
                Enter(name);
            }
        }

        public void SetTrigger(string name)
        {
            Enter(name);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return states.SelectMany(s => s.behaviours).OfType<T>().FirstOrDefault();
        }

        private void Enter(string name)
        {
            AnimatorState state = states.FirstOrDefault(s => s.name == name);
            if (state == null || state == current)
            {
                return;
            }
            Exit();
            current = state;
            stateTime = 0;
            state.behaviours.ForEach(b => b.OnStateEnter(this, new AnimatorStateInfo(), 0));
        }

        private void Exit()
        {
            AnimatorState state = current;
            current = null;
            state?.behaviours.ForEach(b => b.OnStateExit(this, new AnimatorStateInfo(), 0));
        }

        private void Update()
        {
            if (current == null)
            {
                return;
            }
            stateTime += Time.deltaTime * speed;
            if (stateTime >= current.length)
            {
                string animationEvent = current.animationEvent;
                Exit();
                if (animationEvent != null)
                {
                    SceneManager.SendToAll(gameObject, animationEvent);
                }
            }
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        /// <summary>
        /// The texture last set, null for the default cursor.
        /// </summary>
        public static Texture2D texture { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            // The hotspot and cursor mode are ignored here, while Unity uses both when it draws
            // the cursor.
            Cursor.texture = texture;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Raised by Quit; the host ends its run.
        /// </summary>
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }
}
