// Stands in for UnityEngine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForSecondsRealtime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Here this derives from YieldInstruction and Coroutine.Advance recognises it by type, whereas
    /// Unity's WaitForSecondsRealtime is a CustomYieldInstruction, which is an IEnumerator.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        int frame;                 // the frame it last ran in: it runs at most once a frame
        double resumeAt;           // for WaitForSeconds(Realtime)
        bool realtime;
        Coroutine waitingOn;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Engine.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running)
                if (which(c)) c.done = true;
        }

        // Resumes every coroutine whose wait is over; the frame loop calls it once a frame.
        internal static void Tick()
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && c.frame < Engine.frameCount && c.Ready()) c.Advance();
            running.RemoveAll(c => c.done);
        }

        bool Ready()
        {
            if ((object)waitingOn != null) return waitingOn.done;
            return (realtime ? Time.unscaledTimeDouble : Time.timeDouble) >= resumeAt - 1e-6;
        }

        void Advance()
        {
            frame = Engine.CurrentFrame;
            waitingOn = null;
            resumeAt = 0;
            realtime = false;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e)
            {
                Finish();
                Engine.ScriptError(e);
                return;
            }
            if (done) return;   // stopped by itself
            if (!more) { Finish(); return; }
            object current = routine.Current;
            if (current is WaitForSeconds w) resumeAt = Time.timeDouble + w.seconds;
            else if (current is WaitForSecondsRealtime r) { resumeAt = Time.unscaledTimeDouble + r.seconds; realtime = true; }
            else if (current is Coroutine nested) waitingOn = nested;
            else if (current is IEnumerator inner) waitingOn = owner.StartCoroutine(inner);
        }

        // Ends it and resumes at once the coroutines that waited for it.
        void Finish()
        {
            done = true;
            foreach (Coroutine c in running.ToArray())
                if (!c.done && ReferenceEquals(c.waitingOn, this)) c.Advance();
        }
    }
}
