// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices (acmgd.dll, accoremgd.dll): the
// host application with one open document, its system variables and its partial menus. Not
// Autodesk's code; written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        static readonly Dictionary<string, object> mSystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "ORTHOMODE", (short)0 }
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!mSystemVariables.TryGetValue(name, out value)) throw new ArgumentException("eInvalidInput: unknown system variable " + name);
            return value;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        static readonly List<string> mPartialMenus = new List<string>();

        public static DocumentCollection DocumentManager { get { return Core.Application.DocumentManager; } }

        public static object GetSystemVariable(string name) { return Core.Application.GetSystemVariable(name); }

        /// <summary>
        /// Loads a menu file once, and reports it on the command line; loading it again, or a
        /// file that is not there, throws.
        /// </summary>
        public static void LoadPartialMenu(string menuFile)
        {
            string fullPath = Path.GetFullPath(menuFile);
            if (!File.Exists(fullPath)) throw new FileNotFoundException("Customization file not found.", menuFile);
            if (mPartialMenus.Contains(fullPath)) throw new InvalidOperationException("Customization group already loaded: " + menuFile);
            mPartialMenus.Add(fullPath);
            Console.WriteLine("Customization file loaded successfully. Customization Group: " + Path.GetFileNameWithoutExtension(fullPath).ToUpperInvariant());
        }

        public static void UnloadPartialMenu(string menuFile)
        {
            mPartialMenus.Remove(Path.GetFullPath(menuFile));
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }

    public class DocumentCollection
    {
        internal DocumentCollection() { MdiActiveDocument = new Document(); }

        public Document MdiActiveDocument { get; }

        // Raised by AutoCAD when a drawing is opened or switched to; the stand-in keeps one drawing.
#pragma warning disable 67
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentCreated;
#pragma warning restore 67
    }

    /// <summary>Nothing else runs in the stand-in's one document, so a lock guards nothing.</summary>
    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class Document
    {
        readonly Queue<string> mQueuedCommands = new Queue<string>();

        internal Document()
        {
            Database = new Database();
            Editor = new Editor(Database);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager { get { return Database.TransactionManager; } }

        public DocumentLock LockDocument() { return new DocumentLock(); }

        /// <summary>
        /// Queues each line of the text as a command for the command line to run once the current
        /// one ends. Escape characters only cancel, and nothing here runs in between to cancel.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            foreach (string line in command.Replace("\x1b", "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                mQueuedCommands.Enqueue(line);
        }

        internal string TakeQueuedCommand() { return mQueuedCommands.Count > 0 ? mQueuedCommands.Dequeue() : null; }
    }
}
