// Stand-in for the Unity engine (UnityEngine): the objects, components, frame loop, coroutines and
// PlayerPrefs that the game's scripts use. No physics, no rendering: the host (example/) builds the
// scene in code, calls Engine.Load, then Engine.Step for each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copies = new Dictionary<Object, Object>();
            Copy(source, copies);
            // references inside the copied object point at the copies; events start without listeners
            foreach (Component component in copies.Values.OfType<Component>())
            {
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    object value = field.GetValue(component);
                    if (value is Object reference && copies.TryGetValue(reference, out Object mapped))
                    {
                        field.SetValue(component, mapped);
                    }
                    else if (value is Events.UnityEventBase)
                    {
                        // Unity's Instantiate keeps the persistent listeners set in the inspector.
                        // Here every UnityEvent field of the copy becomes a new event with none.
                        field.SetValue(component, Activator.CreateInstance(value.GetType()));
                    }
                }
            }
            foreach (GameObject go in copies.Values.OfType<GameObject>().Where(go => go.activeInHierarchy))
            {
                Engine.Activated(go);
            }
            return (T)copies[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform transform = (copy as GameObject ?? (copy as Component).gameObject).transform;
            // Position and rotation are set only after the clone's Awake and OnEnable have run.
            // Unity places the clone before Awake, so Awake here sees the original's position.
            transform.position = position;
            transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            copy.components.Clear();
            copies[source] = copy;
            foreach (Component component in source.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.Reset_State();
                }
                if (clone is Transform transform)
                {
                    transform.children = new List<Transform>();
                    transform.parent = null;
                    copy.transform = transform;
                }
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            }
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.all.Add(this);
            foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that no active object carries gives null here, including a tag never defined;
            // Unity throws for an undefined tag.
            return Engine.all.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }

        public static GameObject Find(string name)
        {
            return Engine.all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            List<GameObject> tree = transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            List<GameObject> before = tree.Where(go => go.activeInHierarchy).ToList();
            active = value;
            foreach (GameObject go in tree)
            {
                if (go.activeInHierarchy && !before.Contains(go))
                {
                    Engine.Activated(go);
                }
                else if (!go.activeInHierarchy && before.Contains(go))
                {
                    Engine.Deactivated(go);
                }
            }
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
            {
                // Awake and OnEnable run only after Engine.Load has set loaded. Unity calls them
                // at once on an active object.
                Engine.Activated(component);
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return transform.GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || gameObject.activeInHierarchy)
            {
                found.AddRange(gameObject.components.OfType<T>());
                foreach (Transform child in transform.children)
                {
                    found.AddRange(child.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // World position is just the parent's position plus the local one. Unlike Unity,
            // parent rotation and scale have no effect, and rotation is only stored.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Rect rect;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                rect.size.x = size;
            }
            else
            {
                rect.size.y = size;
            }
        }
    }

    public struct Rect
    {
        public Vector2 size;
    }

    public class Coroutine
    {
        internal string method;
        internal IEnumerator routine;
        internal float wait;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Component
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal bool awoken;
        internal bool started;

        internal void Reset_State()
        {
            coroutines = new List<Coroutine>();
            awoken = false;
            started = false;
        }

        internal void Call(string method)
        {
            // An Awake, Start or other message written as an IEnumerator is invoked here, but its
            // enumerator is dropped, so the body never runs. Unity runs such a Start as a
            // coroutine.
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
            return Run(new Coroutine { method = methodName, routine = (IEnumerator)method.Invoke(this, arguments) });
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Run(new Coroutine { routine = routine });
        }

        public void StopCoroutine(string methodName)
        {
            coroutines.RemoveAll(c => c.method == methodName);
        }

        private Coroutine Run(Coroutine coroutine)
        {
            coroutine.frame = Engine.frame;
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        private void Resume(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            // A yielded Coroutine resumes the caller on the next frame here, whereas Unity waits
            // until that coroutine has finished.
            coroutine.wait = coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0f;
        }

        internal void StepCoroutines(float deltaTime)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.frame == Engine.frame || !coroutines.Contains(coroutine))
                {
                    continue;
                }
                coroutine.wait -= deltaTime;
                if (coroutine.wait <= 0.00001f)
                {
                    Resume(coroutine);
                }
            }
        }
    }

    // The host's side of the engine: scene load, the frame loop and the end of the program.
    public static class Engine
    {
        internal static List<GameObject> all = new List<GameObject>();
        public static bool loaded;
        public static int frame;

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            return go.components.OfType<MonoBehaviour>();
        }

        // Awake and OnEnable for every component of the active objects, as Unity loads a scene.
        public static void Load()
        {
            PlayerPrefs.Reload();
            Application.quitting = false;
            loaded = true;
            foreach (GameObject go in all.ToList().Where(go => go.activeInHierarchy))
            {
                Activated(go);
            }
        }

        internal static void Activated(GameObject go)
        {
            foreach (Component component in go.components.ToList())
            {
                Activated(component);
            }
        }

        internal static void Activated(Component component)
        {
            if (!loaded || !(component is MonoBehaviour behaviour) || !component.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            behaviour.Call("OnEnable");
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (MonoBehaviour behaviour in Behaviours(go).ToList())
            {
                behaviour.coroutines.Clear();
                if (loaded)
                {
                    behaviour.Call("OnDisable");
                }
            }
        }

        // One frame: Start before a component's first Update, Update, tweens (as DOTween's own Update), coroutines.
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> active = all.Where(go => go.activeInHierarchy).SelectMany(Behaviours).ToList();
            foreach (MonoBehaviour behaviour in active.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in active.Where(b => b.gameObject.activeInHierarchy))
            {
                behaviour.Call("Update");
            }
            DG.Tweening.Tween.Step(deltaTime);
            foreach (MonoBehaviour behaviour in active.Where(b => b.gameObject.activeInHierarchy))
            {
                behaviour.StepCoroutines(deltaTime);
            }
            Input.keys.Clear();
            Input.buttons.Clear();
            if (Application.quitting)
            {
                Unload();
            }
        }

        // The end of the program: OnDisable for the active components; PlayerPrefs are written.
        public static void Unload()
        {
            // On quitting, Unity also sends OnApplicationQuit and OnDestroy; this stub sends only
            // OnDisable.
            foreach (GameObject go in all.Where(go => go.activeInHierarchy).ToList())
            {
                Deactivated(go);
            }
            PlayerPrefs.Save();
            all.Clear();
            DG.Tweening.DOTween.KillAll();
            loaded = false;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static HashSet<int> buttons = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttons.Contains(button);
        }

        // The host: down during the next frame only.
        public static void Press(KeyCode key)
        {
            keys.Add(key);
        }

        public static void PressMouseButton(int button)
        {
            buttons.Add(button);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        internal static bool quitting;

        public static void OpenURL(string url)
        {
            Debug.Log("Open URL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting = true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
        }
    }

    // Kept in a file (PLAYERPREFS_FILE, else one in the user's folder): read at load, written by Save and at the end.
    public static class PlayerPrefs
    {
        public static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stack-game-playerprefs");
        static Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Reload()
        {
            values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        public static void Save()
        {
            File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value.ToString();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
