/*
 * Each test gets a fresh temporary folder filled from the cui folder beside the test binaries,
 * with MENUNAME pointing at its acad file. The constructor also fixes an en-US UI culture, makes
 * the ribbon exist and captures console output as the command line. A test then creates and
 * initializes one or more AdskApplication instances, reopens the saved acad.cuix from disk, and
 * checks its tabs, panels, macros and workspaces along with the captured command text. The system
 * variables and ComponentManager.Ribbon are static and shared by every test, so the constructor
 * resets them each time, and tests that need other values override them afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Windows;
using PublisherRibbon;
using Xunit;

namespace PublisherRibbon.Tests
{
    /// <summary>Drives the add-in as the host does, on a temporary copy of the sample customization files.</summary>
    public class AdskApplicationTests : IDisposable
    {
        /// <summary>
        /// Several tests compare the whole captured output with this text, so any extra string sent
        /// to the command line makes them fail.
        /// </summary>
        private const string Reload = "_cuiunload acad _cuiload acad filedia 1 _WSCURRENT Drafting\n_RIBBON \n";
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The stub's SendStringToExecute writes to Console, so redirecting Console to this writer
        /// records every command string the add-in sends.
        /// </summary>
        private readonly StringWriter commandLine = new StringWriter();

        public AdskApplicationTests()
        {
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cui")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            Application.SetSystemVariable("MENUNAME", Path.Combine(folder, "acad"));
            Application.SetSystemVariable("ENTERPRISEMENU", ".");
            Application.SetSystemVariable("WSCURRENT", "Drafting");
            // An en-US culture makes the English help text row apply unless a test sets a
            // different culture.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            // A non-null Ribbon means the ribbon already exists; tests of the late-ribbon path set
            // it back to null.
            ComponentManager.Ribbon = new object();
            Console.SetOut(commandLine);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string MainFile => Path.Combine(folder, "acad.cuix");

        private static AdskApplication Load()
        {
            AdskApplication application = new AdskApplication();
            application.Initialize();
            return application;
        }

        /// <summary>
        /// The file is reread each call, so the count reflects what was saved to disk rather than
        /// any in-memory state.
        /// </summary>
        private RibbonTabSource[] PublisherTabs()
        {
            return new CustomizationSection(MainFile).MenuGroup.RibbonRoot.RibbonTabSources.Where(tab => tab.ElementID == "PUBLISHER_TAB_ID").ToArray();
        }

        [Fact]
        public void LoadAddsTabPanelButtonMacroAndWorkspaceReferenceThenReloads()
        {
            // Only this test points ENTERPRISEMENU at a real file in the copy; the others keep
            // ".".
            Application.SetSystemVariable("ENTERPRISEMENU", Path.Combine(folder, "enterprise.cuix"));
            Load();

            CustomizationSection saved = new CustomizationSection(MainFile);
            RibbonTabSource tab = Assert.Single(PublisherTabs());
            Assert.Equal("Dravaro Publisher", tab.Text);
            RibbonPanelSource panel = Assert.Single(saved.MenuGroup.RibbonRoot.RibbonPanelSources);
            Assert.Equal(panel.ElementID, Assert.Single(tab.Items).PanelId);
            RibbonCommandButton button = Assert.Single(Assert.Single(panel.Items).Items);
            Assert.Equal(RibbonButtonStyle.LargeWithText, button.ButtonStyle);
            MenuMacro macro = Assert.Single(saved.MenuGroup.MacroGroups[0].MenuMacros);
            Assert.Equal(button.MacroID, macro.ElementID);
            Assert.Equal("^C^CPublisher ", macro.Command);
            // The first workspace has no ribbon and is expected to stay that way, while the second
            // gets the tab reference appended at the end.
            Assert.Null(saved.Workspaces[0].WorkspaceRibbonRoot);
            Assert.Equal("PUBLISHER_TAB_ID", saved.Workspaces[1].WorkspaceRibbonRoot.WorkspaceTabs.Last().TabId);
            Assert.Equal(Reload, commandLine.ToString());
            // The stub only writes command strings and never runs them, so the 0 here was set
            // directly by the add-in rather than by the "filedia 1" on the command line.
            Assert.Equal(0, Application.GetSystemVariable("FILEDIA"));
        }

        [Fact]
        public void CheckAddPublisherRibbonAddsNothingWhenSavedFileHasTab()
        {
            Load();
            // Clearing the writer leaves only the second load's output to be checked.
            commandLine.GetStringBuilder().Clear();

            // A second instance loads a file that already holds the tab.
            Load().checkAddPublisherRibbon();

            Assert.Single(PublisherTabs());
            Assert.Equal("", commandLine.ToString());
        }

        [Fact]
        public void AddPublisherRibbonAddsNothingWhenTabIsThere()
        {
            Load();
            commandLine.GetStringBuilder().Clear();

            Load().addPublisherRibbon();

            Assert.Single(PublisherTabs());
            Assert.Single(new CustomizationSection(MainFile).MenuGroup.MacroGroups[0].MenuMacros);
            Assert.Equal("", commandLine.ToString());
        }

        [Fact]
        public void LispFunctionAddsTabAndReturnsItsArgument()
        {
            // With no ribbon, the LISP function still adds the tab and sends Reload, and it hands
            // back the very buffer it was given.
            ComponentManager.Ribbon = null;
            ResultBuffer args = new ResultBuffer();

            Assert.Same(args, Load().addPublisherRibbon(args));
            Assert.Single(PublisherTabs());
            Assert.Equal(Reload, commandLine.ToString());
        }

        [Fact]
        public void WithoutRibbonTabIsAddedOnceWhenRibbonAppears()
        {
            ComponentManager.Ribbon = null;
            Load();
            Assert.Empty(PublisherTabs());

            // Each call raises ItemInitialized, yet the tab is added and Reload sent only once.
            ComponentManager.ShowRibbon();
            ComponentManager.ShowRibbon();

            Assert.Single(PublisherTabs());
            Assert.Equal(Reload, commandLine.ToString());
        }

        [Fact]
        public void MainFileWithoutRibbonRootIsLeftAsItWas()
        {
            // Removing every RibbonRoot element leaves MenuGroup.RibbonRoot null after reading;
            // the file must then stay byte-for-byte unchanged and nothing may be sent.
            XDocument document = XDocument.Load(MainFile);
            document.Descendants("RibbonRoot").Remove();
            document.Save(MainFile);
            string before = File.ReadAllText(MainFile);

            Load();

            Assert.Equal(before, File.ReadAllText(MainFile));
            Assert.Equal("", commandLine.ToString());
        }

        [Theory]
        [InlineData("de-DE", "Dravaro Repro Desk Publisher aufrufen")]
        [InlineData("ko-KR", "Launch Dravaro Repro Desk Publisher")]
        public void UiLanguagePicksHelpTextRow(string culture, string helpText)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);

            Load();

            Assert.Equal(helpText, new CustomizationSection(MainFile).MenuGroup.MacroGroups[0].MenuMacros[0].HelpString);
        }

        [Fact]
        public void EmptyWscurrentRestoresDefaultWorkspace()
        {
            // Even with WSCURRENT empty, the reload still has to switch to Drafting.
            Application.SetSystemVariable("WSCURRENT", "");

            Load();

            Assert.Contains("_WSCURRENT Drafting\n", commandLine.ToString());
        }
    }
}
