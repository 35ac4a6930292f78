// Stands in for the Unity engine's scene management and frame loop (Unity is not on these
// machines). Scene files are not written: the program that hosts the scripts registers how each
// scene is built, in Player.scenes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> destroyQueue = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount, answersHandled;
        internal static bool loading;
        static Scene activeScene;
        static string sceneToLoad;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        // Switches at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            sceneToLoad = sceneName;
        }

        internal static IEnumerable<GameObject> All()
        {
            return roots.ToList().SelectMany(o => o.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return roots.ToList().SelectMany(o => o.GetComponentsInChildren<MonoBehaviour>());
        }

        // A request is under way while a live coroutine waits on it, or on a coroutine that does.
        internal static bool Busy
        {
            get { return coroutines.Any(c => c.owner != null && (c.waitingFor is AsyncOperation || c.waitingFor is Coroutine)); }
        }

        // Start once before a behaviour's first Update, the player's input, Update every frame while
        // active, then the coroutines; destroys and a scene load take effect at the end of the frame.
        internal static void Frame(System.Action input = null)
        {
            frameCount++;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToList())
            {
                b.started = true;
                b.Call("Start");
            }
            input?.Invoke();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
                if (b != null && b.gameObject.activeInHierarchy)
                    b.Call("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (c.owner != null && c.Ready)
                {
                    if (c.waitingFor is AsyncOperation)
                        answersHandled++;
                    c.Step();
                }
            coroutines.RemoveAll(c => c.done || c.owner == null);
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (GameObject o in destroyQueue.ToList())
                DestroyNow(o);
            destroyQueue.Clear();
            if (sceneToLoad == null)
                return;
            Load(sceneToLoad, false);
            EndOfFrame();
        }

        // The old scene's objects are destroyed (all of them on a fresh start, else all but those kept
        // on load), then the scene is built and its active behaviours get Awake and OnEnable.
        internal static void Load(string sceneName, bool freshStart)
        {
            sceneToLoad = null;
            foreach (GameObject o in roots.ToList())
                if (freshStart || !o.keptOnLoad)
                    DestroyNow(o);
            activeScene = new Scene { name = sceneName };
            List<GameObject> kept = roots.ToList();
            loading = true;
            Player.scenes[sceneName]();
            loading = false;
            foreach (GameObject o in roots.Except(kept).ToList())
                foreach (MonoBehaviour b in o.GetComponentsInChildren<MonoBehaviour>())
                    b.Enable();
        }

        static void DestroyNow(GameObject o)
        {
            if (o.destroyed)
                return;
            foreach (Transform t in o.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components)
                    c.destroyed = true;
            }
            if (o.transform.parent == null)
                roots.Remove(o);
            else
                o.transform.parent.children.Remove(o.transform);
        }
    }
}
