/*
 * Two lazily created singleton bases. Singleton<T> builds T with its parameterless constructor on
 * first access. SingletonMono<T> reuses a component already in the scene, or creates a GameObject
 * named "[@TypeName]" that holds one. In both, Instance and instance are the same getter over one
 * static field, and each closed generic type has its own field.
 */
using UnityEngine;

namespace RenbeVik.GMConsole
{
    public abstract class Singleton<T> where T : new()
    {
        protected Singleton()
        {
        }

        private static T singleton;
        public static T Instance
        {
            get
            {
                if (singleton == null)
                    singleton = new T();

                return singleton;
            }
        }

        public static T instance
        {
            get
            {
                if (singleton == null)
                    singleton = new T();

                return singleton;
            }
        }
    }

    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T singleton;

        /// <summary>
        /// Reports whether the cached instance exists, without creating one.
        /// </summary>
        public static bool IsInstanceValid()
        {
            return singleton != null;
        }

        /// <summary>
        /// Unity calls Reset when the component is added in the editor, which names its GameObject
        /// after T.
        /// </summary>
        private void Reset()
        {
            gameObject.name = typeof(T).Name;
        }
        
        public static T Instance
        {
            get
            {

                // Because T is constrained to MonoBehaviour, this comparison uses Unity's
                // overloaded equality, so a destroyed instance counts as null and is found or
                // created again.
                if (singleton == null)
                {
                    singleton = FindObjectOfType(typeof(T)) as T;
                    if (singleton == null)
                    {
                        GameObject obj = new GameObject();
                        obj.name = "[@" + typeof(T).Name + "]";
                        singleton = obj.AddComponent<T>();
                    }
                }

                return singleton;
            }
        }

        public static T instance
        {
            get
            {

                if (singleton == null)
                {
                    singleton = FindObjectOfType(typeof(T)) as T;
                    if (singleton == null)
                    {
                        GameObject obj = new GameObject();
                        obj.name = "[@" + typeof(T).Name + "]";
                        singleton = obj.AddComponent<T>();
                    }
                }

                return singleton;
            }
        }
    }
}
