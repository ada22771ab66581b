using System.IO;
using System.Reflection;

namespace BIMTech_Common_CS
{
    public class Settings
    {
        public static Settings Instance { get; } = new Settings();

        // The Resources folder beside the plug-in's assembly, ending in a separator.
        public string ResourcesDir { get; } =
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources") + Path.DirectorySeparatorChar;

        // config.ini, as the add-on was given it.
        public string ConfigPath { get; set; }
    }
}
