// Engine stand-in: coroutines (Coroutine and the yield instructions) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction {
    }

    /// <summary>
    /// A running routine. Nested IEnumerators run on its own stack. Resumed by EngineLoop after Update.
    /// </summary>
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour m_Owner;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        double m_Until;
        int m_Frame;

        Coroutine() {
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            Coroutine c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            EngineLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }

        /// <summary>Runs the routine up to its next yield and records until when it waits.</summary>
        void Advance() {
            this.m_Until = 0;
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
                if (y is IEnumerator nested) {
                    this.m_Stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds seconds) {
                    this.m_Until = Time.s_Time + seconds.m_Seconds;
                }
                return;
            }
        }

        /// <summary>Ends the routine (finished, stopped, failed or owner gone).</summary>
        internal void Stop() {
            if (this.m_Done) return;
            this.m_Done = true;
            this.m_Owner.m_Coroutines.Remove(this);
        }

        /// <summary>Resumes every routine whose wait is over.</summary>
        internal static void ResumeAll() {
            foreach (Coroutine c in EngineLoop.coroutines.ToArray()) {
                if (c.m_Done || c.m_Frame >= Time.s_Frames) continue;
                if (Time.s_Time + 1e-6 < c.m_Until) continue;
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
}
