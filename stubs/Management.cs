// Stand-in for System.Management (WMI is a Windows service; Mono's own System.Management throws
// NotImplementedException). Answers the two classes the plug-in asks for from this machine's own data:
// Win32_Processor.ProcessorId from the first processor in /proc/cpuinfo, and
// Win32_BaseBoard.SerialNumber from /sys/class/dmi/id/board_serial when readable, else no value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        private static readonly string[] processorFields =
            { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };

        private readonly string className;

        public ManagementClass(string className) { this.className = className; }

        public ManagementObjectCollection GetInstances()
        {
            var found = new ManagementObjectCollection();
            // Only one processor object is returned, from the first block of /proc/cpuinfo, where
            // WMI lists one per processor; an unknown class gives an empty collection here, where
            // WMI reports an invalid class.
            if (className.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                var fields = File.ReadLines("/proc/cpuinfo").TakeWhile(l => l.Trim() != "")
                    .Select(l => l.Split(new[] { ':' }, 2)).Where(p => p.Length == 2)
                    .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
                string id = string.Concat(processorFields.Where(fields.ContainsKey).Select(f => fields[f]));
                found.Add(new ManagementObject { ["ProcessorId"] = id });
            }
            else if (className.Equals("Win32_BaseBoard", StringComparison.OrdinalIgnoreCase))
            {
                string serial = null;
                try { serial = File.ReadAllText("/sys/class/dmi/id/board_serial").Trim(); }
                catch (Exception) { }
                found.Add(new ManagementObject { ["SerialNumber"] = serial });
            }
            return found;
        }

        public void Dispose() { }
    }

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string query) { this.query = query; }

        // "Select * From <class>": the class named after From.
        public ManagementObjectCollection Get()
        {
            // Only the word after From is used; Select lists and Where clauses are ignored, unlike
            // WMI, which applies them.
            string[] words = query.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => w.Equals("from", StringComparison.OrdinalIgnoreCase));
            return new ManagementClass(words[from + 1]).GetInstances();
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> items = new List<ManagementObject>();
        internal void Add(ManagementObject item) => items.Add(item);
        public IEnumerator<ManagementObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get { values.TryGetValue(name, out object value); return value; }
            set { values[name] = value; }
        }

        public PropertyDataCollection Properties => new PropertyDataCollection(this);
    }

    public class PropertyDataCollection
    {
        private readonly ManagementObject owner;
        internal PropertyDataCollection(ManagementObject owner) { this.owner = owner; }
        public PropertyData this[string name] => new PropertyData { Value = owner[name] };
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }
}
