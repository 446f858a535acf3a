// Stands in for AutoCAD's managed API (Runtime and DatabaseServices): only the members the add-in calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>Marks a command; the host finds the method by its GlobalName.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    /// <summary>Marks a LISP function; the host finds the method by its GlobalName.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The arguments and the result of a LISP function.</summary>
    public class ResultBuffer
    {
    }
}
