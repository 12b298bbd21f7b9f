// Stand-in for the uSequencer plug-in (WellFired): a sequence plays its events over its duration.
// A stand-in written from the game's call sites: each USEventBase below the sequencer's object fires FireEvent()
// when the running time reaches its FireTime, gets ProcessEvent(time since it fired) every frame after that,
// and EndEvent() when the sequence reaches its Duration; then IsPlaying is false.
using System;
using UnityEngine;

// The scripts name this namespace without using a type of it; a namespace reaches another assembly only with a type in it.
namespace uSequencer
{
    internal static class NamespaceMarker
    {
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class USequencerEventAttribute : Attribute
{
    public USequencerEventAttribute(string eventPath)
    {
    }
}

public abstract class USEventBase : MonoBehaviour
{
    public float FireTime;

    public abstract void FireEvent();

    public abstract void ProcessEvent(float runningTime);

    public virtual void EndEvent()
    {
    }
}

public class USSequencer : MonoBehaviour
{
    public float Duration = 10f;

    private USEventBase[] m_Events = new USEventBase[0];
    private bool[] m_Fired = new bool[0];

    public bool IsPlaying { get; private set; }
    public float RunningTime { get; private set; }

    public void Play()
    {
        m_Events = GetComponentsInChildren<USEventBase>();
        m_Fired = new bool[m_Events.Length];
        RunningTime = 0f;
        IsPlaying = true;
    }

    public void Stop()
    {
        IsPlaying = false;
        RunningTime = 0f;
    }

    void Update()
    {
        if (!IsPlaying)
        {
            return;
        }
        RunningTime = Mathf.Min(RunningTime + Time.deltaTime, Duration);
        for (int i = 0; i < m_Events.Length && IsPlaying; i++)
        {
            USEventBase ev = m_Events[i];
            if (ev == null || RunningTime < ev.FireTime)
            {
                continue;
            }
            if (!m_Fired[i])
            {
                m_Fired[i] = true;
                ev.FireEvent();
            }
            else
            {
                ev.ProcessEvent(RunningTime - ev.FireTime);
            }
        }
        if (IsPlaying && RunningTime >= Duration)
        {
            IsPlaying = false;
            for (int i = 0; i < m_Events.Length; i++)
            {
                if (m_Fired[i] && m_Events[i] != null)
                {
                    m_Events[i].EndEvent();
                }
            }
        }
    }
}
