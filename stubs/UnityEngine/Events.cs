// Stand-in for the Unity engine's events (not the real engine): UnityEvent with persistent listeners,
// which Instantiate copies, and runtime ones, which it does not; and the editor's UnityEventTools, which
// the host uses to add persistent listeners the way the inspector does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        /// <summary>
        /// Numbered 0 for no argument, 1 for a bool and 2 for a string, unlike Unity's
        /// PersistentListenerMode, where Void is 1, String 5 and Bool 6.
        /// </summary>
        public int mode;
        public bool boolArgument;
        public string stringArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        // Persistent calls by mode: 0 no argument, 1 a bool, 2 a string.
        protected void Call(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToList())
            {
                if (!call.target) continue;
                var types = new[] { Type.EmptyTypes, new[] { typeof(bool) }, new[] { typeof(string) } }[call.mode];
                var arguments = new[] { null, new object[] { call.boolArgument }, new object[] { call.stringArgument } }[call.mode];
                Invoke(call.target.GetType().GetMethod(call.methodName, types), call.target, arguments);
            }
            foreach (var listener in runtime.ToList()) Invoke(listener.Method, listener.Target, args);
        }

        static void Invoke(MethodInfo method, object target, object[] args) =>
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        /// <summary>
        /// List.Remove drops only the first equal delegate, while Unity's RemoveListener removes
        /// every listener with the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) => runtime.Remove(call);
        public void Invoke() => Call(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);
        public void Invoke(T0 arg0) => Call(new object[] { arg0 });
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        static void Add(UnityEventBase unityEvent, Delegate call, int mode, bool boolArgument = false, string stringArgument = null) =>
            unityEvent.m_PersistentCalls.Add(new PersistentCall
            {
                target = (UnityEngine.Object)call.Target, methodName = call.Method.Name, mode = mode,
                boolArgument = boolArgument, stringArgument = stringArgument
            });

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => Add(unityEvent, call, 0);
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) => Add(unityEvent, call, 1, argument);
        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) => Add(unityEvent, call, 2, false, argument);
    }
}
