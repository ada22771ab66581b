// Stand-in for the CAD host's menu customization API (Autodesk.AutoCAD.Customization).
// A menu file here is plain XML: the MenuGroup element and what it holds; a carriage return in a text is written as &#xD;.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Autodesk.AutoCAD.Customization
{
    public class CustomizationSection
    {
        /// <summary>
        /// XmlSerializer skips elements and attributes with no property here, so Save drops them;
        /// the host's class keeps every part of the menu.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(MenuGroup));
        private readonly string path;

        public CustomizationSection(string path)
        {
            this.path = path;
            using (var reader = XmlReader.Create(path))
                MenuGroup = (MenuGroup)serializer.Deserialize(reader);
        }

        public MenuGroup MenuGroup { get; }
        public bool IsModified => MenuGroup.IsModified;

        public void Save()
        {
            var settings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize };
            using (var writer = XmlWriter.Create(path, settings))
                serializer.Serialize(writer, MenuGroup);
        }
    }

    public class MenuGroup
    {
        public enum ItemsCollection { kToolbars, kCUIMenus, kMacroGroups, kRibbonRootElement, kRibbonTabs, kRibbonTabsSources, kRibbonPanels, kRibbonPanelsSources, kRibbonRows }

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string DisplayName { get; set; }
        [XmlElement("MacroGroup")] public List<MacroGroup> MacroGroups { get; set; } = new List<MacroGroup>();
        [XmlElement("Toolbar")] public List<Toolbar> Toolbars { get; set; } = new List<Toolbar>();
        public RibbonRoot RibbonRoot { get; set; }
        [XmlIgnore] public bool IsModified { get; private set; }

        public void SetIsModified() => IsModified = true;
        /// <summary>
        /// The items argument is ignored and any call only sets IsModified, whereas the host
        /// records which collection was changed.
        /// </summary>
        public void SetModifiedItems(ItemsCollection items) => IsModified = true;
    }

    public class MacroGroup
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlElement("MenuMacro")] public List<MenuMacro> MenuMacros { get; set; } = new List<MenuMacro>();
    }

    public class MenuMacro
    {
        [XmlAttribute] public string ElementID { get; set; }
        [XmlElement("Macro")] public List<Macro> Macros { get; set; } = new List<Macro>();
    }

    public class Macro
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Command { get; set; }
        [XmlAttribute] public string SmallImage { get; set; }
        [XmlAttribute] public string LargeImage { get; set; }
        public MacroToolTip ToolTip { get; set; } = new MacroToolTip();
    }

    public class MacroToolTip
    {
        [XmlAttribute] public string BasicContent { get; set; }
    }

    public class Toolbar
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlElement("ToolbarButton", typeof(ToolbarButton))] public List<ToolbarItemBase> ToolbarItems { get; set; } = new List<ToolbarItemBase>();
    }

    public abstract class ToolbarItemBase { }

    public class ToolbarButton : ToolbarItemBase
    {
        [XmlAttribute] public string Name { get; set; }
    }

    public class RibbonRoot
    {
        [XmlElement("RibbonTabSource")] public List<RibbonTabSource> RibbonTabSources { get; set; } = new List<RibbonTabSource>();
        [XmlElement("RibbonPanelSource")] public List<RibbonPanelSource> RibbonPanelSources { get; set; } = new List<RibbonPanelSource>();
    }

    public class RibbonItem
    {
        [XmlAttribute] public string Text { get; set; }
    }

    public class RibbonTabSource : RibbonItem
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlElement("Alias")] public List<string> Aliases { get; set; } = new List<string>();
    }

    public class RibbonPanelSource : RibbonItem
    {
        [XmlElement("RibbonRow", typeof(RibbonRow))] public List<RibbonItem> Items { get; set; } = new List<RibbonItem>();
    }

    public class RibbonRow : RibbonItem
    {
        [XmlElement("RibbonCommandButton", typeof(RibbonCommandButton))] public List<RibbonItem> Items { get; set; } = new List<RibbonItem>();
    }

    public class RibbonCommandButton : RibbonItem
    {
        [XmlAttribute] public string TooltipTitle { get; set; }
        public MenuMacroReference MenuMacroReference { get; set; } = new MenuMacroReference();
    }

    public class MenuMacroReference
    {
        [XmlAttribute] public string ElementID { get; set; }
    }
}
