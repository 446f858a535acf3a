// Stands in for AutoCAD's managed API (ApplicationServices): system variables and the command line.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>Returns null for a variable that was never set.</summary>
        public static object GetSystemVariable(string name)
        {
            systemVariables.TryGetValue(name, out object value);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            systemVariables[name] = value;
        }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public class Document
    {
        /// <summary>The command line: each string is written to the console as it is sent.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Console.Write(command);
        }
    }
}
