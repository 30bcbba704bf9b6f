// Stand-in for the Inventor API (COM interop, namespace Inventor): B-rep topology (bodies, faces, edges, vertices),
// their proxies in occurrences, reference and transient keys, matrices and the data export of a body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Inventor
{
    public class SurfaceBodies : InventorCollection<SurfaceBody>
    {
        internal SurfaceBodies() { }
        internal SurfaceBodies(IEnumerable<SurfaceBody> items) : base(items) { }
    }

    public class Faces : InventorCollection<Face>
    {
        internal Faces(IEnumerable<Face> items) : base(items) { }
    }

    public class Edges : InventorCollection<Edge>
    {
        internal Edges(IEnumerable<Edge> items) : base(items) { }
    }

    public class Vertices : InventorCollection<Vertex>
    {
        internal Vertices(IEnumerable<Vertex> items) : base(items) { }
    }

    public class FaceShells : InventorCollection<FaceShell>
    {
        internal FaceShells(IEnumerable<FaceShell> items) : base(items) { }
    }

    public class FaceShell
    {
        internal FaceShell(Faces faces) { Faces = faces; }
        public Faces Faces { get; private set; }
    }

    /// <summary>Base of the B-rep entities: owner document, key path, transient key and attribute sets.</summary>
    public abstract class BRepEntity
    {
        internal BRepEntity(Document document, string prefix)
        {
            OwnerDocument = document;
            Key = document.Register(prefix, this);
            TransientKey = document.NewTransientKey();
            AttributeSets = new AttributeSets();
        }

        /// <summary>A transient entity belongs to no document.</summary>
        internal BRepEntity()
        {
            AttributeSets = new AttributeSets();
        }

        /// <summary>A proxy shares the native entity's transient key and attributes.</summary>
        internal BRepEntity(ComponentOccurrence occurrence, BRepEntity native)
        {
            OwnerDocument = native.OwnerDocument;
            Key = occurrence.Path + "/" + native.Key;
            TransientKey = native.TransientKey;
            AttributeSets = native.AttributeSets;
        }

        internal Document OwnerDocument { get; private set; }
        internal string Key { get; private set; }

        public int TransientKey { get; private set; }
        public AttributeSets AttributeSets { get; private set; }
        public abstract ObjectTypeEnum Type { get; }

        public void GetReferenceKey(ref byte[] ReferenceKey, int KeyContext = 0)
        {
            // KeyContext is ignored in this stub, and proxies get the occurrence path in front of
            // the native key; Inventor makes the key within the given key context.
            ReferenceKey = ReferenceKeyManager.MakeKey(Key);
        }
    }

    public class SurfaceBody : BRepEntity
    {
        internal readonly List<Face> FaceList = new List<Face>();
        internal readonly List<Edge> EdgeList = new List<Edge>();
        internal readonly List<Vertex> VertexList = new List<Vertex>();

        internal SurfaceBody(Document document, ComponentDefinition definition, string name) : base(document, "B")
        {
            ComponentDefinition = definition;
            Name = name;
            Visible = true;
            IsSolid = true;
            DataIO = new DataIO(this);
        }

        internal SurfaceBody(ComponentOccurrence occurrence, SurfaceBody native) : base(occurrence, native)
        {
            ComponentDefinition = native.ComponentDefinition;
            DataIO = new DataIO(this);
        }

        SurfaceBody(string name)
        {
            Name = name;
            Visible = true;
            IsSolid = true;
            DataIO = new DataIO(this);
        }

        /// <summary>A transient body (of no document), holding the faces, edges and vertices of the given body, if any.</summary>
        internal static SurfaceBody CreateTransient(string name, SurfaceBody like = null)
        {
            SurfaceBody body = new SurfaceBody(name);
            if (like != null)
            {
                body.FaceList.AddRange(like.Faces.Items);
                body.EdgeList.AddRange(like.Edges.Items);
                body.VertexList.AddRange(like.Vertices.Items);
            }
            return body;
        }

        /// <summary>The box around the body's vertices.</summary>
        public Box RangeBox
        {
            get
            {
                Box box = new Box();
                List<Vertex> vertices = Vertices.Items;
                if (vertices.Count > 0)
                {
                    box.MinPoint = new Point(vertices.Min(v => v.Point.X), vertices.Min(v => v.Point.Y), vertices.Min(v => v.Point.Z));
                    box.MaxPoint = new Point(vertices.Max(v => v.Point.X), vertices.Max(v => v.Point.Y), vertices.Max(v => v.Point.Z));
                }
                return box;
            }
        }

        /// <summary>The stand-in has no tessellator: it gives the body's vertices and no facets.</summary>
        public void CalculateFacets(double Tolerance, out int VertexCount, out int FacetCount, out double[] VertexCoordinates, out double[] NormalVectors, out int[] VertexIndices)
        {
            // Tolerance is ignored in this stub, and the normals are zero-filled, three per
            // vertex; Inventor tessellates within the tolerance and gives a real normal for each
            // vertex.
            List<Vertex> vertices = Vertices.Items;
            VertexCount = vertices.Count;
            FacetCount = 0;
            VertexCoordinates = vertices.SelectMany(v => new[] { v.Point.X, v.Point.Y, v.Point.Z }).ToArray();
            NormalVectors = new double[VertexCoordinates.Length];
            VertexIndices = new int[0];
        }

        public virtual string Name { get; set; }
        public virtual bool Visible { get; set; }
        public virtual bool IsSolid { get; set; }
        public ComponentDefinition ComponentDefinition { get; private set; }
        public DataIO DataIO { get; private set; }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kSurfaceBodyObject; } }

        public virtual Faces Faces { get { return new Faces(FaceList); } }
        public virtual Edges Edges { get { return new Edges(EdgeList); } }
        public virtual Vertices Vertices { get { return new Vertices(VertexList); } }
        /// <summary>
        /// This stub puts every face of the body in a single shell, so a body with several shells
        /// still reports one here, unlike Inventor, which gives each shell of the body separately.
        /// </summary>
        public FaceShells FaceShells { get { return new FaceShells(new[] { new FaceShell(Faces) }); } }

        /// <summary>The stand-in keeps one representation: every alternate body is the body itself.</summary>
        public SurfaceBody get_AlternateBody(SurfaceBodyRepresentationEnum Representation) { return this; }

        public Vertex AddVertex(double x, double y, double z)
        {
            Vertex vertex = new Vertex(OwnerDocument, this, x, y, z);
            VertexList.Add(vertex);
            return vertex;
        }

        public Edge AddEdge(Vertex start, Vertex stop)
        {
            Edge edge = new Edge(OwnerDocument, this, start, stop);
            EdgeList.Add(edge);
            return edge;
        }

        /// <summary>Adds a face bounded by the given edges; the edges and their vertices learn that they bound it.</summary>
        public Face AddFace(params Edge[] boundary)
        {
            Face face = new Face(OwnerDocument, this, boundary);
            FaceList.Add(face);
            return face;
        }

        internal static SurfaceBody CreateBlock(Document document, ComponentDefinition definition, string name)
        {
            SurfaceBody body = new SurfaceBody(document, definition, name);
            Vertex[] v = new Vertex[8];
            for (int i = 0; i < 8; i++)
            {
                v[i] = body.AddVertex(i & 1, (i >> 1) & 1, (i >> 2) & 1);
            }
            Dictionary<string, Edge> edges = new Dictionary<string, Edge>();
            Func<int, int, Edge> edge = (a, b) =>
            {
                string id = Math.Min(a, b) + "-" + Math.Max(a, b);
                if (!edges.ContainsKey(id))
                {
                    edges[id] = body.AddEdge(v[Math.Min(a, b)], v[Math.Max(a, b)]);
                }
                return edges[id];
            };
            int[][] quads = { new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 } };
            foreach (int[] q in quads)
            {
                body.AddFace(edge(q[0], q[1]), edge(q[1], q[2]), edge(q[2], q[3]), edge(q[3], q[0]));
            }
            return body;
        }
    }

    public class SurfaceBodyProxy : SurfaceBody
    {
        internal SurfaceBodyProxy(ComponentOccurrence occurrence, SurfaceBody native) : base(occurrence, native)
        {
            NativeObject = native;
            ContainingOccurrence = occurrence;
        }

        public SurfaceBody NativeObject { get; private set; }
        public ComponentOccurrence ContainingOccurrence { get; private set; }
        public object Parent { get { return ContainingOccurrence; } }
        public object Application { get { return OwnerDocument.Application; } }
        public override string Name { get { return NativeObject.Name; } set { NativeObject.Name = value; } }
        public override bool Visible { get { return NativeObject.Visible && ContainingOccurrence.Visible; } set { } }
        public override bool IsSolid { get { return NativeObject.IsSolid; } set { } }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kSurfaceBodyProxyObject; } }
        public override Faces Faces { get { return new Faces(NativeObject.FaceList.Select(f => ContainingOccurrence.Proxy(f))); } }
        public override Edges Edges { get { return new Edges(NativeObject.EdgeList.Select(e => ContainingOccurrence.Proxy(e))); } }
        public override Vertices Vertices { get { return new Vertices(NativeObject.VertexList.Select(v => ContainingOccurrence.Proxy(v))); } }
    }

    public class Face : BRepEntity
    {
        readonly SurfaceBody body;
        internal readonly List<Edge> EdgeList;

        internal Face(Document document, SurfaceBody body, Edge[] boundary) : base(document, "F")
        {
            this.body = body;
            EdgeList = boundary.ToList();
            foreach (Edge edge in boundary)
            {
                edge.FaceList.Add(this);
                foreach (Vertex vertex in new[] { edge.StartVertex, edge.StopVertex })
                {
                    if (!vertex.FaceList.Contains(this))
                    {
                        vertex.FaceList.Add(this);
                    }
                }
            }
        }

        internal Face(ComponentOccurrence occurrence, Face native) : base(occurrence, native) { EdgeList = native.EdgeList; }

        public virtual SurfaceBody SurfaceBody { get { return body; } }
        public virtual Edges Edges { get { return new Edges(EdgeList); } }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kFaceObject; } }
    }

    public class FaceProxy : Face
    {
        internal FaceProxy(ComponentOccurrence occurrence, Face native) : base(occurrence, native)
        {
            NativeObject = native;
            ContainingOccurrence = occurrence;
        }

        public Face NativeObject { get; private set; }
        public ComponentOccurrence ContainingOccurrence { get; private set; }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kFaceProxyObject; } }

        public override SurfaceBody SurfaceBody { get { return ContainingOccurrence.Proxy(NativeObject.SurfaceBody); } }
        public override Edges Edges { get { return new Edges(NativeObject.EdgeList.Select(e => ContainingOccurrence.Proxy(e))); } }
    }

    public class Edge : BRepEntity
    {
        internal readonly List<Face> FaceList = new List<Face>();

        internal Edge(Document document, SurfaceBody body, Vertex start, Vertex stop) : base(document, "E")
        {
            StartVertex = start;
            StopVertex = stop;
        }

        internal Edge(ComponentOccurrence occurrence, Edge native) : base(occurrence, native)
        {
            FaceList = native.FaceList;
            StartVertex = native.StartVertex;
            StopVertex = native.StopVertex;
        }

        public Vertex StartVertex { get; private set; }
        public Vertex StopVertex { get; private set; }
        /// <summary>
        /// A fixed value in this stub for every edge; Inventor gives the type of the edge's actual
        /// curve, such as a circle, arc or spline.
        /// </summary>
        public CurveTypeEnum GeometryType { get { return CurveTypeEnum.kLineSegmentCurve; } }
        public virtual Faces Faces { get { return new Faces(FaceList); } }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kEdgeObject; } }
    }

    public class EdgeProxy : Edge
    {
        internal EdgeProxy(ComponentOccurrence occurrence, Edge native) : base(occurrence, native)
        {
            NativeObject = native;
            ContainingOccurrence = occurrence;
        }

        public Edge NativeObject { get; private set; }
        public ComponentOccurrence ContainingOccurrence { get; private set; }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kEdgeProxyObject; } }
        public override Faces Faces { get { return new Faces(NativeObject.FaceList.Select(f => ContainingOccurrence.Proxy(f))); } }
    }

    public class Vertex : BRepEntity
    {
        internal readonly List<Face> FaceList = new List<Face>();

        internal Vertex(Document document, SurfaceBody body, double x, double y, double z) : base(document, "V")
        {
            Point = new Point(x, y, z);
        }

        internal Vertex(ComponentOccurrence occurrence, Vertex native) : base(occurrence, native)
        {
            FaceList = native.FaceList;
            Point = native.Point;
        }

        public Point Point { get; private set; }
        public virtual Faces Faces { get { return new Faces(FaceList); } }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kVertexObject; } }
    }

    public class VertexProxy : Vertex
    {
        internal VertexProxy(ComponentOccurrence occurrence, Vertex native) : base(occurrence, native)
        {
            NativeObject = native;
            ContainingOccurrence = occurrence;
        }

        public Vertex NativeObject { get; private set; }
        public ComponentOccurrence ContainingOccurrence { get; private set; }
        public override ObjectTypeEnum Type { get { return ObjectTypeEnum.kVertexProxyObject; } }
        public override Faces Faces { get { return new Faces(NativeObject.FaceList.Select(f => ContainingOccurrence.Proxy(f))); } }
    }

    public class Point
    {
        public Point(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class Point2d
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2d Copy() { return new Point2d { X = X, Y = Y }; }
    }

    /// <summary>Writes a body's data file. The stand-in has no modelling kernel: the file names the format,
    /// the body and the transient keys of its faces, edges and vertices.</summary>
    public class DataIO
    {
        readonly SurfaceBody body;

        internal DataIO(SurfaceBody body) { this.body = body; }

        public void WriteDataToFile(string Format, string FileName)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Format: " + Format);
            text.AppendLine("Body: " + body.Name);
            foreach (Face face in body.Faces) text.AppendLine("Face: " + face.TransientKey);
            foreach (Edge edge in body.Edges) text.AppendLine("Edge: " + edge.TransientKey);
            foreach (Vertex vertex in body.Vertices) text.AppendLine("Vertex: " + vertex.TransientKey);
            System.IO.File.WriteAllText(FileName, text.ToString());
        }
    }

    /// <summary>A 4x4 transformation, row-major, identity when created.</summary>
    public class Matrix
    {
        readonly double[] data = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public void GetMatrixData(ref double[] MatrixData)
        {
            MatrixData = (double[])data.Clone();
        }

        public void SetTranslation(double x, double y, double z)
        {
            data[3] = x;
            data[7] = y;
            data[11] = z;
        }

        /// <summary>The 1-based cells, read and written as Cell[row, column].</summary>
        public MatrixCells Cell { get { return new MatrixCells(data); } }

        public void set_Cell(int Row, int Column, double Value) { data[(Row - 1) * 4 + Column - 1] = Value; }

        /// <summary>The translation part; changing the returned vector leaves the matrix as it is.</summary>
        public Vector Translation { get { return new Vector(data[3], data[7], data[11]); } }

        /// <summary>This matrix becomes this times the other.</summary>
        public void MultiplyBy(Matrix Matrix)
        {
            double[] result = new double[16];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        result[row * 4 + column] += data[row * 4 + k] * Matrix.data[k * 4 + column];
                    }
                }
            }
            Array.Copy(result, data, 16);
        }

        /// <summary>Applies the other transformation after this one: this matrix becomes the other times this.</summary>
        public void TransformBy(Matrix Matrix)
        {
            Matrix product = new Matrix();
            Array.Copy(Matrix.data, product.data, 16);
            product.MultiplyBy(this);
            Array.Copy(product.data, data, 16);
        }

        /// <summary>A rotation by the angle (radians) about the axis through the center.</summary>
        public void SetToRotation(double Angle, Vector Axis, Point Center)
        {
            double length = Math.Sqrt(Axis.X * Axis.X + Axis.Y * Axis.Y + Axis.Z * Axis.Z);
            double x = Axis.X / length, y = Axis.Y / length, z = Axis.Z / length;
            double c = Math.Cos(Angle), s = Math.Sin(Angle), t = 1 - c;
            double[] r =
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,
            };
            for (int row = 0; row < 3; row++)
            {
                for (int column = 0; column < 3; column++)
                {
                    data[row * 4 + column] = r[row * 3 + column];
                }
            }
            double[] center = { Center.X, Center.Y, Center.Z };
            for (int row = 0; row < 3; row++)
            {
                data[row * 4 + 3] = center[row] - (r[row * 3] * center[0] + r[row * 3 + 1] * center[1] + r[row * 3 + 2] * center[2]);
            }
            data[12] = data[13] = data[14] = 0;
            data[15] = 1;
        }
    }

    public class MatrixCells
    {
        readonly double[] data;

        internal MatrixCells(double[] data) { this.data = data; }

        public double this[int Row, int Column]
        {
            get { return data[(Row - 1) * 4 + Column - 1]; }
            set { data[(Row - 1) * 4 + Column - 1] = value; }
        }
    }

    /// <summary>Reference keys are the UTF-8 bytes of an entity's key path inside its document; a key context is a
    /// number whose saved form is "KeyContext:N". Binding looks the path up in the document.</summary>
    public class ReferenceKeyManager
    {
        readonly Document document;
        int contexts;

        internal ReferenceKeyManager(Document document) { this.document = document; }

        public object Application { get { return document.Application; } }

        internal static byte[] MakeKey(string path) { return Encoding.UTF8.GetBytes(path); }

        public int CreateKeyContext() { return ++contexts; }

        public void SaveContextToArray(int KeyContext, ref byte[] ContextArray)
        {
            ContextArray = Encoding.UTF8.GetBytes("KeyContext:" + KeyContext);
        }

        public int LoadContextFromArray(ref byte[] ContextArray)
        {
            string text = Encoding.UTF8.GetString(ContextArray ?? new byte[0]);
            if (!text.StartsWith("KeyContext:"))
            {
                throw new ArgumentException("Not a key context", "ContextArray");
            }
            // The number in the saved text is not read back: each load gives the next fresh
            // context number in this stub, so loading a saved context twice gives two different
            // numbers, unlike Inventor, which restores the saved context.
            return ++contexts;
        }

        public object BindKeyToObject(ref byte[] ReferenceKey, int KeyContext, out object MatchType)
        {
            object item = document.Resolve(Encoding.UTF8.GetString(ReferenceKey));
            if (item == null)
            {
                throw new ArgumentException("The reference key binds to no object", "ReferenceKey");
            }
            // MatchType is always null in this stub, and KeyContext plays no part in the lookup;
            // Inventor binds within the key context and reports how the key matched.
            MatchType = null;
            return item;
        }

        public string KeyToString(ref byte[] ReferenceKey) { return Convert.ToBase64String(ReferenceKey); }

        public void StringToKey(string Key, ref byte[] ReferenceKey) { ReferenceKey = Convert.FromBase64String(Key); }
    }
}
