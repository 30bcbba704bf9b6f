// Stand-in for the Revit API (RevitAPI.dll): points, vectors, curves and geometry.
// Every solid is an axis-aligned box; a box flat in one axis is a sheet with one face.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        private static readonly XYZ zero = new XYZ(0, 0, 0);
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero => zero;
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double d) => new XYZ(X * d, Y * d, Z * d);
        public XYZ Divide(double d) => new XYZ(X / d, Y / d, Z / d);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { var l = GetLength(); return l == 0 ? new XYZ(0, 0, 0) : Divide(l); }
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public bool IsAlmostEqualTo(XYZ o) => DistanceTo(o) < 1e-9;
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) < tolerance;
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
        public static XYZ operator /(XYZ a, double d) => a.Divide(d);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public static UV operator *(UV a, double d) => new UV(a.U * d, a.V * d);
        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
    }

    public class Transform
    {
        /// <summary>
        /// Only a translation is held here, with no rotation or scale. Revit's Transform also
        /// carries BasisX, BasisY and BasisZ, which its OfPoint and Inverse apply.
        /// </summary>
        public XYZ Origin { get; set; } = XYZ.Zero;
        public static Transform Identity => new Transform();
        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };
        public XYZ OfPoint(XYZ point) => point + Origin;
        public Transform Inverse => CreateTranslation(-Origin);
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; }
        public UV Max { get; }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
    }

    public class Plane : GeometryObject
    {
        public Plane(XYZ normal, XYZ origin) { Normal = normal; Origin = origin; }
        public XYZ Normal { get; }
        public XYZ Origin { get; }
    }

    public enum SetComparisonResult { Disjoint, Overlap, Subset, Superset, Equal, LeftEmpty, RightEmpty, BothEmpty }
    public enum BooleanOperationsType { Union, Difference, Intersect }
    public enum SolidCurveIntersectionMode { CurveSegmentsInside, CurveSegmentsOutside }
    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }
    public enum ShellLayerType { Exterior, Interior }

    public class GeometryObject
    {
        public ElementId GraphicsStyleId { get; internal set; } = ElementId.InvalidElementId;
    }

    public abstract class Curve : GeometryObject
    {
        internal XYZ p0, p1;
        public XYZ GetEndPoint(int index) => index == 0 ? p0 : p1;
        public Reference Reference { get; internal set; }
        public bool IsBound { get; internal set; } = true;
    }

    public class Line : Curve
    {
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Rejects only lengths under 1e-9. Revit throws for any line shorter than its
            // short-curve tolerance, which is far larger, so lines this stub accepts can fail in
            // Revit.
            if (endpoint1.DistanceTo(endpoint2) < 1e-9) throw new ArgumentException("Curve length is too small.");
            return new Line { p0 = endpoint1, p1 = endpoint2 };
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line { p0 = origin, p1 = origin + direction, IsBound = false };
        public XYZ Origin => p0;
        public XYZ Direction => (p1 - p0).Normalize();
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); l.curves.AddRange(curves); return l; }
        public void Append(Curve curve) => curves.Add(curve);
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CurveArray : IEnumerable
    {
        internal readonly List<Curve> items = new List<Curve>();
        public void Append(Curve curve) => items.Add(curve);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A reference to a face or edge of an element (or to a model curve), stable by element and index.</summary>
    public class Reference
    {
        internal Reference(Element element, int index, string kind, Element symbol = null, Curve curve = null)
        {
            ElementId = element.Id; this.element = element; Index = index; this.kind = kind; this.symbol = symbol; this.curve = curve;
        }
        internal readonly Element element;
        internal readonly Element symbol;
        internal readonly string kind;
        internal readonly Curve curve;
        internal int Index { get; }
        public ElementId ElementId { get; }
        public string ConvertToStableRepresentation(Document document)
        {
            if (symbol != null)
                return string.Format("{0}:0:INSTANCE:{1}:{2}:{3}", element.UniqueId, symbol.UniqueId, Index, kind);
            return string.Format("{0}:{1}:{2}", element.UniqueId, Index, kind);
        }
    }

    public class ReferenceArray
    {
        internal readonly List<Reference> items = new List<Reference>();
        public void Append(Reference reference) => items.Add(reference);
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
    }

    public class Face : GeometryObject
    {
        internal XYZ origin, uDir, vDir, normal;
        internal double lenU, lenV;
        public Reference Reference { get; internal set; }
        public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;
        public double Area => lenU * lenV;
        public XYZ Evaluate(UV uv) => origin + uDir * uv.U + vDir * uv.V;
        public XYZ ComputeNormal(UV uv) => normal;
        public BoundingBoxUV GetBoundingBox() => new BoundingBoxUV(0, 0, lenU, lenV);
        internal XYZ[] Corners => new[] { origin, origin + uDir * lenU, origin + uDir * lenU + vDir * lenV, origin + vDir * lenV };

        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            var c = Corners;
            var loop = new CurveLoop();
            for (int i = 0; i < 4; i++) loop.Append(Line.CreateBound(c[i], c[(i + 1) % 4]));
            return new List<CurveLoop> { loop };
        }

        /// <summary>Overlap when the bound curve crosses the face's rectangle.</summary>
        public SetComparisonResult Intersect(Curve curve)
        {
            // Only the two stored points are tested, so an unbound line counts only between its
            // origin and one unit along its direction. Revit tests the whole unbound line.
            var a = curve.GetEndPoint(0); var b = curve.GetEndPoint(1);
            var da = (a - origin).DotProduct(normal); var db = (b - origin).DotProduct(normal);
            if (da * db > 0 || (da == 0 && db == 0)) return SetComparisonResult.Disjoint;
            var t = da / (da - db);
            var p = a + (b - a) * t - origin;
            var u = p.DotProduct(uDir); var v = p.DotProduct(vDir);
            const double eps = 1e-9;
            return u >= -eps && u <= lenU + eps && v >= -eps && v <= lenV + eps ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
    }

    public class Edge : GeometryObject
    {
        public Reference Reference { get; internal set; }
    }

    public class FaceArray : IEnumerable
    {
        internal readonly List<Face> items = new List<Face>();
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class EdgeArray : IEnumerable
    {
        internal readonly List<Edge> items = new List<Edge>();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>An axis-aligned box. Faces are numbered 1..6 (-X,+X,-Y,+Y,-Z,+Z); a sheet (flat box) has one face numbered 1.</summary>
    public class Solid : GeometryObject
    {
        internal const double Eps = 1e-9;
        internal XYZ min, max;
        internal Element owner;
        internal Element symbol;
        internal bool withReferences;

        internal Solid(XYZ min, XYZ max) { this.min = min; this.max = max; }
        internal static Solid Empty() => new Solid(XYZ.Zero, XYZ.Zero) { isEmpty = true };
        internal bool isEmpty;
        internal Solid Copy() => new Solid(min, max) { isEmpty = isEmpty };

        internal int FlatAxes => isEmpty ? 3 : new[] { max.X - min.X, max.Y - min.Y, max.Z - min.Z }.Count(d => d < Eps);

        public double Volume => FlatAxes > 0 ? 0 : (max.X - min.X) * (max.Y - min.Y) * (max.Z - min.Z);
        public double SurfaceArea => BuildFaces().Sum(f => f.Area);
        public FaceArray Faces { get { var a = new FaceArray(); a.items.AddRange(BuildFaces()); return a; } }

        public EdgeArray Edges
        {
            get
            {
                var a = new EdgeArray();
                var seen = new List<Tuple<XYZ, XYZ>>();
                foreach (var f in BuildFaces())
                {
                    var c = f.Corners;
                    for (int i = 0; i < 4; i++)
                    {
                        XYZ p = c[i], q = c[(i + 1) % 4];
                        if (seen.Any(s => (s.Item1.IsAlmostEqualTo(p) && s.Item2.IsAlmostEqualTo(q)) || (s.Item1.IsAlmostEqualTo(q) && s.Item2.IsAlmostEqualTo(p))))
                            continue;
                        seen.Add(Tuple.Create(p, q));
                        var e = new Edge();
                        if (withReferences && owner != null) e.Reference = new Reference(owner, seen.Count, "LINEAR", symbol);
                        a.items.Add(e);
                    }
                }
                return a;
            }
        }

        public BoundingBoxXYZ GetBoundingBox() => new BoundingBoxXYZ { Min = min, Max = max };
        public XYZ ComputeCentroid() => (min + max) * 0.5;

        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
        {
            // The options are ignored and the segment inside the box is always returned, even when
            // CurveSegmentsOutside is asked for. Revit then returns the parts outside the solid
            // instead.
            var result = new SolidCurveIntersection();
            if (isEmpty) return result;
            XYZ a = curve.GetEndPoint(0), d = curve.GetEndPoint(1) - a;
            double t0 = 0, t1 = 1;
            double[] lo = { min.X, min.Y, min.Z }, hi = { max.X, max.Y, max.Z }, p = { a.X, a.Y, a.Z }, v = { d.X, d.Y, d.Z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(v[i]) < Eps) { if (p[i] < lo[i] - Eps || p[i] > hi[i] + Eps) return result; continue; }
                double s0 = (lo[i] - p[i]) / v[i], s1 = (hi[i] - p[i]) / v[i];
                t0 = Math.Max(t0, Math.Min(s0, s1)); t1 = Math.Min(t1, Math.Max(s0, s1));
            }
            if (t1 - t0 > Eps) result.segments.Add(Line.CreateBound(a + d * t0, a + d * t1));
            return result;
        }

        internal List<Face> BuildFaces()
        {
            var faces = new List<Face>();
            if (isEmpty) return faces;
            double dx = max.X - min.X, dy = max.Y - min.Y, dz = max.Z - min.Z;
            int flat = FlatAxes;
            if (flat > 1) return faces;
            if (flat == 1)
            {
                if (dx < Eps) faces.Add(MakeFace(1, min, XYZ.BasisY, XYZ.BasisZ, dy, dz, XYZ.BasisX));
                else if (dy < Eps) faces.Add(MakeFace(1, min, XYZ.BasisX, XYZ.BasisZ, dx, dz, XYZ.BasisY));
                else faces.Add(MakeFace(1, min, XYZ.BasisX, XYZ.BasisY, dx, dy, XYZ.BasisZ));
                return faces;
            }
            faces.Add(MakeFace(1, min, XYZ.BasisY, XYZ.BasisZ, dy, dz, XYZ.BasisX.Negate()));
            faces.Add(MakeFace(2, new XYZ(max.X, min.Y, min.Z), XYZ.BasisY, XYZ.BasisZ, dy, dz, XYZ.BasisX));
            faces.Add(MakeFace(3, min, XYZ.BasisX, XYZ.BasisZ, dx, dz, XYZ.BasisY.Negate()));
            faces.Add(MakeFace(4, new XYZ(min.X, max.Y, min.Z), XYZ.BasisX, XYZ.BasisZ, dx, dz, XYZ.BasisY));
            faces.Add(MakeFace(5, min, XYZ.BasisX, XYZ.BasisY, dx, dy, XYZ.BasisZ.Negate()));
            faces.Add(MakeFace(6, new XYZ(min.X, min.Y, max.Z), XYZ.BasisX, XYZ.BasisY, dx, dy, XYZ.BasisZ));
            return faces;
        }

        private Face MakeFace(int index, XYZ origin, XYZ u, XYZ v, double lu, double lv, XYZ normal)
        {
            var f = new Face { origin = origin, uDir = u, vDir = v, lenU = lu, lenV = lv, normal = normal, GraphicsStyleId = GraphicsStyleId };
            if (withReferences && owner != null) f.Reference = new Reference(owner, index, "SURFACE", symbol);
            return f;
        }

        internal static Solid FromPoints(IEnumerable<XYZ> points)
        {
            var pts = points.ToList();
            return new Solid(new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
                             new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)));
        }
    }

    public class SolidCurveIntersectionOptions
    {
        public SolidCurveIntersectionMode ResultType { get; set; }
    }

    public class SolidCurveIntersection : IEnumerable<Curve>
    {
        internal readonly List<Curve> segments = new List<Curve>();
        public IEnumerator<Curve> GetEnumerator() => segments.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> items = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        public GeometryElement SymbolGeometry { get; internal set; }
        public Element Symbol { get; internal set; }
        /// <summary>
        /// Returns the symbol's geometry as it stands, with no instance transform applied. Revit
        /// returns it placed by the instance's transform, so coordinates here match Revit only for
        /// an instance that is neither moved nor rotated.
        /// </summary>
        public GeometryElement GetInstanceGeometry() => SymbolGeometry;
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>The box over the loops' points, swept along the direction.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            // Loops are not checked for being closed or planar; Revit throws for such profiles.
            // Revit also builds the true prism rather than this box.
            var pts = profileLoops.SelectMany(l => l).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            var offset = extrusionDir.Normalize() * extrusionDist;
            return Solid.FromPoints(pts.Concat(pts.Select(p => p + offset)));
        }
    }

    public static class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform) =>
            new Solid(transform.OfPoint(solid.min), transform.OfPoint(solid.max)) { isEmpty = solid.isEmpty };
    }

    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            return Compute(solid0, solid1, booleanType);
        }

        public static void ExecuteBooleanOperationModifyingOriginalSolid(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            var r = Compute(solid0, solid1, booleanType);
            solid0.min = r.min; solid0.max = r.max; solid0.isEmpty = r.isEmpty;
        }

        private static Solid Compute(Solid a, Solid b, BooleanOperationsType type)
        {
            if (a == null || b == null) throw new ArgumentNullException(a == null ? "solid0" : "solid1");
            var i = Intersection(a, b);
            switch (type)
            {
                case BooleanOperationsType.Intersect:
                    return i;
                case BooleanOperationsType.Union:
                    if (a.isEmpty) return b.Copy();
                    if (b.isEmpty) return a.Copy();
                    // Two boxes merge into the box around both, which also fills any gap between
                    // them. Revit's union holds only the two volumes, so Volume here can be
                    // larger.
                    return Solid.FromPoints(new[] { a.min, a.max, b.min, b.max });
                default:
                    // Difference of boxes: nothing left when b covers a, a slab cut off when b covers
                    // a whole side of a, else a unchanged.
                    if (a.isEmpty) return Solid.Empty();
                    if (i.isEmpty || i.Volume == 0) return a.Copy();
                    double[] amin = { a.min.X, a.min.Y, a.min.Z }, amax = { a.max.X, a.max.Y, a.max.Z };
                    double[] imin = { i.min.X, i.min.Y, i.min.Z }, imax = { i.max.X, i.max.Y, i.max.Z };
                    var covered = Enumerable.Range(0, 3).Where(k => imin[k] <= amin[k] + Solid.Eps && imax[k] >= amax[k] - Solid.Eps).ToList();
                    if (covered.Count == 3) return Solid.Empty();
                    if (covered.Count == 2)
                    {
                        int k = Enumerable.Range(0, 3).First(n => !covered.Contains(n));
                        if (imin[k] <= amin[k] + Solid.Eps) amin[k] = imax[k];
                        else if (imax[k] >= amax[k] - Solid.Eps) amax[k] = imin[k];
                    }
                    return new Solid(new XYZ(amin[0], amin[1], amin[2]), new XYZ(amax[0], amax[1], amax[2]));
            }
        }

        internal static Solid Intersection(Solid a, Solid b)
        {
            if (a.isEmpty || b.isEmpty) return Solid.Empty();
            var lo = new XYZ(Math.Max(a.min.X, b.min.X), Math.Max(a.min.Y, b.min.Y), Math.Max(a.min.Z, b.min.Z));
            var hi = new XYZ(Math.Min(a.max.X, b.max.X), Math.Min(a.max.Y, b.max.Y), Math.Min(a.max.Z, b.max.Z));
            if (hi.X < lo.X - Solid.Eps || hi.Y < lo.Y - Solid.Eps || hi.Z < lo.Z - Solid.Eps) return Solid.Empty();
            return new Solid(lo, new XYZ(Math.Max(hi.X, lo.X), Math.Max(hi.Y, lo.Y), Math.Max(hi.Z, lo.Z)));
        }
    }
}
