// The phone's eye on the network: counts the app's HTTP requests still waiting for an answer (through HttpClient's diagnostic events), so the loop is not called idle while a page is loading; with the network off it fails them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;

namespace Device
{
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static readonly HttpWatch Instance = new HttpWatch();

        readonly ConcurrentDictionary<Guid, DateTime> open = new ConcurrentDictionary<Guid, DateTime>();
        long lastAnswer = Stopwatch.GetTimestamp();

        HttpWatch()
        {
            DiagnosticListener.AllListeners.Subscribe(this);
        }

        // Requests sent in the last minute that have no answer yet (an older one is given up on).
        public int Open
        {
            get
            {
                int count = 0;
                foreach (var started in open.Values)
                {
                    if (DateTime.UtcNow - started < TimeSpan.FromMinutes(1))
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        // How long ago the last answer came.
        public TimeSpan SinceAnswer => Stopwatch.GetElapsedTime(System.Threading.Interlocked.Read(ref lastAnswer));

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (!(e.Value?.GetType().GetProperty("LoggingRequestId")?.GetValue(e.Value) is Guid id))
            {
                return;
            }
            if (e.Key == "System.Net.Http.Request")
            {
                // With the network off, a request fails as it does on a phone without network.
                if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                {
                    throw new System.Net.Http.HttpRequestException("Network is unreachable");
                }
                open[id] = DateTime.UtcNow;
            }
            else
            {
                open.TryRemove(id, out _);
                System.Threading.Interlocked.Exchange(ref lastAnswer, Stopwatch.GetTimestamp());
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
