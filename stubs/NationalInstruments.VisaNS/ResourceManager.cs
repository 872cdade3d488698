// Stand-in for the NI-VISA .NET library, which has no package or driver here: it carries every
// VISA resource over TCP. TCPIP::host::port::SOCKET resources connect to host:port; ASRL, GPIB and
// USB resources connect to the address that the VISA_STUB_RESOURCES setting gives them, e.g.
// "ASRL3::INSTR=127.0.0.1:5025;GPIB0::5::INSTR=127.0.0.1:5025".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Finds and opens the resources of this machine.
    /// </summary>
    public class ResourceManager
    {
        private static readonly ResourceManager localManager = new ResourceManager();

        public static ResourceManager GetLocalManager()
        {
            return localManager;
        }

        /// <summary>
        /// Lists the configured resources that the expression matches: '?' stands for any one
        /// character and '*' for any number of the one before it.
        /// </summary>
        public string[] FindResources(string expression)
        {
            Regex pattern = new Regex("^" + expression.Replace("?", ".") + "$", RegexOptions.IgnoreCase);
            return ConfiguredResources().Keys.Where(x => pattern.IsMatch(x)).ToArray();
        }

        public MessageBasedSession Open(string resourceName)
        {
            string[] fields = resourceName.Split(new[] { "::" }, StringSplitOptions.None);
            string address;
            if (fields.Length == 4 && fields[0].ToUpper().StartsWith("TCPIP") && fields[3].ToUpper() == "SOCKET")
            {
                address = fields[1] + ":" + fields[2];
            }
            else if (!ConfiguredResources().TryGetValue(resourceName, out address))
            {
                throw new VisaException("Unknown resource: " + resourceName);
            }

            int colon = address.LastIndexOf(':');
            string host = address.Substring(0, colon);
            int port = int.Parse(address.Substring(colon + 1));
            if (resourceName.ToUpper().StartsWith("ASRL"))
                return new SerialSession(host, port);
            if (resourceName.ToUpper().StartsWith("GPIB"))
                return new GpibSession(host, port);
            return new MessageBasedSession(host, port);
        }

        private static Dictionary<string, string> ConfiguredResources()
        {
            Dictionary<string, string> resources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string setting = Environment.GetEnvironmentVariable("VISA_STUB_RESOURCES") ?? string.Empty;
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = entry.IndexOf('=');
                if (equals > 0)
                    resources[entry.Substring(0, equals).Trim()] = entry.Substring(equals + 1).Trim();
            }
            return resources;
        }
    }
}
