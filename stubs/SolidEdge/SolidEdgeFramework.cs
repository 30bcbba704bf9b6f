/*
 * Stand-in for the Solid Edge framework type library (SolidEdgeFramework) as the add-in calls it:
 * the application with its documents, add-in list, application events, environments with command
 * bars, selection and highlight sets, units of measure, variables and add-in storages. Plain
 * objects keeping their state in memory; the host program builds documents and raises events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;

namespace SolidEdgeFramework
{
    public enum SeConnectMode { seConnectAtStartup }
    public enum SeDisconnectMode { seDisconnectAtShutdown }
    public enum DocumentTypeConstants { igPartDocument, igSheetMetalDocument, igAssemblyDocument, igSyncPartDocument, igSyncSheetMetalDocument, igSyncAssemblyDocument }
    public enum UnitTypeConstants { igUnitLength = 1, igUnitLinear = 1, igUnitAngle = 2 }
    // Codes as the add-in's unit tables read them (SEParameterHandler's translation dictionary).
    public enum LinearUnitConstants
    {
        igInch = 0, igFoot = 1, igArchitectDecimalInch = 2, igEngineerFractionsFoot = 3, igEngineerDecimalFoot = 4,
        igArchitectFractionsInch = 5, igYard = 6, igMile = 7, igMikeFractionsInch = 10,
        igMeter = 15, igCentimeter = 16, igMillimeter = 17, igKilometer = 18, igNanometer = 19
    }
    public enum AngularUnitConstants { igRadian = 0, igDegree = 1, igSurveyDEcimalDegree = 6 }
    public enum SeBarPosition { seBarTop }
    public enum SeControlType { seControlTypeButton }
    public enum SeButtonStyle { seButtonCaptionAndDescriptionAndImage }
    public enum SeButtonState { seButtonDefault }

    public interface ISolidEdgeAddIn
    {
        void OnConnection(object Application, SeConnectMode ConnectMode, AddIn AddInInstance);
        void OnConnectToEnvironment(string EnvCatID, object pEnvironmentDispatch, bool bFirstTime);
        void OnDisconnection(SeDisconnectMode DisconnectMode);
    }

    /// <summary>A list kept in memory; Item is 1-based as in the host's collections.</summary>
    public class SeCollection<T> : IEnumerable
    {
        protected readonly List<T> _items = new List<T>();
        public int Count { get { return _items.Count; } }
        public T Item(int Index) { return _items[Index - 1]; }
        public T Add(T item) { _items.Add(item); return item; }
        // A copy, so that closing documents while walking the list works.
        public IEnumerator GetEnumerator() { return _items.ToArray().GetEnumerator(); }
    }

    public class AddIn
    {
        public string Description { get; set; }
        public bool Connect { get; set; }
        public object Object { get; set; }
        public int GuiVersion { get; set; }
    }

    public class AddIns : SeCollection<AddIn> { }

    public class Application
    {
        object _activeDocument;

        public Application()
        {
            Documents = new Documents(this);
            AddIns = new AddIns();
            Environments = new Environments();
            ApplicationEvents = new ApplicationEvents();
            ActiveSelectSet = new SelectSet();
            Interactive = true;
            ScreenUpdating = true;
        }

        public Documents Documents { get; private set; }
        public AddIns AddIns { get; private set; }
        public Environments Environments { get; private set; }
        public ApplicationEvents ApplicationEvents { get; private set; }
        public SelectSet ActiveSelectSet { get; private set; }
        public bool Interactive { get; set; }
        public bool ScreenUpdating { get; set; }
        public int hWnd { get; set; }
        public object ActiveDocument { get { return _activeDocument; } }

        /// <summary>The environment of the active document's kind, "Application" without one.</summary>
        public string ActiveEnvironment
        {
            get
            {
                SolidEdgeDocument document = _activeDocument as SolidEdgeDocument;
                if (document == null) return "Application";
                switch (document.Type)
                {
                    case DocumentTypeConstants.igSyncPartDocument: return "DMPart";
                    case DocumentTypeConstants.igSheetMetalDocument: return "SheetMetal";
                    case DocumentTypeConstants.igSyncSheetMetalDocument: return "DMSheetMetal";
                    case DocumentTypeConstants.igAssemblyDocument:
                    case DocumentTypeConstants.igSyncAssemblyDocument: return "Assembly";
                    default: return "Part";
                }
            }
        }

        internal void SetActiveDocument(SolidEdgeDocument document)
        {
            if (_activeDocument == document) return;
            _activeDocument = document;
            ApplicationEvents.RaiseAfterActiveDocumentChange(document);
            ApplicationEvents.RaiseAfterEnvironmentActivate(Environments.Item(ActiveEnvironment));
        }

        public void Quit()
        {
            // Solid Edge's Quit ends the application, but this stub only raises BeforeQuit: no
            // document is closed and the Application object stays usable afterwards.
            ApplicationEvents.RaiseBeforeQuit();
        }
    }

    public class Documents : SeCollection<SolidEdgeDocument>
    {
        readonly Application _application;
        readonly List<SolidEdgeDocument> _known = new List<SolidEdgeDocument>();

        internal Documents(Application application) { _application = application; }

        internal void Register(SolidEdgeDocument document) { _known.Add(document); Add(document); }

        internal void Remove(SolidEdgeDocument document)
        {
            _items.Remove(document);
            if (_application.ActiveDocument == document)
                _application.SetActiveDocument(_items.Count > 0 ? _items[_items.Count - 1] : null);
        }

        /// <summary>Opens again a document this session has kept under that name.</summary>
        public object Open(string Filename)
        {
            // Solid Edge opens the file from disk, but this stub reads nothing from the file
            // system. It finds only a document constructed in this session, matched on full name
            // ignoring case, and any other name throws FileNotFoundException.
            SolidEdgeDocument document = _known.Find(d => string.Equals(d.FullName, Filename, StringComparison.OrdinalIgnoreCase));
            if (document == null) throw new FileNotFoundException("No such document", Filename);
            if (!_items.Contains(document)) _items.Add(document);
            document.Activate();
            _application.ApplicationEvents.RaiseAfterDocumentOpen(document);
            return document;
        }
    }

    public class SolidEdgeDocument
    {
        readonly Application _application;

        public SolidEdgeDocument(Application application, string fullName, DocumentTypeConstants type)
        {
            _application = application;
            FullName = fullName;
            Type = type;
            Variables = new Variables();
            UnitsOfMeasure = new UnitsOfMeasure();
            HighlightSets = new HighlightSets();
            AddInsStorage = new AddInsStorage();
            application.Documents.Register(this);
        }

        public object Application { get { return _application; } }
        public string FullName { get; private set; }
        public string Name { get { return FullName.Substring(FullName.LastIndexOfAny(new[] { '\\', '/' }) + 1); } }
        public DocumentTypeConstants Type { get; private set; }
        public bool InPlaceActivated { get; set; }
        public bool Dirty { get; set; }
        public Variables Variables { get; private set; }
        public UnitsOfMeasure UnitsOfMeasure { get; private set; }
        public HighlightSets HighlightSets { get; private set; }
        public AddInsStorage AddInsStorage { get; private set; }

        public void Activate() { _application.SetActiveDocument(this); }

        public void Save()
        {
            // Solid Edge's Save writes the document to disk, but this stub writes nothing. It only
            // raises BeforeDocumentSave and then clears Dirty.
            _application.ApplicationEvents.RaiseBeforeDocumentSave(this);
            Dirty = false;
        }

        /// <summary>The document takes the new name, then the host tells the add-ins it saves.</summary>
        public void SaveAs(string NewName)
        {
            FullName = NewName;
            Save();
        }

        /// <summary>Writes a plain file naming the visible bodies it would export.</summary>
        public void SaveCopyAs(string NewName)
        {
            // Solid Edge writes a copy in the format its extension names, but this stub writes a
            // text file with one visible body name per line, whatever the extension.
            File.WriteAllLines(NewName, VisibleBodyNames().ToArray());
        }

        internal virtual List<string> VisibleBodyNames() { return new List<string>(); }

        public void Close(bool SaveChanges)
        {
            if (SaveChanges) Save();
            _application.Documents.Remove(this);
        }
    }

    public delegate void DISEApplicationEvents_AfterActiveDocumentChangeEventHandler(object theDocument);
    public delegate void DISEApplicationEvents_AfterDocumentOpenEventHandler(object theDocument);
    public delegate void DISEApplicationEvents_BeforeDocumentSaveEventHandler(object theDocument);
    public delegate void DISEApplicationEvents_AfterEnvironmentActivateEventHandler(object theEnvironment);
    public delegate void DISEApplicationEvents_BeforeQuitEventHandler();

    public interface DISEApplicationEvents_Event
    {
        event DISEApplicationEvents_AfterActiveDocumentChangeEventHandler AfterActiveDocumentChange;
        event DISEApplicationEvents_AfterDocumentOpenEventHandler AfterDocumentOpen;
        event DISEApplicationEvents_BeforeDocumentSaveEventHandler BeforeDocumentSave;
        event DISEApplicationEvents_AfterEnvironmentActivateEventHandler AfterEnvironmentActivate;
        event DISEApplicationEvents_BeforeQuitEventHandler BeforeQuit;
    }

    public class ApplicationEvents : DISEApplicationEvents_Event
    {
        public event DISEApplicationEvents_AfterActiveDocumentChangeEventHandler AfterActiveDocumentChange;
        public event DISEApplicationEvents_AfterDocumentOpenEventHandler AfterDocumentOpen;
        public event DISEApplicationEvents_BeforeDocumentSaveEventHandler BeforeDocumentSave;
        public event DISEApplicationEvents_AfterEnvironmentActivateEventHandler AfterEnvironmentActivate;
        public event DISEApplicationEvents_BeforeQuitEventHandler BeforeQuit;

        public void RaiseAfterActiveDocumentChange(object theDocument) { if (AfterActiveDocumentChange != null) AfterActiveDocumentChange(theDocument); }
        public void RaiseAfterDocumentOpen(object theDocument) { if (AfterDocumentOpen != null) AfterDocumentOpen(theDocument); }
        public void RaiseBeforeDocumentSave(object theDocument) { if (BeforeDocumentSave != null) BeforeDocumentSave(theDocument); }
        public void RaiseAfterEnvironmentActivate(object theEnvironment) { if (AfterEnvironmentActivate != null) AfterEnvironmentActivate(theEnvironment); }
        public void RaiseBeforeQuit() { if (BeforeQuit != null) BeforeQuit(); }
    }

    public class Environments
    {
        readonly Dictionary<string, Environment> _environments = new Dictionary<string, Environment>();

        public Environment Item(object Index)
        {
            string name = (string)Index;
            if (!_environments.ContainsKey(name)) _environments[name] = new Environment(name);
            return _environments[name];
        }
    }

    public class Environment
    {
        internal Environment(string name) { Name = name; CommandBars = new CommandBars(); }
        public string Name { get; private set; }
        public CommandBars CommandBars { get; private set; }
    }

    public class CommandBars : SeCollection<CommandBar>
    {
        public CommandBar Add(string Name, SeBarPosition Position, int Temporary)
        {
            // Position and Temporary are ignored, and each call appends a new bar even when one of
            // that name already exists.
            return Add(new CommandBar(Name));
        }

        public CommandBar Item(string Name) { return _items.Find(b => b.Name == Name); }
    }

    public class CommandBar
    {
        internal CommandBar(string name) { Name = name; Controls = new CommandBarControls(); }
        public string Name { get; private set; }
        public CommandBarControls Controls { get; private set; }
    }

    public class CommandBarControls : SeCollection<CommandBarButton>
    {
        public object Add(SeControlType Type, int Id, int Before, bool Temporary)
        {
            // Type, Id, Before and Temporary are ignored. Each call appends a new button at the
            // end rather than inserting it before the given position.
            return Add(new CommandBarButton());
        }
    }

    public interface ISECommandBarButton
    {
        SeButtonStyle Style { get; set; }
        SeButtonState State { get; set; }
        string Caption { get; set; }
        string DescriptionText { get; set; }
        string TooltipText { get; set; }
        string Tag { get; set; }
        bool BuiltInFace { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        object CommandBarButtonEvents { get; }
        void LoadFace(string Filename);
    }

    public delegate void DISECommandBarButtonEvents_ClickEventHandler();

    public interface DISECommandBarButtonEvents_Event
    {
        event DISECommandBarButtonEvents_ClickEventHandler Click;
    }

    public class CommandBarButton : ISECommandBarButton, DISECommandBarButtonEvents_Event
    {
        public SeButtonStyle Style { get; set; }
        public SeButtonState State { get; set; }
        public string Caption { get; set; }
        public string DescriptionText { get; set; }
        public string TooltipText { get; set; }
        public string Tag { get; set; }
        public bool BuiltInFace { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public object CommandBarButtonEvents { get { return this; } }
        // The button's image is not drawn: nothing to keep.
        public void LoadFace(string Filename) { }

        public event DISECommandBarButtonEvents_ClickEventHandler Click;
        /// <summary>The user presses the button.</summary>
        public void RaiseClick() { if (Click != null) Click(); }
    }

    public class SelectSet : SeCollection<object>
    {
        public void RemoveAll() { _items.Clear(); }
    }

    public class HighlightSets : SeCollection<HighlightSet>
    {
        public HighlightSet Add() { return Add(new HighlightSet(this)); }
        internal void Remove(HighlightSet set) { _items.Remove(set); }
    }

    public class HighlightSet : SeCollection<object>
    {
        readonly HighlightSets _owner;
        internal HighlightSet(HighlightSets owner) { _owner = owner; }
        public void AddItem(object Item) { Add(Item); }
        /// <summary>Takes the set out of its document's highlight sets.</summary>
        public void Delete() { _owner.Remove(this); }
    }

    /// <summary>One unit family of a document: its unit code, symbol and database units per unit.</summary>
    public class UnitOfMeasure
    {
        internal readonly string Symbol;
        internal readonly double DbUnitsPerUnit;
        internal UnitOfMeasure(int units, string symbol, double dbUnitsPerUnit) { Units = units; Symbol = symbol; DbUnitsPerUnit = dbUnitsPerUnit; }
        public int Units { get; set; }
    }

    /// <summary>
    /// Converts between database values (metres, radians) and user strings "value symbol" in the
    /// current culture. A new document uses millimetres and degrees; families without an entry
    /// (ratios) have no symbol.
    /// </summary>
    public class UnitsOfMeasure
    {
        readonly Dictionary<int, UnitOfMeasure> _units = new Dictionary<int, UnitOfMeasure>();

        public UnitsOfMeasure()
        {
            Add(1, (int)LinearUnitConstants.igMillimeter, "mm", 0.001);
            Add(2, (int)AngularUnitConstants.igDegree, "deg", Math.PI / 180.0);
        }

        public UnitOfMeasure Add(int UnitType, int Units, string Symbol, double DbUnitsPerUnit)
        {
            return _units[UnitType] = new UnitOfMeasure(Units, Symbol, DbUnitsPerUnit);
        }

        public UnitOfMeasure Item(object Index) { return _units[Convert.ToInt32(Index)]; }

        public string FormatUnit(int UnitType, double Value, SolidEdgeConstants.DistancePrecisionConstants PrecisionConstant = SolidEdgeConstants.DistancePrecisionConstants.igDistanceGeneral)
        {
            UnitOfMeasure unit;
            if (!_units.TryGetValue(UnitType, out unit)) return Value.ToString(CultureInfo.CurrentCulture);
            double userValue = Value / unit.DbUnitsPerUnit;
            string format = PrecisionConstant == SolidEdgeConstants.DistancePrecisionConstants.igDistanceGeneral ? "G" : "F" + (int)PrecisionConstant;
            return userValue.ToString(format, CultureInfo.CurrentCulture) + " " + unit.Symbol;
        }

        public double ParseUnit(int UnitType, string Value)
        {
            UnitOfMeasure unit;
            if (!_units.TryGetValue(UnitType, out unit)) return double.Parse(Value, CultureInfo.CurrentCulture);
            string number = Value.Trim();
            if (number.EndsWith(unit.Symbol)) number = number.Substring(0, number.Length - unit.Symbol.Length);
            return double.Parse(number, CultureInfo.CurrentCulture) * unit.DbUnitsPerUnit;
        }
    }

    /// <summary>Implemented by variables and dimensions, so that Query finds both.</summary>
    internal interface IVariableItem
    {
        string DisplayName { get; }
    }

    public class variable : IVariableItem
    {
        public variable(string displayName, double value, int unitsType)
        {
            DisplayName = displayName;
            Value = value;
            UnitsType = unitsType;
            Formula = "";
        }

        public string DisplayName { get; set; }
        public double Value { get; set; }
        public string Formula { get; set; }
        public int UnitsType { get; private set; }
    }

    public class Variables : SeCollection<object>
    {
        /// <summary>Finds variables and dimensions by name; '*' and '?' are wildcards.</summary>
        public object Query(string pFindCriterium, object NamedBy = null, object VarType = null, object CaseInsensitive = null)
        {
            // NamedBy and VarType are ignored here, while Solid Edge narrows the search by them.
            // Every variable or dimension whose display name matches the pattern is returned.
            RegexOptions options = (CaseInsensitive is bool && (bool)CaseInsensitive) ? RegexOptions.IgnoreCase : RegexOptions.None;
            Regex pattern = new Regex("^" + Regex.Escape(pFindCriterium).Replace("\\*", ".*").Replace("\\?", ".") + "$", options);
            VariableList list = new VariableList();
            foreach (IVariableItem item in _items)
            {
                if (pattern.IsMatch(item.DisplayName)) list.Add(item);
            }
            return list;
        }
    }

    public class VariableList : SeCollection<object> { }

    /// <summary>The add-in storages of a document, by name; a read-only request for a missing one gives null.</summary>
    public class AddInsStorage
    {
        readonly Dictionary<string, Storage> _storages = new Dictionary<string, Storage>();

        public object this[string Name, int Mode]
        {
            get
            {
                if (!_storages.ContainsKey(Name))
                {
                    if ((Mode & 3) == 0) return null; // neither STGM_WRITE nor STGM_READWRITE
                    _storages[Name] = new Storage();
                }
                return new ComInterfaceProxy(_storages[Name]).GetTransparentProxy();
            }
        }
    }

    /// <summary>An IStorage of named streams held in memory.</summary>
    public class Storage
    {
        readonly Dictionary<string, MemoryStream> _streams = new Dictionary<string, MemoryStream>();

        public void CreateStream(string pwcsName, uint grfMode, uint reserved1, uint reserved2, out IStream ppstm)
        {
            // grfMode is ignored, so an existing stream of that name is silently replaced by an
            // empty one. A COM IStorage fails instead unless STGM_CREATE is passed.
            _streams[pwcsName] = new MemoryStream();
            ppstm = new StorageStream(_streams[pwcsName]);
        }

        public void OpenStream(string pwcsName, IntPtr reserved1, uint grfMode, uint reserved2, out IStream ppstm)
        {
            // A missing name throws FileNotFoundException here, where a COM IStorage returns the
            // STG_E_FILENOTFOUND result, seen in .NET as a COMException.
            if (!_streams.ContainsKey(pwcsName)) throw new FileNotFoundException("No such stream", pwcsName);
            ppstm = new StorageStream(_streams[pwcsName]);
        }
    }

    /// <summary>An IStream over one stored stream, with its own seek pointer.</summary>
    public class StorageStream : IStream
    {
        readonly MemoryStream _data;
        long _position;

        internal StorageStream(MemoryStream data) { _data = data; }

        /// <summary>
        /// pcbRead is ignored, so the number of bytes read is never reported to the caller, unlike
        /// a COM IStream, which writes it there when the pointer is not null. A short read at the
        /// end of the data is therefore invisible to the caller.
        /// </summary>
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            _data.Position = _position;
            _position += _data.Read(pv, 0, cb);
        }

        /// <summary>
        /// pcbWritten is ignored, unlike a COM IStream, which stores the count written there when
        /// the pointer is not null.
        /// </summary>
        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            _data.Position = _position;
            _data.Write(pv, 0, cb);
            _position += cb;
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            // grfStatFlag is ignored and only cbSize and type are filled in. The name and times
            // stay empty, unlike a COM IStream's Stat.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { cbSize = _data.Length, type = 2 };
        }

        public void Commit(int grfCommitFlags) { }
        /// <summary>
        /// A COM IStream moves its seek pointer here, but this stub throws. Each StorageStream
        /// starts at offset 0 and moves only through Read and Write, so reading back data after
        /// writing it needs a fresh OpenStream.
        /// </summary>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
        public void SetSize(long libNewSize) { throw new NotSupportedException(); }
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void Revert() { throw new NotSupportedException(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// The host hands out storages as COM objects, which the caller casts to its own declaration of
    /// the COM interface. This proxy answers such a cast when the object has every method of the
    /// interface, and forwards each call by name, as a COM call through the interface would reach it.
    /// </summary>
    internal class ComInterfaceProxy : RealProxy, IRemotingTypeInfo
    {
        readonly object _target;

        public ComInterfaceProxy(object target) : base(typeof(MarshalByRefObject)) { _target = target; }

        public string TypeName { get { return _target.GetType().FullName; } set { } }

        public bool CanCastTo(Type fromType, object o)
        {
            if (!fromType.IsInterface) return false;
            foreach (MethodInfo method in fromType.GetMethods())
            {
                if (_target.GetType().GetMethod(method.Name) == null) return false;
            }
            return true;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            try
            {
                object result = _target.GetType().GetMethod(call.MethodName).Invoke(_target, args);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
        }
    }
}
