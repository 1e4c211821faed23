// Stand-in for the Unity engine: scripts, coroutines and the player loop that the start steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield; the player loop resumes it. It does not
        /// start on an inactive object.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            PlayerLoop.routines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        internal void Awaken()
        {
            if (!awoken)
            {
                awoken = true;
                PlayerLoop.Call(this, "Awake");
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        int resumeFrame;
        double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>
        /// Goes on after `yield return null` on the next frame, after a WaitForSeconds once its
        /// game time has passed; stops when its object is deactivated or destroyed.
        /// </summary>
        internal void Resume()
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                PlayerLoop.routines.Remove(this);
            }
            else if (PlayerLoop.frame >= resumeFrame && PlayerLoop.time >= resumeTime)
            {
                MoveNext();
            }
        }

        internal void MoveNext()
        {
            if (!routine.MoveNext())
            {
                PlayerLoop.routines.Remove(this);
                return;
            }
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            resumeFrame = PlayerLoop.frame + 1;
            resumeTime = wait == null ? 0 : PlayerLoop.time + wait.seconds;
        }
    }

    /// <summary>
    /// Steps frames of game time: Start once before a script's first Update, then Update on every
    /// active and enabled script, then the coroutines that are due. No real time passes.
    /// </summary>
    public static class PlayerLoop
    {
        public const float frameTime = 1 / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static int frame;
        internal static double time;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Step()
        {
            frame++;
            time += frameTime;
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour.enabled && gameObject.activeInHierarchy)
                    {
                        if (!behaviour.started)
                        {
                            behaviour.started = true;
                            Call(behaviour, "Start");
                        }
                        Call(behaviour, "Update");
                    }
                }
            }
            foreach (Coroutine routine in routines.ToArray())
            {
                routine.Resume();
            }
        }

        /// <summary>
        /// Steps at least one frame, then until no coroutine is waiting.
        /// </summary>
        public static void RunUntilIdle()
        {
            do
            {
                Step();
            }
            while (routines.Count > 0);
        }

        /// <summary>
        /// Destroys every object, as a new scene does.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                Object.Destroy(gameObject);
            }
            routines.Clear();
        }

        /// <summary>
        /// Finds a script's method by name, public or not, as the engine does for Awake, Start,
        /// Update and OnMouseDown.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string name)
        {
            (Type, string) key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
