// Stands in for AutoCAD's managed API (Customization): a customization file kept as plain XML of this
// stand-in's own, read and written with XmlSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.AutoCAD.Customization
{
    public class CustomizationSection
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(CustomizationSection));
        private readonly string fileName;
        private string savedState;

        public CustomizationSection()
        {
        }

        public CustomizationSection(string file)
        {
            fileName = file;
            // AutoCAD reads a .cuix as a zip package. This stub reads the file as its own XML, so
            // a real .cuix file will not load here.
            using (StreamReader reader = File.OpenText(file))
            {
                CustomizationSection read = (CustomizationSection)serializer.Deserialize(reader);
                MenuGroup = read.MenuGroup;
                Workspaces = read.Workspaces;
                PartialCuiFileNames = read.PartialCuiFileNames;
            }
            savedState = State();
        }

        public MenuGroup MenuGroup { get; set; } = new MenuGroup();
        public WorkspaceCollection Workspaces { get; set; } = new WorkspaceCollection();

        /// <summary>The partial files as the file names them, relative to its folder.</summary>
        [XmlArray("PartialCuiFiles"), XmlArrayItem("File")]
        public List<string> PartialCuiFileNames { get; set; } = new List<string>();

        [XmlIgnore]
        public List<string> PartialCuiFiles => PartialCuiFileNames.ConvertAll(name => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), name));

        public string CUIFileBaseName => Path.GetFileNameWithoutExtension(fileName);

        /// <summary>True when the content differs from what was read or last saved.</summary>
        public bool IsModified => State() != savedState;

        public void Save()
        {
            using (StreamWriter writer = File.CreateText(fileName))
            {
                serializer.Serialize(writer, this);
            }
            savedState = State();
        }

        private string State()
        {
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, this);
            return writer.ToString();
        }
    }

    public class MenuGroup
    {
        public RibbonRoot RibbonRoot { get; set; }
        public List<MacroGroup> MacroGroups { get; set; } = new List<MacroGroup>();
    }

    public enum MacroType
    {
        Any
    }

    public class MacroGroup
    {
        public string Name { get; set; }
        public List<MenuMacro> MenuMacros { get; set; } = new List<MenuMacro>();

        public MenuMacro CreateMenuMacro(string name, string command, string tag, string helpString, MacroType type, string smallImage, string largeImage, string labelId)
        {
            MenuMacro macro = new MenuMacro { Name = name, Command = command, ElementID = tag, HelpString = helpString, Type = type, SmallImage = smallImage, LargeImage = largeImage, LabelId = labelId };
            MenuMacros.Add(macro);
            return macro;
        }
    }

    public class MenuMacro
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public string ElementID { get; set; }
        public string HelpString { get; set; }
        public MacroType Type { get; set; }
        public string SmallImage { get; set; }
        public string LargeImage { get; set; }
        public string LabelId { get; set; }
    }

    public class RibbonRoot
    {
        public RibbonPanelSourceCollection RibbonPanelSources { get; set; } = new RibbonPanelSourceCollection();
        public RibbonTabSourceCollection RibbonTabSources { get; set; } = new RibbonTabSourceCollection();

        /// <summary>The first tab with this ElementID, or null.</summary>
        public RibbonTabSource FindTab(string elementId)
        {
            return RibbonTabSources.Find(tab => tab.ElementID == elementId);
        }
    }

    public class RibbonPanelSourceCollection : List<RibbonPanelSource>
    {
    }

    public class RibbonTabSourceCollection : List<RibbonTabSource>
    {
    }

    public class RibbonPanelSource
    {
        public RibbonPanelSource()
        {
        }

        /// <summary>A new panel gets an ElementID of its own.</summary>
        public RibbonPanelSource(RibbonRoot parent)
        {
            ElementID = "ID_Panel_" + Guid.NewGuid().ToString("N");
        }

        public string ElementID { get; set; }
        public string Text { get; set; }
        public List<RibbonRow> Items { get; set; } = new List<RibbonRow>();
    }

    public class RibbonRow
    {
        public List<RibbonCommandButton> Items { get; set; } = new List<RibbonCommandButton>();
    }

    public enum RibbonButtonStyle
    {
        SmallWithText,
        LargeWithText
    }

    public class RibbonCommandButton
    {
        public RibbonCommandButton()
        {
        }

        public RibbonCommandButton(RibbonRow parent)
        {
        }

        public string Text { get; set; }
        public RibbonButtonStyle ButtonStyle { get; set; }
        public string MacroID { get; set; }
    }

    public class RibbonTabSource
    {
        public RibbonTabSource()
        {
        }

        public RibbonTabSource(RibbonRoot parent)
        {
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public string ElementID { get; set; }
        public List<RibbonPanelSourceReference> Items { get; set; } = new List<RibbonPanelSourceReference>();
    }

    public class RibbonPanelSourceReference
    {
        public RibbonPanelSourceReference()
        {
        }

        public RibbonPanelSourceReference(RibbonTabSource parent)
        {
        }

        public string PanelId { get; set; }
        public string ElementID { get; set; }
    }

    public class WorkspaceCollection : List<Workspace>
    {
    }

    public class Workspace
    {
        public string Name { get; set; }
        public bool DefaultWorkspace { get; set; }

        /// <summary>Null when the workspace has no ribbon.</summary>
        public WSRibbonRoot WorkspaceRibbonRoot { get; set; }
    }

    public class WSRibbonRoot
    {
        public WorkspaceRibbonTabCollection WorkspaceTabs { get; set; } = new WorkspaceRibbonTabCollection();
    }

    public class WorkspaceRibbonTabCollection : List<WSRibbonTabSourceReference>
    {
    }

    public class WSRibbonTabSourceReference
    {
        private WSRibbonRoot parent;

        /// <summary>The ElementID of the tab shown.</summary>
        public string TabId { get; set; }

        public static WSRibbonTabSourceReference Create(RibbonTabSource tab)
        {
            return new WSRibbonTabSourceReference { TabId = tab.ElementID };
        }

        public void SetParent(WSRibbonRoot root)
        {
            parent = root;
        }
    }
}
