// Stands in for the Steamworks.NET callback machinery (SteamAPI start and callback pump, Callback<T>, CallResult<T>, SteamAPICall_t).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// The Steam client's side: answers queued during a frame are delivered by RunCallbacks on a later frame.
    /// </summary>
    internal static class SteamAPI
    {
        struct Pending
        {
            public int frame;
            public Action deliver;
        }

        static readonly List<Pending> pending = new List<Pending>();
        static ulong lastCall;

        internal static bool Init()
        {
            pending.Clear();
            return true;
        }

        /// <summary>Sends value to every registered Callback&lt;T&gt;.</summary>
        internal static void Post<T>(T value)
        {
            Queue(() => Callback<T>.Dispatch(value));
        }

        /// <summary>Starts an asynchronous call whose result goes to the CallResult&lt;T&gt; set on it.</summary>
        internal static SteamAPICall_t Call<T>(T result)
        {
            SteamAPICall_t call = new SteamAPICall_t(++lastCall);
            Queue(() => CallResult<T>.Dispatch(call, result));
            return call;
        }

        static void Queue(Action deliver)
        {
            pending.Add(new Pending { frame = Engine.frameCount, deliver = deliver });
        }

        internal static void RunCallbacks()
        {
            int frame = Engine.frameCount;
            List<Pending> due = pending.FindAll(p => p.frame < frame);
            pending.RemoveAll(p => p.frame < frame);
            foreach (Pending p in due)
            {
                p.deliver();
            }
        }
    }

    public struct SteamAPICall_t
    {
        internal readonly ulong id;

        internal SteamAPICall_t(ulong id)
        {
            this.id = id;
        }
    }

    public class Callback<T>
    {
        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly Action<T> func;

        Callback(Action<T> func)
        {
            this.func = func;
        }

        public static Callback<T> Create(Action<T> func)
        {
            // A script creating its callback again (each level, or a new instance of it) replaces
            // the earlier one, which a garbage-collected Callback would have stopped anyway.
            registered.RemoveAll(c => c.func.Method == func.Method);
            Callback<T> callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        internal static void Dispatch(T value)
        {
            foreach (Callback<T> c in registered.ToArray())
            {
                c.func(value);
            }
        }
    }

    public class CallResult<T>
    {
        static readonly Dictionary<ulong, CallResult<T>> awaiting = new Dictionary<ulong, CallResult<T>>();
        readonly Action<T, bool> func;
        SteamAPICall_t call;

        CallResult(Action<T, bool> func)
        {
            this.func = func;
        }

        public static CallResult<T> Create(Action<T, bool> func)
        {
            return new CallResult<T>(func);
        }

        /// <summary>Waits for that call's result; a later Set replaces the call waited for.</summary>
        public void Set(SteamAPICall_t call)
        {
            this.call = call;
            awaiting[call.id] = this;
        }

        internal static void Dispatch(SteamAPICall_t call, T result)
        {
            CallResult<T> callResult;
            if (awaiting.Remove(call.id, out callResult) && callResult.call.id == call.id)
            {
                callResult.func(result, false);
            }
        }
    }
}
