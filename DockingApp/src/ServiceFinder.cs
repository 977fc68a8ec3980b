/*
 * Searches the local network over mDNS for "_http._tcp.local." services every three seconds and
 * publishes what it finds in a static list that all instances share. Each finder that is
 * constructed starts its own repeating timer. On each tick, a background thread runs the static
 * enumeration. The enumeration builds one message per resolved host, with the host's TXT values
 * flattened into a single list, and then swaps the shared list for the new one. Resolution errors
 * are swallowed.
 */
using Zeroconf;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace DockingApp
{
    public class ServiceFinder
    {
        /// <summary>
        /// A static list shared by all finders. It is replaced with a new, complete list when
        /// each enumeration finishes.
        /// </summary>
        public static List<NetworkServiceMessage> mDNS_List = new List<NetworkServiceMessage>();
        public class NetworkServiceMessage
        {
            public string IPAddress { get; internal set; }
            public string Hostname { get; internal set; }
            public string Instance { get; internal set; }
            public IList<string> Txt { get; internal set; }
        }

        public ServiceFinder()
        {
            var aTimer = new System.Timers.Timer();
            aTimer.Elapsed += OnTimedEvent;
            // AutoReset keeps its default of true, so Elapsed fires again every 3 s on a
            // thread-pool thread until the timer is disabled.
            aTimer.Interval = 3000; // 3000 ms = 3 seconds
            aTimer.Enabled = true;
        }

        async public static Task EnumerateAllServicesFromAllHosts()
        {
            var services = new List<NetworkServiceMessage>();
            IReadOnlyList<IZeroconfHost> resultNS = await ZeroconfResolver.ResolveAsync("_http._tcp.local.");
            foreach (var host in resultNS)
            {
                NetworkServiceMessage mDNS_Service = new NetworkServiceMessage();
                // The display name is cut down to the bare host name, for example "Cam1 - Web
                // administration" becomes "Cam1"; names without that suffix pass through
                // unchanged.
                mDNS_Service.Hostname = host.DisplayName.Replace(" - Web administration", "");
                mDNS_Service.IPAddress = host.IPAddress;
                mDNS_Service.Txt = new List<string>();
                foreach (var serviceName in host.Services)
                {
                    foreach (var properties in serviceName.Value.Properties)
                    {
                        // Only the values of the TXT pairs are kept and the keys are dropped.
                        // Values from every service and every property set of the host go into one
                        // flat list, so two services with one entry each give a Txt of two values.
                        foreach (var keyValuePair in properties)
                        {
                            mDNS_Service.Txt.Add(keyValuePair.Value);
                        }
                    }
                }
                services.Add(mDNS_Service);
            }
            mDNS_List = services;
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            Thread WorkerThread = new Thread(async () =>
            {
                try
                {
                    await EnumerateAllServicesFromAllHosts();
                }
                catch (Exception)
                {
                    // The previous list is kept when resolution fails.
                }
            });
            WorkerThread.IsBackground = true;
            WorkerThread.Start();
            // Join caps the wait on the timer's callback thread at 10 s, and the thread is a
            // background thread, so it does not keep the process alive on exit.
            WorkerThread.Join(10000);
        }
    }
}
