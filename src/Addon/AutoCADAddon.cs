using System.Net;
using System.Windows.Forms;
using BIMTech_Common_CS;
using Newtonsoft.Json.Linq;

namespace BimtechTools.Addon
{
    public class AutoCADAddon : HTTPServer
    {
        // Where the add-on's server listens when Init is given no prefix.
        public const string DefaultPrefix = "http://127.0.0.1:48250/";

        private string activeDrawing = "";
        private Form cefWindow;

        public AutoCADAddon(string configPath)
        {
            Settings.Instance.ConfigPath = configPath;
        }

        public void Init(string prefix)
        {
            // An empty prefix selects DefaultPrefix; a null prefix is passed on to Start as it is.
            Start(prefix == "" ? DefaultPrefix : prefix);
        }

        // The host's active document is now the add-on's drawing.
        public void ProjectOpened()
        {
            activeDrawing = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
        }

        public void CloseCefWindow()
        {
            cefWindow?.Close();
            cefWindow = null;
        }

        protected override string Answer(HttpListenerRequest request)
        {
            // Gives "" until ProjectOpened has run; the name is written on the host's thread and
            // read on the listener's.
            return new JObject { ["drawing"] = activeDrawing }.ToString();
        }
    }
}
