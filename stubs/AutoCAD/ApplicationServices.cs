// Stand-in for the AutoCAD .NET API, namespaces Autodesk.AutoCAD.ApplicationServices(.Core): the application
// with its system variables, quit and menu loading, and the document manager that opens, adds, activates and
// closes drawings and raises the document events; documents run registered commands sent to them.
// Written from the callers in this repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly DocumentCollection _DocumentManager = new DocumentCollection();
        // AutoCAD's initial values of the variables the add-in reads (INSUNITSDEFTARGET of an imperial installation)
        private static readonly Dictionary<string, object> _SystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "INSUNITSDEFTARGET", (short)1 }, { "COLORTHEME", (short)0 } };
        private static readonly Windows.Window _MainWindow = new Windows.Window();

        public static DocumentCollection DocumentManager { get { return _DocumentManager; } }

        /// <summary>The version of the running host; the host program sets it.</summary>
        public static Version Version { get; set; }

        public static Windows.Window MainWindow { get { return _MainWindow; } }

        public static event EventHandler BeginQuit;

        public static event EventHandler<SystemVariableChangedEventArgs> SystemVariableChanged;

        /// <summary>
        /// DBMOD follows the active drawing and ACADVER the host's version; other variables have AutoCAD's initial value.
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "DBMOD", StringComparison.OrdinalIgnoreCase))
            {
                var document = _DocumentManager.MdiActiveDocument;
                return (short)(document != null && document.Database.IsModified ? 1 : 0);
            }
            // Version has no default and is only set by the host, so this throws
            // NullReferenceException if it was never set.
            if (string.Equals(name, "ACADVER", StringComparison.OrdinalIgnoreCase)) return string.Format("{0}.{1}s (LMS Tech)", Version.Major, Version.Minor);
            object value;
            if (!_SystemVariables.TryGetValue(name, out value)) throw new AcException(ErrorStatus.InvalidInput);
            return value;
        }

        /// <summary>Raises BeginQuit and terminates the loaded extensions.</summary>
        public static void Quit()
        {
            var handler = BeginQuit;
            // Unlike AutoCAD, which ends the session, Quit here only raises BeginQuit and
            // terminates extensions; the process keeps running.
            if (handler != null) handler(null, EventArgs.Empty);
            ExtensionLoader.TerminateAll();
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get { return Core.Application.DocumentManager; } }

        /// <summary>
        /// AutoCAD loads the partial customization file into its menus; this stub only prints the
        /// name.
        /// </summary>
        public static void LoadPartialMenu(string fileName)
        {
            Console.WriteLine("Customization file loaded: {0}", fileName);
        }

        public static void UnloadPartialMenu(string fileName)
        {
            Console.WriteLine("Customization file unloaded: {0}", fileName);
        }
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public string Name { get; private set; }
        public bool Changed { get; private set; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }

        public Document Document { get; private set; }
    }

    public class DocumentDestroyedEventArgs : EventArgs { }

    public class DocumentLockModeChangedEventArgs : EventArgs
    {
        internal DocumentLockModeChangedEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; private set; }
        internal bool IsVetoed { get; private set; }

        public void Veto() { IsVetoed = true; }
    }

    public delegate void ExecuteInApplicationContextCallback(object userData);

    public sealed class DocumentLock : IDisposable
    {
        /// <summary>
        /// Unlike AutoCAD, where disposing the lock releases the document, LockDocument locks
        /// nothing here and Dispose does nothing.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class Document
    {
        private readonly Dictionary<Type, object> _CommandObjects = new Dictionary<Type, object>();

        internal Document(Database database, bool isReadOnly)
        {
            Database = database;
            Name = database.Filename;
            IsReadOnly = isReadOnly;
            Editor = new Editor(this);
            CommandInProgress = string.Empty;
        }

        /// <summary>The file the document was opened or created as.</summary>
        public string Name { get; private set; }

        public Database Database { get; private set; }

        public Editor Editor { get; private set; }

        public bool IsReadOnly { get; private set; }

        public bool IsActive { get { return Core.Application.DocumentManager.MdiActiveDocument == this; } }

        public string CommandInProgress { get; private set; }

        public DocumentLock LockDocument() { return new DocumentLock(); }

        /// <summary>
        /// Runs each registered command named in the string (a leading '.' or '_' is dropped) on this document,
        /// unless a DocumentLockModeChanged handler vetoes it, leaving and entering the quiescent state around it;
        /// other words are not acted on.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            foreach (var word in command.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = word.TrimStart('.', '_');
                var method = ExtensionLoader.FindCommand(name);
                if (method == null) continue;
                object target = null;
                if (!method.IsStatic && !_CommandObjects.TryGetValue(method.DeclaringType, out target))
                {
                    target = Activator.CreateInstance(method.DeclaringType);
                    _CommandObjects[method.DeclaringType] = target;
                }
                var manager = Core.Application.DocumentManager;
                if (manager.OnDocumentLockModeChanged(name.ToUpperInvariant())) continue;
                var session = ((CommandMethodAttribute)method.GetCustomAttributes(typeof(CommandMethodAttribute), false)[0]).Flags.HasFlag(CommandFlags.Session);
                Editor.OnLeavingQuiescentState();
                CommandInProgress = name.ToUpperInvariant();
                manager.IsApplicationContext = session;
                try
                {
                    method.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                finally
                {
                    manager.IsApplicationContext = true;
                    CommandInProgress = string.Empty;
                    Editor.OnEnteringQuiescentState();
                }
            }
        }

        public void CloseAndDiscard()
        {
            // No save prompt or file handling: closing only raises the collection's events and
            // removes the document.
            Core.Application.DocumentManager.Close(this);
        }
    }

    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> _Documents = new List<Document>();
        private Document _Active;
        private int _DrawingCounter;

        internal DocumentCollection()
        {
            IsApplicationContext = true;
        }

        public int Count { get { return _Documents.Count; } }

        public bool IsApplicationContext { get; internal set; }

        public Document MdiActiveDocument
        {
            get { return _Active; }
            set { Activate(value); }
        }

        public event EventHandler<DocumentCollectionEventArgs> DocumentBecameCurrent;
        public event EventHandler<DocumentCollectionEventArgs> DocumentToBeDeactivated;
        public event EventHandler<DocumentCollectionEventArgs> DocumentToBeDestroyed;
        public event EventHandler<DocumentDestroyedEventArgs> DocumentDestroyed;
        public event EventHandler<DocumentLockModeChangedEventArgs> DocumentLockModeChanged;

        /// <summary>A new, empty drawing named DrawingN.dwg in the current folder.</summary>
        public Document Add(string templateFileName)
        {
            var database = new Database(true, false);
            database.Filename = Path.GetFullPath(string.Format("Drawing{0}.dwg", ++_DrawingCounter));
            return AddDocument(new Document(database, false));
        }

        public Document Open(string fileName, bool forReadOnly)
        {
            if (!File.Exists(fileName)) throw new AcException(ErrorStatus.FileNotFound);
            return AddDocument(new Document(Database.Read(fileName), forReadOnly));
        }

        public void ExecuteInApplicationContext(ExecuteInApplicationContextCallback callback, object data)
        {
            // AutoCAD switches to the application context before calling back; here the callback
            // runs directly in the caller's context.
            callback(data);
        }

        public IEnumerator GetEnumerator()
        {
            return _Documents.ToArray().GetEnumerator();
        }

        private Document AddDocument(Document document)
        {
            _Documents.Add(document);
            Activate(document);
            return document;
        }

        private void Activate(Document document)
        {
            if (document == _Active) return;
            if (_Active != null) Raise(DocumentToBeDeactivated, new DocumentCollectionEventArgs(_Active));
            _Active = document;
            Raise(DocumentBecameCurrent, new DocumentCollectionEventArgs(document));
            document.Editor.OnEnteringQuiescentState();
        }

        /// <summary>True when a handler vetoes the command.</summary>
        internal bool OnDocumentLockModeChanged(string globalCommandName)
        {
            var e = new DocumentLockModeChangedEventArgs(globalCommandName);
            Raise(DocumentLockModeChanged, e);
            return e.IsVetoed;
        }

        internal void Close(Document document)
        {
            Raise(DocumentToBeDestroyed, new DocumentCollectionEventArgs(document));
            if (document == _Active)
            {
                Raise(DocumentToBeDeactivated, new DocumentCollectionEventArgs(document));
                _Active = null;
            }
            _Documents.Remove(document);
            Raise(DocumentDestroyed, new DocumentDestroyedEventArgs());
            if (_Active == null && _Documents.Count > 0) Activate(_Documents[_Documents.Count - 1]);
        }

        private void Raise<T>(EventHandler<T> handler, T e)
        {
            if (handler != null) handler(this, e);
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Error }

    public sealed class SelectionSet
    {
        private readonly ObjectId[] _Ids;

        internal SelectionSet(ObjectId[] ids) { _Ids = ids; }

        public ObjectId[] GetObjectIds() { return (ObjectId[])_Ids.Clone(); }
    }

    public sealed class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; private set; }
        public SelectionSet Value { get; private set; }
    }

    /// <summary>The command line of a document: messages go to the console.</summary>
    public sealed class Editor
    {
        private readonly ApplicationServices.Document _Document;

        internal Editor(ApplicationServices.Document document) { _Document = document; }

        public event EventHandler EnteringQuiescentState;
        public event EventHandler LeavingQuiescentState;

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(message, parameter);
        }

        /// <summary>Every entity of the current space; Error when there is none.</summary>
        public PromptSelectionResult SelectAll()
        {
            var database = _Document.Database;
            var space = (IEnumerable<ObjectId>)database.CurrentSpaceId._Object;
            var ids = space.ToArray();
            return new PromptSelectionResult(ids.Length > 0 ? PromptStatus.OK : PromptStatus.Error, ids.Length > 0 ? new SelectionSet(ids) : null);
        }

        internal void OnEnteringQuiescentState()
        {
            var handler = EnteringQuiescentState;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal void OnLeavingQuiescentState()
        {
            var handler = LeavingQuiescentState;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
