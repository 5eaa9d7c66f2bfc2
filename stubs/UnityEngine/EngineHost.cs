// Stand-in for the Unity engine: the host's part. Unity's player loop is not rebuilt; this class
// holds the scene's objects, runs frames on the real clock (Start, Update, coroutines, messages),
// and sends focus, pause and quit the way the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        private const BindingFlags MessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Action> nextFrame = new List<Action>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;

        /// <summary>Milliseconds between frames (about 60 frames a second).</summary>
        public static int FrameMilliseconds { get; set; } = 16;

        internal static IEnumerable<GameObject> Objects
        {
            get { return objects.Where(o => !o.destroyed).ToArray(); }
        }

        /// <summary>Adds a scene object holding one component, as the engine does when it loads a scene.</summary>
        public static T AddSceneObject<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        /// <summary>The C# stand-in registered for a Java class: the loaded type of that full name.</summary>
        internal static Type JavaClass(string className)
        {
            var handler = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (handler == null)
            {
                throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
            }
            return handler;
        }

        /// <summary>UnityPlayer.UnitySendMessage: calls the method on the named object's components on the next frame.</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Later(() =>
            {
                var target = GameObject.Find(gameObjectName);
                if (target == null)
                {
                    Debug.Log("UnitySendMessage: no object named " + gameObjectName);
                    return;
                }
                foreach (var component in target.components.ToArray())
                {
                    var method = component.GetType().GetMethod(methodName, MessageFlags, null, new[] { typeof(string) }, null);
                    method?.Invoke(component, new object[] { message });
                }
            });
        }

        internal static void Later(Action action)
        {
            lock (nextFrame)
            {
                nextFrame.Add(action);
            }
        }

        /// <summary>Runs one frame: queued messages, Start, Update, then the coroutines.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.Advance((float)(now - lastFrame));
            lastFrame = now;

            Action[] actions;
            lock (nextFrame)
            {
                actions = nextFrame.ToArray();
                nextFrame.Clear();
            }
            foreach (var action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }

            var behaviours = Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
            foreach (var behaviour in behaviours.Where(b => b.isActiveAndEnabled && !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.isActiveAndEnabled && b.started))
            {
                Send(behaviour, "Update");
            }

            foreach (var coroutine in coroutines.ToArray())
            {
                coroutine.Step();
            }
            coroutines.RemoveAll(c => c.Done);
        }

        /// <summary>Runs frames on the real clock for the given seconds.</summary>
        public static void Run(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        /// <summary>Runs frames until the condition holds or the seconds pass; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                Frame();
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(FrameMilliseconds);
            }
            return condition();
        }

        public static void SendFocus(bool hasFocus)
        {
            Broadcast("OnApplicationFocus", hasFocus);
        }

        public static void SendPause(bool isPaused)
        {
            Broadcast("OnApplicationPause", isPaused);
        }

        /// <summary>Quits as the engine does: OnApplicationQuit to every behaviour, then every object is destroyed.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            foreach (var gameObject in Objects)
            {
                Destroy(gameObject);
            }
            objects.Clear();
            coroutines.Clear();
            lock (nextFrame)
            {
                nextFrame.Clear();
            }
            Time.timeScale = 1f;
        }

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static void Wake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
        }

        internal static void Send(Component component, string message, params object[] args)
        {
            MethodInfo method = null;
            for (var type = component.GetType(); type != null && method == null; type = type.BaseType)
            {
                method = type.GetMethod(message, MessageFlags | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (var behaviour in Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToArray())
            {
                Send(behaviour, message, args);
            }
        }

        /// <summary>
        /// Destruction happens at once and no OnDestroy is sent. Unity delays the destruction until
        /// after the current Update loop and calls OnDestroy on each MonoBehaviour, including when
        /// quitting.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (var component in gameObject.components.ToArray())
                {
                    Destroy(component);
                }
                gameObject.destroyed = true;
                objects.Remove(gameObject);
                return;
            }
            if (obj is Component component2)
            {
                if (component2 is Behaviour behaviour && behaviour.isActiveAndEnabled)
                {
                    Send(behaviour, "OnDisable");
                }
                if (component2 is MonoBehaviour mono)
                {
                    StopCoroutines(mono);
                }
                component2.destroyed = true;
                component2.gameObject?.components.Remove(component2);
                return;
            }
            obj.destroyed = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject != null)
            {
                gameObject.keepOnLoad = true;
            }
        }

        /// <summary>Loading a scene destroys every object not kept with DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (var gameObject in Objects.Where(o => !o.keepOnLoad))
            {
                Destroy(gameObject);
            }
        }

        internal static Object FindObjectOfType(Type type)
        {
            return Objects.Where(o => o.activeSelf).SelectMany(o => o.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        /// <summary>
        /// The coroutine starts even when the behaviour's game object is inactive, whereas Unity
        /// refuses to start it and logs an error.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner == null)
            {
                throw new NullReferenceException("StartCoroutine on a behaviour with no native object");
            }
            var coroutine = new Coroutine(owner, routine, methodName);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var coroutine in coroutines.Where(c => ReferenceEquals(c.Owner, owner) && match(c)).ToArray())
            {
                coroutine.Stop();
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            StopCoroutine(owner, c => true);
        }
    }
}
