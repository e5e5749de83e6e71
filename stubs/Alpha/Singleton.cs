// Stand-in for the maker's framework singleton: one scene component per type, found or made on first use.
using UnityEngine;

namespace Alpha
{
    /// <summary>A MonoBehaviour reached through <see cref="Instance"/>.</summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>The scene's object of type T; a new GameObject with one when there is none.</summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }
    }
}
