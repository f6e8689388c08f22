// Part of the plain stand-in for the Unity engine: MonoBehaviour (message state, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _live;
        internal bool _started;
        internal bool _queuedStart;
        internal Action _update;
        internal Action _lateUpdate;
        internal List<Coroutine> _coroutines;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null && ReferenceEquals(routine._owner, this))
                Engine.StopCoroutine(routine);
        }

        // Coroutines here are only ever started from an IEnumerator, which this overload never stops (as in Unity).
        public void StopCoroutine(string methodName)
        {
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    internal enum CoroutineWait
    {
        Frame,
        Seconds,
        EndOfFrame,
        Coroutine,
        Ready
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        internal readonly List<IEnumerator> _stack = new List<IEnumerator>();
        internal CoroutineWait _wait;
        internal int _yieldFrame;
        internal double _resumeTime;
        internal List<Coroutine> _waiters;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Add(routine);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class AsyncOperation
    {
        internal int _sceneBuildIndex;
        internal int _frames;

        public bool isDone
        {
            get { return _frames > 3; }
        }

        public float progress
        {
            // Progress depends only on the frame count: 0 frames give 0, 1 gives 0.3, 3 gives
            // about 0.9, and 4 or more give 1 with isDone true. Unity reports actual loading
            // progress instead.
            get { return _frames <= 3 ? 0.3f * _frames : 1f; }
        }
    }
}
