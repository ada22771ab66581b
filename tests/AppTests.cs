using System;
using System.IO;
using System.Linq;
using System.Net;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Runtime;
using BimtechTools.Addon;
using BIMTech_Common_CS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace acad_bimtools.Tests
{
    public class AppTests
    {
        private const string CzechBlock = "; BIMTech localized aliases  -- DO NOT EDIT\r\n" +
            "KATASTR,            *BTCADASTRE\r\nDETAILY,            *BTDETAILS\r\nSENDVICE,            *BTSANDWICHES\r\n" +
            "RAZITKO,            *BTELECTRONICSIGNATURE\r\nPARCELA,            *BTPARCEL\r\nMISTNOST,            *BTROOMTAG\r\n" +
            "TABMISTNOST,            *BTTABROOM\r\n; END OF BIMTech localized aliases -- DO NOT EDIT\r\n";
        private const string EnglishBlock = "; BIMTech localized aliases  -- DO NOT EDIT\r\n" +
            "CADASTRE,            *BTCADASTRE\r\nDETAILS,            *BTDETAILS\r\nSANDWICHES,            *BTSANDWICHES\r\n" +
            "; END OF BIMTech localized aliases -- DO NOT EDIT\r\n";

        private static IExtensionApplication Load()
        {
            IExtensionApplication app = new App();
            app.Initialize();
            return app;
        }

        private static CustomizationSection LoadedMenu(string groupName)
        {
            var group = PluginHost.Acad.MenuGroups.Single(g => g.Name.StartsWith("BIMTECH") || g.Name == "BT_TOOLS");
            Assert.Equal(groupName, group.Name);
            return new CustomizationSection(group.MenuFileName);
        }

        private static string[] ToolbarNames(MenuGroup menu) =>
            menu.Toolbars[0].ToolbarItems.Cast<ToolbarButton>().Select(b => b.Name).ToArray();

        private static string[] RibbonTexts(MenuGroup menu) =>
            menu.RibbonRoot.RibbonPanelSources.SelectMany(p => p.Items.Cast<RibbonRow>()).SelectMany(r => r.Items).Select(i => i.Text).ToArray();

        [Fact]
        public void CzechLoadWithoutConfigWritesAliasesMenuAndHash()
        {
            using (var host = new PluginHost(null))
            {
                string updateDir = Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), "update");
                Directory.CreateDirectory(Path.Combine(updateDir, "x"));
                string oldMenu = Path.Combine(host.SupportDir, "old.cuix");
                File.WriteAllText(oldMenu, "<MenuGroup Name=\"BT_TOOLS\" />");
                Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(oldMenu);

                Load().Terminate();

                Assert.Equal(PluginHost.UserPgp + CzechBlock, File.ReadAllText(host.PgpPath));
                MenuGroup menu = LoadedMenu("BIMTECH_TOOLS_MENU_V2_CS").MenuGroup;
                Assert.Contains("Katastrální\nmapy", ToolbarNames(menu));
                Assert.Contains("Info o parcele", ToolbarNames(menu));
                Assert.Contains(menu.MacroGroups[0].MenuMacros, m => m.Macros[0].Name == "Parcel Info");
                Assert.Contains("Parcel\rinfo", RibbonTexts(menu));
                Assert.Equal(new[] { "Online nástroje", "Místnosti" }, menu.RibbonRoot.RibbonPanelSources.Select(p => p.Text));
                Assert.False(Directory.Exists(updateDir));
                Assert.Matches("^[0-9a-f]{32}$", App.userHash);
            }
        }

        [Fact]
        public void EnglishLoadWritesEnglishAliasesAndMenuWithoutParcel()
        {
            using (var host = new PluginHost("en"))
            {
                Load().Terminate();

                Assert.EndsWith("C,  *CIRCLE\r\n" + EnglishBlock, File.ReadAllText(host.PgpPath));
                MenuGroup menu = LoadedMenu("BIMTECH_TOOLS_MENU_V2_EN").MenuGroup;
                Assert.Contains("Cadastral\nMaps", ToolbarNames(menu));
                Assert.DoesNotContain("Info o parcele", ToolbarNames(menu));
                Assert.DoesNotContain(menu.MacroGroups[0].MenuMacros, m => m.Macros[0].Name == "Parcel Info");
                Assert.DoesNotContain("Parcel\rinfo", RibbonTexts(menu));
                var macro = menu.MacroGroups[0].MenuMacros.Single(m => m.Macros[0].Name == "Room Tag");
                Assert.Equal("Inserts a room tag", macro.Macros[0].ToolTip.BasicContent);
                Assert.Contains(menu.RibbonRoot.RibbonPanelSources[1].Items.Cast<RibbonRow>().SelectMany(r => r.Items),
                    i => i.Text == "Room\nTag" && ((RibbonCommandButton)i).MenuMacroReference.ElementID == macro.ElementID);
            }
        }

        [Fact]
        public void RepeatedLoadsLeaveAcadPgpAsTheFirstLoadLeftIt()
        {
            using (var host = new PluginHost("cs"))
            {
                Load().Terminate();
                string first = File.ReadAllText(host.PgpPath);
                Load().Terminate();
                Load().Terminate();

                Assert.Equal(first, File.ReadAllText(host.PgpPath));
                Assert.StartsWith(PluginHost.UserPgp, first);
            }
        }

        [Fact]
        public void AliasBlockKeepsALastLineWithoutLineEnd()
        {
            using (var host = new PluginHost("cs"))
            {
                File.WriteAllText(host.PgpPath, PluginHost.UserPgp + "P,  *PAN");
                Load().Terminate();

                Assert.Equal(PluginHost.UserPgp + "P,  *PAN\n" + CzechBlock, File.ReadAllText(host.PgpPath));
            }
        }

        [Fact]
        public void ServerAnswersTheOpenedDrawing()
        {
            using (new PluginHost("cs"))
            {
                IExtensionApplication app = Load();
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open("first.dwg");
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open("plan.dwg");

                    string json = new WebClient().DownloadString(AutoCADAddon.DefaultPrefix);
                    Assert.Equal("plan.dwg", (string)JObject.Parse(json)["drawing"]);
                }
                finally
                {
                    app.Terminate();
                }
            }
        }

        [Fact]
        public void ServerStopsAnsweringAfterTerminate()
        {
            using (new PluginHost("cs"))
            {
                Load().Terminate();

                Assert.Throws<WebException>(() => new WebClient().DownloadString(AutoCADAddon.DefaultPrefix));
            }
        }

        [Fact]
        public void ReloadLocalizationFollowsTheLanguageInConfig()
        {
            using (var host = new PluginHost("cs"))
            {
                var app = new App();
                ((IExtensionApplication)app).Initialize();
                host.SetLang("en");
                app.ReloadLocalization();
                ((IExtensionApplication)app).Terminate();

                Assert.Equal(PluginHost.UserPgp + EnglishBlock, File.ReadAllText(host.PgpPath));
            }
        }

        [Fact]
        public void LocalizationFallsBackToEnglishAndUsesTheGivenLineBreak()
        {
            using (var host = new PluginHost("de"))
            {
                Assert.Equal("en", LocalizationManager.GetLang().iShortCode);
                Assert.Equal("Room|Tag", LocalizationManager.GetString("BtnRoomTag", '|'));
                host.SetLang(null);
                Assert.Equal("", new Config().GetProperty("lang"));
                Assert.Equal("Popis|místnosti", LocalizationManager.GetString("BtnRoomTag", '|'));
            }
        }
    }
}
