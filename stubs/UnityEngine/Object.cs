// Stand-in for the Unity engine (UnityEngine): a plain engine so that the game's scripts run under
// .NET. Objects, components and their messages; EngineHost plays the engine's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// As in Unity, an object with no native object compares equal to null: a destroyed one, or a
        /// component made with `new` instead of AddComponent.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || !a.HasNativeObject;
            bool bNull = ReferenceEquals(b, null) || !b.HasNativeObject;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        internal virtual bool HasNativeObject
        {
            get { return !destroyed; }
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            EngineHost.KeepOnLoad(target);
        }

        public static Object FindObjectOfType(Type type)
        {
            return EngineHost.FindObjectOfType(type);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)EngineHost.FindObjectOfType(typeof(T));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            EngineHost.Register(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>
        /// With no parents here, this is activeSelf unless the object is destroyed; Unity also
        /// requires every parent to be active.
        /// </summary>
        public bool activeInHierarchy
        {
            get { return active && !destroyed; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            foreach (var behaviour in components.OfType<Behaviour>().ToArray())
            {
                if (!behaviour.enabled)
                {
                    continue;
                }
                if (value)
                {
                    EngineHost.Wake(behaviour);
                    EngineHost.Send(behaviour, "OnEnable");
                }
                else
                {
                    if (behaviour is MonoBehaviour mono)
                    {
                        EngineHost.StopCoroutines(mono);
                    }
                    EngineHost.Send(behaviour, "OnDisable");
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            if (active)
            {
                EngineHost.Wake(component);
                if (component is Behaviour behaviour && behaviour.enabled && !component.destroyed)
                {
                    EngineHost.Send(component, "OnEnable");
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Matches whole names only; Unity's Find also accepts a path of names separated by '/'.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineHost.Objects.FirstOrDefault(o => o.active && o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set
            {
                if (gameObject != null)
                {
                    gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return gameObject != null ? gameObject.GetComponent<T>() : default(T);
        }

        internal override bool HasNativeObject
        {
            get { return base.HasNativeObject && !ReferenceEquals(gameObject, null); }
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (gameObject == null || !gameObject.activeSelf)
                {
                    return;
                }
                if (value)
                {
                    EngineHost.Wake(this);
                    EngineHost.Send(this, "OnEnable");
                }
                else
                {
                    EngineHost.Send(this, "OnDisable");
                }
            }
        }

        /// <summary>
        /// Internal here, though public in Unity.
        /// </summary>
        internal bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject != null && gameObject.activeSelf && !destroyed; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>A behaviour made with `new` has no native object: as in Unity, this throws.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        /// <summary>Runs this behaviour's iterator method of that name as a coroutine.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return EngineHost.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineHost.StopCoroutine(this, c => ReferenceEquals(c.Root, routine));
        }

        /// <summary>As in Unity, stops only the coroutines that StartCoroutine(string) started by that name.</summary>
        public void StopCoroutine(string methodName)
        {
            EngineHost.StopCoroutine(this, c => c.MethodName == methodName);
        }
    }
}
