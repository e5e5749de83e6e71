// Stand-in for the maker's page framework: scene pages switched by name, with an optional timed transition.
using System;
using UnityEngine;

namespace Alpha
{
    /// <summary>A page transition lasting <see cref="Duration"/> seconds.</summary>
    public class FadeTransition
    {
        public FadeTransition(float duration)
        {
            Duration = duration;
        }

        public float Duration { get; }
    }

    /// <summary>A page: a scene object whose callbacks the manager calls as it enters and leaves.</summary>
    public class APPageHandler : MonoBehaviour
    {
        [SerializeField] private Camera pageCamera;

        public Camera PageCamera => pageCamera;

        public virtual void OnWillEnter(object param)
        {
        }

        public virtual void OnDidEnter(object param)
        {
        }

        public virtual void OnWillLeave()
        {
        }

        public virtual void OnDidLeave()
        {
        }
    }

    /// <summary>Switches between the scene's pages; one page is current.</summary>
    public static class APPageManager
    {
        private static APPageHandler current;
        private static APPageHandler pending;
        private static Action finish;
        private static float remaining;

        static APPageManager()
        {
            Host.resetHooks += () =>
            {
                current = pending = null;
                finish = null;
                Transition = null;
            };
        }

        /// <summary>Run between leaving one page and entering the next; null switches at once.</summary>
        public static FadeTransition Transition { get; set; }

        /// <summary>The page shown last, or null.</summary>
        public static APPageHandler CurrentPage => current != null ? current : null;

        /// <summary>True while a transition runs.</summary>
        public static bool IsPlayingTransition => pending != null;

        /// <summary>Leaves the current page and enters the scene object of that name (inactive ones too).</summary>
        public static void Change(string name, object param = null)
        {
            GameObject go = Host.Find(name);
            APPageHandler next = go != null ? go.GetComponent<APPageHandler>() : null;
            if (next == null)
            {
                Debug.LogWarning("APPageManager: no page " + name);
                return;
            }
            Finish();
            APPageHandler prev = CurrentPage;
            if (prev != null)
            {
                prev.OnWillLeave();
            }
            pending = next;
            finish = () => Swap(prev, next, param);
            if (Transition == null || Transition.Duration <= 0f)
            {
                Finish();
                return;
            }
            remaining = Transition.Duration;
            Host.OnUpdate += Tick;
        }

        private static void Tick()
        {
            remaining -= Time.deltaTime;
            if (remaining <= 0f)
            {
                Finish();
            }
        }

        private static void Finish()
        {
            Host.OnUpdate -= Tick;
            Action action = finish;
            finish = null;
            pending = null;
            action?.Invoke();
        }

        private static void Swap(APPageHandler prev, APPageHandler next, object param)
        {
            if (prev != null)
            {
                prev.gameObject.SetActive(false);
                prev.OnDidLeave();
            }
            if (next == null)
            {
                return;
            }
            current = next;
            next.gameObject.SetActive(true);
            next.OnWillEnter(param);
            next.OnDidEnter(param);
        }
    }
}
