// Stand-in for the Inventor API (COM interop, namespace Inventor): client graphics, the overlay graphics an add-in
// draws into a document, and the data sets (coordinates, indices, colors, normals, images) they are drawn from.
// Everything is kept in memory as given; the stand-in draws nothing. Nodes hold their primitives, which the host's
// part can list to see what an add-in has drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    /// <summary>A host property read with an integer index, such as ItemById[5] or Coordinate[2].</summary>
    public class IndexLookup<T>
    {
        readonly Func<int, T> lookup;

        internal IndexLookup(Func<int, T> lookup) { this.lookup = lookup; }

        public T this[int index] { get { return lookup(index); } }
    }

    public class ClientGraphicsCollection : InventorCollection<ClientGraphics>
    {
        /// <summary>The client graphics of that client id; throws when there is none.</summary>
        public ClientGraphics this[string ClientId]
        {
            get
            {
                ClientGraphics graphics = Items.FirstOrDefault(g => g.ClientId == ClientId);
                if (graphics == null)
                {
                    throw new ArgumentException("No client graphics named " + ClientId);
                }
                return graphics;
            }
        }

        public ClientGraphics Add(string ClientId)
        {
            if (Items.Any(g => g.ClientId == ClientId))
            {
                throw new ArgumentException("Client graphics name already used: " + ClientId);
            }
            ClientGraphics graphics = new ClientGraphics(this, ClientId);
            AddItem(graphics);
            return graphics;
        }

        internal void Remove(ClientGraphics graphics) { Items.Remove(graphics); }
    }

    /// <summary>A tree of graphics nodes under a client id; enumerating it gives its nodes.</summary>
    public class ClientGraphics : InventorCollection<GraphicsNode>
    {
        readonly ClientGraphicsCollection owner;

        internal ClientGraphics(ClientGraphicsCollection owner, string clientId)
        {
            this.owner = owner;
            ClientId = clientId;
            Visible = GraphicsVisibilityEnum.kGraphicsShown;
            ItemById = new IndexLookup<GraphicsNode>(id =>
            {
                GraphicsNode node = Items.FirstOrDefault(n => n.Id == id);
                if (node == null)
                {
                    throw new ArgumentException("No graphics node with id " + id);
                }
                return node;
            });
        }

        public string ClientId { get; private set; }
        public GraphicsVisibilityEnum Visible { get; set; }
        public GraphicsSelectabilityEnum Selectable { get; set; }
        public IndexLookup<GraphicsNode> ItemById { get; private set; }

        public GraphicsNode AddNode(int Id)
        {
            if (Items.Any(n => n.Id == Id))
            {
                throw new ArgumentException("Graphics node id already used: " + Id);
            }
            GraphicsNode node = new GraphicsNode(this, Id);
            AddItem(node);
            return node;
        }

        internal void Remove(GraphicsNode node) { Items.Remove(node); }

        public void Delete()
        {
            if (owner != null)
            {
                owner.Remove(this);
            }
        }
    }

    /// <summary>A node of client graphics; enumerating it gives the primitives added to it.</summary>
    public class GraphicsNode : InventorCollection<GraphicsPrimitive>
    {
        readonly ClientGraphics owner;

        internal GraphicsNode(ClientGraphics owner, int id)
        {
            this.owner = owner;
            Id = id;
            Visible = true;
            Transformation = new Matrix();
        }

        public int Id { get; private set; }
        public bool Selectable { get; set; }
        public bool Visible { get; set; }
        public string DisplayName { get; set; }
        public RenderStyle RenderStyle { get; set; }
        public Matrix Transformation { get; set; }
        public ObjectTypeEnum Type { get { return ObjectTypeEnum.kGraphicsNodeObject; } }

        /// <summary>The box around the coordinates its primitives use.</summary>
        public Box RangeBox
        {
            get
            {
                // ComponentGraphics contributes no coordinates in this stub, so a component's
                // bodies never widen the box, unlike in Inventor.
                List<double> coordinates = Items.SelectMany(p => p.UsedCoordinates()).ToList();
                Box box = new Box();
                if (coordinates.Count >= 3)
                {
                    box.MinPoint = new Point(Range(coordinates, 0).Min(), Range(coordinates, 1).Min(), Range(coordinates, 2).Min());
                    box.MaxPoint = new Point(Range(coordinates, 0).Max(), Range(coordinates, 1).Max(), Range(coordinates, 2).Max());
                }
                return box;
            }
        }

        static IEnumerable<double> Range(List<double> coordinates, int axis)
        {
            for (int i = axis; i < coordinates.Count; i += 3)
            {
                yield return coordinates[i];
            }
        }

        T Add<T>(T primitive) where T : GraphicsPrimitive
        {
            primitive.Node = this;
            AddItem(primitive);
            return primitive;
        }

        internal void Remove(GraphicsPrimitive primitive) { Items.Remove(primitive); }

        public TriangleGraphics AddTriangleGraphics() { return Add(new TriangleGraphics()); }
        public LineGraphics AddLineGraphics() { return Add(new LineGraphics()); }
        public LineStripGraphics AddLineStripGraphics() { return Add(new LineStripGraphics()); }
        public PointGraphics AddPointGraphics() { return Add(new PointGraphics()); }
        public TextGraphics AddTextGraphics() { return Add(new TextGraphics()); }
        public TextGraphics AddScalableTextGraphics() { return Add(new TextGraphics()); }
        public SurfaceGraphics AddSurfaceGraphics(SurfaceBody Body) { return Add(new SurfaceGraphics(Body)); }
        public ComponentGraphics AddComponentGraphics(ComponentDefinition ComponentDefinition) { return Add(new ComponentGraphics(ComponentDefinition)); }

        public void Delete()
        {
            if (owner != null)
            {
                owner.Remove(this);
            }
        }
    }

    /// <summary>Base of the drawn primitives: the data sets they use and how they are shown.</summary>
    public abstract class GraphicsPrimitive
    {
        internal GraphicsNode Node { get; set; }

        public int DepthPriority { get; set; }
        public bool BurnThrough { get; set; }
        public GraphicsCoordinateSet CoordinateSet { get; set; }
        public GraphicsIndexSet CoordinateIndexSet { get; set; }
        public GraphicsColorSet ColorSet { get; set; }
        public GraphicsIndexSet ColorIndexSet { get; set; }
        public ColorBindingEnum ColorBinding { get; set; }

        /// <summary>The anchor point and behavior set by SetTransformBehavior, or null.</summary>
        public Point TransformAnchor { get; private set; }
        public DisplayTransformBehaviorEnum TransformBehavior { get; private set; }

        /// <summary>The view corner and pixel position set by SetViewSpaceAnchor, or null.</summary>
        public Point2d ViewSpaceAnchor { get; private set; }
        public ViewLayoutEnum ViewLayout { get; private set; }

        /// <summary>
        /// PixelScale is ignored and nothing is transformed or drawn. The anchor and behavior are
        /// only stored so they can be read back, whereas Inventor uses the scale for its
        /// pixel-scaling behaviors.
        /// </summary>
        public void SetTransformBehavior(Point AnchorPoint, DisplayTransformBehaviorEnum Behavior, double PixelScale = 1)
        {
            TransformAnchor = AnchorPoint;
            TransformBehavior = Behavior;
        }

        public void SetViewSpaceAnchor(Point AnchorPoint, Point2d ViewAnchorPoint, ViewLayoutEnum ViewLayout)
        {
            TransformAnchor = AnchorPoint;
            ViewSpaceAnchor = ViewAnchorPoint;
            this.ViewLayout = ViewLayout;
        }

        /// <summary>The coordinates the primitive draws: the indexed ones, or the whole set without indices.</summary>
        internal virtual IEnumerable<double> UsedCoordinates()
        {
            if (CoordinateSet == null)
            {
                return Enumerable.Empty<double>();
            }
            if (CoordinateIndexSet == null)
            {
                return CoordinateSet.Values;
            }
            return CoordinateIndexSet.Values.Where(i => i >= 1 && i <= CoordinateSet.Count)
                .SelectMany(i => CoordinateSet.Values.Skip((i - 1) * 3).Take(3));
        }

        public void Delete()
        {
            if (Node != null)
            {
                Node.Remove(this);
                Node = null;
            }
        }
    }

    public class TriangleGraphics : GraphicsPrimitive
    {
        public GraphicsNormalSet NormalSet { get; set; }
        public GraphicsIndexSet NormalIndexSet { get; set; }
        public NormalBindingEnum NormalBinding { get; set; }
        public GraphicsTextureCoordinateSet TextureCoordinateSet { get; set; }
        public GraphicsIndexSet TextureCoordinateIndexSet { get; set; }
        public GraphicsColorMapper ColorMapper { get; set; }
    }

    public class LineGraphics : GraphicsPrimitive
    {
        public double LineWeight { get; set; }
        public LineTypeEnum LineType { get; set; }
    }

    public class LineStripGraphics : GraphicsPrimitive
    {
        readonly List<int> stripLengths = new List<int>();

        public IList<int> StripLengths { get { return stripLengths; } }

        public void PutStripLengths(int[] StripLengths)
        {
            stripLengths.Clear();
            stripLengths.AddRange(StripLengths);
        }
    }

    public class PointGraphics : GraphicsPrimitive
    {
        public PointRenderStyleEnum PointRenderStyle { get; set; }

        /// <summary>The image set and index the points are drawn with, or null.</summary>
        public GraphicsImageSet CustomImageSet { get; private set; }
        public int CustomImageIndex { get; private set; }

        public void SetCustomImage(GraphicsImageSet ImageSet, int Index)
        {
            CustomImageSet = ImageSet;
            CustomImageIndex = Index;
        }
    }

    public class TextGraphics : GraphicsPrimitive
    {
        public string Text { get; set; }
        public Point Anchor { get; set; }
        public HorizontalTextAlignmentEnum HorizontalAlignment { get; set; }
        public VerticalTextAlignmentEnum VerticalAlignment { get; set; }
        public byte[] TextColor { get; private set; }

        public void PutTextColor(byte Red, byte Green, byte Blue) { TextColor = new[] { Red, Green, Blue }; }

        internal override IEnumerable<double> UsedCoordinates()
        {
            return Anchor == null ? Enumerable.Empty<double>() : new[] { Anchor.X, Anchor.Y, Anchor.Z };
        }
    }

    /// <summary>Shows a B-rep body as it is, with its edges unless they are cleared.</summary>
    public class SurfaceGraphics : GraphicsPrimitive
    {
        internal SurfaceGraphics(SurfaceBody body)
        {
            Body = body;
            DisplayedEdges = new ObjectCollection();
            foreach (Edge edge in body.Edges)
            {
                DisplayedEdges.Add(edge);
            }
        }

        public SurfaceBody Body { get; private set; }
        public ObjectCollection DisplayedEdges { get; private set; }

        internal override IEnumerable<double> UsedCoordinates()
        {
            return Body.Vertices.Items.SelectMany(v => new[] { v.Point.X, v.Point.Y, v.Point.Z });
        }
    }

    /// <summary>Shows the bodies of a component definition as they are.</summary>
    public class ComponentGraphics : GraphicsPrimitive
    {
        internal ComponentGraphics(ComponentDefinition definition) { ComponentDefinition = definition; }

        public ComponentDefinition ComponentDefinition { get; private set; }
    }

    public class GraphicsDataSetsCollection : InventorCollection<GraphicsDataSets>
    {
        /// <summary>The data sets of that client id; throws when there are none.</summary>
        public GraphicsDataSets this[string ClientId]
        {
            get
            {
                GraphicsDataSets sets = Items.FirstOrDefault(s => s.ClientId == ClientId);
                if (sets == null)
                {
                    throw new ArgumentException("No graphics data sets named " + ClientId);
                }
                return sets;
            }
        }

        public GraphicsDataSets Add(string ClientId)
        {
            if (Items.Any(s => s.ClientId == ClientId))
            {
                throw new ArgumentException("Graphics data sets name already used: " + ClientId);
            }
            GraphicsDataSets sets = new GraphicsDataSets(this, ClientId);
            AddItem(sets);
            return sets;
        }

        internal void Remove(GraphicsDataSets sets) { Items.Remove(sets); }
    }

    /// <summary>The data sets of a client id, each with an id unique within it.</summary>
    public class GraphicsDataSets : InventorCollection<GraphicsDataSet>
    {
        readonly GraphicsDataSetsCollection owner;

        internal GraphicsDataSets(GraphicsDataSetsCollection owner, string clientId)
        {
            this.owner = owner;
            ClientId = clientId;
            ItemById = new IndexLookup<GraphicsDataSet>(id =>
            {
                GraphicsDataSet set = Items.FirstOrDefault(s => s.Id == id);
                if (set == null)
                {
                    throw new ArgumentException("No graphics data set with id " + id);
                }
                return set;
            });
        }

        public string ClientId { get; private set; }
        public IndexLookup<GraphicsDataSet> ItemById { get; private set; }

        T Create<T>(T set) where T : GraphicsDataSet
        {
            if (Items.Any(s => s.Id == set.Id))
            {
                throw new ArgumentException("Graphics data set id already used: " + set.Id);
            }
            set.Owner = this;
            AddItem(set);
            return set;
        }

        internal void Remove(GraphicsDataSet set) { Items.Remove(set); }

        public GraphicsCoordinateSet CreateCoordinateSet(int Id) { return Create(new GraphicsCoordinateSet(Id)); }
        public GraphicsIndexSet CreateIndexSet(int Id) { return Create(new GraphicsIndexSet(Id)); }
        public GraphicsColorSet CreateColorSet(int Id) { return Create(new GraphicsColorSet(Id)); }
        public GraphicsNormalSet CreateNormalSet(int Id) { return Create(new GraphicsNormalSet(Id)); }
        public GraphicsImageSet CreateImageSet(int Id) { return Create(new GraphicsImageSet(Id)); }

        public void Delete()
        {
            if (owner != null)
            {
                owner.Remove(this);
            }
        }
    }

    public abstract class GraphicsDataSet
    {
        protected GraphicsDataSet(int id) { Id = id; }

        internal GraphicsDataSets Owner { get; set; }

        public int Id { get; private set; }

        public void Delete()
        {
            if (Owner != null)
            {
                Owner.Remove(this);
                Owner = null;
            }
        }
    }

    /// <summary>Points as x, y, z triples; items are numbered from 1.</summary>
    public class GraphicsCoordinateSet : GraphicsDataSet
    {
        internal readonly List<double> Values = new List<double>();

        internal GraphicsCoordinateSet(int id) : base(id)
        {
            Coordinate = new IndexLookup<Point>(i => new Point(Values[(i - 1) * 3], Values[(i - 1) * 3 + 1], Values[(i - 1) * 3 + 2]));
        }

        public int Count { get { return Values.Count / 3; } }
        public IndexLookup<Point> Coordinate { get; private set; }

        public void PutCoordinates(ref double[] Coordinates) { PutCoordinates(Coordinates); }

        public void PutCoordinates(double[] Coordinates)
        {
            Values.Clear();
            Values.AddRange(Coordinates);
        }

        /// <summary>Sets the point at a 1-based index, growing the set to reach it.</summary>
        public void Add(int Index, Point Point)
        {
            while (Count < Index)
            {
                Values.AddRange(new double[3]);
            }
            Values[(Index - 1) * 3] = Point.X;
            Values[(Index - 1) * 3 + 1] = Point.Y;
            Values[(Index - 1) * 3 + 2] = Point.Z;
        }
    }

    /// <summary>1-based indices into another set.</summary>
    public class GraphicsIndexSet : GraphicsDataSet
    {
        internal readonly List<int> Values = new List<int>();

        internal GraphicsIndexSet(int id) : base(id) { }

        public int Count { get { return Values.Count; } }

        public void PutIndices(ref int[] Indices) { PutIndices(Indices); }

        public void PutIndices(int[] Indices)
        {
            Values.Clear();
            Values.AddRange(Indices);
        }
    }

    /// <summary>Colors as red, green, blue bytes.</summary>
    public class GraphicsColorSet : GraphicsDataSet
    {
        internal readonly List<byte> Values = new List<byte>();

        internal GraphicsColorSet(int id) : base(id) { }

        public int Count { get { return Values.Count / 3; } }

        public void PutColors(ref byte[] Colors) { PutColors(Colors); }

        public void PutColors(byte[] Colors)
        {
            Values.Clear();
            Values.AddRange(Colors);
        }
    }

    /// <summary>Normals as x, y, z triples.</summary>
    public class GraphicsNormalSet : GraphicsDataSet
    {
        internal readonly List<double> Values = new List<double>();

        internal GraphicsNormalSet(int id) : base(id) { }

        public int Count { get { return Values.Count / 3; } }

        public void PutNormals(ref double[] Normals)
        {
            Values.Clear();
            Values.AddRange(Normals);
        }
    }

    /// <summary>Images by 1-based index.</summary>
    public class GraphicsImageSet : GraphicsDataSet
    {
        readonly Dictionary<int, stdole.IPictureDisp> images = new Dictionary<int, stdole.IPictureDisp>();

        internal GraphicsImageSet(int id) : base(id) { }

        public int Count { get { return images.Count; } }

        public void Add(int Index, stdole.IPictureDisp Image, object TransparentColor = null, int ImageLeft = -1, int ImageTop = -1)
        {
            // TransparentColor, ImageLeft and ImageTop are ignored in this stub. Only the picture
            // is stored under its index, and it replaces any earlier picture at that index, so
            // Count gives the number of distinct indices.
            images[Index] = Image;
        }
    }

    public class GraphicsTextureCoordinateSet : GraphicsDataSet
    {
        internal GraphicsTextureCoordinateSet(int id) : base(id) { }
    }

    public class GraphicsColorMapper
    {
    }

    /// <summary>Graphics shown while an interaction runs, with data sets of their own.</summary>
    public class InteractionGraphics
    {
        internal InteractionGraphics()
        {
            ClientGraphicsCollection previews = new ClientGraphicsCollection();
            PreviewClientGraphics = previews.Add("Preview");
            GraphicsDataSets = new GraphicsDataSetsCollection().Add("Preview");
        }

        public ClientGraphics PreviewClientGraphics { get; private set; }
        public GraphicsDataSets GraphicsDataSets { get; private set; }
    }

    public class RenderStyles : InventorCollection<RenderStyle>
    {
        internal RenderStyles()
        {
            AddItem(new RenderStyle(this, "Default"));
        }

        /// <summary>The style of that name; throws when there is none.</summary>
        public RenderStyle this[string Name]
        {
            get
            {
                RenderStyle style = Items.FirstOrDefault(s => s.Name == Name);
                if (style == null)
                {
                    throw new ArgumentException("No render style named " + Name);
                }
                return style;
            }
        }

        internal RenderStyle Add(RenderStyle style)
        {
            AddItem(style);
            return style;
        }
    }

    public class RenderStyle
    {
        readonly RenderStyles owner;

        internal RenderStyle(RenderStyles owner, string name)
        {
            this.owner = owner;
            Name = name;
            Opacity = 1;
        }

        public string Name { get; private set; }
        public double Opacity { get; set; }

        public RenderStyle Copy(string Name)
        {
            return owner.Add(new RenderStyle(owner, Name) { Opacity = Opacity });
        }
    }
}
