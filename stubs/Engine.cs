// Stand-in for the Unity engine's scenes, objects and frame loop, which these machines lack. It keeps
// one loaded scene, sends the behaviours their messages, runs coroutines on a simulated clock, and
// takes the host's few calls through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's calls beyond Unity's surface: scene builders, frames, a key press and the quit flag.
    /// </summary>
    public static class Engine
    {
        const double FrameTime = 0.1;
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Routine> s_coroutines = new List<Routine>();
        internal static string s_scene;
        internal static double s_time;
        internal static KeyCode? s_key;
        public static bool HasQuit;

        public static void Register(string sceneName, Action build)
        {
            s_builders[sceneName] = build;
        }

        /// <summary>
        /// The key counts as pressed during the next frame only.
        /// </summary>
        public static void Press(KeyCode key)
        {
            s_key = key;
        }

        /// <summary>
        /// Runs frames until the clock has moved on by seconds: Update on the behaviours of active
        /// objects, then the coroutines that are due. A scene loaded during a frame ends that frame.
        /// </summary>
        public static void Run(double seconds)
        {
            for (var end = s_time + seconds - FrameTime / 2; s_time < end; )
            {
                s_time += FrameTime;
                var objects = s_objects;
                foreach (var behaviour in Behaviours())
                {
                    if (s_objects != objects)
                    {
                        break;
                    }
                    if (behaviour.gameObject.activeSelf)
                    {
                        behaviour.Send("Update");
                    }
                }
                s_key = null;
                var coroutines = s_coroutines;
                foreach (var routine in coroutines.ToArray())
                {
                    if (s_coroutines == coroutines && routine.m_due <= s_time)
                    {
                        routine.Step();
                    }
                }
            }
        }

        /// <summary>
        /// Ends the current scene (OnDestroy, its objects and coroutines dropped), builds the named
        /// one, then sends Awake to every behaviour in creation order, then Start.
        /// </summary>
        internal static void Load(string sceneName)
        {
            foreach (var behaviour in Behaviours())
            {
                behaviour.Send("OnDestroy");
            }
            s_objects = new List<GameObject>();
            s_coroutines = new List<Routine>();
            s_scene = sceneName;
            s_builders[sceneName]();
            for (var i = 0; i < s_objects.Count; i++)
            {
                foreach (var behaviour in s_objects[i].m_components.OfType<MonoBehaviour>().Where(b => !b.m_awake))
                {
                    behaviour.Wake();
                }
            }
            foreach (var behaviour in Behaviours())
            {
                behaviour.Send("Start");
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return s_objects.SelectMany(o => o.m_components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>
        /// As in Unity, an exception in a script is logged and the game goes on.
        /// </summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                e = e.InnerException ?? e;
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
        }
    }

    internal class Routine
    {
        internal IEnumerator m_steps;
        internal double m_due;

        internal void Step()
        {
            Engine.Guard(() =>
            {
                if (m_steps.MoveNext())
                {
                    m_due = Engine.s_time + ((m_steps.Current as WaitForSeconds)?.m_seconds ?? 0);
                }
                else
                {
                    Engine.s_coroutines.Remove(this);
                }
            });
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class Object
    {
        public string name;

        internal virtual Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// Copies the object with its components into the loaded scene and wakes the copy at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            copy.m_components.Clear();
            foreach (var component in original.m_components)
            {
                var clone = (Component)component.Copy();
                clone.gameObject = copy;
                copy.m_components.Add(clone);
            }
            foreach (var behaviour in copy.m_components.OfType<MonoBehaviour>())
            {
                behaviour.Wake();
            }
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return Engine.s_objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        bool m_active = true;

        /// <summary>
        /// The object joins the loaded scene. With a RectTransform among the components, that is
        /// its transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.s_objects.Add(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
            if (GetComponent<Transform>() == null)
            {
                AddComponent(typeof(Transform));
            }
        }

        public Transform transform
        {
            get { return GetComponent<Transform>(); }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public void SetActive(bool value)
        {
            m_active = value;
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return m_components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal bool m_awake;

        internal void Wake()
        {
            m_awake = true;
            Send("Awake");
        }

        internal void Send(string message)
        {
            var method = GetType().GetMethod(message, Methods);
            if (method != null)
            {
                Engine.Guard(() => method.Invoke(this, null));
            }
        }

        /// <summary>
        /// Runs the named IEnumerator method up to its first yield, then on the engine's clock.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            var routine = new Routine { m_steps = (IEnumerator)GetType().GetMethod(methodName, Methods).Invoke(this, null) };
            Engine.s_coroutines.Add(routine);
            routine.Step();
        }
    }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.s_key == key;
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application
    {
        public static string persistentDataPath;

        public static void Quit()
        {
            Console.WriteLine("Application quits");
            Engine.HasQuit = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("Opens " + url);
        }
    }

    /// <summary>
    /// Kept as key=value lines in a file in persistentDataPath, written at each change.
    /// </summary>
    public static class PlayerPrefs
    {
        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, int> Load()
        {
            var prefs = new Dictionary<string, int>();
            foreach (var line in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
            {
                var parts = line.Split('=');
                prefs[parts[0]] = int.Parse(parts[1]);
            }
            return prefs;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Load().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.Load(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.s_scene };
        }
    }
}
