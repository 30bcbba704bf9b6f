// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.DatabaseServices: a drawing database held in
// memory (objects by handle, block, layer and registered-application tables, extension dictionaries,
// Xrecords, transactions) and the entity types the add-in reads. Written from the callers in this repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public enum UnitsValue
    {
        Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7,
        MicroInches = 8, Mils = 9, Yards = 10, Angstroms = 11, Nanometers = 12, Microns = 13, Decimeters = 14,
        Dekameters = 15, Hectometers = 16, Gigameters = 17, Astronomical = 18, LightYears = 19, Parsecs = 20
    }

    public enum MeasurementValue { Metric = 1 }

    public enum DwgVersion { AC1014, AC1015, AC1021, AC1024, AC1027, AC1032, Current = AC1032 }

    public enum DxfCode { Real = 40, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001 }

    public enum SubentityType { Face = 1, Edge = 2 }

    public class SecurityParameters { }

    public struct Handle
    {
        private readonly long _Value;

        internal Handle(long value) { _Value = value; }

        internal long Value { get { return _Value; } }

        public override string ToString() { return _Value.ToString("X"); }
    }

    public struct ObjectId
    {
        internal readonly DBObject _Object;

        internal ObjectId(DBObject dbObject) { _Object = dbObject; }

        public static ObjectId Null { get { return new ObjectId(); } }

        public bool IsNull { get { return _Object == null; } }

        public RXClass ObjectClass { get { return _Object == null ? null : RXObject.GetClass(_Object.GetType()); } }

        public Handle Handle { get { return _Object == null ? new Handle() : _Object.Handle; } }

        public static bool operator ==(ObjectId a, ObjectId b) { return ReferenceEquals(a._Object, b._Object); }

        public static bool operator !=(ObjectId a, ObjectId b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is ObjectId && this == (ObjectId)obj; }

        public override int GetHashCode() { return _Object == null ? 0 : _Object.GetHashCode(); }

        public override string ToString() { return string.Format("({0})", Handle); }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) : this()
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public sealed class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> _Values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values) { _Values.AddRange(values); }

        public void Add(TypedValue value) { _Values.Add(value); }

        public TypedValue[] AsArray() { return _Values.ToArray(); }

        public IEnumerator<TypedValue> GetEnumerator() { return _Values.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> _Ids = new List<ObjectId>();

        public int Count { get { return _Ids.Count; } }

        internal void Add(ObjectId id) { _Ids.Add(id); }

        public IEnumerator<ObjectId> GetEnumerator() { return _Ids.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DBObjectCollection : IEnumerable<DBObject>
    {
        private readonly List<DBObject> _Objects = new List<DBObject>();

        public void Add(DBObject value) { _Objects.Add(value); }

        public IEnumerator<DBObject> GetEnumerator() { return _Objects.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DBObject : GraphicsInterface.Drawable
    {
        internal Handle _Handle;
        private DBDictionary _ExtensionDictionary;

        internal Database Database { get; set; }

        public ObjectId ObjectId { get { return Database == null ? ObjectId.Null : new ObjectId(this); } }

        public Handle Handle { get { return _Handle; } }

        internal ObjectId OwnerId { get; set; }

        public ObjectId ExtensionDictionary { get { return _ExtensionDictionary == null ? ObjectId.Null : _ExtensionDictionary.ObjectId; } }

        public ResultBuffer XData { get; set; }

        public bool IsWriteEnabled { get; internal set; }

        /// <summary>
        /// Always true here, whatever the open state, while AutoCAD reports whether the object is
        /// actually open.
        /// </summary>
        public bool IsReadEnabled { get { return true; } }

        public bool IsErased { get; internal set; }

        public bool IsNewObject { get; internal set; }

        public bool IsModified { get; internal set; }

        public bool IsPersistent { get { return Database != null; } }

        public bool IsTransactionResident { get { return Database != null; } }

        /// <summary>
        /// These flags are fixed in this stub, while in AutoCAD they follow the object's real
        /// state.
        /// </summary>
        public bool HasFields { get { return false; } }
        public bool HasSaveVersionOverride { get { return false; } }
        public bool IsAProxy { get { return false; } }
        public bool IsCancelling { get { return false; } }
        public bool IsEraseStatusToggled { get { return false; } }
        public bool IsModifiedGraphics { get { return false; } }
        public bool IsModifiedXData { get { return false; } }
        public bool IsNotifyEnabled { get { return false; } }
        public bool IsNotifying { get { return false; } }
        public bool IsObjectIdsInFlux { get { return false; } }
        public bool IsReallyClosing { get { return false; } }
        public bool IsUndoing { get { return false; } }

        public DwgVersion ObjectBirthVersion { get { return DwgVersion.Current; } }

        public void UpgradeOpen()
        {
            IsWriteEnabled = true;
            IsModified = true;
        }

        public void CreateExtensionDictionary()
        {
            if (_ExtensionDictionary == null)
            {
                _ExtensionDictionary = new DBDictionary();
                Database.AddDBObject(_ExtensionDictionary);
                _ExtensionDictionary.OwnerId = ObjectId;
            }
        }
    }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, ObjectId> _Entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public int Count { get { return _Entries.Count; } }

        public bool TreatElementsAsHard { get { return false; } }

        public bool Contains(string entryName) { return _Entries.ContainsKey(entryName); }

        public ObjectId GetAt(string entryName)
        {
            ObjectId id;
            if (!_Entries.TryGetValue(entryName, out id)) throw new AcException(ErrorStatus.KeyNotFound);
            return id;
        }

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (newValue.Database == null) Database.AddDBObject(newValue);
            newValue.OwnerId = ObjectId;
            _Entries[searchKey] = newValue.ObjectId;
            return newValue.ObjectId;
        }

        public void Remove(string entryName)
        {
            ObjectId id = GetAt(entryName);
            _Entries.Remove(entryName);
            // This stub marks the removed object erased; AutoCAD's Remove only detaches the entry
            // and returns its id, leaving the object unerased.
            id._Object.IsErased = true;
        }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract class SymbolTable : DBObject
    {
        private readonly List<SymbolTableRecord> _Records = new List<SymbolTableRecord>();

        public bool Has(string key) { return Find(key) != null; }

        public ObjectId this[string key]
        {
            get
            {
                var record = Find(key);
                if (record == null) throw new AcException(ErrorStatus.KeyNotFound);
                return record.ObjectId;
            }
        }

        private SymbolTableRecord Find(string key)
        {
            return _Records.FirstOrDefault(x => !x.IsErased && string.Equals(x.Name, key, StringComparison.OrdinalIgnoreCase));
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            // There is no duplicate-name check: AutoCAD rejects a record whose name is already in
            // the table, but this stub appends it, and later lookups by name find the first
            // unerased match.
            if (value.Database == null) Database.AddDBObject(value);
            value.OwnerId = ObjectId;
            _Records.Add(value);
            return value.ObjectId;
        }
    }

    public class BlockTable : SymbolTable { }

    public class LayerTable : SymbolTable { }

    public class RegAppTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsLocked { get; set; }
    }

    public class RegAppTableRecord : SymbolTableRecord { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";

        private readonly List<Entity> _Entities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.Database == null) Database.AddDBObject(entity);
            entity.OwnerId = ObjectId;
            _Entities.Add(entity);
            return entity.ObjectId;
        }

        /// <summary>The references of this block: block references anywhere in the database that point at it.</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            // directOnly and forceValidity are ignored, so only references that point straight at
            // this block are found, whereas AutoCAD with directOnly false also reports references
            // nested in other blocks.
            var ids = new ObjectIdCollection();
            Database.Objects.OfType<BlockReference>().Where(x => !x.IsErased && x.BlockTableRecord == ObjectId).ToList().ForEach(x => ids.Add(x.ObjectId));
            return ids;
        }

        public IEnumerator<ObjectId> GetEnumerator() { return _Entities.Where(x => !x.IsErased).Select(x => x.ObjectId).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Entity : DBObject
    {
        private readonly Dictionary<SubentityId, Color> _SubentityColors = new Dictionary<SubentityId, Color>();
        private string _Layer = "0";

        public string Layer { get { return _Layer; } set { _Layer = value; } }

        /// <summary>Name of the block that owns the entity.</summary>
        public string BlockName { get { return OwnerId.IsNull ? string.Empty : ((BlockTableRecord)OwnerId._Object).Name; } }

        internal int FaceCount { get; set; }
        internal int EdgeCount { get; set; }

        internal IEnumerable<SubentityId> GetSubentities(SubentityType type)
        {
            return Enumerable.Range(1, type == SubentityType.Face ? FaceCount : EdgeCount).Select(i => new SubentityId(type, new IntPtr(i)));
        }

        public Color GetSubentityColor(SubentityId subentityId)
        {
            Color color;
            if (!_SubentityColors.TryGetValue(subentityId, out color)) throw new AcException(ErrorStatus.KeyNotFound);
            return color;
        }

        public void SetSubentityColor(SubentityId subentityId, Color color)
        {
            if (!IsWriteEnabled) throw new AcException(ErrorStatus.InvalidInput);
            _SubentityColors[subentityId] = color;
        }

        /// <summary>Entities with faces and edges answer the sub-entity id protocol extension.</summary>
        public override IntPtr QueryX(RXClass protocolClass)
        {
            if (FaceCount + EdgeCount > 0 && protocolClass.IsDerivedFrom(RXObject.GetClass(typeof(AssocPersSubentityIdPE))))
            {
                return AssocPersSubentityIdPE.Pointer;
            }
            return IntPtr.Zero;
        }
    }

    public class Solid3d : Entity
    {
        /// <summary>Makes the solid a box: six faces and twelve edges.</summary>
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            // The lengths are ignored and no geometry is made; only the face and edge counts are
            // set, unlike AutoCAD, which builds a box of those sizes.
            FaceCount = 6;
            EdgeCount = 12;
        }
    }

    public class Surface : Entity { }

    public class Region : Entity { }

    public class Body : Entity
    {
        /// <summary>Writes a plain text file that names each exported body (type and handle).</summary>
        public static void AcisOut(string fileName, DBObjectCollection entities)
        {
            using (var writer = new StreamWriter(fileName))
            {
                // Unlike AutoCAD's AcisOut, which writes ACIS solid data, this output holds no
                // geometry.
                writer.WriteLine("stand-in ACIS file");
                foreach (DBObject entity in entities)
                {
                    writer.WriteLine("body: {0} {1}", entity.GetType().Name, entity.Handle);
                }
            }
        }
    }

    public class BlockReference : Entity
    {
        /// <summary>A reference to the block placed at the position: its transform moves the block's origin there.</summary>
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            BlockTableRecord = blockTableRecord;
            BlockTransform = new Matrix3d(new double[] { 1, 0, 0, position.X, 0, 1, 0, position.Y, 0, 0, 1, position.Z, 0, 0, 0, 1 });
        }

        public ObjectId BlockTableRecord { get; private set; }

        public Matrix3d BlockTransform { get; private set; }
    }

    public struct SubentityId
    {
        internal SubentityId(SubentityType type, IntPtr index) : this()
        {
            Type = type;
            IndexPtr = index;
        }

        internal SubentityType Type { get; private set; }
        public IntPtr IndexPtr { get; private set; }

        public override string ToString() { return string.Format("{0} {1}", Type, IndexPtr); }
    }

    /// <summary>Protocol extension that lists an entity's faces and edges.</summary>
    public class AssocPersSubentityIdPE : RXObject
    {
        private static readonly AssocPersSubentityIdPE _Instance = new AssocPersSubentityIdPE();
        internal static readonly IntPtr Pointer = GCHandle.ToIntPtr(GCHandle.Alloc(_Instance));

        public SubentityId[] GetAllSubentities(Entity entity, SubentityType subentType)
        {
            return entity.GetSubentities(subentType).ToArray();
        }
    }

    public sealed class TransactionManager
    {
        private readonly Database _Database;

        internal TransactionManager(Database database) { _Database = database; }

        public Transaction StartTransaction() { return new Transaction(_Database); }
    }

    public class Transaction : IDisposable
    {
        private readonly Database _Database;
        private readonly List<DBObject> _Opened = new List<DBObject>();

        internal Transaction(Database database) { _Database = database; }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (id.IsNull) throw new AcException(ErrorStatus.NullObjectId);
            var dbObject = id._Object;
            if (dbObject.IsErased && !openErased) throw new AcException(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite) dbObject.UpgradeOpen();
            _Opened.Add(dbObject);
            return dbObject;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && obj.Database == null) _Database.AddDBObject(obj);
            obj.IsNewObject = add;
            _Opened.Add(obj);
        }

        /// <summary>Closes the opened objects; a change made through them marks the database modified.</summary>
        public void Commit()
        {
            if (_Opened.Any(x => x.IsModified || x.IsNewObject)) _Database.IsModified = true;
            Close();
        }

        /// <summary>
        /// Abort and Dispose only clear the open flags and keep every change, while AutoCAD rolls
        /// back the changes of a transaction that is aborted or disposed without a commit.
        /// </summary>
        public void Abort() { Close(); }

        private void Close()
        {
            _Opened.ForEach(x => { x.IsWriteEnabled = false; x.IsModified = false; x.IsNewObject = false; });
            _Opened.Clear();
        }

        public void Dispose() { Close(); }
    }

    public class Database
    {
        private static readonly Dictionary<string, Database> _Saved = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);
        private readonly List<DBObject> _Objects = new List<DBObject>();
        private long _HandleSeed = 1;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // buildDefaultDrawing and noDocument are ignored: the tables, both spaces, layer 0 and
            // the ACAD application are always built, whereas AutoCAD gives an empty database,
            // ready for reading a file, when buildDefaultDrawing is false.
            TransactionManager = new TransactionManager(this);
            var blockTable = new BlockTable();
            BlockTableId = AddDBObject(blockTable);
            var layerTable = new LayerTable();
            LayerTableId = AddDBObject(layerTable);
            var regAppTable = new RegAppTable();
            RegAppTableId = AddDBObject(regAppTable);
            CurrentSpaceId = blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            blockTable.Add(new BlockTableRecord { Name = "*Paper_Space" });
            layerTable.Add(new LayerTableRecord { Name = "0" });
            regAppTable.Add(new RegAppTableRecord { Name = "ACAD" });
            IsModified = false;
        }

        internal IEnumerable<DBObject> Objects { get { return _Objects; } }

        internal bool IsModified { get; set; }

        public TransactionManager TransactionManager { get; private set; }
        public string Filename { get; internal set; }
        public UnitsValue Insunits { get; set; }
        /// <summary>
        /// Lunits, Measurement, OriginalFileVersion and SecurityParameters are fixed values here,
        /// unlike AutoCAD, where they come from the drawing and Lunits can be set.
        /// </summary>
        public int Lunits { get { return 2; } }
        public int Aunits { get; set; }
        public MeasurementValue Measurement { get { return MeasurementValue.Metric; } }
        public DwgVersion OriginalFileVersion { get { return DwgVersion.Current; } }
        public SecurityParameters SecurityParameters { get { return null; } }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId CurrentSpaceId { get; private set; }

        public ObjectId AddDBObject(DBObject obj)
        {
            obj.Database = this;
            obj._Handle = new Handle(_HandleSeed++);
            _Objects.Add(obj);
            IsModified = true;
            return obj.ObjectId;
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            var found = _Objects.FirstOrDefault(x => x.Handle.Value == handle.Value);
            id = found == null ? ObjectId.Null : found.ObjectId;
            return found != null;
        }

        /// <summary>
        /// Keeps this database as the drawing of the file, for a later open in this session, and writes a
        /// plain text file listing its objects. A folder that doesn't exist is a file access error.
        /// </summary>
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, SecurityParameters security)
        {
            // bBakAndRename, version and security are ignored, and the file written is text, not
            // DWG.
            var path = Path.GetFullPath(fileName);
            if (!Directory.Exists(Path.GetDirectoryName(path))) throw new AcException(ErrorStatus.FileAccessErr);
            using (var writer = new StreamWriter(path))
            {
                writer.WriteLine("stand-in drawing {0}", Path.GetFileName(path));
                _Objects.Where(x => !x.IsErased).ToList().ForEach(x => writer.WriteLine("{0} {1}", x.Handle, x.GetType().Name));
            }
            lock (_Saved) { _Saved[path] = this; }
            Filename = path;
            IsModified = false;
        }

        internal static Database Read(string fileName)
        {
            var path = Path.GetFullPath(fileName);
            Database database;
            lock (_Saved)
            {
                // A path not saved in this session gives a fresh default drawing instead of an
                // error, unlike reading a missing file in AutoCAD.
                if (!_Saved.TryGetValue(path, out database)) database = new Database(true, false);
            }
            database.Filename = path;
            return database;
        }
    }
}
