// Stand-in for the Unity engine's core, not Unity itself: objects, components and their lifecycle,
// coroutines and time, as far as this project calls them. Time.RunFrame is the host's one call.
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

        // A copy of the object with its components and children, at the root of the scene
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = original.Copy(null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Components of type T on active objects
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// Destroy acts at once here: OnDisable is sent, the object and its children leave the
        /// scene list and the object is unparented, with no OnDestroy. Unity defers destruction to
        /// the end of the frame. A component passed in throws an invalid cast here, where Unity
        /// removes the component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = (GameObject)obj;
            gameObject.Disable();
            foreach (GameObject child in gameObject.Tree())
            {
                child.destroyed = true;
                GameObject.all.Remove(child);
            }
            gameObject.transform.parent = null;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).persistent = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool persistent;
        internal bool destroyed;
        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Awake runs at once
        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        /// <summary>
        /// Deactivating sends OnDisable, but activating sends no OnEnable here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            if (!value)
            {
                Disable();
            }
            activeSelf = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        internal void Disable()
        {
            foreach (Behaviour behaviour in GetComponentsInChildren<Behaviour>().Where(b => b.enabled))
            {
                behaviour.Send("OnDisable");
            }
        }

        /// <summary>
        /// Awake is sent as soon as a component is attached, even on an inactive object, unlike
        /// Unity, which waits until the object is first active.
        /// </summary>
        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            component.Send("Awake");
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                copy.Attach(component.Clone());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>
        /// A shallow copy: fields pointing at objects of the original keep pointing there, while
        /// Unity's Instantiate redirects references within the copied hierarchy to the copies.
        /// </summary>
        internal Component Clone() => (Component)MemberwiseClone();

        // Calls a message such as Awake or Update; an exception is logged, as the engine does
        internal void Send(string message)
        {
            try
            {
                object result = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
                if (result is IEnumerator routine)
                {
                    ((MonoBehaviour)this).StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the routine to its first yield at once
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine, owner = this };
            Coroutine.running.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Local values stay as they are
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position instead.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        private Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parent == null ? point : parent.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Scaled time: it does not run down at timeScale 0
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> running = new List<Coroutine>();
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        private object waitFor;
        private float resumeAt;
        private int steppedFrame;

        internal void Step()
        {
            steppedFrame = Time.frameCount;
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogError(e);
            }
            waitFor = done ? null : routine.Current;
            resumeAt = Time.time + (waitFor is WaitForSeconds wait ? wait.seconds : 0f);
        }

        // Steps each coroutine that its yield lets go on: after the frame's updates, or at its end
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                coroutine.done |= !coroutine.owner.gameObject.activeInHierarchy;
                bool ready = (coroutine.waitFor is WaitForEndOfFrame) == endOfFrame
                    && (endOfFrame || coroutine.steppedFrame < Time.frameCount)
                    && !(coroutine.waitFor is Coroutine inner && !inner.done)
                    && Time.time >= coroutine.resumeAt;
                if (!coroutine.done && ready)
                {
                    coroutine.Step();
                }
            }
            running.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        // The host's call: one frame of the given length in seconds
        public static void RunFrame(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Send("Update");
                }
            }
            Coroutine.Resume(false);
            Coroutine.Resume(true);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity's CreateInstance also sends Awake and OnEnable; this one only constructs.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public struct LayerMask
    {
        private static string[] layerNames = { "Default", "Ground", "Organism" };
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        /// <summary>
        /// Only these three fixed names map to layers here, where Unity reads the project's layer
        /// settings; unknown names give -1 in both.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);
    }
}
