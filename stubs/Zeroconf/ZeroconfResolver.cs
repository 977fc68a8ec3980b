// Stand-in for the Zeroconf mDNS resolver library: one multicast DNS query (224.0.0.251:5353)
// for the instances of a service type, answered by whatever responders are on the network
// during a short, bounded wait.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Zeroconf
{
    public interface IZeroconfHost
    {
        /// <summary>The instance name, e.g. "Dock - Web administration".</summary>
        string DisplayName { get; }

        string IPAddress { get; }

        /// <summary>The services found on the host, keyed by service type (e.g. "_http._tcp.local.").</summary>
        IReadOnlyDictionary<string, IService> Services { get; }
    }

    public interface IService
    {
        /// <summary>The key/value pairs of each TXT record of the service.</summary>
        IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
    }

    public static class ZeroconfResolver
    {
        private static readonly IPEndPoint MulticastEndPoint = new IPEndPoint(IPAddress.Parse("224.0.0.251"), 5353);

        /// <summary>
        /// Asks for the instances of the service type (e.g. "_http._tcp.local.") and collects the
        /// answers that arrive within scanTime (3 seconds when not given).
        /// </summary>
        public static async Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime = default(TimeSpan))
        {
            if (scanTime <= TimeSpan.Zero)
            {
                scanTime = TimeSpan.FromSeconds(3);
            }
            var answers = new List<Answer>();
            using (UdpClient client = OpenSocket())
            {
                byte[] query = DnsMessage.CreatePtrQuery(protocol);
                await client.SendAsync(query, query.Length, MulticastEndPoint).ConfigureAwait(false);

                Task deadline = Task.Delay(scanTime);
                while (true)
                {
                    Task<UdpReceiveResult> receive = client.ReceiveAsync();
                    if (await Task.WhenAny(receive, deadline).ConfigureAwait(false) == deadline)
                    {
                        break;
                    }
                    UdpReceiveResult result = await receive.ConfigureAwait(false);
                    answers.Add(new Answer(result.RemoteEndPoint.Address, DnsMessage.ParseResponse(result.Buffer)));
                }
            }
            return CollectHosts(protocol, answers);
        }

        /// <summary>
        /// A socket on the mDNS port in the multicast group, so multicast answers arrive too; if
        /// the port cannot be shared, any port (responders then answer by unicast).
        /// </summary>
        private static UdpClient OpenSocket()
        {
            var client = new UdpClient(AddressFamily.InterNetwork);
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            try
            {
                client.Client.Bind(new IPEndPoint(IPAddress.Any, MulticastEndPoint.Port));
            }
            catch (SocketException)
            {
                client.Client.Bind(new IPEndPoint(IPAddress.Any, 0));
            }
            try
            {
                client.JoinMulticastGroup(MulticastEndPoint.Address);
            }
            catch (SocketException)
            {
                // No multicast route: unicast answers can still arrive.
            }
            client.MulticastLoopback = true;
            client.Ttl = 255;
            return client;
        }

        private static IReadOnlyList<IZeroconfHost> CollectHosts(string protocol, List<Answer> answers)
        {
            string service = Normalize(protocol);
            var records = answers.SelectMany(a => a.Records).ToList();
            var hosts = new List<IZeroconfHost>();

            var instances = records
                .Where(r => r.Type == DnsType.Ptr && Normalize(r.Name) == service)
                .Select(r => r.Target)
                .Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (string instance in instances)
            {
                string key = Normalize(instance);
                DnsRecord srv = records.FirstOrDefault(r => r.Type == DnsType.Srv && Normalize(r.Name) == key);
                DnsRecord a = srv == null ? null
                    : records.FirstOrDefault(r => r.Type == DnsType.A && Normalize(r.Name) == Normalize(srv.Target));
                IPAddress address = a?.Address
                    ?? answers.First(x => x.Records.Any(r => r.Type == DnsType.Ptr && Normalize(r.Target) == key)).From;

                var properties = records
                    .Where(r => r.Type == DnsType.Txt && Normalize(r.Name) == key)
                    .Select(r => (IReadOnlyDictionary<string, string>)ParseTexts(r.Texts))
                    .ToList();

                string displayName = instance.EndsWith("." + service, StringComparison.OrdinalIgnoreCase)
                    ? instance.Substring(0, instance.Length - service.Length - 1)
                    : instance;
                hosts.Add(new Host(displayName, address.ToString(), new Dictionary<string, IService>
                {
                    { service + ".", new Service(properties) },
                }));
            }
            return hosts;
        }

        /// <summary>TXT strings are "key=value" (or a bare "key", whose value is empty).</summary>
        private static Dictionary<string, string> ParseTexts(List<string> texts)
        {
            var pairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string text in texts)
            {
                int equals = text.IndexOf('=');
                string key = equals < 0 ? text : text.Substring(0, equals);
                if (!pairs.ContainsKey(key))
                {
                    pairs.Add(key, equals < 0 ? "" : text.Substring(equals + 1));
                }
            }
            return pairs;
        }

        private static string Normalize(string name) => name.TrimEnd('.').ToLowerInvariant();

        private class Answer
        {
            public Answer(IPAddress from, List<DnsRecord> records)
            {
                From = from;
                Records = records;
            }

            public IPAddress From { get; }
            public List<DnsRecord> Records { get; }
        }

        private class Host : IZeroconfHost
        {
            public Host(string displayName, string ipAddress, IReadOnlyDictionary<string, IService> services)
            {
                DisplayName = displayName;
                IPAddress = ipAddress;
                Services = services;
            }

            public string DisplayName { get; }
            public string IPAddress { get; }
            public IReadOnlyDictionary<string, IService> Services { get; }
        }

        private class Service : IService
        {
            public Service(IReadOnlyList<IReadOnlyDictionary<string, string>> properties)
            {
                Properties = properties;
            }

            public IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
        }
    }
}
