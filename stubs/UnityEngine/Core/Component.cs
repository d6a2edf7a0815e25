// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: the script life (run by StandIn.Engine), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject is null ? base.name : gameObject.name; }
            set { if (gameObject is null) base.name = value; else gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour b && !(gameObject is null)) Engine.Refresh(b);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, isOn, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.StartCoroutine(this, Engine.Call(this, methodName) as IEnumerator, methodName);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Engine.StartCoroutine(this, Engine.Call(this, methodName, value) as IEnumerator, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Stop(c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Stop(c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Stop(c => c.name == methodName);
        }

        public void StopAllCoroutines()
        {
            Stop(c => true);
        }

        void Stop(Predicate<Coroutine> match)
        {
            foreach (var c in Engine.coroutines)
            {
                if (ReferenceEquals(c.owner, this) && match(c)) c.done = true;
            }
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Invocation { owner = this, name = methodName, due = Engine.time + time, rate = repeatRate });
        }

        /// <summary>
        /// Only the by-name form exists here, while Unity also has a CancelInvoke() that cancels
        /// every pending invoke of the script.
        /// </summary>
        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    internal sealed class Invocation
    {
        public MonoBehaviour owner;
        public string name;
        public float due, rate;
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
