// Stand-in for the Revit API (RevitAPI.dll): the room geometry calculator and the energy analysis
// model. A room's geometry is its box; each box face is split into subfaces, one per bounding
// element (wall, floor, ceiling, roof, column) whose box touches the face from outside, or one
// subface with no bounding element when nothing touches it. The energy model turns those subfaces
// into surfaces, and the windows and doors hosted by a bounding element into openings.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Builds each room's geometry from its box and splits each box face among the bounding
    /// elements whose boxes touch it from outside; Touching gives the part of a face that an
    /// element covers. EnergyAnalysisDetailModel.Create runs the calculator for every placed room
    /// and makes one surface per subface. It calls Touching again to cut openings from family
    /// instances hosted by a surface's host. Only after all spaces exist does it link each surface
    /// to another space that has a surface on the same host facing the opposite way. It then
    /// classifies every surface, which must come after that linking because Classify reads the
    /// adjacency.
    /// </summary>
    public class LinkElementId
    {
        internal LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
        public ElementId HostElementId { get; }
    }

    public class SpatialElementBoundarySubface
    {
        internal SpatialElementBoundarySubface(Face spatialElementFace, Face subface, ElementId host, SubfaceType type)
        {
            this.spatialElementFace = spatialElementFace; this.subface = subface; SpatialBoundaryElement = new LinkElementId(host); SubfaceType = type;
        }
        private readonly Face spatialElementFace, subface;
        public LinkElementId SpatialBoundaryElement { get; }
        public SubfaceType SubfaceType { get; }
        public Face GetSubface() => subface;
        public Face GetSpatialElementFace() => spatialElementFace;
    }

    public class SpatialElementGeometryResults
    {
        private readonly Solid solid;
        private readonly List<Tuple<Face, List<SpatialElementBoundarySubface>>> faces = new List<Tuple<Face, List<SpatialElementBoundarySubface>>>();
        internal SpatialElementGeometryResults(Solid solid) { this.solid = solid; }
        internal void Add(Face face, List<SpatialElementBoundarySubface> subfaces) => faces.Add(Tuple.Create(face, subfaces));
        public Solid GetGeometry() => solid;

        /// <summary>The subfaces of the face of GetGeometry() lying where the given face lies.</summary>
        public IList<SpatialElementBoundarySubface> GetBoundaryFaceInfo(Face face)
        {
            var match = faces.FirstOrDefault(f => f.Item1.origin.IsAlmostEqualTo(face.origin) && f.Item1.normal.IsAlmostEqualTo(face.normal));
            return match == null ? new List<SpatialElementBoundarySubface>() : match.Item2.ToList();
        }
    }

    public class SpatialElementGeometryCalculator
    {
        private const double Tolerance = 1e-4;
        private static readonly BuiltInCategory[] bounding = { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Ceilings, BuiltInCategory.OST_Roofs, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_Columns };
        private readonly Document document;

        /// <summary>
        /// This stub ignores the options argument, whereas Revit uses it, for instance to choose
        /// the boundary location the room faces are taken at.
        /// </summary>
        public SpatialElementGeometryCalculator(Document document, SpatialElementBoundaryOptions options) { this.document = document; }

        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement spatialElement)
        {
            if (spatialElement.boxMin == null) throw new ArgumentException("The spatial element is not placed.", nameof(spatialElement));
            var solid = new Solid(spatialElement.boxMin, spatialElement.boxMax);
            var results = new SpatialElementGeometryResults(solid);
            var candidates = document.elements.Where(e => e.boxMin != null && e.Category != null && bounding.Contains((BuiltInCategory)e.Category.Id.IntegerValue)).ToList();
            foreach (var face in solid.BuildFaces())
            {
                var type = face.normal.Z > 0.5 ? SubfaceType.Top : face.normal.Z < -0.5 ? SubfaceType.Bottom : SubfaceType.Side;
                var subfaces = new List<SpatialElementBoundarySubface>();
                foreach (var e in candidates)
                {
                    var sub = Touching(face, e);
                    if (sub != null) subfaces.Add(new SpatialElementBoundarySubface(face, sub, e.Id, type));
                }
                if (subfaces.Count == 0) subfaces.Add(new SpatialElementBoundarySubface(face, face, ElementId.InvalidElementId, type));
                results.Add(face, subfaces);
            }
            return results;
        }

        /// <summary>The part of the face covered by the element's box when the box touches the face from outside, else null.</summary>
        internal static Face Touching(Face face, Element e)
        {
            double c = face.origin.DotProduct(face.normal);
            double lo = Math.Min(e.boxMin.DotProduct(face.normal), e.boxMax.DotProduct(face.normal));
            double hi = Math.Max(e.boxMin.DotProduct(face.normal), e.boxMax.DotProduct(face.normal));
            if (lo > c + Tolerance || hi < c - Tolerance || (lo + hi) / 2 <= c) return null;
            double u0 = Math.Max(0, Math.Min((e.boxMin - face.origin).DotProduct(face.uDir), (e.boxMax - face.origin).DotProduct(face.uDir)));
            double u1 = Math.Min(face.lenU, Math.Max((e.boxMin - face.origin).DotProduct(face.uDir), (e.boxMax - face.origin).DotProduct(face.uDir)));
            double v0 = Math.Max(0, Math.Min((e.boxMin - face.origin).DotProduct(face.vDir), (e.boxMax - face.origin).DotProduct(face.vDir)));
            double v1 = Math.Min(face.lenV, Math.Max((e.boxMin - face.origin).DotProduct(face.vDir), (e.boxMax - face.origin).DotProduct(face.vDir)));
            if (u1 - u0 < Tolerance || v1 - v0 < Tolerance) return null;
            return new Face { origin = face.origin + face.uDir * u0 + face.vDir * v0, uDir = face.uDir, vDir = face.vDir, lenU = u1 - u0, lenV = v1 - v0, normal = face.normal };
        }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public enum EnergyAnalysisDetailModelTier { NotComputed, FirstLevelBoundaries, SecondLevelBoundaries, Final }
    public enum EnergyAnalysisSurfaceType { Roof, ExteriorWall, InteriorWall, Ceiling, InteriorFloor, Underground, SlabOnGrade, Shading, Air }
    public enum EnergyAnalysisOpeningType { Window, Door, Skylight, Opening }

    public class EnergyAnalysisDetailModelOptions
    {
        public EnergyAnalysisDetailModelTier Tier { get; set; } = EnergyAnalysisDetailModelTier.SecondLevelBoundaries;
        public bool ExportMullions { get; set; }
        public bool IncludeShadingSurfaces { get; set; }
        public bool SimplifyCurtainSystems { get; set; }
    }

    public class Polyloop
    {
        private readonly List<XYZ> points;
        internal Polyloop(IEnumerable<XYZ> points, XYZ direction) { this.points = points.ToList(); Direction = direction; }
        public IList<XYZ> GetPoints() => points.ToList();
        public XYZ Direction { get; }
        public XYZ Centroid => points.Aggregate(XYZ.Zero, (a, p) => a + p) / points.Count;
    }

    public class EnergyAnalysisDetailModel : IDisposable
    {
        private readonly List<EnergyAnalysisSpace> spaces = new List<EnergyAnalysisSpace>();

        /// <summary>One space per placed room, its surfaces from the room's subfaces, the hosted windows and doors as openings.</summary>
        public static EnergyAnalysisDetailModel Create(Document document, EnergyAnalysisDetailModelOptions options)
        {
            // This stub never reads the options, so Tier, ExportMullions, IncludeShadingSurfaces
            // and SimplifyCurtainSystems change nothing, unlike Revit, which builds the model
            // according to them.
            document.CheckModifiable();
            var model = new EnergyAnalysisDetailModel();
            var calculator = new SpatialElementGeometryCalculator(document, new SpatialElementBoundaryOptions());
            int surfaceCount = 0, openingCount = 0;
            foreach (var room in document.elements.OfType<Room>().Where(r => r.boxMin != null))
            {
                var space = new EnergyAnalysisSpace(room);
                var results = calculator.CalculateSpatialElementGeometry(room);
                foreach (Face face in results.GetGeometry().Faces)
                    foreach (var sub in results.GetBoundaryFaceInfo(face))
                    {
                        var host = document.GetElement(sub.SpatialBoundaryElement.HostElementId);
                        var surface = new EnergyAnalysisSurface(space, "Su-" + ++surfaceCount, sub.GetSubface(), host);
                        space.surfaces.Add(surface);
                        if (host is HostObject)
                            foreach (var insert in document.elements.OfType<FamilyInstance>().Where(fi => fi.Host == host))
                            {
                                var opening = Opening(sub.GetSubface(), insert, "Op-" + (openingCount + 1));
                                if (opening != null) { openingCount++; surface.openings.Add(opening); }
                            }
                    }
                model.spaces.Add(space);
            }
            foreach (var surface in model.spaces.SelectMany(s => s.surfaces).Where(s => s.host != null))
                surface.adjacent = model.spaces.FirstOrDefault(s => s != surface.space && s.surfaces.Any(o => o.host == surface.host && o.Normal.IsAlmostEqualTo(surface.Normal.Negate())));
            foreach (var surface in model.spaces.SelectMany(s => s.surfaces))
                surface.SurfaceType = surface.Classify();
            return model;
        }

        private static EnergyAnalysisOpening Opening(Face face, FamilyInstance insert, string id)
        {
            var touch = SpatialElementGeometryCalculator.Touching(face, insert);
            if (touch == null) return null;
            var type = insert.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ? EnergyAnalysisOpeningType.Window
                : insert.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ? EnergyAnalysisOpeningType.Door : EnergyAnalysisOpeningType.Opening;
            return new EnergyAnalysisOpening(id, type, insert, new Polyloop(touch.Corners, face.normal));
        }

        public IList<EnergyAnalysisSpace> GetAnalyticalSpaces() => spaces.ToList();
        /// <summary>
        /// Dispose does nothing in this stub; in Revit it releases the model's unmanaged data.
        /// </summary>
        public void Dispose() { }
    }

    public class EnergyAnalysisSpace
    {
        private readonly Room room;
        internal readonly List<EnergyAnalysisSurface> surfaces = new List<EnergyAnalysisSurface>();
        internal EnergyAnalysisSpace(Room room) { this.room = room; }
        public string Name => room.Name;
        public string CADObjectUniqueId => room.UniqueId;
        public double Area => room.Area;
        public double InnerVolume => room.Volume;
        public IList<EnergyAnalysisSurface> GetAnalyticalSurfaces() => surfaces.ToList();
    }

    public class EnergyAnalysisSurface
    {
        internal readonly EnergyAnalysisSpace space;
        internal readonly Element host;
        internal EnergyAnalysisSpace adjacent;
        internal readonly List<EnergyAnalysisOpening> openings = new List<EnergyAnalysisOpening>();
        private readonly Face face;

        internal EnergyAnalysisSurface(EnergyAnalysisSpace space, string id, Face face, Element host)
        {
            this.space = space; this.face = face; this.host = host; Id = id;
        }

        public string Id { get; }
        public string Name => Id;
        public EnergyAnalysisSurfaceType SurfaceType { get; internal set; }
        public EnergyAnalysisSurfaceType Type => SurfaceType;
        public XYZ Normal => face.normal;
        public double Tilt => Math.Acos(Math.Max(-1, Math.Min(1, Math.Abs(face.normal.Z))));
        public string CADObjectUniqueId => host?.UniqueId ?? string.Empty;
        /// <summary>
        /// This stub always returns an empty string because it has no linked models; Revit gives
        /// the link's unique id for a surface that comes from a linked file.
        /// </summary>
        public string CADLinkUniqueId => string.Empty;
        public string OriginatingElementDescription => host == null ? string.Empty : string.Format("{0}: {1} [{2}]", host.Category?.Name, host.Name, host.Id);
        public Polyloop GetPolyloop() => new Polyloop(face.Corners, face.normal);
        public EnergyAnalysisSpace GetAnalyticalSpace() => space;
        public EnergyAnalysisSpace GetAdjacentAnalyticalSpace() => adjacent;
        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings() => openings.ToList();

        internal EnergyAnalysisSurfaceType Classify()
        {
            if (host == null) return EnergyAnalysisSurfaceType.Air;
            switch ((BuiltInCategory)host.Category.Id.IntegerValue)
            {
                case BuiltInCategory.OST_Roofs: return EnergyAnalysisSurfaceType.Roof;
                case BuiltInCategory.OST_Ceilings: return EnergyAnalysisSurfaceType.Ceiling;
                case BuiltInCategory.OST_Floors: return adjacent != null || face.normal.Z > 0.5 ? EnergyAnalysisSurfaceType.InteriorFloor : EnergyAnalysisSurfaceType.SlabOnGrade;
                default: return adjacent != null || (host is Wall w && w.WallType.Function == WallFunction.Interior) ? EnergyAnalysisSurfaceType.InteriorWall : EnergyAnalysisSurfaceType.ExteriorWall;
            }
        }
    }

    public class EnergyAnalysisOpening
    {
        private readonly Element element;
        private readonly Polyloop polyloop;
        internal EnergyAnalysisOpening(string id, EnergyAnalysisOpeningType type, Element element, Polyloop polyloop) { Id = id; OpeningType = type; this.element = element; this.polyloop = polyloop; }
        public string Id { get; }
        public string Name => Id;
        public EnergyAnalysisOpeningType OpeningType { get; }
        public string CADObjectUniqueId => element.UniqueId;
        public string OriginatingElementDescription => string.Format("{0}: {1} [{2}]", element.Category?.Name, element.Name, element.Id);
        public Polyloop GetPolyloop() => polyloop;
    }
}
