using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;


namespace PublisherRibbon
{
    public class AdskApplication : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        // Ribbon-specific stuff
        private const string TAB_ID = "PUBLISHER_TAB_ID";

        private enum localStringPos
        {
        /// <summary>
        /// Each value is the column index into localizedStrings, so the member order must match the
        /// column order of every row.
        /// </summary>
        CommandString = 0,
        HelpString,
        PanelString,
        TabString
        }

        /// <summary>
        /// One row per language, columns ordered as localStringPos. getLocalizedString maps a
        /// two-letter UI language to a row; adding a language means adding a row and a matching
        /// case with its row index.
        /// </summary>
        private string [,] localizedStrings = {
        {"Publisher", "Launch Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Spustí aplikaci Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Start Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Dravaro Repro Desk Publisher starten", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Käynnistä Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Lancer Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Dravaro Repro Desk Publisher aufrufen", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Lancia Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Oce Repro Desk Publisher の起動", "Publisher", "Oce Publisher"},
        {"Publisher", "Start Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Iniciar o Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Ejecutar Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"},
        {"Publisher", "Starta Dravaro Repro Desk Publisher", "Publisher", "Dravaro Publisher"}
    };

        public void Initialize()
        {
                // The ribbon may not exist yet when the add-in loads. In that case the tab is
                // added later, from the first ItemInitialized event that sees a ribbon.
                if (Autodesk.Windows.ComponentManager.Ribbon != null)
                {
                    checkAddPublisherRibbon();
                }
                else
                {
                    Autodesk.Windows.ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
                }
            
        }

        public void Terminate()
        {

        }

        void ComponentManager_ItemInitialized(object sender, Autodesk.Windows.RibbonItemEventArgs e)
        {
            if (Autodesk.Windows.ComponentManager.Ribbon != null)
            {
                checkAddPublisherRibbon();
                // Unsubscribing after the first successful check keeps the tab from being checked
                // and added again for every later ribbon item.
                Autodesk.Windows.ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
            }
        } // ComponentManager_ItemInitialized()

        // initialize class variables

        private RibbonTabSource tabSrc = null;

        // AutoCAD CUI-specific stuff

        private CustomizationSection cs = null;
        private CustomizationSection entCs = null;

        private CustomizationSection[] partials = null;

        private string currentWkspace = "";
        private int numPartialFiles = 0;
        private bool entCsLoaded = false;


        /// <summary>
        /// The main, enterprise and partial customization files are opened once here, and later
        /// saves and lookups use these instances.
        /// </summary>
        public AdskApplication()
        {
            // Save the name of the .cuix file
            string varMenuName = (string)(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("MENUNAME"));
            // MENUNAME holds the main customization file without its extension, so ".cuix" is
            // appended to get the file to open.
            varMenuName += ".cuix";

            // Then load it at startup
            cs = new CustomizationSection(varMenuName);

            string entMenu = (string)(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ENTERPRISEMENU"));

            // An ENTERPRISEMENU value of "." means no enterprise file is set; then entCs stays
            // null and entCsLoaded guards every later use of it.
            if (entMenu.Equals("."))
            {
                entCsLoaded = false;
            }
            else
            {
                entCs = new CustomizationSection(entMenu);
                entCsLoaded = true;
            }

            // The array is sized for every listed partial file, but only the files that exist are
            // filled. numPartialFiles counts the filled slots, so loops must stop there rather
            // than at the array length.
            partials = new CustomizationSection[cs.PartialCuiFiles.Count];

            int i = 0;

            foreach (string partialCuiName in cs.PartialCuiFiles)
            {
                if (System.IO.File.Exists(partialCuiName))
                {
                    partials[i] = new CustomizationSection(partialCuiName);
                    i++;
                }
            }
            numPartialFiles = i;

            // The active workspace is kept so saveCui can switch back to it after the reload.
            currentWkspace = (string)(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("WSCURRENT"));
        }


        // Purely to get around Error #MGD0P: Errors encountered creating workspaces.  Check workspace
        //   customization.

        public void saveCui()
        {
            // Only changed files are written. The enterprise file is saved only when it was
            // loaded.
            if (cs.IsModified)
            {
                cs.Save();
            }

            for (int j = 0; j < numPartialFiles; j++)
            {
                if (partials[j].IsModified)
                {
                    partials[j].Save();
                }
            }

            if ((entCsLoaded) && (entCs.IsModified))
            {
                entCs.Save();
            }

            // We're going to unload/load the custom cui, and then unload/load all of its partials.
            // First, save the name of the cui

            string cuiNameToUser = cs.CUIFileBaseName;

            // Suppress display of visible dialog
            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("FILEDIA", 0);

            // Now unload and reload the CUI file

            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_cuiunload " + cuiNameToUser + " ", false, false, false);
            // Unloading and then loading the file makes the application re-read the saved file, so
            // the new tab shows without a restart. The trailing "filedia 1" turns file dialogs
            // back on after FILEDIA was set to 0.
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_cuiload " + cuiNameToUser + " filedia 1 ", false, false, false);

            // Reloading can change the active workspace, so the saved workspace is made current
            // again.
            string strCmd = "_WSCURRENT " + currentWkspace + "\n";

            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(strCmd, false, false, false);

    // Now refresh as ribbon

            strCmd = "_RIBBON \n";

            // The queued commands run in order after this method returns, not while it runs.
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(strCmd, false, false, false);
        }

        public string getLocalizedString (string localCulture, int localStrPos)
        {
            // Any language without a row, such as "ko", falls back to row 0, the English texts.
            switch (localCulture) {
                case "en":
                    return localizedStrings[0, localStrPos];
                case "cs":
                    return localizedStrings[1, localStrPos];
                case "da":
                    return localizedStrings[2, localStrPos];
                case "nl":
                    return localizedStrings[3, localStrPos];
                case "fi":
                    return localizedStrings[4, localStrPos];
                case "fr":
                    return localizedStrings[5, localStrPos];
                case "de":
                    return localizedStrings[6, localStrPos];
                case "it":
                    return localizedStrings[7, localStrPos];
                case "ja":
                    return localizedStrings[8, localStrPos];
                case "nb":
                case "no":
                    return localizedStrings[9, localStrPos];
                case "pt":
                    return localizedStrings[10, localStrPos];
                case "es":
                    return localizedStrings[11, localStrPos];
                case "sv":
                    return localizedStrings[12, localStrPos];
                default:
                    return localizedStrings[0, localStrPos];
            }
        } // getLocalizedString()

        /// <summary>
        /// Also a command, so the check can be run by hand. It skips the add when the main file has
        /// no ribbon root or already holds a tab with TAB_ID, which keeps one tab across restarts.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("checkAddPublisherRibbon")]
        public void checkAddPublisherRibbon()
        {
            RibbonTabSource savTabSource = null;
            RibbonRoot cusRibbonRoot = null;

            cusRibbonRoot = cs.MenuGroup.RibbonRoot;

            if (cusRibbonRoot == null)
            {
                return;
            }

            savTabSource = cusRibbonRoot.FindTab(TAB_ID);

            if (savTabSource == null)
            {
                addPublisherRibbon();
            }
        } // checkAddPublisherRibbon()

        [Autodesk.AutoCAD.Runtime.CommandMethod("addPublisherRibbon")]
        public void addPublisherRibbon() // this name used by LISP
        {


            // Only the two-letter language is used. For example, "de-AT" and "de-DE" both give
            // "de", which is row 6.
            string currCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

            // TAB STRING - the internal name shouldn't need to be localized.
            string tabName = getLocalizedString(currCulture, (int)localStringPos.TabString);

            // Gets a reference to the ribbon defined in the CUIx file
            RibbonRoot cusRibbonRoot = cs.MenuGroup.RibbonRoot;

            // The tab, its panel reference and the macro have fixed element IDs, so a second set
            // would clash with the first: nothing is added when the tab is already there.
            if (cusRibbonRoot.FindTab(TAB_ID) != null)
            {
                return;
            }

            // Creates a new ribbon panel source - Publisher contained in its own tab
            RibbonPanelSourceCollection ribPanelSources = cusRibbonRoot.RibbonPanelSources;
            // A panel is added to the panel collection and then referenced from the tab by its
            // ElementID. The panel must be in the collection for the reference to resolve.
            RibbonPanelSource ribPanelSource = new RibbonPanelSource(cusRibbonRoot);


            // PANEL STRING - the internal name shouldn't need to be localized.
            string panelName = getLocalizedString(currCulture, (int)localStringPos.PanelString);
            ribPanelSource.Text = panelName;

            // Creates a ribbon row. We add this to the ribbon panel
            RibbonRow ribRow = new RibbonRow();
            ribPanelSource.Items.Add(ribRow);



            // Adds a Command button, Publisher to the Ribbon row
            RibbonCommandButton ribCmd = createRibbonCmdButton(ribRow, "Publisher");
            ribCmd.ButtonStyle = RibbonButtonStyle.LargeWithText;
            ribRow.Items.Add(ribCmd);

            //Add the panel to the Ribbon panels collection
            ribPanelSources.Add(ribPanelSource);


            // Create a new tab to our ribbon using the ribbon tab Source
            tabSrc = new RibbonTabSource(cusRibbonRoot);

            // TAB STRING - the internal name shouldn't need to be localized.
            tabSrc.Name = tabName;
            tabSrc.Text = tabName;
            // A fixed ElementID lets checkAddPublisherRibbon find this tab on later starts,
            // whatever language its name and text are in.
            tabSrc.ElementID = TAB_ID;

            // Get the ribbonTabSourceCollection to add our new tab
            RibbonTabSourceCollection ribTabs = null;
            ribTabs = cusRibbonRoot.RibbonTabSources;
            ribTabs.Add(tabSrc);

            // Adds the Panel to the new created Tab 
            RibbonPanelSourceReference r = null;
            r = new RibbonPanelSourceReference(tabSrc);
            // The tab holds a reference to the panel, not the panel itself. PanelId must equal the
            // ElementID of the panel added to RibbonPanelSources.
            r.PanelId = ribPanelSource.ElementID;
            r.ElementID = "PublisherElementId";

            // Adds the panel to the new ribbon tab
            tabSrc.Items.Add(r);

            //Show the tab to all workspaces

            AddTabToWorkspace(tabSrc.ElementID);

            // Save the CUI to make sure it's wrtitten to disk
            saveCui();
        } // addPublisherRibbon()

        //Method to create a command button and assign the macro to it. Will output a CAD ribbon button
        private RibbonCommandButton createRibbonCmdButton(RibbonRow ribRow, string buttonName)
        {
            RibbonCommandButton ribCmd = new RibbonCommandButton(ribRow);
            ribCmd.Text = buttonName;

            MacroGroup ribMacroGroup;
            MenuMacro ribCmdMenuMacro;

            // Creates a new macro that is added to the macros collection of the ribbon button.
            string currCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            string toolTipText = getLocalizedString(currCulture, (int) localStringPos.HelpString);
            // "^C^C" cancels any running command before the button's command is sent. The trailing
            // space acts as Enter to run it.
            string macroText = "^C^C" + getLocalizedString(currCulture, (int) localStringPos.CommandString) + " ";

            // The macro goes into the first macro group of the main file, so that file must have
            // at least one macro group.
            ribMacroGroup = cs.MenuGroup.MacroGroups[0];
            ribCmdMenuMacro = ribMacroGroup.CreateMenuMacro("PublisherCommandMenu", macroText, "ID_PublisherCmdWB", toolTipText, MacroType.Any, "ldf_s.bmp", "ldf_l.bmp", "Publisher label");

            ribCmd.MacroID = ribCmdMenuMacro.ElementID;
            return ribCmd;
        } // createRibbonCmdButton()

        //Method to add a ribbon tab source to a workspace if its available
        public void AddTabToWorkspace(string strTabId)
        {

            try
            {
                WorkspaceCollection wsCol = cs.Workspaces;

                // Each workspace gets its own reference, because one reference object cannot be
                // added to several workspaces.
                if (wsCol.Count > 0) //We have a workspace show the tabs within the worspace
                {

                    for (int i = 0; i < wsCol.Count; i++)
                    {
                        WSRibbonRoot modWSRibRoot = wsCol[i].WorkspaceRibbonRoot;

                        // If WSCURRENT was empty, the default workspace name is used so saveCui
                        // still has a workspace to restore.
                        if ((wsCol[i].DefaultWorkspace == true) && (currentWkspace == ""))
                        {
                            currentWkspace = wsCol[i].Name;
                        }

                        if (modWSRibRoot != null)
                        {
                            WSRibbonTabSourceReference wsRibbonTabRef = null;

                            //Create a transient WSRibbonTabSourceReference of same tab to show tab within a workspace
                            wsRibbonTabRef = createWSRibbonTabSrcReference(strTabId, cs);

                            //Add tabs to the workspace
                            if (wsRibbonTabRef != null)
                            {
                                WorkspaceRibbonTabCollection wsWRibCol = modWSRibRoot.WorkspaceTabs;

                                // The parent is set to this workspace's ribbon root before the
                                // reference is added to its tab collection.
                                wsRibbonTabRef.SetParent(modWSRibRoot);
                                wsWRibCol.Add(wsRibbonTabRef); // Add tab
                            }
                        }


                    }

                }
            }
            catch (System.Exception)
            {
                //Ignore error for now
            }


        } // AddTabToWorkspace()

        private WSRibbonTabSourceReference createWSRibbonTabSrcReference(string sTabId, CustomizationSection custSection)
        {
            RibbonTabSource savTabSource = null;
            RibbonRoot cusRibbonRoot = null;
            WSRibbonTabSourceReference wsRibbonTabRef = null;

            // The lookup always uses the main file cs; the custSection argument is not used.
            cusRibbonRoot = cs.MenuGroup.RibbonRoot;

            if (cusRibbonRoot == null)
            {
                return null;
            }

            savTabSource = cusRibbonRoot.FindTab(sTabId);

            if (savTabSource == null)
            {
                return null;
            }

            // Returns null when there is no ribbon root or the tab is not found, and callers skip
            // null results.
            wsRibbonTabRef = WSRibbonTabSourceReference.Create(savTabSource);

            return wsRibbonTabRef;

        } // createWSRibbonTabSrcReference()

        // Lisp Function used to call the RibbonTab creation
        [LispFunction("addPublisherRibbon")]
        public ResultBuffer addPublisherRibbon(ResultBuffer args)
        {
            // Called from LISP, this adds the tab unless it is already there. The arguments are
            // returned unchanged as the result.
            addPublisherRibbon();

            return args;
        } // addPublisherRibbon()

    } // class AdskApplication

} // namespace PublisherRibbon
