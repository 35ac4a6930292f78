// Stands in for the Unity engine (Unity is not on these machines): objects, components and the
// behaviour lifecycle, with only the members the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be passed: a Component throws InvalidCastException here, where
            // Unity removes just that component.
            SceneManager.destroyQueue.Add((GameObject)obj);
        }

        /// <summary>
        /// A Component target throws InvalidCastException here, while Unity keeps the component's
        /// object across loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).transform.root.gameObject.keptOnLoad = true;
        }

        // Copies the object with its children and components and their field values.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // A Component original gives null here and then a NullReferenceException, where Unity
            // clones its object and returns the matching component.
            GameObject copy = Copy(original as GameObject, parent, original.name + "(Clone)");
            if (!SceneManager.loading && copy.activeInHierarchy)
                foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour>())
                    b.Enable();
            return copy as T;
        }

        static GameObject Copy(GameObject original, Transform parent, string name)
        {
            GameObject copy = new GameObject(name);
            copy.activeSelf = original.activeSelf;
            copy.transform.SetParent(parent);
            if (original.transform is RectTransform rect)
                ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            foreach (Component c in original.components.Skip(1))
            {
                // MemberwiseClone copies each field's reference, so a clone still points at
                // objects of the original, where Unity remaps references within the copied
                // hierarchy to the copies.
                Component clone = c.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform)
                Copy(child.gameObject, copy.transform, child.name);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return SceneManager.Behaviours().OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new RectTransform { gameObject = this });
            SceneManager.roots.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // Runs OnEnable or OnDisable on the behaviours whose active state in the hierarchy changes.
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            List<MonoBehaviour> before = GetComponentsInChildren<MonoBehaviour>().ToList();
            activeSelf = value;
            if (SceneManager.loading)
                return;
            List<MonoBehaviour> after = GetComponentsInChildren<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in before.Except(after))
                b.Call("OnDisable");
            foreach (MonoBehaviour b in after.Except(before))
                b.Enable();
        }

        /// <summary>
        /// Unity runs Awake and OnEnable on a behaviour added to an active object; this stub runs
        /// neither here.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return new T[0];
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        // Sees active objects only.
        public static GameObject Find(string name)
        {
            // Matches the whole name only; Unity's GameObject.Find also accepts a path with
            // slashes.
            return SceneManager.All().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        /// <summary>
        /// Read-only here; Unity's Component.name can also be set, renaming its object.
        /// </summary>
        public new string name
        {
            get { return gameObject.name; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public Transform root
        {
            get { return parent == null ? this : parent.root; }
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent.children.Remove(this);
            else
                SceneManager.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null)
                parent.children.Add(this);
            else
                SceneManager.roots.Add(gameObject);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Sees inactive children too.
        public Transform Find(string name)
        {
            // Checks direct children by name only; Unity's Transform.Find also follows a path with
            // slashes.
            return children.FirstOrDefault(c => c.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    // Every object here has a RectTransform, as every object on a Unity canvas does.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            SceneManager.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        // Calls a message such as Awake or Update; an exception is logged and the frame goes on.
        internal void Call(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal object waitingFor;
        internal bool done;
        int steppedIn = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // `yield return null` resumes next frame, a web request when it is done (no sooner than next
        // frame), a Coroutine when it ends.
        internal bool Ready
        {
            get
            {
                if (waitingFor is AsyncOperation operation)
                    return steppedIn < SceneManager.frameCount && operation.isDone;
                if (waitingFor is Coroutine other)
                    return other.done || other.owner == null;
                return steppedIn < SceneManager.frameCount;
            }
        }

        internal void Step()
        {
            steppedIn = SceneManager.frameCount;
            try
            {
                done = !routine.MoveNext();
                waitingFor = done ? null : routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                done = true;
            }
        }
    }

    public class AsyncOperation
    {
        public virtual bool isDone
        {
            get { return true; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
