// Host-facing API of the UnityEngine stand-in (not Unity API): paths, the frame step, reset between runs, scene queries.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        // dataPath: the repository's Assets folder; persistentDataPath: a writable folder (created if missing).
        public static void Init(string dataPath, string persistentDataPath)
        {
            Application.SetPaths(dataPath, persistentDataPath);
            PlayerPrefs.ClearCache();
        }

        // One frame: Start for new scripts, physics, Update, Invoke calls, coroutines and finished async
        // operations, LateUpdate, end-of-frame waits, then the Destroys that are due.
        public static void Step(float deltaTime = 1f / 60)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            Scene.RunStarts();
            Physics2D.Simulate(Time.deltaTime);
            Scene.RunUpdates("Update");
            Scheduler.RunInvokes();
            Scheduler.RunOperations();
            Scheduler.RunCoroutines(false);
            Scene.RunUpdates("LateUpdate");
            Scheduler.RunCoroutines(true);
            Scene.ProcessDestroys();
        }

        // Steps frames of dt until the given time has passed (or the game asked to quit).
        public static void RunFor(float seconds, float dt = 1f / 60)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - dt * 0.5f && !QuitRequested)
                Step(dt);
        }

        // Set by Application.Quit.
        public static bool QuitRequested => Application.QuitRequested;

        // Destroys every object (OnDisable/OnDestroy run), unloads bundles and loaded prefabs, and clears
        // timers, time, input, the PlayerPrefs cache and the AndroidJavaClass registry.
        public static void Reset()
        {
            Scene.Clear();
            Scheduler.Clear();
            Resources.Clear();
            AssetBundle.Clear();
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            PlayerPrefs.ClearCache();
            AndroidJavaObject.ClearRegistry();
            Application.QuitRequested = false;
        }

        // Loads the first scene from a prefab file: the children of its root become the scene's roots, in
        // order, each woken (Awake, OnEnable) as it is placed, with the whole scene's references in place.
        public static void LoadScene(string file)
        {
            GameObject template = PrefabLoader.Load(file, (name, type) => Resources.Load(name, type), null);
            template.SetActive(false);
            GameObject scene = Object.Instantiate(template);
            foreach (Transform t in scene.m_Transform.m_Children.ToArray())
                t.SetParent(null, false);
            Object.DestroyImmediate(scene);
            Object.DestroyImmediate(template, true);
        }

        // The scene's root objects, in order (inactive ones too; check activeSelf).
        public static IEnumerable<GameObject> RootObjects => Scene.Roots;

        // The object at a hierarchy path "Root/child/grandchild" (names exact). At each step an active
        // object is preferred over an inactive one of the same name; null if the path does not exist.
        public static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            GameObject found = null;
            foreach (GameObject root in Scene.Roots)
            {
                if (root.m_Name != parts[0]) continue;
                GameObject g = Descend(root, parts, 1);
                if (g != null && g.activeInHierarchy) return g;
                if (found == null) found = g;
            }
            return found;
        }

        static GameObject Descend(GameObject go, string[] parts, int index)
        {
            if (index == parts.Length) return go;
            GameObject fallback = null;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_Name != parts[index]) continue;
                GameObject g = Descend(child.m_GameObject, parts, index + 1);
                if (g == null) continue;
                if (g.activeInHierarchy) return g;
                if (fallback == null) fallback = g;
            }
            return fallback;
        }

        // Mouse for Input.mousePosition and GetMouseButton(Down/Up): Down/Up show on the next Step.
        public static void SetMouse(Vector3 position, bool leftButtonHeld)
        {
            Input.SetMouse(position, 0, leftButtonHeld);
        }
    }
}
