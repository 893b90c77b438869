// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime (acdbmgd.dll): what a plug-in declares for the
// host to load it and to find its commands. Not Autodesk's code; written from the plug-in's calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }

        public string GlobalName { get; }
    }
}
