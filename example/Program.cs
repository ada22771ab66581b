// Plays the CAD host's part: loads the plug-in, calls Initialize, opens drawings, calls Terminate.
// Usage: Example.exe <support folders, ';'-separated> [drawing ...]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Runtime;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

static class Program
{
    static void Main(string[] args)
    {
        var acad = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
        // Set before Initialize so that the plug-in sees the folders, e.g. "C:\a;C:\b" from
        // args[0]; with no arguments it stays empty.
        acad.Preferences.Files.SupportPath = args.Length > 0 ? args[0] : "";

        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "acad-bimtools.dll"));
        // First throws when no concrete IExtensionApplication is found; with several, the first in
        // GetTypes order is used.
        Type type = plugin.GetTypes().First(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
        var app = (IExtensionApplication)Activator.CreateInstance(type);
        app.Initialize();

        // Opened after Initialize, so the plug-in is loaded when each one becomes active; the last
        // one stays active.
        foreach (string drawing in args.Skip(1))
            Core.Application.DocumentManager.Open(drawing);

        // Shows what the plug-in loaded into the host's menu groups.
        foreach (AcadMenuGroup group in acad.MenuGroups)
            Console.WriteLine("Partial menu loaded: " + group.Name + " (" + group.MenuFileName + ")");

        Console.WriteLine("Press Enter to unload the plug-in.");
        Console.ReadLine();
        app.Terminate();
    }
}
