// Stand-in for the Inventor API (COM interop, namespace Inventor): documents (part and assembly), their
// component definitions, occurrences, property sets, attribute sets and private storage, all kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Inventor
{
    public class Documents : InventorCollection<_Document>
    {
        readonly Application application;
        readonly Dictionary<string, _Document> saved = new Dictionary<string, _Document>(StringComparer.OrdinalIgnoreCase);

        internal Documents(Application application) { this.application = application; }

        internal _Document Active { get; private set; }

        /// <summary>Creates a new part or assembly document and makes it the active one.</summary>
        public _Document Add(DocumentTypeEnum DocumentType, string TemplateFileName = "", bool CreateVisible = true)
        {
            // TemplateFileName and CreateVisible are ignored here, so every new document is
            // visible and has no template content; Inventor builds the new document from the named
            // template and can create it hidden.
            _Document document = DocumentType == DocumentTypeEnum.kAssemblyDocumentObject
                ? (_Document)new AssemblyDocument(application) : new PartDocumentObject(application);
            AddItem(document);
            application.ApplicationEvents.RaiseInitializeDocument(document);
            Activate(document);
            return document;
        }

        /// <summary>Opens a document saved earlier in this session under that name; the stand-in reads no files.</summary>
        public _Document Open(string FullDocumentName, bool OpenVisible = true)
        {
            _Document document;
            if (!saved.TryGetValue(FullDocumentName, out document))
            {
                throw new FileNotFoundException("The stand-in host opens only documents saved in this session", FullDocumentName);
            }
            if (!Items.Contains(document))
            {
                AddItem(document);
                application.ApplicationEvents.RaiseInitializeDocument(document);
            }
            Activate(document);
            application.ApplicationEvents.Raise("Open", document, EventTimingEnum.kAfter);
            return document;
        }

        internal void Activate(_Document document)
        {
            Active = document;
            application.ApplicationEvents.Raise("Activate", document, EventTimingEnum.kAfter);
            application.ApplicationEvents.RaiseActivateView(document.Views[1]);
        }

        internal void Saved(_Document document) { saved[document.FullFileName] = document; }

        public void CloseAll(bool UnreferencedOnly)
        {
            // UnreferencedOnly is ignored, so every open document is closed even when another
            // document still references it; in Inventor, passing true closes only the unreferenced
            // ones.
            foreach (_Document document in Items.ToList())
            {
                document.Close(true);
            }
        }

        internal void Closed(_Document document)
        {
            Items.Remove(document);
            Active = Items.LastOrDefault();
        }
    }

    public class DocumentsEnumerator : InventorCollection<Document>
    {
        internal DocumentsEnumerator(IEnumerable<Document> documents) : base(documents) { }
    }

    /// <summary>All members of a document; _Document and the typed documents derive from it.</summary>
    public class Document
    {
        static int documentCounter;

        readonly Dictionary<string, object> keyed = new Dictionary<string, object>();
        readonly Dictionary<string, Dictionary<string, byte[]>> privateStorages = new Dictionary<string, Dictionary<string, byte[]>>();
        int nextKey;
        int nextTransientKey;

        internal Document(Application application, DocumentTypeEnum type, string extension)
        {
            Application = application;
            DocumentType = type;
            int number = ++documentCounter;
            InternalName = "{" + new Guid(number, 0, 0, new byte[8]).ToString().ToUpperInvariant() + "}";
            DisplayName = (type == DocumentTypeEnum.kAssemblyDocumentObject ? "Assembly" : "Part") + number + extension;
            FullFileName = "";
            ReferenceKeyManager = new ReferenceKeyManager(this);
            UnitsOfMeasure = new UnitsOfMeasure();
            PropertySets = new PropertySets();
            AttributeManager = new AttributeManager(this);
            AttributeSets = new AttributeSets();
            Views = new Views(this);
            GraphicsDataSetsCollection = new GraphicsDataSetsCollection();
            RenderStyles = new RenderStyles();
            SelectSet = new ObjectCollection();
            DocumentEvents = new DocumentEvents();
            EnvironmentManager = new EnvironmentManager(this,
                application.UserInterfaceManager.Environments[type == DocumentTypeEnum.kAssemblyDocumentObject
                    ? UserInterfaceManager.AssemblyEnvironmentName : UserInterfaceManager.PartEnvironmentName]);
        }

        public Application Application { get; private set; }
        public DocumentTypeEnum DocumentType { get; private set; }
        public string InternalName { get; private set; }
        public string DisplayName { get; set; }
        public string FullFileName { get; set; }
        public string FullDocumentName { get { return FullFileName; } }
        public bool Dirty { get; set; }
        public ReferenceKeyManager ReferenceKeyManager { get; private set; }
        public UnitsOfMeasure UnitsOfMeasure { get; private set; }
        public PropertySets PropertySets { get; private set; }
        public AttributeManager AttributeManager { get; private set; }
        public AttributeSets AttributeSets { get; private set; }
        public int UpdateCount { get; private set; }
        public Views Views { get; private set; }
        public GraphicsDataSetsCollection GraphicsDataSetsCollection { get; private set; }
        public RenderStyles RenderStyles { get; private set; }
        public ObjectCollection SelectSet { get; private set; }
        public DocumentEvents DocumentEvents { get; private set; }
        public EnvironmentManager EnvironmentManager { get; private set; }

        /// <summary>The file of the document and the files of the documents it places.</summary>
        public File File
        {
            get
            {
                AssemblyDocument assembly = this as AssemblyDocument;
                IEnumerable<Document> referenced = assembly != null ? assembly.AllReferencedDocuments.Items : Enumerable.Empty<Document>();
                // Every document referenced at any depth is listed here as a direct reference of
                // this file, and each of those files lists no references of its own. Inventor's
                // File gives only the direct references, and nested files carry their own
                // references.
                return new File(FullFileName, referenced.Select(d => new File(d.FullFileName, Enumerable.Empty<File>())));
            }
        }

        /// <summary>Makes the document the active one.</summary>
        public void Activate() { Application.Documents.Activate((_Document)this); }

        /// <summary>
        /// SaveDependents and DocumentsToSave are ignored, so only this document is saved;
        /// Inventor's Save2 can also save the dependent documents.
        /// </summary>
        public void Save2(bool SaveDependents = true, object DocumentsToSave = null) { Save(); }

        /// <summary>Documents that place this one as an occurrence.</summary>
        public DocumentsEnumerator ReferencingDocuments { get { return new DocumentsEnumerator(ReferencingList); } }

        internal readonly List<Document> ReferencingList = new List<Document>();

        /// <summary>
        /// Update and RequestUpdate only count calls in UpdateCount and recompute nothing, unlike
        /// Inventor, where they rebuild the document.
        /// </summary>
        public void Update() { UpdateCount++; }

        public void RequestUpdate() { UpdateCount++; }

        /// <summary>Saves the document; a handler cancelling the save before it happens leaves it unsaved.</summary>
        public void Save() { Save(FullFileName, false); }

        /// <summary>A copy is written under its own name: the document keeps its name and stays as it is.</summary>
        void Save(string fileName, bool copy)
        {
            NameValueMap context = new NameValueMap();
            context.Add("SaveFileName", fileName);
            if (Application.ApplicationEvents.RaiseCancelable("Save", (_Document)this, EventTimingEnum.kBefore, context) == HandlingCodeEnum.kEventCanceled)
            {
                return;
            }
            if (!copy)
            {
                Dirty = false;
                Application.Documents.Saved((_Document)this);
            }
            Application.ApplicationEvents.RaiseCancelable("Save", (_Document)this, EventTimingEnum.kAfter, context);
        }

        public void SaveAs(string FileName, bool SaveCopyAs)
        {
            if (!SaveCopyAs)
            {
                FullFileName = FileName;
                DisplayName = Path.GetFileName(FileName.Replace('\\', '/'));
            }
            Save(FileName, SaveCopyAs);
        }

        public void Close(bool SkipSave = false)
        {
            // Only the before timing of the close event is raised here, and SkipSave is ignored
            // because nothing is ever written; Inventor also raises the close event after the
            // document is closed.
            Application.ApplicationEvents.Raise("Close", (_Document)this, EventTimingEnum.kBefore);
            Application.Documents.Closed((_Document)this);
        }

        public HighlightSet CreateHighlightSet() { return new HighlightSet(); }

        public bool HasPrivateStorage(string StorageName) { return privateStorages.ContainsKey(StorageName); }

        /// <summary>Returns the document's named storage as an object the add-in casts to the OLE IStorage interface.</summary>
        public object GetPrivateStorage(string StorageName, bool CreateIfNecessary)
        {
            Dictionary<string, byte[]> streams;
            if (!privateStorages.TryGetValue(StorageName, out streams))
            {
                if (!CreateIfNecessary)
                {
                    return null;
                }
                streams = new Dictionary<string, byte[]>();
                privateStorages.Add(StorageName, streams);
            }
            return new PrivateStorage(streams).GetTransparentProxy();
        }

        /// <summary>The bytes of a stream in a private storage, or null.</summary>
        public byte[] GetPrivateStream(string storageName, string streamName)
        {
            Dictionary<string, byte[]> streams;
            byte[] data;
            return privateStorages.TryGetValue(storageName, out streams) && streams.TryGetValue(streamName, out data) ? data : null;
        }

        internal IEnumerable<object> KeyedObjects { get { return keyed.Values; } }

        internal int NewTransientKey() { return ++nextTransientKey; }

        internal string Register(string prefix, object item)
        {
            string key = prefix + (++nextKey);
            keyed.Add(key, item);
            return key;
        }

        /// <summary>Finds an object by its key path: "B3" in this document, "O2/B3" through an occurrence, "O2/O1/B3"
        /// through an occurrence and its sub-occurrences; the proxy is the one the occurrence path gives.</summary>
        internal object Resolve(string path)
        {
            string[] keys = path.Split('/');
            object item;
            if (!keyed.TryGetValue(keys[0], out item))
            {
                return null;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                ComponentOccurrence occurrence = item as ComponentOccurrence;
                if (occurrence == null)
                {
                    return null;
                }
                string subPath = string.Join("/", keys, 0, i + 1);
                item = occurrence.SubOccurrences.Items.FirstOrDefault(o => o.Path == subPath);
                if (item == null && i == keys.Length - 1)
                {
                    object native = occurrence.Definition.Document.Resolve(keys[i]);
                    if (native != null)
                    {
                        occurrence.CreateGeometryProxy(native, out item);
                    }
                }
            }
            return item;
        }
    }

    public class _Document : Document
    {
        internal _Document(Application application, DocumentTypeEnum type, string extension) : base(application, type, extension) { }
    }

    public class PartDocument : _Document
    {
        internal PartDocument(Application application) : base(application, DocumentTypeEnum.kPartDocumentObject, ".ipt")
        {
            ComponentDefinition = new PartComponentDefinition(this);
        }

        public PartComponentDefinition ComponentDefinition { get; private set; }
    }

    /// <summary>The part document object the host makes: like a COM object, it is of its own class, not of the PartDocument type add-ins name.</summary>
    sealed class PartDocumentObject : PartDocument
    {
        internal PartDocumentObject(Application application) : base(application) { }
    }

    public class _AssemblyDocument : _Document
    {
        internal _AssemblyDocument(Application application) : base(application, DocumentTypeEnum.kAssemblyDocumentObject, ".iam") { }
    }

    public class AssemblyDocument : _AssemblyDocument
    {
        internal AssemblyDocument(Application application) : base(application)
        {
            ComponentDefinition = new AssemblyComponentDefinition(this);
        }

        public AssemblyComponentDefinition ComponentDefinition { get; private set; }

        public DocumentsEnumerator AllReferencedDocuments
        {
            get
            {
                List<Document> documents = new List<Document>();
                CollectReferences(ComponentDefinition, documents);
                return new DocumentsEnumerator(documents);
            }
        }

        static void CollectReferences(AssemblyComponentDefinition definition, List<Document> documents)
        {
            foreach (ComponentOccurrence occurrence in definition.Occurrences)
            {
                Document document = occurrence.Definition.Document;
                if (!documents.Contains(document))
                {
                    documents.Add(document);
                }
                AssemblyComponentDefinition sub = occurrence.Definition as AssemblyComponentDefinition;
                if (sub != null)
                {
                    CollectReferences(sub, documents);
                }
            }
        }
    }

    public class ComponentDefinition
    {
        internal ComponentDefinition(Document document)
        {
            Document = document;
            Parameters = new Parameters(document);
            SurfaceBodies = new SurfaceBodies();
            Features = new PartFeatures(document);
            Sketches = new PlanarSketches();
            iMateDefinitions = new iMateDefinitions();
            ClientGraphicsCollection = new ClientGraphicsCollection();
        }

        public ClientGraphicsCollection ClientGraphicsCollection { get; private set; }

        public Document Document { get; private set; }
        public Parameters Parameters { get; private set; }
        public SurfaceBodies SurfaceBodies { get; private set; }
        public PartFeatures Features { get; private set; }
        public PlanarSketches Sketches { get; private set; }
        public iMateDefinitions iMateDefinitions { get; private set; }
        public virtual ObjectTypeEnum Type { get { return ObjectTypeEnum.kPartComponentDefinitionObject; } }
    }

    public class PartComponentDefinition : ComponentDefinition
    {
        internal PartComponentDefinition(Document document) : base(document)
        {
            WorkSurfaces = new WorkSurfaces();
        }

        public WorkSurfaces WorkSurfaces { get; private set; }
        public Material Material { get; set; }

        /// <summary>Host's part: a block-shaped solid body (6 faces, 12 edges, 8 vertices), as an extrusion of a rectangle gives.</summary>
        public SurfaceBody AddBlock(string name)
        {
            SurfaceBody body = SurfaceBody.CreateBlock(Document, this, name);
            SurfaceBodies.AddItem(body);
            return body;
        }
    }

    public class AssemblyComponentDefinition : ComponentDefinition
    {
        internal AssemblyComponentDefinition(Document document) : base(document)
        {
            Occurrences = new ComponentOccurrences(this);
            Constraints = new AssemblyConstraints();
            OccurrencePatterns = new OccurrencePatterns();
        }

        public ComponentOccurrences Occurrences { get; private set; }
        public AssemblyConstraints Constraints { get; private set; }
        public OccurrencePatterns OccurrencePatterns { get; private set; }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kAssemblyComponentDefinitionObject; } }
    }

    public class Material
    {
        public string Name { get; set; }
        public string InternalName { get; set; }
    }

    public class WorkSurfaces : InventorCollection<WorkSurface> { }

    public class WorkSurface
    {
        public SurfaceBodies SurfaceBodies { get; private set; }
    }

    public class ComponentOccurrences : InventorCollection<ComponentOccurrence>
    {
        readonly AssemblyComponentDefinition owner;

        internal ComponentOccurrences(AssemblyComponentDefinition owner) { this.owner = owner; }

        /// <summary>Places a part or assembly document in the assembly at the given position.</summary>
        public ComponentOccurrence AddByComponentDefinition(ComponentDefinition ComponentDefinition, Matrix Position)
        {
            ComponentOccurrence occurrence = new ComponentOccurrence(owner.Document, ComponentDefinition, Position, null);
            AddItem(occurrence);
            ComponentDefinition.Document.ReferencingList.Add(owner.Document);
            return occurrence;
        }

        public ComponentOccurrencesEnumerator AllLeafOccurrences
        {
            get
            {
                List<ComponentOccurrence> leaves = new List<ComponentOccurrence>();
                foreach (ComponentOccurrence occurrence in Items)
                {
                    occurrence.CollectLeaves(leaves);
                }
                return new ComponentOccurrencesEnumerator(leaves);
            }
        }
    }

    public class ComponentOccurrencesEnumerator : InventorCollection<ComponentOccurrence>
    {
        internal ComponentOccurrencesEnumerator(IEnumerable<ComponentOccurrence> items) : base(items) { }
    }

    public class ComponentOccurrence
    {
        readonly Dictionary<object, object> proxies = new Dictionary<object, object>();
        readonly Document owner;
        readonly string key;

        internal ComponentOccurrence(Document owner, ComponentDefinition definition, Matrix position, ComponentOccurrence parent)
        {
            this.owner = owner;
            Definition = definition;
            Transformation = position ?? new Matrix();
            ParentOccurrence = parent;
            key = owner.Register("O", this);
            // The number after the colon is the document-wide key counter. That counter is shared
            // by every object this document registers, so a first placement can get a number above
            // 1 (Part2:3, for example). Inventor numbers the occurrences of each placed document
            // separately, starting at 1.
            Name = definition.Document.DisplayName.Split('.')[0] + ":" + key.Substring(1);
            AttributeSets = new AttributeSets();
        }

        /// <summary>A proxy of a sub-assembly's occurrence: it shares the native's key and definition.</summary>
        internal ComponentOccurrence(ComponentOccurrence containing, ComponentOccurrence native)
        {
            owner = native.owner;
            key = native.key;
            Definition = native.Definition;
            ParentOccurrence = containing;
            Name = native.Name;
            AttributeSets = native.AttributeSets;
        }

        internal string Path { get { return ParentOccurrence == null ? key : ParentOccurrence.Path + "/" + key; } }

        public string Name { get; set; }
        public ComponentDefinition Definition { get; private set; }
        public virtual Matrix Transformation { get; set; }
        public bool Suppressed { get; set; }
        public bool Visible { get; set; } = true;
        public ComponentOccurrence ParentOccurrence { get; private set; }
        public AttributeSets AttributeSets { get; private set; }
        public virtual ObjectTypeEnum Type { get { return ObjectTypeEnum.kComponentOccurrenceObject; } }

        public SurfaceBodies SurfaceBodies
        {
            get
            {
                SurfaceBodies bodies = new SurfaceBodies();
                foreach (SurfaceBody body in Definition.SurfaceBodies)
                {
                    bodies.AddItem(Proxy(body));
                }
                return bodies;
            }
        }

        public ComponentOccurrencesEnumerator SubOccurrences
        {
            get
            {
                AssemblyComponentDefinition sub = Definition as AssemblyComponentDefinition;
                List<ComponentOccurrence> items = new List<ComponentOccurrence>();
                if (sub != null)
                {
                    foreach (ComponentOccurrence child in sub.Occurrences)
                    {
                        items.Add(Proxy(child));
                    }
                }
                return new ComponentOccurrencesEnumerator(items);
            }
        }

        internal void CollectLeaves(List<ComponentOccurrence> leaves)
        {
            ComponentOccurrencesEnumerator subs = SubOccurrences;
            if (subs.Count == 0)
            {
                leaves.Add(this);
            }
            foreach (ComponentOccurrence sub in subs)
            {
                sub.CollectLeaves(leaves);
            }
        }

        public void GetReferenceKey(ref byte[] ReferenceKey, int KeyContext = 0)
        {
            // KeyContext is ignored; the key comes only from the occurrence path.
            ReferenceKey = ReferenceKeyManager.MakeKey(Path);
        }

        /// <summary>Gives the proxy of an object of the placed definition in this occurrence's context; the same object each time.</summary>
        public void CreateGeometryProxy(object Geometry, out object Result)
        {
            if (!proxies.TryGetValue(Geometry, out Result))
            {
                if (Geometry is SurfaceBody) Result = new SurfaceBodyProxy(this, (SurfaceBody)Geometry);
                else if (Geometry is Face) Result = new FaceProxy(this, (Face)Geometry);
                else if (Geometry is Edge) Result = new EdgeProxy(this, (Edge)Geometry);
                else if (Geometry is Vertex) Result = new VertexProxy(this, (Vertex)Geometry);
                else if (Geometry is ComponentOccurrence) Result = new ComponentOccurrenceProxy(this, (ComponentOccurrence)Geometry);
                else throw new ArgumentException("No proxy for this object", "Geometry");
                proxies.Add(Geometry, Result);
            }
        }

        /// <summary>CreateGeometryProxy for the stand-in's own use: the proxy as the native object's type.</summary>
        internal T Proxy<T>(T native)
        {
            object proxy;
            CreateGeometryProxy(native, out proxy);
            return (T)proxy;
        }
    }

    public class ComponentOccurrenceProxy : ComponentOccurrence
    {
        internal ComponentOccurrenceProxy(ComponentOccurrence containing, ComponentOccurrence native)
            : base(containing, native)
        {
            NativeObject = native;
            ContainingOccurrence = containing;
        }

        public ComponentOccurrence NativeObject { get; private set; }
        public ComponentOccurrence ContainingOccurrence { get; private set; }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kComponentOccurrenceProxyObject; } }

        /// <summary>Placed within the containing occurrence as both are placed now: the native's placement, then the containing one's.</summary>
        public override Matrix Transformation
        {
            get
            {
                Matrix transformation = new Matrix();
                transformation.MultiplyBy(ContainingOccurrence.Transformation);
                transformation.MultiplyBy(NativeObject.Transformation);
                return transformation;
            }
        }
    }

    public class PropertySets : InventorCollection<PropertySet>
    {
        public PropertySet this[string name]
        {
            get
            {
                PropertySet set = Items.FirstOrDefault(s => s.Name == name);
                if (set == null)
                {
                    throw new ArgumentException("No property set named " + name);
                }
                return set;
            }
        }

        public PropertySet Add(string Name, object InternalName = null)
        {
            // InternalName is ignored and the set gets no identifier of its own; in Inventor, it
            // becomes the property set's identifier. Two sets with the same name can be added, and
            // the name indexer returns the first one.
            PropertySet set = new PropertySet(this, Name);
            AddItem(set);
            return set;
        }

        internal void Remove(PropertySet set) { Items.Remove(set); }

        public bool PropertySetExists(string Name, out object PropertySet)
        {
            PropertySet = Items.FirstOrDefault(s => s.Name == Name);
            return PropertySet != null;
        }
    }

    public class PropertySet : InventorCollection<Property>
    {
        readonly PropertySets owner;

        internal PropertySet(PropertySets owner, string name) { this.owner = owner; Name = name; }

        public string Name { get; private set; }

        public Property this[string name]
        {
            get
            {
                Property property = Items.FirstOrDefault(p => p.Name == name);
                if (property == null)
                {
                    throw new ArgumentException("No property named " + name);
                }
                return property;
            }
        }

        public Property Add(object PropValue, string Name = "", object PropId = null)
        {
            // PropId is ignored, so a property is found only by its name or position; Inventor
            // also assigns and looks properties up by this identifier.
            Property property = new Property { Name = Name, Value = PropValue };
            AddItem(property);
            return property;
        }

        public void Delete() { owner.Remove(this); }
    }

    public class Property
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public string Expression
        {
            get { return Value == null ? null : Value.ToString(); }
            set { Value = value; }
        }
    }
}
