// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners (no Inspector-bound ones).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> calls;
        [NonSerialized]
        private long callsOwner;

        // Runtime listeners belong to this event object alone: a copy made of it (as when an
        // object is cloned) starts without them, as in Unity, where only persistent calls are copied.
        private List<Delegate> Calls
        {
            get
            {
                if (RuntimeStateGuard.IsNewOwner(this, ref callsOwner) || calls == null)
                {
                    calls = new List<Delegate>();
                }
                return calls;
            }
        }

        internal void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        internal void RemoveCall(Delegate call)
        {
            if (call != null)
            {
                Calls.RemoveAll(c => c.Equals(call));
            }
        }

        // The listeners to call, copied, so that a listener that adds or removes listeners
        // changes the next Invoke, not this one.
        internal Delegate[] PrepareInvoke()
        {
            return Calls.ToArray();
        }

        // A listener whose target is a destroyed UnityEngine.Object is skipped, as Unity does.
        internal static bool AllowInvoke(Delegate call)
        {
            object target = call.Target;
            Object unityObject = target as Object;
            if ((object)unityObject != null)
            {
                return unityObject != null;
            }
            return true;
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        // No listener is bound in the Inspector here: scenes are not written.
        public int GetPersistentEventCount()
        {
            return 0;
        }

        // Not part of Unity (internal): a call that the scene map binds, as the Inspector binds one, handed the event's arguments.
        internal abstract void AddBound(Action<object[]> call);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        internal override void AddBound(Action<object[]> call)
        {
            AddListener(() => call(new object[0]));
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in PrepareInvoke())
            {
                if (AllowInvoke(call))
                {
                    ((UnityAction)call)();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        internal override void AddBound(Action<object[]> call)
        {
            AddListener(arg0 => call(new object[] { arg0 }));
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in PrepareInvoke())
            {
                if (AllowInvoke(call))
                {
                    ((UnityAction<T0>)call)(arg0);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddCall(call);
        }

        internal override void AddBound(Action<object[]> call)
        {
            AddListener((arg0, arg1) => call(new object[] { arg0, arg1 }));
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in PrepareInvoke())
            {
                if (AllowInvoke(call))
                {
                    ((UnityAction<T0, T1>)call)(arg0, arg1);
                }
            }
        }
    }

    // Not part of Unity (internal): tells an object's own runtime state from state that a field
    // copy (MemberwiseClone or a field-by-field clone) carried over from the original. The mark is
    // the object's identity hash, so a copied mark never matches the copy, whatever the cloner
    // does with object references.
    internal static class RuntimeStateGuard
    {
        internal static bool IsNewOwner(object self, ref long mark)
        {
            long id = ((long)RuntimeHelpers.GetHashCode(self) << 1) | 1L;
            if (mark == id)
            {
                return false;
            }
            mark = id;
            return true;
        }
    }
}
