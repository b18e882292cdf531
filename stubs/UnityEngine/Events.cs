// Stand-in for the Unity engine (UnityEngine.Events): written from the callers in src/ and Unity's documented behaviour, not Unity's code.
// Persistent listeners (what the inspector wires; here added with AddPersistentListener) run first, then runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        sealed class PersistentCall { public Object Target; public string Method; public object[] Args; }
        readonly List<PersistentCall> m_Persistent = new List<PersistentCall>();
        readonly List<Delegate> m_Runtime = new List<Delegate>();

        /// <summary>Stand-in only: an inspector-wired listener: target.methodName(args), or with the event's arguments when args is empty and such an overload exists.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] args)
            => m_Persistent.Add(new PersistentCall { Target = target, Method = methodName, Args = args ?? new object[0] });

        protected void AddDelegate(Delegate d) { if (d != null) m_Runtime.Add(d); }

        protected void InvokeAll(params object[] eventArgs)
        {
            foreach (PersistentCall p in m_Persistent.ToArray())
            {
                if (Object.IsNull(p.Target)) continue;
                object[] args = p.Args.Length > 0 ? p.Args : eventArgs;
                MethodInfo mi = FindMethod(p.Target.GetType(), p.Method, args.Length);
                if (mi == null && args.Length > 0 && p.Args.Length == 0) { args = new object[0]; mi = FindMethod(p.Target.GetType(), p.Method, 0); }
                if (mi == null) { Debug.LogError("UnityEvent: method " + p.Method + " not found on " + p.Target.name); continue; }
                try { mi.Invoke(p.Target, args); }
                catch (TargetInvocationException ex) { EngineLoop.Report(ex.InnerException ?? ex); }
            }
            foreach (Delegate d in m_Runtime.ToArray())
            {
                try { d.DynamicInvoke(eventArgs); }
                catch (TargetInvocationException ex) { EngineLoop.Report(ex.InnerException ?? ex); }
            }
        }
        /// <summary>
        /// Overloads are matched by name and parameter count only, with the first one found
        /// winning, while Unity matches persistent calls by parameter types too.
        /// </summary>
        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argc) return m;
            return null;
        }

        internal UnityEventBase CloneRemapped(Func<object, object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall p in m_Persistent)
            {
                var args = new object[p.Args.Length];
                for (int i = 0; i < args.Length; i++) args[i] = remap(p.Args[i]);
                e.m_Persistent.Add(new PersistentCall { Target = (Object)remap(p.Target), Method = p.Method, Args = args });
            }
            return e;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void Invoke() => InvokeAll();
    }
    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}
