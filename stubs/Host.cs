// Stand-in for the CAD host's .NET API (Autodesk.AutoCAD.Runtime, .ApplicationServices, .Interop, .Windows).
// The host is not rebuilt: this holds only what the plug-in, its add-on and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class PaletteSet { }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>
        /// A fixed number; the host reports its installed release.
        /// </summary>
        public static Version Version { get; } = new Version(24, 1, 51, 0);
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static object AcadApplication { get; } = new AcadApplication();

        private static AcadMenuGroups Groups => ((AcadApplication)AcadApplication).MenuGroups;

        // Reads the group name from the menu file; false when that group is already loaded.
        public static bool LoadPartialMenu(string file)
        {
            if (!File.Exists(file))
                return false;
            string name = new CustomizationSection(file).MenuGroup.Name;
            if (Groups.Any(g => g.Name == name))
                return false;
            Groups.Items.Add(new AcadMenuGroup(Groups) { Name = name, MenuFileName = Path.GetFullPath(file) });
            return true;
        }

        public static void UnloadPartialMenu(string file)
        {
            string full = Path.GetFullPath(file);
            foreach (AcadMenuGroup g in Groups.Where(g => g.MenuFileName == full))
                g.Unload();
        }
    }

    public class Editor
    {
        /// <summary>
        /// Writes to the console; the host writes to its command line.
        /// </summary>
        public void WriteMessage(string message) => Console.Write(message);
    }

    public class Document
    {
        public string Name { get; set; }
        public Editor Editor { get; } = new Editor();
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public Document Document { get; set; }
    }

    public class DocumentCollection
    {
        public event EventHandler<DocumentCollectionEventArgs> DocumentActivated;
        public Document MdiActiveDocument { get; private set; }

        // The host's own call to open a drawing: it becomes the active document.
        public Document Open(string fileName)
        {
            // No file is read or checked, so any name opens; the host opens the drawing file and
            // fails on a missing one.
            MdiActiveDocument = new Document { Name = fileName };
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs { Document = MdiActiveDocument });
            return MdiActiveDocument;
        }
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcMenuGroupType { acBaseMenuGroup, acPartialMenuGroup }
}

namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        public AcadPreferences Preferences { get; } = new AcadPreferences();
        public AcadMenuGroups MenuGroups { get; } = new AcadMenuGroups();
    }

    public class AcadPreferences
    {
        public AcadPreferencesFiles Files { get; } = new AcadPreferencesFiles();
    }

    public class AcadPreferencesFiles
    {
        public string SupportPath { get; set; } = "";
    }

    public class AcadMenuGroup
    {
        private readonly AcadMenuGroups owner;
        public AcadMenuGroup(AcadMenuGroups owner) { this.owner = owner; }
        public string Name { get; set; }
        public AcMenuGroupType Type { get; set; } = AcMenuGroupType.acPartialMenuGroup;
        public string MenuFileName { get; set; }
        public void Unload() => owner.Items.Remove(this);
    }

    public class AcadMenuGroups : IEnumerable<AcadMenuGroup>
    {
        internal readonly List<AcadMenuGroup> Items = new List<AcadMenuGroup>();

        // Enumerates a copy, so that a group may be unloaded while the groups are enumerated.
        public IEnumerator<AcadMenuGroup> GetEnumerator() => Items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
