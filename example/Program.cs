// Plays AutoCAD's part for the add-in: sets the system variables, loads the add-in, makes the
// ribbon exist and runs the commands and LISP functions named on the command line.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using PublisherRibbon;

namespace AcadHost
{
    public static class Program
    {
        /// <summary>
        /// Returns 2 when fewer than three arguments are given. Otherwise it returns 1 if any later
        /// name matched no method; those names are reported and skipped while the rest still run.
        /// If every name matched, it returns 0.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: AcadHost.exe MENUNAME ENTERPRISEMENU WSCURRENT [command | (lispfunction)]...");
                return 2;
            }
            // The three variables are set before the add-in is created, so they already hold these
            // values when Initialize runs.
            Application.SetSystemVariable("MENUNAME", args[0]);
            Application.SetSystemVariable("ENTERPRISEMENU", args[1]);
            Application.SetSystemVariable("WSCURRENT", args[2]);

            AdskApplication application = new AdskApplication();
            application.Initialize();
            // In the stub this creates the ribbon object if there is none and raises
            // ItemInitialized once, so any handler attached during Initialize runs here.
            ComponentManager.ShowRibbon();

            int status = 0;
            foreach (string name in args.Skip(3))
            {
                // For example "(foo)" is treated as a LISP function named foo, while "foo" is
                // looked up as a command.
                bool lisp = name.StartsWith("(") && name.EndsWith(")");
                string globalName = lisp ? name.Substring(1, name.Length - 2) : name;
                // GetMethods with no flags returns only public methods; the first one whose
                // attribute's GlobalName matches exactly (case-sensitive) is used.
                MethodInfo method = typeof(AdskApplication).GetMethods().FirstOrDefault(m => lisp
                    ? m.GetCustomAttribute<LispFunctionAttribute>()?.GlobalName == globalName
                    : m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName == globalName);
                if (method == null)
                {
                    Console.Error.WriteLine("Unknown command: " + name);
                    status = 1;
                    continue;
                }
                // A LISP function receives a new empty ResultBuffer and its result is discarded; a
                // command is invoked with no arguments.
                method.Invoke(application, lisp ? new object[] { new ResultBuffer() } : null);
            }

            application.Terminate();
            return status;
        }
    }
}
