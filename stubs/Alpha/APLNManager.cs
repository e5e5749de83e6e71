// Stand-in for the maker's local-notification manager: hands its notifications to listeners to schedule.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alpha
{
    /// <summary>Listeners, like UnityEvent's.</summary>
    public class APEvent<T>
        where T : Delegate
    {
        private readonly List<T> listeners = new List<T>();

        public void AddListener(T listener) => listeners.Add(listener);

        public void RemoveAllListeners() => listeners.Clear();

        internal void Invoke(Action<T> call) => listeners.ToList().ForEach(call);
    }

    /// <summary>Local notifications: registered in order on request, all removed on request.</summary>
    public static class APLNManager
    {
        private const string EnabledKey = "APLNManager.Enabled";

        /// <summary>Listener gets (key, title, description, time) per notification.</summary>
        public static readonly APEvent<Action<string, string, string, DateTime>> OnRegister = new APEvent<Action<string, string, string, DateTime>>();

        public static readonly APEvent<Action> OnUnregister = new APEvent<Action>();

        static APLNManager()
        {
            Host.resetHooks += () =>
            {
                OnRegister.RemoveAllListeners();
                OnUnregister.RemoveAllListeners();
            };
        }

        public static bool IsEnabled
        {
            get => PlayerPrefs.GetInt(EnabledKey, 1) == 1;
            set
            {
                PlayerPrefs.SetInt(EnabledKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>Invokes OnRegister for each notification held: one daily reminder for tomorrow.</summary>
        public static void RegisterInOrder()
        {
            OnRegister.Invoke(l => l("daily", "Daily reward", "Your daily coins are waiting!", DateTime.Now.AddDays(1)));
        }

        public static void Unregister() => OnUnregister.Invoke(l => l());
    }
}
