using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorrara.EVDERIX.Lib
{
    public class ModuleHelper
    {
        /// <summary>
        /// Collects status only from devices implementing IEvderixStatus, keyed by DeviceName, and
        /// stores it as "devices", e.g. "dev1:ok;dev2:fail". A device that throws or repeats a
        /// DeviceName is skipped.
        /// </summary>
        public static void GetStatus(IDictionary<string, IHRFDevice> devices, IDictionary<String, String> dictionary)
        {
            Dictionary<string, string> statusDictionary = new Dictionary<string, string>();

            foreach (var device in devices.Keys.Where(d => devices[d] is IEvderixStatus))
            {
                try
                {
                    var status = ((IEvderixStatus)devices[device]).GetStatus();
                    statusDictionary.Add(devices[device].DeviceName, status);
                }
                catch { }
            }

            // With no status collected, an existing "devices" entry is left as it was.
            if (statusDictionary.Count <= 0) { return; }

            if (dictionary.ContainsKey("devices"))
            {
                dictionary.Remove("devices");
            }

            dictionary.Add("devices", DictionaryToString(statusDictionary));
        }

        public static string DictionaryToString(Dictionary<string, string> map)
        {
            return string.Join(";", map.Select(m => m.Key + ":" + m.Value).ToArray());
        }
    }
}
