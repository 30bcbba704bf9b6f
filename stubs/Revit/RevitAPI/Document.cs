// Stand-in for the Revit API (RevitAPI.dll): the in-memory document, its transactions, units,
// views, collectors and filters, and SAT export as a plain text file naming each exported element
// and its faces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private static int documentCounter;
        internal readonly List<Element> elements = new List<Element>();
        internal readonly Dictionary<int, Element> elementsById = new Dictionary<int, Element>();
        private int nextId = 1000;
        private Units units;
        internal Transaction openTransaction;
        private ProjectInfo projectInfo;

        internal Document(Application application, bool isFamilyDocument, string title, UnitSystem unitSystem)
        {
            Application = application;
            IsFamilyDocument = isFamilyDocument;
            Title = title;
            DocumentId = ++documentCounter;
            units = new Units(unitSystem);
            foreach (BuiltInCategory c in Enum.GetValues(typeof(BuiltInCategory)))
                if (c != BuiltInCategory.INVALID) Settings.Categories.items[c] = new Category(this, c);
            FamilyCreate = isFamilyDocument ? new Creation.FamilyItemFactory(this) : null;
            building = true;
            if (!isFamilyDocument) Phases.items.Add(new Phase(this, "Existing"));
            Phases.items.Add(new Phase(this, "New Construction"));
            projectInfo = new ProjectInfo(this);
            new ViewFamilyType(this, "3D View", ViewFamily.ThreeDimensional);
            new ViewFamilyType(this, "Floor Plan", ViewFamily.FloorPlan);
            new View3D(this, "{3D}");
            building = false;
        }
        private bool building;

        public Application Application { get; }
        public string Title { get; private set; }
        public string PathName { get; private set; } = string.Empty;
        public bool IsFamilyDocument { get; }
        public bool IsModified { get; private set; }
        /// <summary>Stand-in: the number the document events carry as DocumentId.</summary>
        public int DocumentId { get; }
        public ProjectInfo ProjectInformation => IsFamilyDocument ? null : projectInfo;
        public Settings Settings { get; } = new Settings();
        public PhaseArray Phases { get; } = new PhaseArray();
        public Creation.FamilyItemFactory FamilyCreate { get; }

        internal void CheckModifiable()
        {
            if (!building && openTransaction == null)
                throw new InvalidOperationException("Attempt to modify the model outside of transaction.");
        }

        internal void Register(Element element)
        {
            CheckModifiable();
            element.Id = new ElementId(nextId++);
            element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.IntegerValue.ToString("x8");
            elements.Add(element);
            elementsById[element.Id.IntegerValue] = element;
            openTransaction?.added.Add(element.Id);
            IsModified = true;
        }

        public Element GetElement(ElementId id)
        {
            if (id == null) return null;
            elementsById.TryGetValue(id.IntegerValue, out var e);
            return e;
        }

        public Element GetElement(string uniqueId) => elements.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        /// <summary>Deletes the element and the elements it hosts.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            CheckModifiable();
            var element = GetElement(elementId);
            if (element == null) throw new ArgumentException("The element does not exist in the document.", nameof(elementId));
            var deleted = new List<ElementId>();
            foreach (var hosted in elements.Where(e => (e is FamilyInstance fi && fi.Host == element) || (e is Opening o && o.Host == element)).ToList())
                deleted.AddRange(Delete(hosted.Id));
            elements.Remove(element);
            elementsById.Remove(elementId.IntegerValue);
            deleted.Add(elementId);
            openTransaction?.deleted.Add(elementId);
            foreach (var v in elements.OfType<View>()) v.hiddenElements.Remove(elementId.IntegerValue);
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.ToList().SelectMany(Delete).ToList();

        public Units GetUnits() => units.Copy();
        public void SetUnits(Units units) { CheckModifiable(); this.units = units.Copy(); }

        /// <summary>
        /// Writes one SAT stand-in file per view: name.sat for one view, name-viewName.sat for several.
        /// Each file names the elements the view shows and their faces' stable references.
        /// </summary>
        public bool Export(string folder, string name, ICollection<ElementId> views, SATExportOptions options)
        {
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException(folder);
            var baseName = name.EndsWith(".sat", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
            foreach (var viewId in views)
            {
                var view = (View)GetElement(viewId);
                var file = Path.Combine(folder, views.Count == 1 ? baseName + ".sat" : baseName + "-" + view.Name + ".sat");
                var lines = new List<string> { "SAT stand-in", "View: " + view.Name };
                foreach (var e in elements.Where(e => e.boxMin != null && view.Shows(e)))
                {
                    var geometry = e.get_Geometry(new Options { ComputeReferences = true });
                    var solids = geometry.OfType<Solid>().Concat(geometry.OfType<GeometryInstance>().SelectMany(g => g.SymbolGeometry.OfType<Solid>())).ToList();
                    if (solids.All(s => s.Faces.Size == 0)) continue;
                    lines.Add("Element: " + e.UniqueId + " " + e.Name);
                    foreach (var s in solids)
                        foreach (Face f in s.Faces)
                            lines.Add("Face: " + f.Reference.ConvertToStableRepresentation(this));
                }
                File.WriteAllLines(file, lines);
            }
            return true;
        }

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (File.Exists(filepath) && (options == null || !options.OverwriteExistingFile)) throw new InvalidOperationException("The file already exists.");
            var original = PathName;
            Application.ControlledApplication.OnDocumentSavingAs(new DocumentSavingAsEventArgs(this));
            PathName = filepath;
            Title = Path.GetFileNameWithoutExtension(filepath);
            Save();
            Application.ControlledApplication.OnDocumentSavedAs(new DocumentSavedAsEventArgs(this, original));
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(PathName)) throw new InvalidOperationException("The document has never been saved.");
            File.WriteAllText(PathName, "Revit document stand-in: " + Title + Environment.NewLine);
            Application.saved[Path.GetFullPath(PathName)] = this;
            IsModified = false;
        }

        public bool Close() => Close(false);

        public bool Close(bool saveModified)
        {
            if (saveModified && IsModified && !string.IsNullOrEmpty(PathName)) Save();
            Application.ControlledApplication.OnDocumentClosing(new DocumentClosingEventArgs(this));
            Application.documents.Remove(this);
            Application.ControlledApplication.OnDocumentClosed(new DocumentClosedEventArgs(DocumentId, RevitAPIEventStatus.Succeeded));
            return true;
        }

        public void Dispose() { }
    }

    public class SATExportOptions { }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType displayUnits) { DisplayUnits = displayUnits; }
        public DisplayUnitType DisplayUnits { get; set; }
    }

    public class Units
    {
        private readonly Dictionary<UnitType, FormatOptions> formats = new Dictionary<UnitType, FormatOptions>();
        public Units(UnitSystem unitSystem)
        {
            formats[UnitType.UT_Length] = new FormatOptions(unitSystem == UnitSystem.Metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES);
            formats[UnitType.UT_Angle] = new FormatOptions(DisplayUnitType.DUT_DECIMAL_DEGREES);
        }
        public FormatOptions GetFormatOptions(UnitType unitType) => formats.TryGetValue(unitType, out var f) ? f : new FormatOptions(DisplayUnitType.DUT_UNDEFINED);
        internal Units Copy()
        {
            var u = new Units(UnitSystem.Metric);
            foreach (var kv in formats) u.formats[kv.Key] = new FormatOptions(kv.Value.DisplayUnits);
            return u;
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();
        internal readonly List<ElementId> added = new List<ElementId>();
        internal readonly List<ElementId> deleted = new List<ElementId>();

        public Transaction(Document document) { this.document = document; }
        public Transaction(Document document, string name) { this.document = document; this.name = name; }

        private TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionStatus Start()
        {
            if (document.openTransaction != null) throw new InvalidOperationException("Another transaction is open in the document.");
            if (string.IsNullOrEmpty(name)) throw new InvalidOperationException("The transaction has no name.");
            document.openTransaction = this;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Start(string transactionName) { name = transactionName; return Start(); }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            document.openTransaction = null;
            status = TransactionStatus.Committed;
            // Commit never calls the failures preprocessor set through SetFailureHandlingOptions,
            // and the modified list it reports is always empty; Revit runs failure processing
            // during commit and reports modified elements in DocumentChanged.
            if (added.Count > 0 || deleted.Count > 0)
                document.Application.ControlledApplication.OnDocumentChanged(new DocumentChangedEventArgs(document, added.ToList(), deleted.ToList(), new List<ElementId>()));
            return status;
        }

        /// <summary>Ends the transaction; the stand-in keeps no undo record, so changes stay.</summary>
        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            document.openTransaction = null;
            return status = TransactionStatus.RolledBack;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { failureHandlingOptions = options; }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor preprocessor;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { this.preprocessor = preprocessor; return this; }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureDefinitionId
    {
        public FailureDefinitionId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public override bool Equals(object obj) => obj is FailureDefinitionId o && o.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    public static class BuiltInFailures
    {
        public static class CopyPasteFailures
        {
            public static FailureDefinitionId CannotCopyDuplicates { get; } = new FailureDefinitionId(new Guid("6a9fd2f2-1c36-4b2b-9a3e-0c7d2a4d1e01"));
        }

        public static class InaccurateFailures
        {
            public static FailureDefinitionId InaccurateMassLine { get; } = new FailureDefinitionId(new Guid("6a9fd2f2-1c36-4b2b-9a3e-0c7d2a4d1e02"));
        }
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureDefinitionId id) { this.id = id; }
        private readonly FailureDefinitionId id;
        public FailureDefinitionId GetFailureDefinitionId() => id;
    }

    public class FailuresAccessor
    {
        internal readonly List<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();
        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();
        public void DeleteWarning(FailureMessageAccessor message) => messages.Remove(message);
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public class DuplicateTypeNamesHandlerArgs { }

    public class Color
    {
        /// <summary>
        /// The channel values are discarded in this stub; a Revit Color keeps them as Red, Green
        /// and Blue.
        /// </summary>
        public Color(byte red, byte green, byte blue) { }
    }

    public class AreaVolumeSettings
    {
        private static readonly Dictionary<Document, AreaVolumeSettings> settings = new Dictionary<Document, AreaVolumeSettings>();
        public static AreaVolumeSettings GetAreaVolumeSettings(Document document)
        {
            if (!settings.TryGetValue(document, out var s)) settings[document] = s = new AreaVolumeSettings();
            return s;
        }
        /// <summary>
        /// The value is only stored in this stub; in Revit turning it on makes the document compute
        /// room volumes.
        /// </summary>
        public bool ComputeVolumes { get; set; }
    }

    public class SelectionFilterElement : Element
    {
        private SelectionFilterElement(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }

    public class View : Element
    {
        internal readonly HashSet<int> hiddenElements = new HashSet<int>();
        internal readonly HashSet<int> hiddenCategories = new HashSet<int>();
        internal readonly HashSet<int> temporaryHiddenCategories = new HashSet<int>();

        internal View(Document document, string name, ViewType viewType) : base(document, name, BuiltInCategory.OST_Views) { ViewType = viewType; }

        public ViewType ViewType { get; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Coarse;
        public Level GenLevel { get; internal set; }
        /// <summary>
        /// This is always true here; in Revit some kinds of view report false.
        /// </summary>
        public bool CanBePrinted => true;
        public ElementId AnalysisDisplayStyleId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// HideElements, UnhideElements and SetVisibility change the view here without an open
        /// transaction; Revit throws when the model is modified outside a transaction.
        /// </summary>
        public void HideElements(ICollection<ElementId> elementIdSet) { foreach (var id in elementIdSet) hiddenElements.Add(id.IntegerValue); }
        public void UnhideElements(ICollection<ElementId> elementIdSet) { foreach (var id in elementIdSet) hiddenElements.Remove(id.IntegerValue); }
        public bool GetVisibility(Category category) => !hiddenCategories.Contains(category.Id.IntegerValue);
        public void SetVisibility(Category category, bool show)
        {
            if (show) hiddenCategories.Remove(category.Id.IntegerValue); else hiddenCategories.Add(category.Id.IntegerValue);
        }
        public void HideCategoryTemporary(ElementId categoryId) => temporaryHiddenCategories.Add(categoryId.IntegerValue);

        internal bool Shows(Element e)
        {
            if (hiddenElements.Contains(e.Id.IntegerValue)) return false;
            if (e.Category == null) return true;
            return !hiddenCategories.Contains(e.Category.Id.IntegerValue) && !temporaryHiddenCategories.Contains(e.Category.Id.IntegerValue);
        }
    }

    public class ViewOrientation3D
    {
        /// <summary>
        /// The up and forward directions are dropped in this stub; Revit's orientation also keeps
        /// them as UpDirection and ForwardDirection.
        /// </summary>
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection) { EyePosition = eyePosition; }
        public XYZ EyePosition { get; }
    }

    public class View3D : View
    {
        private ViewOrientation3D orientation = new ViewOrientation3D(new XYZ(-1, -1, 1), new XYZ(0, 0, 1), new XYZ(1, 1, -1));
        internal View3D(Document document, string name) : base(document, name, ViewType.ThreeD) { }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType t) || t.ViewFamily != ViewFamily.ThreeDimensional)
                throw new ArgumentException("The id is not a 3D view family type.", nameof(viewFamilyTypeId));
            return new View3D(document, "3D View " + (document.elements.OfType<View3D>().Count() + 1));
        }

        public void SetOrientation(ViewOrientation3D newViewOrientation3D) => orientation = newViewOrientation3D;
        public ViewOrientation3D GetOrientation() => orientation;
        /// <summary>
        /// The body is empty in this stub; Revit saves the view's current orientation.
        /// </summary>
        public void SaveOrientation() { }
        public bool IsSectionBoxActive { get; set; } = true;
        /// <summary>The section box: around every element with geometry.</summary>
        public BoundingBoxXYZ GetSectionBox()
        {
            var boxed = Document.elements.Where(e => e.boxMin != null).ToList();
            if (boxed.Count == 0) return new BoundingBoxXYZ { Min = XYZ.Zero, Max = XYZ.Zero };
            var s = Solid.FromPoints(boxed.SelectMany(e => new[] { e.boxMin, e.boxMax }));
            return new BoundingBoxXYZ { Min = s.min, Max = s.max };
        }
    }

    public class ViewPlan : View
    {
        /// <summary>Stand-in: a floor plan of the level.</summary>
        public ViewPlan(Document document, string name, Level level) : base(document, name, ViewType.FloorPlan) { GenLevel = level; }
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
        public bool PassesFilter(Document document, ElementId elementId)
        {
            var e = document.GetElement(elementId);
            return e != null && PassesFilter(e);
        }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory category) { categoryId = new ElementId(category); }
        public ElementCategoryFilter(ElementId categoryId) { this.categoryId = categoryId; }
        public override bool PassesFilter(Element element) => element.Category != null && element.Category.Id == categoryId;
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly ElementFilter a, b;
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { a = filter1; b = filter2; }
        public override bool PassesFilter(Element element) => a.PassesFilter(element) || b.PassesFilter(element);
    }

    public class ExclusionFilter : ElementFilter
    {
        private readonly HashSet<int> excluded;
        public ExclusionFilter(ICollection<ElementId> idsToExclude) { excluded = new HashSet<int>(idsToExclude.Select(i => i.IntegerValue)); }
        public override bool PassesFilter(Element element) => !excluded.Contains(element.Id.IntegerValue);
    }

    public class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId symbolId;
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) { symbolId = familySymbolId; }
        public override bool PassesFilter(Element element) => element is FamilyInstance fi && fi.Symbol.Id == symbolId;
    }

    /// <summary>Elements whose box meets the solid's box.</summary>
    public class ElementIntersectsSolidFilter : ElementFilter
    {
        private readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) { this.solid = solid; }
        public override bool PassesFilter(Element element) => element.boxMin != null && !BooleanOperationsUtils.Intersection(element.BoxSolid(false, null), solid).isEmpty;
    }

    /// <summary>Other elements whose box meets the element's box.</summary>
    public class ElementIntersectsElementFilter : ElementFilter
    {
        private readonly Element element;
        public ElementIntersectsElementFilter(Element element) { this.element = element; }
        public override bool PassesFilter(Element other) => other != element && other.boxMin != null && element.boxMin != null
            && !BooleanOperationsUtils.Intersection(other.BoxSolid(false, null), element.BoxSolid(false, null)).isEmpty;
    }

    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline outline;
        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }
        public override bool PassesFilter(Element element) => element.boxMin != null
            && !BooleanOperationsUtils.Intersection(element.BoxSolid(false, null), new Solid(outline.MinimumPoint, outline.MaximumPoint)).isEmpty;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly List<Func<Element, bool>> conditions = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document) { this.document = document; }
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            var view = (View)document.GetElement(viewId);
            conditions.Add(e => e.boxMin != null && view.Shows(e));
        }

        public FilteredElementCollector OfClass(Type type) { conditions.Add(type.IsInstanceOfType); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => WherePasses(new ElementCategoryFilter(categoryId));
        public FilteredElementCollector WherePasses(ElementFilter filter) { conditions.Add(filter.PassesFilter); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { conditions.Add(e => !(e is ElementType)); return this; }
        public IList<Element> ToElements() => this.ToList();
        public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();
        /// <summary>
        /// With no filter or condition added, this yields every element of the document; Revit
        /// throws when a collector without filters is iterated.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => document.elements.Where(e => conditions.All(c => c(e))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
