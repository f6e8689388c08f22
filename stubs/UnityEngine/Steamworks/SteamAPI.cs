// Plain stand-in for Steamworks.NET: answers are queued by the calls and handed to the registered
// Callback<T> and CallResult<T> objects when SteamAPI.RunCallbacks runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static readonly List<Action> _queue = new List<Action>();
        internal static readonly List<object> Handlers = new List<object>();
        private static ulong _lastCall;

        // Starts clean: answers and callbacks that an earlier run left behind are dropped, and what the user
        // has stored is read back.
        public static bool Init()
        {
            _queue.Clear();
            Handlers.Clear();
            SteamUserStats.Load();
            return true;
        }

        public static void RunCallbacks()
        {
            Action[] ready = _queue.ToArray();
            _queue.Clear();
            foreach (Action answer in ready)
                answer();
        }

        internal static void Queue(Action answer)
        {
            _queue.Add(answer);
        }

        internal static SteamAPICall_t Call<T>(T result)
        {
            SteamAPICall_t call = new SteamAPICall_t(++_lastCall);
            Queue(() => CallResult<T>.Dispatch(call, result));
            return call;
        }
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            SteamAPI.Handlers.Add(callback);
            return callback;
        }

        internal static void Dispatch(T param)
        {
            foreach (Callback<T> callback in SteamAPI.Handlers.OfType<Callback<T>>().ToArray())
                callback._func(param);
        }
    }

    public class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate _func;
        private SteamAPICall_t? _call;

        private CallResult(APIDispatchDelegate func)
        {
            _func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            CallResult<T> callResult = new CallResult<T>(func);
            SteamAPI.Handlers.Add(callResult);
            return callResult;
        }

        // Waits for this call only; an earlier call that was set and not yet answered is dropped.
        public void Set(SteamAPICall_t hAPICall)
        {
            _call = hAPICall;
        }

        internal static void Dispatch(SteamAPICall_t call, T param)
        {
            foreach (CallResult<T> callResult in SteamAPI.Handlers.OfType<CallResult<T>>().ToArray())
            {
                if (callResult._call.HasValue && callResult._call.Value.m_SteamAPICall == call.m_SteamAPICall)
                {
                    callResult._call = null;
                    callResult._func(param, false);
                }
            }
        }
    }
}
