// Stand-in for Steamworks.NET's Callback and CallResult: they register a handler, which never fires because no Steam client runs.
using System;

namespace Steamworks
{
    public sealed class Callback<T> : IDisposable
    {
        readonly Action<T> func;
        bool disposed;

        Callback(Action<T> func) { this.func = func; }

        public static Callback<T> Create(Action<T> func) => new Callback<T>(func);

        public void Dispose() { disposed = true; }
    }

    public sealed class CallResult<T> : IDisposable
    {
        readonly Action<T, bool> func;
        SteamAPICall_t handle = SteamAPICall_t.Invalid;

        CallResult(Action<T, bool> func) { this.func = func; }

        public static CallResult<T> Create(Action<T, bool> func) => new CallResult<T>(func);

        public void Set(SteamAPICall_t hAPICall) { handle = hAPICall; }

        public void Cancel() { handle = SteamAPICall_t.Invalid; }

        public void Dispose() { Cancel(); }
    }
}
