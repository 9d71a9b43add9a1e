using UnityEngine;

namespace Elrizo.Legends.Utils
{
    /// <summary>
    /// Base of the components that exist once. Instance gives the registered one; when there is
    /// none yet it takes the one in the loaded scenes, and when there is none there either it is
    /// null, so that callers can instantiate their prefab. A component placed in a scene lives
    /// and dies with that scene (unless it calls DontDestroyOnLoad itself); once it is destroyed
    /// the next use of Instance looks for a new one. A second component that wakes while a live
    /// one is registered is destroyed with its game object, so the kept one stays alone.
    /// IsInstanceValid tells whether one exists. Subclasses that hide Awake are registered on
    /// first use; the others put their own start-up in OnAwake. Clean-up goes in DoOnDestroy.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        public static bool IsInstanceValid => Instance != null;

        protected void Awake()
        {
            if (instance != null && instance != this)
            {
                Debug.LogWarningFormat("MonoSingleton: a second {0} on {1} is destroyed", typeof(T).Name, gameObject.name);
                Destroy(gameObject);
                return;
            }
            instance = this as T;
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        protected void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            DoOnDestroy();
        }

        protected virtual void DoOnDestroy()
        {
        }
    }
}
