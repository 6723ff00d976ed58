/*
 * Gives each subclass T one shared component instance: the first to wake claims a static slot,
 * later duplicates remove their own component, and Instance falls back to a scene search when the
 * slot is empty.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Common
{
    [DisallowMultipleComponent]
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance != null) return _instance;
                _instance = (T)FindObjectOfType(typeof(T));
                return _instance;
            }
        }

        public static bool Exists { get { return Instance != null; } }

        public void Awake()
        {
            if (_instance == null)
            {
                _instance = (T)this;
            }
            else
            {
                if (Instance == this) return;
                Destroy(this);
            }
        }

        /// <summary>
        /// Any destroyed component of this type clears the slot, so the next Instance read searches
        /// the scene again.
        /// </summary>
        protected virtual void OnDestroy()
        {
            _instance = null;
        }
    }
}
