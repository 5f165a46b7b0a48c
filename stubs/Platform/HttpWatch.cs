// Stands in for a person's eye on the phone's network spinner: counts the app's HTTP requests in flight.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Stubs.Platform
{
    /// <summary>Counts outgoing HttpClient requests between their start and stop events.</summary>
    public sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        int _inFlight;

        /// <summary>Requests sent and not yet answered.</summary>
        public int InFlight => Volatile.Read(ref _inFlight);

        public HttpWatch() => DiagnosticListener.AllListeners.Subscribe(this);

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref _inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref _inFlight);
        }

        public void OnCompleted() { }

        public void OnError(Exception error) { }
    }
}
