// Stand-in for the Inventor API (COM interop, namespace Inventor): a document's graphics views and their cameras.
// The stand-in renders nothing: a view keeps its window extents and camera, and counts its updates.
namespace Inventor
{
    public class Views : InventorCollection<View>
    {
        internal Views(Document document) { AddItem(new View(document)); }
    }

    public class View
    {
        internal View(Document document)
        {
            Document = document;
            Camera = new Camera();
            Left = 0;
            Top = 0;
            Width = 1024;
            Height = 768;
            Visible = true;
        }

        public Document Document { get; private set; }
        public Camera Camera { get; private set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }

        /// <summary>The stand-in has no windows: the handle is 0.</summary>
        public int HWND { get { return 0; } }

        /// <summary>How many times the view was asked to redraw.</summary>
        public int UpdateCount { get; private set; }

        public void Update() { UpdateCount++; }

        public void GetWindowExtents(out int pLeft, out int pTop, out int pRight, out int pBottom)
        {
            pLeft = Left;
            pTop = Top;
            pRight = Left + Width;
            pBottom = Top + Height;
        }
    }

    public class Camera
    {
        public Camera()
        {
            Target = new Point(0, 0, 0);
            Eye = new Point(0, 0, 1);
            UpVector = new Vector(0, 1, 0);
            Width = 1;
            Height = 1;
        }

        public Point Target { get; set; }
        public Point Eye { get; set; }
        public Vector UpVector { get; set; }
        public bool Perspective { get; set; }
        public double PerspectiveAngle { get; set; }
        internal double Width { get; set; }
        internal double Height { get; set; }

        public void GetExtents(out double Height, out double Width)
        {
            Height = this.Height;
            Width = this.Width;
        }

        public void SetExtents(double Height, double Width)
        {
            this.Height = Height;
            this.Width = Width;
        }

        public void Apply() { }

        /// <summary>The model point under a view point, taken in the target's plane.</summary>
        public Point ViewToModelSpace(Point2d ViewPoint)
        {
            return new Point(Target.X + ViewPoint.X, Target.Y + ViewPoint.Y, Target.Z);
        }
    }
}
