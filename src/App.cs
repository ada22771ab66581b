using System;
using System.Resources;
using System.Management;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using BIMTech_Common_CS;
using Autodesk.AutoCAD.Customization;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

namespace acad_bimtools
{
    public class App : IExtensionApplication
    {
        public static App mainApp;
        public static String lang;
        public static String autoCADVersion;
        public static String autoCADBuild;
        public static string autoCADRelease;
        public static String userHash;
        public static string pluginName = "BIMTech Tools";
        public static string roomLevel = "1";
        public static string UpdateZipFile { get; set; }
        public static Control syncCtrl;
        internal static BimtechTools.Addon.AutoCADAddon addon;

        private String _supportPath = "";

        private void SetLanguageBrand()
        {
            Config conf = new Config();
            lang = conf.GetProperty("lang");

            //default czech
            if (lang == "") lang = "cs";
        }

        private String RemoveStringDiacritics(String str)
        {
            string res = "";
            foreach (char c in str)
            {
                if (c == ' ' || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'z'))
                    res += c;
                else
                {
                    res += "Ux" + (int)c;
                }
            }
            return res;
        }

        private String GetAsciiUserName()
        {
            return RemoveStringDiacritics(Environment.UserName);
        }
        void IExtensionApplication.Initialize()
        {
            App.mainApp = this;

            App.autoCADVersion = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major.ToString() + "." + Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor.ToString();
            App.autoCADBuild = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Build.ToString();
            App.autoCADRelease = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.ToString();
            AcadApplication acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;

            _supportPath = acadApp.Preferences.Files.SupportPath;

            String appName = "AutoCAD";
            String configPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/BIMTech/" + appName + "/" + GetAsciiUserName() + "/config.ini";

            addon = new BimtechTools.Addon.AutoCADAddon(configPath);

            this.SetLanguageBrand();
            addon.Init("");

            App.syncCtrl = new Control();
            App.syncCtrl.CreateControl();

            LoadLocalizedCommands(_supportPath);

            userHash = GetUserHash();
            DeleteUpdateFiles();
            LoadAcadIcons();

            Autodesk.AutoCAD.ApplicationServices.Core.Application
                    .DocumentManager.DocumentActivated += (s, e) =>
                    {
                        App.addon.ProjectOpened();
                    };
        }

        private void DeleteUpdateFiles()
        {
            String myDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            String curDir = myDir + Path.AltDirectorySeparatorChar + "update";
            if (Directory.Exists(curDir))
                Directory.Delete(curDir, true);
        }

        private void LoadLocalizedCommands(String supportPath)
        {
            WriteAliasesInPGPFile(supportPath);
        }

        internal void ReloadLocalization()
        {
            WriteAliasesInPGPFile(_supportPath);
        }

        private void WriteAliasesInPGPFile(String supportPath)
        {
            String[] paths = supportPath.Split(';');
            foreach (String pth in paths)
            {
                String fileName = GetPGPAliasesFileName();
                string cmdPath = pth + Path.DirectorySeparatorChar + fileName;

                if (System.IO.File.Exists(cmdPath))
                {
                    ChangeAliasesInPGPFile(cmdPath);
                    break;
                }
            }
        }

        private Encoding GetEncoding(String pth)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            Encoding code = Encoding.GetEncoding(1252, EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback);

            using (var sr = new StreamReader(pth, code))
            {
                String first_line = sr.ReadLine();
                if (!first_line.Contains("cpg1252"))
                {
                    if (first_line.Contains("\\pca"))
                    {
                        code = Encoding.GetEncoding(850, EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback);
                    }
                    else if (first_line.Contains("\\pc"))
                    {
                        code = Encoding.GetEncoding(437, EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback);
                    }
                    else
                    {
                        code = Encoding.GetEncoding("ISO-8859-1", EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback);
                    }

                }
            }

            return code;
        }

        private void ChangeAliasesInPGPFile(String pth)
        {
            try
            {
                if (System.IO.File.Exists(pth))
                {
                    byte[] bytes = File.ReadAllBytes(pth);
                    byte[] bytesNoBrand = RemoveOldPartAliasesByte(bytes);

                    // ok produce new text
                    String txt = kStartTag + "\r\n";

                    txt = AddNewAliases(txt);

                    txt += kEndTag + "\r\n";
                    ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                    byte[] bBrand = asciiEncoding.GetBytes(txt);

                    int lastByte = bytesNoBrand.Length;
                    // the block's leading line end replaces the file's last one, or ends a last line that has none
                    if (bytesNoBrand[lastByte - 1] != '\n')
                        lastByte++;
                    Array.Resize(ref bytesNoBrand, lastByte + bBrand.Length - 1);
                    Array.Copy(bBrand, 0, bytesNoBrand, lastByte - 1, bBrand.Length);

                    File.WriteAllBytes(pth, bytesNoBrand);
                }

            }
            catch (System.Exception)
            {
            }
        }

        public static IEnumerable<int> PatternAt(byte[] source, byte[] pattern)
        {
            for (int i = 0; i < source.Length; i++)
            {
                if (source.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                {
                    yield return i;
                }
            }
        }
        private byte[] RemoveOldPartAliasesByte(byte[] fileBytes)
        {
            byte[] newFileBytes = new byte[fileBytes.Length];

            // convert tags to byte arrays
            byte[] startTagBytes = Encoding.ASCII.GetBytes(kStartTag);
            byte[] endTagBytes = Encoding.ASCII.GetBytes(kEndTag);

            // find tags in original file
            IEnumerable<int> startTagPositions = PatternAt(fileBytes, startTagBytes);
            IEnumerable<int> endTagPositions = PatternAt(fileBytes, endTagBytes);

            // ok do we have the tags?
            if (startTagPositions.Count() > 0 && endTagPositions.Count() > 0)
            {
                // get positions of tags
                int startIndex = startTagPositions.ElementAt(0);
                // the block also takes the line end before it: CR LF, or LF alone
                if (fileBytes[startIndex - 1] != '\r')
                    startIndex++;
                int endIndex = endTagPositions.ElementAt(0);

                // copy data to the newfile from old file with tag removal
                Array.Copy(fileBytes, 0, newFileBytes, 0, startIndex - 1);

                Array.Copy(fileBytes, endIndex + endTagBytes.Length, newFileBytes, startIndex - 1, fileBytes.Length - endIndex - endTagBytes.Length);
                Array.Resize(ref newFileBytes, (startIndex - 1) + fileBytes.Length - endIndex - endTagBytes.Length);

                return newFileBytes;
            }

            // no tags so return original file
            return fileBytes;
        }

        private String AddNewAliases(String txt)
        {           
            if (LocalizationManager.GetLang().iShortCode == "cs")
            {
                txt += AddAlias(true, "KATASTR", "BTCADASTRE");
                txt += AddAlias(true, "DETAILY", "BTDETAILS");
                txt += AddAlias(true, "SENDVICE", "BTSANDWICHES");
                txt += AddAlias(true, "RAZITKO", "BTELECTRONICSIGNATURE");
                txt += AddAlias(true, "PARCELA", "BTPARCEL");
                txt += AddAlias(true, "MISTNOST", "BTROOMTAG");
                txt += AddAlias(true, "TABMISTNOST", "BTTABROOM");
            }
            else
            {
                txt += AddAlias(true, "CADASTRE", "BTCADASTRE");
                txt += AddAlias(true, "DETAILS", "BTDETAILS");
                txt += AddAlias(true, "SANDWICHES", "BTSANDWICHES");
            }

            return txt;
        }

        private String RemoveOldPartAliases(String txt)
        {
            if (txt.Contains(kStartTag))
            {
                int si = txt.LastIndexOf(kStartTag);
                int ei = txt.LastIndexOf(kEndTag);

                txt = txt.Remove(si, ei - si + kEndTag.Length + 2); // two new lines characters
            }

            return txt;
        }

        private String AddAlias(bool hascommand, String commandAlias, String commandOriginal)
        {
            if (hascommand)
                return commandAlias + ",            *" + commandOriginal + "\r\n";
            else
                return "";
        }
        private String GetPGPAliasesFileName()
        {
            return "acad.pgp";
        }

        private String kStartTag = "\n; BIMTech localized aliases  -- DO NOT EDIT";
        private String kEndTag = "; END OF BIMTech localized aliases -- DO NOT EDIT";

        private void LoadLocalizedCommandsFromDLL()
        {
            String locCmd = Path.GetFullPath(@"c:\ProgramData\Autodesk\ApplicationPlugins\bimtech-acad-tools.bundle\Contents\Appx64\locccc-bimtools-2020x64");

            String dllPath = locCmd + LocalizationManager.GetLang().iShortCode + ".dll";

            if (File.Exists(dllPath))
            {
                Assembly assembly = Assembly.LoadFrom(dllPath);
                try
                {
                    Type type = assembly.GetType("acad_bimtools.MainCommands");
                    MethodInfo methodInfo = type.GetMethod("MyMethod",
                                                       new Type[] { typeof(Byte[]), typeof(int) });

                    object classInstance = Activator.CreateInstance(type, null);
                    MainCommands mainCommands = (MainCommands)classInstance;
                }
                catch(System.Exception ex)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
                }
            }
        }

        void IExtensionApplication.Terminate()
        {
            addon.CloseCefWindow();
            addon.Dispose();
        }


        private String GetUserHash()
        {
            using (ManagementClass mc = new ManagementClass("win32_processor"))
            {
                ManagementObjectCollection moc = mc.GetInstances();
                String Id = String.Empty;
                String result = String.Empty;
                try
                {
                    foreach (ManagementObject mo in moc)
                    {
                        Id = mo.Properties["processorID"].Value.ToString();
                    }
                }
                catch { }

                // Also get the Motherboard serial number, No Admin required
                ManagementObjectSearcher MyMotherboard = new
                 ManagementObjectSearcher("Select * From Win32_BaseBoard");

                try
                {
                    foreach (ManagementObject MB in MyMotherboard.Get())
                    {
                        result = MB["SerialNumber"].ToString();
                    }
                }
                catch { }


                // return id + mb
                String hashString = result + Id;

                if (!String.IsNullOrEmpty(hashString))
                {
                    using (MD5 md5 = MD5.Create())
                    {
                        byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(hashString));

                        // Create a new Stringbuilder to collect the bytes
                        // and create a string.
                        StringBuilder sBuilder = new StringBuilder();

                        // Loop through each byte of the hashed data 
                        // and format each one as a hexadecimal string.
                        for (int i = 0; i < hash.Length; i++)
                        {
                            sBuilder.Append(hash[i].ToString("x2"));
                        }

                        // Return the hexadecimal string.
                        return sBuilder.ToString();
                    }
                }

                return String.Empty;
            }
        }

        private void LoadAcadIcons()
        {
            String btnCadastreCatalog = LocalizationManager.GetString("BtnCatastreCatalogue", '\n');
            String btnCadastreTooltip = LocalizationManager.GetString("BtnCatastreTooltip", '\n');

            String btnSandwichCatalog = LocalizationManager.GetString("BtnSandwichCatalogue", '\n');
            String btnSandwichTooltip = LocalizationManager.GetString("BtnSandwichTooltip", '\n');

            String btnDetailCatalog = LocalizationManager.GetString("BtnDetailCatalogue", '\n');
            String btnDetailTooltip = LocalizationManager.GetString("BtnDetailTooltip", '\n');

            String btnRoomTag = LocalizationManager.GetString("BtnRoomTag", '\n');
            String btnRoomTagTooltip = LocalizationManager.GetString("BtnRoomTagTooltip", '\n');

            String btnRoomTable = LocalizationManager.GetString("BtnRoomTable", '\n');
            String btnRoomTableTooltip = LocalizationManager.GetString("BtnRoomTableTooltip", '\n');

            String btnSettings = LocalizationManager.GetString("BtnSettings", '\n');
            String btnSettingsTooltip = LocalizationManager.GetString("BtnSettingsTooltip", '\n');

            String btnSigning = LocalizationManager.GetString("STR_MENU_SIGNING", '\n');
            String btnSigningTooltip = LocalizationManager.GetString("STR_MENU_SIGNING_TOOLTIP", '\n');

            String btnSettingsLocal = LocalizationManager.GetString("BtnSettingsLocal", '\n');
            String btnSettingsLocalTooltip = LocalizationManager.GetString("BtnSettingsLocalTooltip", '\n');

            String onlineTools = LocalizationManager.GetString("PanelOnlineTools", '\n');
            String projectTools = LocalizationManager.GetString("PanelProjectTools", '\n');

            // Check if ribbons are loaded and unload them
            String brand = "BIMTech Tools_menu.cuix";
            String menuFn = Settings.Instance.ResourcesDir + brand;

            // unload partial menus with same name
            try
            {
                AcadApplication acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApplication;
                Boolean ribbonExists = false;
                Boolean ribbonNeedsReload = false;
                AcadMenuGroups groups = acadApp.MenuGroups;

                // try to unload probably existing ribbons
                Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(menuFn);

                foreach (AcadMenuGroup gp in groups)
                {
                    if (gp.Type == Autodesk.AutoCAD.Interop.Common.AcMenuGroupType.acPartialMenuGroup)
                    {
                        String shortName = GetMenuGroupName().ToUpper();

                        if (shortName.Length > 5)
                        {
                            shortName = shortName.Substring(0, 5);
                        }
                        if (gp.Name.StartsWith(shortName) || gp.Name == "BT_TOOLS")
                        {
                            // first check if name is OK but read in not!
                            // if OK and ribbon not readed all is errored so...
                            if (gp.Name != GetMenuGroupName() || !File.Exists(menuFn))
                            {
                                // name is in list, but it is not a good file, so set that all is errored and unload all
                                ribbonNeedsReload = true;
                                Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(gp.MenuFileName);
                            }

                            if (gp.Name != GetMenuGroupName() || ribbonNeedsReload)
                            {
                                try
                                {
                                    gp.Unload(); Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(gp.MenuFileName);
                                }
                                catch { }
                            }
                        }


                        if (!ribbonNeedsReload)
                        {
                            if (gp.Name == GetMenuGroupName().ToUpper())
                            {
                                ribbonExists = true;
                            }
                        }
                    }
                }

                if (ribbonExists == false)
                {
                    // copy original menu file to actual menu file
                    try
                    {
                        File.Copy(Settings.Instance.ResourcesDir + "btmenu", menuFn, true);
                    }
                    catch (System.Exception ex)
                    {
                        Console.WriteLine(ex);
                        return; // no fresh menu file to customise and load
                    }

                    // open copied menu file and create new customization object
                    CustomizationSection cs = new CustomizationSection(menuFn);

                    // customize menugroup to be loaded

                    // set modified for treeview
                    cs.MenuGroup.Name = GetMenuGroupName(); // must have same name as ribbon!!
                    cs.MenuGroup.DisplayName = GetMenuGroupName(); // must have same name as ribbon!!

                    cs.MenuGroup.SetIsModified();

                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kToolbars);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kCUIMenus);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kMacroGroups);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kRibbonRootElement);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kRibbonTabs);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kRibbonTabsSources);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kRibbonPanels);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kRibbonPanelsSources);
                    cs.MenuGroup.SetModifiedItems(MenuGroup.ItemsCollection.kRibbonRows);

                    // curent depth in ribbon
                    int depth = 0;

                    Boolean hasParcelItem = lang == "cs";

                    // customize toolbar with alias coomand
                    cs.MenuGroup.MacroGroups[0].Name = GetMenuGroupName() + "_group";

                    String CadastralID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);
                    String SandwichID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);
                    String ParcelID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);
                    String DetailID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);
                    String SettingsID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);

                    String RoomTagID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);
                    String RoomTableID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);
                    String SettingsLocalID = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);
                    String ElectSignatureId = "MMU_" + GetRandomUID(3) + "_" + GetRandomUID(5);

                    //change toolbar
                    List<ToolbarButton> t2remove = new List<ToolbarButton>();

                    foreach (ToolbarItemBase ti in cs.MenuGroup.Toolbars[0].ToolbarItems)
                    {
                        ToolbarButton tb = ti as ToolbarButton;

                        if (tb.Name == "Cadastral Maps")
                        {
                            tb.Name = btnCadastreCatalog;
                        }
                        else
                        if (tb.Name == "Building Constructions")
                        {
                            tb.Name = btnSandwichCatalog;
                        }
                        else
                        if (tb.Name == "Info o parcele")
                        {
                            if (!hasParcelItem)
                                t2remove.Add(tb);
                        }
                        else
                        if (tb.Name == "Construction Details")
                        {
                            tb.Name = btnDetailCatalog;
                        }
                        else
                        if (tb.Name == "Room Tag")
                        {
                            tb.Name = btnRoomTag;
                        }
                        else
                        if (tb.Name == "Room Table")
                        {
                            tb.Name = btnRoomTable;
                        }
                        else
                        if (tb.Name == "Local Settings")
                        {
                            tb.Name = btnSettingsLocal;
                        }
                        else
                        if (tb.Name == "Server Settings")
                        {
                            tb.Name = btnSettings;
                        }
                        else
                        if (tb.Name == "Electronic signature")
                        {
                            tb.Name = btnSigning;
                        }
                    }

                    foreach (ToolbarButton tb in t2remove)
                    {
                        cs.MenuGroup.Toolbars[0].ToolbarItems.Remove(tb);
                    }


                    // change menus
                    List<MenuMacro> mm2remove = new List<MenuMacro>();

                    foreach (MenuMacro mm in cs.MenuGroup.MacroGroups[0].MenuMacros)
                    {
                        if (mm.Macros[0].Name == "Cadastral Maps")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTCADASTRE";

                            mm.ElementID = CadastralID;

                            mm.Macros[0].ToolTip.BasicContent = btnCadastreTooltip;
                        }
                        else
                        if (mm.Macros[0].Name == "Building Constructions")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTSANDWICHES";

                            mm.ElementID = SandwichID;

                            mm.Macros[0].ToolTip.BasicContent = btnSandwichTooltip;
                        }
                        else
                        if (mm.Macros[0].Name == "Parcel Info")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTPARCEL";

                            mm.ElementID = ParcelID;

                            if (!hasParcelItem)
                            {
                                mm2remove.Add(mm);
                            }
                        }
                        else
                        if (mm.Macros[0].Name == "Construction Details")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTDETAILS";

                            mm.ElementID = DetailID;

                            mm.Macros[0].ToolTip.BasicContent = btnDetailTooltip;
                        }
                        else
                        if (mm.Macros[0].Name == "SettingsServer")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTSETTINGS";

                            mm.ElementID = SettingsID;

                            mm.Macros[0].ToolTip.BasicContent = btnSettingsTooltip;
                        }
                        else
                        if (mm.Macros[0].Name == "Room Tag")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTROOMTAG";

                            mm.ElementID = RoomTagID;

                            mm.Macros[0].ToolTip.BasicContent = btnRoomTagTooltip;
                        }
                        else
                        if (mm.Macros[0].Name == "Room Table")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTTABROOM";

                            mm.ElementID = RoomTableID;

                            mm.Macros[0].ToolTip.BasicContent = btnRoomTableTooltip;
                        }
                        else
                        if (mm.Macros[0].Name == "SettingsLocal")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTSETTINGS_LOCAL";

                            mm.ElementID = SettingsLocalID;

                            mm.Macros[0].ToolTip.BasicContent = btnSettingsLocalTooltip;
                        }
                        else
                        if (mm.Macros[0].Name == "Electronic Signature")
                        {
                            mm.Macros[0].Command = "^C^C_" + "BTELECTRONICSIGNATURE";

                            mm.ElementID = ElectSignatureId;

                            mm.Macros[0].ToolTip.BasicContent = btnSigningTooltip;
                        }

                        mm.Macros[0].SmallImage = getBrandedImageString(mm.Macros[0].SmallImage);
                        mm.Macros[0].LargeImage = getBrandedImageString(mm.Macros[0].LargeImage);
                    }

                    foreach (MenuMacro mm in mm2remove)
                    {
                        cs.MenuGroup.MacroGroups[0].MenuMacros.Remove(mm);
                    }


                    //change ribbon
                    cs.MenuGroup.RibbonRoot.RibbonTabSources[0].Name = GetMenuGroupName(); // must have same name as menugroup!!
                    cs.MenuGroup.RibbonRoot.RibbonTabSources[0].Text = "BIMTech Tools";
                    cs.MenuGroup.RibbonRoot.RibbonTabSources[0].Aliases[0] = GetMenuGroupName(); // must have same name as menugroup!!

                    List<RibbonItem> ribbonPanel2remove = new List<RibbonItem>();

                    foreach (RibbonPanelSource rps in cs.MenuGroup.RibbonRoot.RibbonPanelSources)
                    {
                        depth++;
                        foreach (RibbonItem ri in rps.Items)
                        {
                            if (ri is RibbonRow)
                            {
                                RibbonRow rr = ri as RibbonRow;

                                List<RibbonItem> ribbonItem2remove = new List<RibbonItem>();

                                foreach (RibbonItem r in rr.Items)
                                {
                                    RibbonCommandButton rcb = r as RibbonCommandButton;

                                    // we need to set new MenuMacro ID adn Element ID based on what we set in changing MenuMacros here above
                                    if (r.Text == "Cadastral\rMaps")
                                    {
                                        rcb.MenuMacroReference.ElementID = CadastralID;
                                        rcb.TooltipTitle = btnCadastreCatalog;
                                        r.Text = r.Text.Replace("Cadastral\rMaps", btnCadastreCatalog);
                                    }
                                    else
                                    if (r.Text == "Parcel\rinfo")
                                    {
                                        if (!hasParcelItem)
                                        {

                                            ribbonItem2remove.Add(r);
                                        }
                                        else
                                        {
                                            rcb.MenuMacroReference.ElementID = ParcelID;
                                        }
                                    }
                                    else
                                    if (r.Text == "Building\rConstructions")
                                    {
                                        rcb.MenuMacroReference.ElementID = SandwichID;
                                        rcb.TooltipTitle = btnSandwichCatalog;
                                        r.Text = r.Text.Replace("Building\rConstructions", btnSandwichCatalog);
                                    }

                                    if (r.Text == "Construction\rDetails")
                                    {
                                        rcb.MenuMacroReference.ElementID = DetailID;
                                        rcb.TooltipTitle = btnDetailCatalog;
                                        r.Text = r.Text.Replace("Construction\rDetails", btnDetailCatalog);
                                    }
                                    else
                                    if (r.Text == "SettingsServer")
                                    {
                                        rcb.MenuMacroReference.ElementID = SettingsID;
                                        rcb.TooltipTitle = btnSettings;
                                        r.Text = r.Text.Replace("SettingsServer", btnSettings);
                                    }
                                    else
                                    if (r.Text == "Room\rTag")
                                    {
                                        rcb.MenuMacroReference.ElementID = RoomTagID;
                                        rcb.TooltipTitle = btnRoomTag;
                                        r.Text = r.Text.Replace("Room\rTag", btnRoomTag);
                                    }
                                    else
                                    if (r.Text == "Room\rTable")
                                    {
                                        rcb.MenuMacroReference.ElementID = RoomTableID;
                                        rcb.TooltipTitle = btnRoomTable;
                                        r.Text = r.Text.Replace("Room\rTable", btnRoomTable);
                                    }
                                    else
                                    if (r.Text == "SettingsLocal")
                                    {
                                        rcb.MenuMacroReference.ElementID = SettingsLocalID;
                                        rcb.TooltipTitle = btnSettingsLocal;
                                        r.Text = r.Text.Replace("SettingsLocal", btnSettingsLocal);
                                    }
                                    else if (r.Text == "Electronic\rSignature")
                                    {
                                        rcb.MenuMacroReference.ElementID = ElectSignatureId;
                                        rcb.TooltipTitle = btnSigning;
                                        r.Text = r.Text.Replace("Electronic\rSignature", btnSigning);
                                    }


                                    depth++;
                                }

                                // remove unused buttons
                                foreach (RibbonItem ri2 in ribbonItem2remove)
                                {
                                    rr.Items.Remove(ri2);
                                }
                            }
                        }
                        if (rps.Text == "Online Tools")
                        {
                            rps.Text = rps.Text.Replace("Online Tools", onlineTools);
                        }
                        else if (rps.Text == "Room")
                        {
                            rps.Text = rps.Text.Replace("Room", projectTools);
                        }

                    }

                    foreach (RibbonPanelSource rps in ribbonPanel2remove)
                    {
                        cs.MenuGroup.RibbonRoot.RibbonPanelSources.Remove(rps);
                    }


                    if (cs.IsModified)
                        cs.Save();

                    Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(menuFn);
                    return; // loaded: the load below is for the other paths
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
            }


            // load ribbon
            Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(menuFn);
        }

        private String getShortBrandSuffix(String brand)
        {
            while (brand.Contains(" "))
            {
                brand = brand.Replace(' ', '_');
            }

            return brand.ToLower();
        }

        private String getBrandedImageString(String strImage)
        {
            return strImage;
        }

        static Random random = new Random();
        private String GetRandomUID(int digits)
        {
            byte[] buffer = new byte[digits / 2];
            random.NextBytes(buffer);
            string result = String.Concat(buffer.Select(x => x.ToString("X2")).ToArray());
            if (digits % 2 == 0)
                return result;
            return result + random.Next(16).ToString("X");
        }

        private String GetMenuGroupName()
        {
            String groupName = "BIMTech Tools_menu";

            while (groupName.Contains(" "))
            {
                groupName = groupName.Replace(" ", "_");
            }
            groupName += string.Format("_V2_{0}", lang); 

            return groupName.ToUpper();
        }
    }


}
