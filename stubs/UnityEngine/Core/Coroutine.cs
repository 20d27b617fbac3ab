// Engine stand-in: coroutines (Coroutine and the yield instructions) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction {
    }

    /// <summary>
    /// A running routine. Nested IEnumerators run on its own stack; yielding another Coroutine waits
    /// for it to end. Resumed by EngineLoop after Update (WaitForEndOfFrame after the frame hooks).
    /// </summary>
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        double m_Until;
        bool m_EndOfFrame;
        int m_Frame;
        Coroutine m_WaitFor;
        List<Coroutine> m_Waiters;

        Coroutine() {
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            EngineLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }

        /// <summary>Runs the routine up to its next yield and records what it waits for.</summary>
        void Advance() {
            this.m_Wait = null;
            this.m_WaitFor = null;
            this.m_EndOfFrame = false;
            while (!this.m_Done) {
                IEnumerator top = this.m_Stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    this.Stop();
                    return;
                }
                if (this.m_Done) return;
                if (!more) {
                    this.m_Stack.Pop();
                    if (this.m_Stack.Count == 0) {
                        this.Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                this.m_Frame = EngineLoop.inFrame ? Time.s_Frames : Time.s_Frames - 1;
                switch (y) {
                    case CustomYieldInstruction custom:
                        this.m_Wait = custom;
                        return;
                    case IEnumerator nested:
                        this.m_Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        this.m_WaitFor = other;
                        (other.m_Waiters ??= new List<Coroutine>()).Add(this);
                        return;
                    case WaitForSeconds seconds:
                        this.m_Wait = seconds;
                        this.m_Until = Time.s_Time + seconds.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        this.m_EndOfFrame = true;
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>Ends the routine (finished, stopped, failed or owner gone); routines waiting on it go on.</summary>
        internal void Stop() {
            if (this.m_Done) return;
            this.m_Done = true;
            this.m_Owner.m_Coroutines.Remove(this);
            if (this.m_Waiters == null) return;
            foreach (Coroutine w in this.m_Waiters) {
                if (!w.m_Done && w.m_WaitFor == this) w.Advance();
            }
        }

        /// <summary>Resumes every routine whose wait is over: the after-Update pass, or the end-of-frame pass.</summary>
        internal static void ResumeAll(bool endOfFrame) {
            foreach (Coroutine c in EngineLoop.coroutines.ToArray()) {
                if (c.m_Done || c.m_WaitFor != null) continue;
                if (endOfFrame || c.m_EndOfFrame) {
                    if (endOfFrame && c.m_EndOfFrame) c.Advance();
                    continue;
                }
                if (c.m_Frame >= Time.s_Frames) continue;
                if (c.m_Wait is WaitForSeconds && Time.s_Time + 1e-6 < c.m_Until) continue;
                if (c.m_Wait is CustomYieldInstruction custom) {
                    bool keep;
                    try {
                        keep = custom.keepWaiting;
                    } catch (Exception e) {
                        Debug.LogException(e);
                        c.Stop();
                        continue;
                    }
                    if (keep) continue;
                }
                c.Advance();
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) {
            this.m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction {
    }

    /// <summary>Waits while keepWaiting is true (checked once a frame, after Update).</summary>
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }

        public object Current {
            get { return null; }
        }

        public bool MoveNext() {
            return this.keepWaiting;
        }

        public virtual void Reset() {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction {
        readonly double m_End;

        public WaitForSecondsRealtime(float time) {
            this.m_End = Time.s_Realtime + time;
        }

        public override bool keepWaiting {
            get { return Time.s_Realtime + 1e-6 < this.m_End; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) {
            this.m_Predicate = predicate;
        }

        public override bool keepWaiting {
            get { return !this.m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) {
            this.m_Predicate = predicate;
        }

        public override bool keepWaiting {
            get { return this.m_Predicate(); }
        }
    }
}
