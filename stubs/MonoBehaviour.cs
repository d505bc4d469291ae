// Stand-in for the Unity engine: MonoBehaviour and its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> routines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine to its first yield at once; the frame loop resumes it from there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.done = true;
            routines.Remove(coroutine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in routines) coroutine.done = true;
            routines.Clear();
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CloneFor(owner);
            copy.started = false;
            copy.routines = new List<Coroutine>();
            return copy;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator routine;
        internal bool done;
        int yieldFrame;
        float resumeTime;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        /// <summary>
        /// yield return null waits for the next frame; WaitForSeconds for that much scaled time.
        /// </summary>
        internal bool Ready => !done && EngineHost.frameCount > yieldFrame && Time.time >= resumeTime;

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext()) done = true;
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogError(e);
            }
            yieldFrame = EngineHost.frameCount;
            // Any yielded value but WaitForSeconds, a Coroutine included, resumes on the next
            // frame in this stub, whereas Unity waits for a yielded Coroutine to finish first.
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : float.MinValue;
        }
    }
}
