// Stand-in for the Revit API (RevitAPI.dll): element ids, elements, categories, parameters and
// locations. An element with geometry is a box; the public constructors marked "stand-in" are how
// a test (the host's part) builds a model, inside an open transaction as every change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class ElementId : IComparable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public ElementId(BuiltInParameter parameter) { IntegerValue = (int)parameter; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public override bool Equals(object obj) => obj is ElementId o && o.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Element : IDisposable
    {
        internal XYZ boxMin, boxMax;
        internal readonly Dictionary<BuiltInParameter, Parameter> builtInParameters = new Dictionary<BuiltInParameter, Parameter>();
        internal readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal ElementId typeId = ElementId.InvalidElementId;

        internal Element(Document document, string name, BuiltInCategory category)
        {
            Document = document;
            Name = name;
            if (category != BuiltInCategory.INVALID) Category = document.Settings.Categories[category];
            CreatedPhaseId = document.Phases.Size > 0 ? document.Phases.get_Item(document.Phases.Size - 1).Id : ElementId.InvalidElementId;
            document.Register(this);
        }

        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public virtual string Name { get; set; }
        public Document Document { get; }
        public Category Category { get; internal set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        public ParameterMap ParametersMap { get; } = new ParameterMap();
        /// <summary>Stand-in: the phases the element is created and demolished in.</summary>
        public ElementId CreatedPhaseId { get; set; }
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Only parameters set through SetBuiltInParameter exist here, and any other id gives null.
        /// Revit returns every built-in parameter the element actually carries.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            builtInParameters.TryGetValue(parameterId, out var p);
            return p;
        }

        /// <summary>Stand-in: sets a built-in parameter's value.</summary>
        public void SetBuiltInParameter(BuiltInParameter parameterId, object value)
        {
            builtInParameters[parameterId] = new Parameter(value) { element = this };
        }

        public ElementId GetTypeId() => typeId;
        /// <summary>
        /// This stub always returns an empty list and ignores the argument, unlike Revit, which
        /// returns the ids of the materials the element actually uses.
        /// </summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => new List<ElementId>();

        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            return boxMin == null ? null : new BoundingBoxXYZ { Min = boxMin, Max = boxMax };
        }

        public GeometryElement get_Geometry(Options options)
        {
            if (boxMin == null) return null;
            return BuildGeometry(options);
        }

        internal virtual GeometryElement BuildGeometry(Options options)
        {
            var g = new GeometryElement();
            g.items.Add(BoxSolid(options.ComputeReferences, null));
            return g;
        }

        internal Solid BoxSolid(bool references, Element symbol)
        {
            return new Solid(boxMin, boxMax) { owner = this, symbol = symbol, withReferences = references };
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            if (reference.curve != null) return reference.curve;
            if (boxMin == null) return null;
            var solid = BoxSolid(true, reference.symbol);
            if (reference.kind == "LINEAR") return solid.Edges.Cast<Edge>().FirstOrDefault(e => e.Reference.Index == reference.Index);
            return solid.BuildFaces().FirstOrDefault(f => f.Reference.Index == reference.Index);
        }

        public ElementOnPhaseStatus GetPhaseStatus(ElementId phaseId)
        {
            int phase = Document.Phases.IndexOf(phaseId), created = Document.Phases.IndexOf(CreatedPhaseId), demolished = Document.Phases.IndexOf(DemolishedPhaseId);
            if (phase < 0 || created < 0) return ElementOnPhaseStatus.None;
            if (demolished >= 0 && demolished < phase) return ElementOnPhaseStatus.Past;
            if (demolished >= 0 && demolished == phase) return ElementOnPhaseStatus.Demolished;
            if (created > phase) return ElementOnPhaseStatus.Future;
            return created == phase ? ElementOnPhaseStatus.New : ElementOnPhaseStatus.Existing;
        }

        public bool IsHidden(View view) => view.hiddenElements.Contains(Id.IntegerValue);

        public Entity GetEntity(Schema schema)
        {
            return entities.TryGetValue(schema.GUID, out var e) ? e : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            entities[entity.Schema.GUID] = entity;
        }

        public bool DeleteEntity(Schema schema)
        {
            Document.CheckModifiable();
            return entities.Remove(schema.GUID);
        }

        internal virtual void Translate(XYZ v)
        {
            if (boxMin != null) { boxMin += v; boxMax += v; }
        }

        internal void SetBox(XYZ min, XYZ max)
        {
            boxMin = new XYZ(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
            boxMax = new XYZ(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
        }

        public void Dispose() { }

        internal static string SplitName(string name) => Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
    }

    public class Category
    {
        internal Category(Document document, BuiltInCategory category)
        {
            Id = new ElementId(category);
            // The name is the enum name without its "OST_" prefix, split before each capital
            // letter. For example, OST_ProjectInformation becomes "Project Information". Revit
            // instead reads the category's own, possibly localized, name.
            Name = Element.SplitName(category.ToString().Substring(4));
        }
        public ElementId Id { get; }
        public string Name { get; }
        /// <summary>
        /// This is always true here, whatever the category or view. In Revit some categories report
        /// false.
        /// </summary>
        public bool get_AllowsVisibilityControl(View view) => true;
        public void set_Visible(View view, bool visible) => view.SetVisibility(this, visible);
    }

    public class Categories : IEnumerable
    {
        internal readonly Dictionary<BuiltInCategory, Category> items = new Dictionary<BuiltInCategory, Category>();
        public Category this[BuiltInCategory category] => items[category];
        public Category get_Item(string name) => items.Values.FirstOrDefault(c => c.Name == name);
        public IEnumerator GetEnumerator() => items.Values.GetEnumerator();
    }

    public class CategorySet { }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Parameter
    {
        internal Element element;
        private object value;

        /// <summary>Stand-in: a parameter holding a double, int, string or ElementId.</summary>
        public Parameter(object value) { this.value = value; }
        public double AsDouble() => value is double d ? d : 0.0;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;
        /// <summary>
        /// Non-id values are printed with the invariant culture and no unit formatting, so 2.5
        /// gives "2.5". Revit formats the value with the document's units.
        /// </summary>
        public string AsValueString()
        {
            if (value is ElementId id) { var e = element?.Document.GetElement(id); return e?.Name ?? string.Empty; }
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class ParameterMap
    {
        private readonly Dictionary<string, Parameter> items = new Dictionary<string, Parameter>();
        public bool Contains(string key) => items.ContainsKey(key);
        public Parameter this[string key] => items[key];
        public bool Insert(string key, Parameter item) { items[key] = item; return true; }
    }

    public class ElementSet { }

    public class ElementArray : IEnumerable
    {
        internal readonly List<Element> items = new List<Element>();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Location
    {
        internal Element element;
        public virtual bool Move(XYZ translation) { element.Translate(translation); return true; }

        /// <summary>Turns the element's box about the axis and keeps the box around the turned corners.</summary>
        public virtual bool Rotate(Line axis, double angle)
        {
            if (element.boxMin == null) return true;
            XYZ a = element.boxMin, b = element.boxMax, o = axis.Origin;
            // Only the axis origin is used, and the axis direction is ignored. The box corners are
            // turned in plan about a vertical line through that origin, and the box becomes the
            // axis-aligned bounds of the turned corners. For example, a 2 by 1 box turned 90
            // degrees becomes 1 by 2. Revit rotates the element about the given axis in any
            // direction.
            var corners = new[] { a, new XYZ(b.X, a.Y, a.Z), new XYZ(a.X, b.Y, a.Z), new XYZ(b.X, b.Y, a.Z), new XYZ(a.X, a.Y, b.Z), new XYZ(b.X, a.Y, b.Z), new XYZ(a.X, b.Y, b.Z), b }
                .Select(p => { double x = p.X - o.X, y = p.Y - o.Y; return new XYZ(o.X + x * Math.Cos(angle) - y * Math.Sin(angle), o.Y + x * Math.Sin(angle) + y * Math.Cos(angle), p.Z); });
            var s = Solid.FromPoints(corners);
            element.SetBox(s.min, s.max);
            return true;
        }
    }

    public class LocationPoint : Location
    {
        public XYZ Point { get; internal set; }
        public double Rotation { get; internal set; }
        public override bool Rotate(Line axis, double angle) { Rotation += angle; return base.Rotate(axis, angle); }
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; internal set; }

        /// <summary>The other walls with an end at this end of the curve.</summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            var a = new ElementArray();
            var p = Curve.GetEndPoint(end);
            // Any other wall with an end point within 1e-6 of this end counts, whether or not the
            // walls are joined. Revit reports the elements actually joined at that end.
            foreach (var w in element.Document.elements.OfType<Wall>().Where(w => w != element && w.Location is LocationCurve))
            {
                var c = ((LocationCurve)w.Location).Curve;
                if (c.GetEndPoint(0).IsAlmostEqualTo(p, 1e-6) || c.GetEndPoint(1).IsAlmostEqualTo(p, 1e-6)) a.items.Add(w);
            }
            return a;
        }
    }

    public class ElementType : Element
    {
        internal ElementType(Document document, string familyName, string name, BuiltInCategory category) : base(document, name, category) { FamilyName = familyName; }
        public string FamilyName { get; }
    }

    public class FamilySymbol : ElementType
    {
        /// <summary>Stand-in: a family type of the given category.</summary>
        public FamilySymbol(Document document, string familyName, string name, BuiltInCategory category) : base(document, familyName, name, category) { }
    }

    public class WallType : ElementType
    {
        /// <summary>Stand-in: a wall type; a curtain wall type gets curtain grids on its walls.</summary>
        public WallType(Document document, string familyName, string name, WallKind kind, double width, WallFunction function = WallFunction.Exterior)
            : base(document, familyName, name, BuiltInCategory.INVALID) { Kind = kind; Width = width; Function = function; }
        public WallKind Kind { get; }
        public double Width { get; set; }
        public WallFunction Function { get; set; }
    }

    public class FloorType : ElementType
    {
        public FloorType(Document document, string familyName, string name) : base(document, familyName, name, BuiltInCategory.INVALID) { }
    }

    public class RoofType : ElementType
    {
        public RoofType(Document document, string familyName, string name) : base(document, familyName, name, BuiltInCategory.INVALID) { }
    }

    public class CeilingType : ElementType
    {
        public CeilingType(Document document, string familyName, string name) : base(document, familyName, name, BuiltInCategory.INVALID) { }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document, string name, ViewFamily viewFamily) : base(document, name, name, BuiltInCategory.INVALID) { ViewFamily = viewFamily; }
        public ViewFamily ViewFamily { get; }
    }

    public class Level : Element
    {
        /// <summary>Stand-in: a named level at an elevation.</summary>
        public Level(Document document, string name, double elevation) : base(document, name, BuiltInCategory.OST_Levels)
        {
            Elevation = elevation;
        }
        public double Elevation { get; set; }
    }

    public class Phase : Element
    {
        internal Phase(Document document, string name) : base(document, name, BuiltInCategory.OST_Phases) { }
    }

    public class PhaseArray : IEnumerable
    {
        internal readonly List<Phase> items = new List<Phase>();
        public int Size => items.Count;
        public Phase get_Item(int index) => items[index];
        internal int IndexOf(ElementId id) => items.FindIndex(p => p.Id == id);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document) : base(document, "Project Information", BuiltInCategory.OST_ProjectInformation) { }
    }

    public class DataStorage : Element
    {
        private DataStorage(Document document) : base(document, "Data Storage", BuiltInCategory.INVALID) { }
        public static DataStorage Create(Document document) => new DataStorage(document);
    }

    /// <summary>Walls, floors, ceilings and roofs: boxes that can host inserts.</summary>
    public class HostObject : Element
    {
        internal HostObject(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>The family instances and openings hosted by this element.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            // All four flags are ignored. Every family instance or opening whose Host is this
            // element is returned. In Revit the flags decide whether rectangular openings,
            // shadows, embedded walls and shared embedded inserts are included.
            return Document.elements.Where(e => (e is FamilyInstance fi && fi.Host == this) || (e is Opening o && o.Host == this)).Select(e => e.Id).ToList();
        }
    }

    public static class HostObjectUtils
    {
        /// <summary>The wall faces facing away from (exterior) or towards (interior) its orientation.</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side)
        {
            var refs = new List<Reference>();
            if (!(hostObject is Wall wall) || wall.boxMin == null) return refs;
            var dir = side == ShellLayerType.Exterior ? wall.Orientation : wall.Orientation.Negate();
            foreach (var f in wall.BoxSolid(true, null).BuildFaces())
                if (f.normal.DotProduct(dir) > 0.5) refs.Add(f.Reference);
            return refs;
        }

        public static IList<Reference> GetTopFaces(HostObject hostObject) => FacesAlong(hostObject, XYZ.BasisZ);

        private static IList<Reference> FacesAlong(HostObject hostObject, XYZ dir)
        {
            if (hostObject.boxMin == null) return new List<Reference>();
            return hostObject.BoxSolid(true, null).BuildFaces().Where(f => f.normal.DotProduct(dir) > 0.5).Select(f => f.Reference).ToList();
        }
    }

    public class CurtainGrid
    {
        private readonly Wall wall;
        internal CurtainGrid(Wall wall) { this.wall = wall; }
        public ICollection<ElementId> GetPanelIds() => wall.Document.elements.OfType<Panel>().Where(p => p.Host == wall).Select(p => p.Id).ToList();
        public ICollection<ElementId> GetMullionIds() => wall.Document.elements.OfType<Mullion>().Where(p => p.Host == wall).Select(p => p.Id).ToList();
    }

    public class Wall : HostObject
    {
        /// <summary>Stand-in: a straight wall along an axis-parallel line, its width from the type, standing on the level (its line at the level's elevation).</summary>
        public Wall(Document document, WallType wallType, Level level, Line line, double height) : base(document, wallType.Name, BuiltInCategory.OST_Walls)
        {
            WallType = wallType;
            typeId = wallType.Id;
            LevelId = level.Id;
            XYZ p0 = new XYZ(line.GetEndPoint(0).X, line.GetEndPoint(0).Y, level.Elevation), p1 = new XYZ(line.GetEndPoint(1).X, line.GetEndPoint(1).Y, level.Elevation), side = new XYZ(line.Direction.Y, -line.Direction.X, 0) * (wallType.Width / 2);
            Location = new LocationCurve { Curve = Line.CreateBound(p0, p1), element = this };
            var s = Solid.FromPoints(new[] { p0 + side, p0 - side, p1 + side + XYZ.BasisZ * height, p1 - side + XYZ.BasisZ * height });
            SetBox(s.min, s.max);
        }
        public WallType WallType { get; }
        public double Width => WallType.Width;
        public bool Flipped { get; private set; }
        /// <summary>The exterior side: to the right of the wall's line (left when flipped).</summary>
        public XYZ Orientation { get { var d = ((Line)((LocationCurve)Location).Curve).Direction; var o = new XYZ(d.Y, -d.X, 0); return Flipped ? o.Negate() : o; } }
        public CurtainGrid CurtainGrid => WallType.Kind == WallKind.Curtain ? new CurtainGrid(this) : null;
        internal override void Translate(XYZ v)
        {
            base.Translate(v);
            var lc = (LocationCurve)Location;
            lc.Curve = Line.CreateBound(lc.Curve.GetEndPoint(0) + v, lc.Curve.GetEndPoint(1) + v);
        }
    }

    public class Floor : HostObject
    {
        /// <summary>Stand-in: a floor slab filling the box.</summary>
        public Floor(Document document, FloorType floorType, Level level, XYZ min, XYZ max) : base(document, floorType.Name, BuiltInCategory.OST_Floors)
        {
            FloorType = floorType; typeId = floorType.Id; LevelId = level.Id; SetBox(min, max);
        }
        public FloorType FloorType { get; }
    }

    public class Ceiling : HostObject
    {
        public Ceiling(Document document, CeilingType ceilingType, Level level, XYZ min, XYZ max) : base(document, ceilingType.Name, BuiltInCategory.OST_Ceilings)
        {
            typeId = ceilingType.Id; LevelId = level.Id; SetBox(min, max);
        }
    }

    public class RoofBase : HostObject
    {
        internal RoofBase(Document document, RoofType roofType, Level level, XYZ min, XYZ max) : base(document, roofType.Name, BuiltInCategory.OST_Roofs)
        {
            RoofType = roofType; typeId = roofType.Id; LevelId = level.Id; SetBox(min, max);
        }
        public RoofType RoofType { get; }
    }

    public class FootPrintRoof : RoofBase
    {
        /// <summary>Stand-in: a flat roof filling the box.</summary>
        public FootPrintRoof(Document document, RoofType roofType, Level level, XYZ min, XYZ max) : base(document, roofType, level, min, max) { }
    }

    public class FamilyInstance : Element
    {
        /// <summary>Stand-in: an instance of the symbol filling the box, optionally hosted (a window or door in a wall); it faces along facing.</summary>
        public FamilyInstance(Document document, FamilySymbol symbol, Level level, Element host, XYZ min, XYZ max, XYZ facing = null)
            : base(document, symbol.Name, (BuiltInCategory)symbol.Category.Id.IntegerValue)
        {
            Symbol = symbol; typeId = symbol.Id; Host = host;
            if (level != null) LevelId = level.Id;
            SetBox(min, max);
            Location = new LocationPoint { Point = new XYZ((min.X + max.X) / 2, (min.Y + max.Y) / 2, Math.Min(min.Z, max.Z)), element = this };
            FacingOrientation = facing ?? (host is Wall w ? w.Orientation : XYZ.BasisY);
        }
        public FamilySymbol Symbol { get; }
        public Element Host { get; }
        /// <summary>
        /// This is always null here. In Revit a face-hosted instance returns the reference of its
        /// host face.
        /// </summary>
        public Reference HostFace => null;
        public XYZ FacingOrientation { get; }
        public XYZ HandOrientation => new XYZ(FacingOrientation.Y, -FacingOrientation.X, 0);
        /// <summary>
        /// Both flip flags are always false here, so the stub never reports a flipped instance as
        /// Revit can.
        /// </summary>
        public bool FacingFlipped => false;
        public bool HandFlipped => false;

        public Room Room => get_Room(LastPhase);
        public Room FromRoom => get_FromRoom(LastPhase);
        public Room ToRoom => get_ToRoom(LastPhase);
        public Room get_Room(Phase phase) => RoomAt(((LocationPoint)Location).Point + XYZ.BasisZ * 1e-6, phase);
        public Room get_FromRoom(Phase phase) => Host == null ? null : RoomAt(SidePoint(-1), phase);
        public Room get_ToRoom(Phase phase) => Host == null ? null : RoomAt(SidePoint(1), phase);

        private Phase LastPhase => Document.Phases.Size > 0 ? Document.Phases.get_Item(Document.Phases.Size - 1) : null;
        private XYZ SidePoint(int side)
        {
            var depth = Host is Wall w ? w.Width : 0.5;
            return ((LocationPoint)Location).Point + XYZ.BasisZ * 1e-6 + FacingOrientation * (side * depth);
        }
        private Room RoomAt(XYZ p, Phase phase) => Document.elements.OfType<Room>().FirstOrDefault(r => (phase == null || r.get_Parameter(BuiltInParameter.ROOM_PHASE)?.AsElementId() == phase.Id) && r.IsPointInRoom(p));

        internal override GeometryElement BuildGeometry(Options options)
        {
            var symbolGeometry = new GeometryElement();
            symbolGeometry.items.Add(BoxSolid(options.ComputeReferences, Symbol));
            var g = new GeometryElement();
            g.items.Add(new GeometryInstance { Symbol = Symbol, SymbolGeometry = symbolGeometry });
            return g;
        }

        internal override void Translate(XYZ v)
        {
            base.Translate(v);
            ((LocationPoint)Location).Point += v;
        }
    }

    public class Panel : FamilyInstance
    {
        public Panel(Document document, FamilySymbol symbol, Wall wall, XYZ min, XYZ max) : base(document, symbol, null, wall, min, max) { }
    }

    public class Mullion : FamilyInstance
    {
        public Mullion(Document document, FamilySymbol symbol, Wall wall, XYZ min, XYZ max) : base(document, symbol, null, wall, min, max) { }
    }

    public class Opening : Element
    {
        /// <summary>Stand-in: a rectangular opening cut in the host, filling the box.</summary>
        public Opening(Document document, Element host, XYZ min, XYZ max) : base(document, "Opening", BuiltInCategory.INVALID)
        {
            Host = host; SetBox(min, max);
        }
        public Element Host { get; }
        /// <summary>
        /// Every opening counts as rectangular here, and BoundaryCurves is always empty. In Revit a
        /// non-rectangular opening reports false and lists its boundary curves.
        /// </summary>
        public bool IsRectBoundary => true;
        public IList<XYZ> BoundaryRect => new List<XYZ> { boxMax, boxMin };
        public CurveArray BoundaryCurves => new CurveArray();
        internal override GeometryElement BuildGeometry(Options options) => new GeometryElement();
    }

    public class ImportInstance : Element
    {
        /// <summary>Stand-in: an imported (not linked) CAD instance filling the box.</summary>
        public ImportInstance(Document document, string name, Level level, XYZ min, XYZ max) : base(document, name, BuiltInCategory.OST_ImportObjectStyles)
        {
            if (level != null) LevelId = level.Id; SetBox(min, max);
        }
        /// <summary>
        /// This is always false here, and IsExternalFileReference is also always false, so every
        /// import reads as unlinked. Revit reports true for linked CAD.
        /// </summary>
        public bool IsLinked => false;
        public bool IsExternalFileReference() => false;
        public Transform GetTotalTransform() => Transform.CreateTranslation(boxMin);
    }

    public class GenericForm : Element
    {
        internal GenericForm(Document document, string name) : base(document, name, BuiltInCategory.OST_Mass) { Location = new Location { element = this }; }
    }

    public class FreeFormElement : GenericForm
    {
        private FreeFormElement(Document document) : base(document, "Freeform") { }

        public static FreeFormElement Create(Document document, Solid solid)
        {
            if (solid == null) throw new ArgumentNullException(nameof(solid));
            var f = new FreeFormElement(document);
            f.SetBox(solid.min, solid.max);
            if (solid.isEmpty || solid.FlatAxes > 1) f.empty = true;
            return f;
        }
        private bool empty;
        internal override GeometryElement BuildGeometry(Options options) => empty ? new GeometryElement() : base.BuildGeometry(options);
    }

    public class Form : GenericForm
    {
        internal Form(Document document, Solid shape) : base(document, "Form")
        {
            SetBox(shape.min, shape.max);
        }
    }

    public class CurveElement : Element
    {
        internal CurveElement(Document document, BuiltInCategory category) : base(document, "Model Lines", category) { }
        public Curve GeometryCurve { get; internal set; }
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve(Document document, Curve curve, SketchPlane sketchPlane) : base(document, BuiltInCategory.OST_Lines)
        {
            var c = curve is Line l && l.IsBound ? Line.CreateBound(l.GetEndPoint(0), l.GetEndPoint(1)) : curve;
            c.Reference = new Reference(this, 0, "LINEAR", null, c);
            GeometryCurve = c;
        }
    }

    public class SketchPlane : Element
    {
        private SketchPlane(Document document) : base(document, "Sketch Plane", BuiltInCategory.INVALID) { }
        /// <summary>
        /// The plane argument is ignored, so the sketch plane carries no geometry. In Revit the
        /// sketch plane is created on the given plane.
        /// </summary>
        public static SketchPlane Create(Document document, Plane plane) => new SketchPlane(document);
    }

    public class SpatialElementBoundaryOptions
    {
        public bool StoreFreeBoundaryFaces { get; set; }
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }
    }

    public class BoundarySegment
    {
        internal BoundarySegment(Curve curve) { Curve = curve; }
        public Curve Curve { get; }
    }

    public class SpatialElement : Element
    {
        internal SpatialElement(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        public Level Level => Document.GetElement(LevelId) as Level;
        /// <summary>
        /// Area is taken from the box footprint, width times depth, rather than from the room's
        /// real boundary as in Revit.
        /// </summary>
        public double Area => boxMin == null ? 0 : (boxMax.X - boxMin.X) * (boxMax.Y - boxMin.Y);

        /// <summary>One loop: the four sides of the box at its bottom.</summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            var loops = new List<IList<BoundarySegment>>();
            // The options are ignored and only the box outline is returned. The result is one
            // counterclockwise loop of four lines at the bottom elevation of the box.
            if (boxMin == null) return loops;
            double z = boxMin.Z;
            var c = new[] { new XYZ(boxMin.X, boxMin.Y, z), new XYZ(boxMax.X, boxMin.Y, z), new XYZ(boxMax.X, boxMax.Y, z), new XYZ(boxMin.X, boxMax.Y, z) };
            loops.Add(Enumerable.Range(0, 4).Select(i => new BoundarySegment(Line.CreateBound(c[i], c[(i + 1) % 4]))).ToList());
            return loops;
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        /// <summary>Stand-in: a placed room filling the box on the level, in the document's last phase.</summary>
        public Room(Document document, Level level, string name, XYZ min, XYZ max) : base(document, name, BuiltInCategory.OST_Rooms)
        {
            LevelId = level.Id;
            SetBox(min, max);
            SetBuiltInParameter(BuiltInParameter.ROOM_PHASE, CreatedPhaseId);
            Location = new LocationPoint { Point = new XYZ((min.X + max.X) / 2, (min.Y + max.Y) / 2, Math.Min(min.Z, max.Z)), element = this };
        }

        public double UnboundedHeight => boxMax.Z - boxMin.Z;
        public double Volume => Area * UnboundedHeight;
        /// <summary>
        /// The point is tested against the room's box, with points on the faces counting as inside.
        /// Revit tests against the room's actual volume.
        /// </summary>
        public bool IsPointInRoom(XYZ point) => point.X >= boxMin.X && point.X <= boxMax.X && point.Y >= boxMin.Y && point.Y <= boxMax.Y && point.Z >= boxMin.Z && point.Z <= boxMax.Z;
    }

    public class Stairs : Element
    {
        /// <summary>Stand-in: component stairs filling the box, from the base level to the top level.</summary>
        public Stairs(Document document, string name, Level baseLevel, Level topLevel, XYZ min, XYZ max) : base(document, name, BuiltInCategory.OST_Stairs)
        {
            LevelId = baseLevel.Id;
            SetBox(min, max);
            ParametersMap.Insert("Base Level", new Parameter(baseLevel.Id) { element = this });
            ParametersMap.Insert("Top Level", new Parameter(topLevel.Id) { element = this });
            Location = new LocationPoint { Point = min, element = this };
        }
        /// <summary>
        /// Every Stairs element counts as built by components here. In Revit sketch-based stairs
        /// give false.
        /// </summary>
        public static bool IsByComponent(Document document, ElementId stairsId) => document.GetElement(stairsId) is Stairs;
    }
}
