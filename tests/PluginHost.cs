/*
 * Gives each test a fresh temp support folder holding a known acad.pgp, points the host's support
 * path at it, and writes the per-user config.ini under the common application data folder. Test
 * parallelization is off for the assembly because every PluginHost shares that single config.ini
 * and the one static host application. Create it in a using block so Dispose runs even when an
 * assertion fails.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.Interop;
using BIMTech_Common_CS;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace acad_bimtools.Tests
{
    // Sets up what the host and the user would have: a support folder with a CRLF acad.pgp and config.ini;
    // puts back config.ini and removes every file it made.
    public sealed class PluginHost : IDisposable
    {
        public const string UserPgp = ";  acad.pgp\r\nA,  *ARC\r\nC,  *CIRCLE\r\n";

        public static readonly AcadApplication Acad = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
        public readonly string SupportDir = Path.Combine(Path.GetTempPath(), "bt-support-" + Guid.NewGuid().ToString("N"));
        public readonly string ConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "BIMTech", "AutoCAD", Environment.UserName, "config.ini");
        private readonly string savedConfig;
        private readonly string createdDir;

        public PluginHost(string lang)
        {
            savedConfig = File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : null;
            // Walks up to the outermost folder still missing, e.g. with only ...\BIMTech present
            // createdDir ends as ...\BIMTech\AutoCAD; it stays null when the folder already
            // exists.
            for (string dir = Path.GetDirectoryName(ConfigPath); !Directory.Exists(dir); dir = Path.GetDirectoryName(dir))
                createdDir = dir;
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            SetLang(lang);
            Directory.CreateDirectory(SupportDir);
            File.WriteAllText(PgpPath, UserPgp);
            // The first entry names a folder that is never created, so acad.pgp exists only in the
            // second entry.
            Acad.Preferences.Files.SupportPath = Path.Combine(SupportDir, "none") + ";" + SupportDir;
        }

        public string PgpPath => Path.Combine(SupportDir, "acad.pgp");

        // null: no config.ini at all.
        public void SetLang(string lang)
        {
            if (lang == null)
                File.Delete(ConfigPath);
            else
                File.WriteAllText(ConfigPath, "server=local\r\nlang=" + lang + "\r\n");
        }

        public void Dispose()
        {
            Directory.Delete(SupportDir, true);
            // This menu file lies beside the resources, outside SupportDir, so deleting SupportDir
            // does not remove it.
            File.Delete(Settings.Instance.ResourcesDir + "BIMTech Tools_menu.cuix");
            // Deleting the folders made here also removes config.ini, so the saved text matters
            // only when the folder already existed.
            if (createdDir != null)
                Directory.Delete(createdDir, true);
            else if (savedConfig != null)
                File.WriteAllText(ConfigPath, savedConfig);
            else
                File.Delete(ConfigPath);
        }
    }
}
