// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (components, activity, messages, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A named object in the scene holding a transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        private RectTransform myTransform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            activeSelf = true;
            myTransform = new RectTransform();
            myTransform.gameObject = this;
            this.components.Add(myTransform);
            Host.Register(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => myTransform;

        public int layer { get; set; }

        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy
        {
            get
            {
                var p = myTransform.parent;
                return activeSelf && !destroyed && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Activates or deactivates; children follow through activeInHierarchy.</summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value || destroyed)
            {
                return;
            }
            activeSelf = value;
            Host.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return myTransform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.UpdateState(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        /// <summary>
        /// This stub climbs through inactive objects too, while Unity's default
        /// GetComponentInParent returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        /// <summary>Calls the named method (public or private) on every component that has it.</summary>
        public void SendMessage(string methodName) => Host.Send(this, methodName, null, false, true);
    }

    /// <summary>Base of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        /// <summary>
        /// The message goes out even when the object is inactive, whereas Unity sends no
        /// SendMessage to inactive objects.
        /// </summary>
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    Host.UpdateState(this);
                }
            }
        }
    }

    /// <summary>Base of game scripts; the host calls their lifecycle methods by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || destroyed || gameObject.isPrefab)
            {
                Debug.LogWarning("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(co);
            Host.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                Host.StopCoroutine(routine);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Host.coroutines.Where(c => c.owner == this).ToList())
            {
                Host.StopCoroutine(co);
            }
        }

    }

    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; the host resumes it each frame.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int readyFrame;
        internal double resumeTime;
        internal bool endOfFrame;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
