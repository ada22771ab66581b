/*
 * Reads config.ini, the file named by the shared Settings.ConfigPath, as key=value lines, and
 * rereads the whole file on every GetProperty call.
 */
using System.Collections.Generic;
using System.IO;

namespace BIMTech_Common_CS
{
    public class Config
    {
        // The value of a key=value line in config.ini, "" when the file or the key is missing.
        public string GetProperty(string key)
        {
            return ReadKeyValues(Settings.Instance.ConfigPath).TryGetValue(key, out string value) ? value : "";
        }

        internal static Dictionary<string, string> ReadKeyValues(string path)
        {
            var values = new Dictionary<string, string>();
            if (path == null || !File.Exists(path))
                return values;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                // eq > 0 skips lines without '=' and lines with an empty key; a repeated key keeps
                // its last value, and "a = b=c" gives a → "b=c".
                if (eq > 0)
                    values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return values;
        }
    }
}
