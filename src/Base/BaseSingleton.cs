using UnityEngine;

namespace Base
{
    /// <summary>
    /// One instance of T for the whole run: the first access finds the one in the scene or creates
    /// it on a new GameObject, and it is kept across scene loads. A later duplicate is destroyed.
    /// </summary>
    public class BaseSingleton<T> : BaseMonoBehaviour where T : BaseMonoBehaviour
    {
        static T current;

        public static T instance
        {
            get
            {
                if (current == null)
                {
                    current = FindObjectOfType<T>();
                    if (current == null)
                        current = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(current.gameObject);
                }
                return current;
            }
        }

        protected virtual void Awake()
        {
            if (current == null)
            {
                current = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else if (current != this)
            {
                Destroy(this);
            }
        }
    }
}
