// Stand-in for the maker's popup framework: popups shown by name over a page, kept on a stack.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
    /// <summary>A popup; <see cref="Hide(object)"/> closes it and hands the result to its Show callback.</summary>
    public class APPopupHandler : MonoBehaviour
    {
        /// <summary>True while an open or close animation plays (the stand-in has none).</summary>
        public bool IsPlayingAnimation { get; protected set; }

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

        public void Hide() => Hide(null);

        /// <summary>Closes the popup if it is shown; does nothing otherwise.</summary>
        public void Hide(object result)
        {
            if (!APPopupManager.IsShown(this))
            {
                return;
            }
            OnWillLeave();
            gameObject.SetActive(false);
            OnDidLeave();
            Action<object> callback = APPopupManager.Remove(this);
            callback?.Invoke(result);
        }
    }

    /// <summary>Shows popups by name: a scene object of that name, else a prefab from Resources.</summary>
    public static class APPopupManager
    {
        private sealed class Entry
        {
            public APPopupHandler Popup;
            public Action<object> Callback;
        }

        private static readonly List<Entry> stack = new List<Entry>();

        static APPopupManager()
        {
            Host.resetHooks += stack.Clear;
        }

        /// <summary>The top popup, or null when none is shown.</summary>
        public static APPopupHandler CurrentPopup
        {
            get
            {
                Prune();
                return stack.Count > 0 ? stack[stack.Count - 1].Popup : null;
            }
        }

        /// <summary>The shown popups, bottom first.</summary>
        public static List<APPopupHandler> Popups
        {
            get
            {
                Prune();
                return stack.ConvertAll(e => e.Popup);
            }
        }

        public static void Show(string name, APPageHandler page) => Show(name, page, null, null);

        public static void Show(string name, APPageHandler page, Action<object> callback) => Show(name, page, null, callback);

        public static void Show(string name, APPageHandler page, object param) => Show(name, page, param, null);

        public static void Show(string name, APPageHandler page, object param, Action<object> callback)
        {
            GameObject go = Host.Find(name);
            APPopupHandler popup = go != null ? go.GetComponent<APPopupHandler>() : null;
            if (popup == null)
            {
                GameObject prefab = Resources.Load(name) as GameObject;
                popup = prefab != null ? prefab.GetComponent<APPopupHandler>() : null;
                if (popup == null)
                {
                    Debug.LogWarning("APPopupManager: no popup " + name);
                    return;
                }
                popup = UnityEngine.Object.Instantiate(popup);
                popup.gameObject.name = name;
            }
            Prune();
            stack.Add(new Entry { Popup = popup, Callback = callback });
            popup.gameObject.SetActive(true);
            popup.OnWillEnter(param);
            popup.OnDidEnter(param);
        }

        internal static bool IsShown(APPopupHandler popup) => stack.Exists(e => ReferenceEquals(e.Popup, popup));

        internal static Action<object> Remove(APPopupHandler popup)
        {
            int i = stack.FindLastIndex(e => ReferenceEquals(e.Popup, popup));
            if (i < 0)
            {
                return null;
            }
            Action<object> callback = stack[i].Callback;
            stack.RemoveAt(i);
            return callback;
        }

        private static void Prune() => stack.RemoveAll(e => e.Popup == null);
    }
}
