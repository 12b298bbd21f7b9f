// Stand-in for Unity 4's coroutines (a stand-in, not the engine's code): YieldInstruction, WaitForSeconds,
// WaitForFixedUpdate and Coroutine. A coroutine runs at once up to its first yield, then once a frame after Update:
// null, a number or anything else waits one frame; WaitForSeconds waits that much scaled time; WaitForFixedUpdate
// resumes at the next FixedUpdate step; a Coroutine or a nested IEnumerator is waited for until it ends.
// Coroutines stop when their object is deactivated or destroyed (not when the behaviour is disabled).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal string m_MethodName;
        MonoBehaviour m_Owner;
        IEnumerator m_Routine;
        bool m_Done;
        bool m_WaitFixed;                 // resumes in the fixed step instead of after Update
        bool m_WaitChild;                 // resumes when the coroutine it yielded ends
        int m_ResumeFrame;
        double m_ResumeTime;
        List<Coroutine> m_Waiters;

        Coroutine()
        {
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            owner.m_Coroutines.Add(c);
            s_All.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in owner.m_Coroutines)
            {
                c.m_Done = true;
            }
            owner.m_Coroutines.Clear();
        }

        void Step()
        {
            bool more;
            try
            {
                more = m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.Report(e);
                more = false;
            }
            if (m_Done)
            {
                return;
            }
            if (!more)
            {
                Stop();
                foreach (Coroutine waiter in m_Waiters ?? new List<Coroutine>())
                {
                    if (!waiter.m_Done && waiter.m_WaitChild)
                    {
                        waiter.m_WaitChild = false;
                        waiter.Step();
                    }
                }
                return;
            }
            object yielded = m_Routine.Current;
            m_WaitFixed = yielded is WaitForFixedUpdate;
            m_ResumeFrame = Time.frameCount + 1;
            m_ResumeTime = yielded is WaitForSeconds wait ? Time.s_Time + wait.m_Seconds : 0.0;
            if (yielded is IEnumerator nested)
            {
                yielded = Start(m_Owner, nested, null);
            }
            if (yielded is Coroutine child && !child.m_Done)
            {
                m_WaitChild = true;
                (child.m_Waiters = child.m_Waiters ?? new List<Coroutine>()).Add(this);
            }
        }

        // Resumes the coroutines whose wait is over: the fixed-step ones, or the ones that run after Update.
        internal static void RunPhase(bool fixedStep)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (!c.m_Done && !c.m_WaitChild && c.m_WaitFixed == fixedStep && c.m_ResumeFrame <= Time.frameCount
                    && c.m_ResumeTime <= Time.s_Time + 1e-6)
                {
                    c.Step();
                }
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
