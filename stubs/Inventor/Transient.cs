// Stand-in for the Inventor API (COM interop, namespace Inventor): transient math and object factories (points,
// vectors, matrices, colors, object collections, name-value maps, boxes) and transient bodies. The stand-in has no
// modelling kernel: a solid it is asked to make is a named body without faces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    public class TransientGeometry
    {
        public Point CreatePoint(double XCoord = 0, double YCoord = 0, double ZCoord = 0) { return new Point(XCoord, YCoord, ZCoord); }
        public Point2d CreatePoint2d(double XCoord = 0, double YCoord = 0) { return new Point2d { X = XCoord, Y = YCoord }; }
        public Vector CreateVector(double XCoord = 0, double YCoord = 0, double ZCoord = 0) { return new Vector(XCoord, YCoord, ZCoord); }
        public Matrix CreateMatrix() { return new Matrix(); }
        public Matrix2d CreateMatrix2d() { return new Matrix2d(); }
    }

    public class TransientObjects
    {
        public Color CreateColor(byte Red, byte Green, byte Blue, double Opacity = 1)
        {
            return new Color { Red = Red, Green = Green, Blue = Blue, Opacity = Opacity };
        }

        public ObjectCollection CreateObjectCollection(object Vector = null)
        {
            ObjectCollection collection = new ObjectCollection();
            System.Collections.IEnumerable items = Vector as System.Collections.IEnumerable;
            if (items != null)
            {
                foreach (object item in items)
                {
                    collection.Add(item);
                }
            }
            return collection;
        }

        public NameValueMap CreateNameValueMap() { return new NameValueMap(); }
        public TranslationContext CreateTranslationContext() { return new TranslationContext(); }
        public DataMedium CreateDataMedium() { return new DataMedium(); }
    }

    /// <summary>Transient bodies: made here, they join a part when added as a base feature.</summary>
    public class TransientBRep
    {
        public SurfaceBody CreateSolidSphere(Point Center, double Radius) { return SurfaceBody.CreateTransient("Sphere"); }

        public SurfaceBody CreateSolidCylinderCone(Point BottomPoint, Point TopPoint, double MajorRadius, double MinorRadius, double TopRadius, Point MajorAxisDirection = null)
        {
            return SurfaceBody.CreateTransient("CylinderCone");
        }

        /// <summary>The stand-in keeps the blank body as it is.</summary>
        public void DoBoolean(SurfaceBody Blank, SurfaceBody Tool, BooleanTypeEnum BooleanType) { }

        /// <summary>A transient copy holding the same faces, edges and vertices.</summary>
        public SurfaceBody Copy(SurfaceBody Body) { return SurfaceBody.CreateTransient(Body.Name, Body); }

        /// <summary>The bodies a body file names (as the stand-in writes them, "Body: name" lines), as transient bodies without faces.</summary>
        public SurfaceBodies ReadFromFile(string FileName)
        {
            return new SurfaceBodies(System.IO.File.ReadAllLines(FileName).Where(l => l.StartsWith("Body: ")).Select(l => SurfaceBody.CreateTransient(l.Substring(6))));
        }

        public void WriteToFile(ObjectCollection Bodies, string FileName, string Format)
        {
            System.IO.File.WriteAllLines(FileName, Bodies.Items.OfType<SurfaceBody>().Select(b => "Body: " + b.Name));
        }
    }

    public class Vector
    {
        public Vector(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public void AddVector(Vector Vector)
        {
            X += Vector.X;
            Y += Vector.Y;
            Z += Vector.Z;
        }
    }

    public class Color
    {
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public double Opacity { get; set; }
    }

    public class Box
    {
        public Box()
        {
            MinPoint = new Point(0, 0, 0);
            MaxPoint = new Point(0, 0, 0);
        }

        public Point MinPoint { get; set; }
        public Point MaxPoint { get; set; }
    }

    /// <summary>A 3x3 transformation of the plane, row-major, identity when created.</summary>
    public class Matrix2d
    {
        readonly double[] data = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public void set_Cell(int Row, int Column, double Value) { data[(Row - 1) * 3 + Column - 1] = Value; }
    }

    public class ProgressBar
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public int NumberOfSteps { get; set; }

        /// <summary>Steps done so far.</summary>
        public int Progress { get; private set; }
        public bool Closed { get; private set; }

        public void UpdateProgress() { Progress++; }

        public void Close() { Closed = true; }
    }

    public class TranslationContext
    {
        public IOMechanismEnum Type { get; set; }
    }

    public class DataMedium
    {
        public string FileName { get; set; }
    }

    /// <summary>A file translator add-in; the stand-in has none available.</summary>
    public class TranslatorAddIn : ApplicationAddIn
    {
        internal TranslatorAddIn(Application application) : base(application, null) { }

        public bool TranslatorAvailable { get { return false; } }

        public void Open(DataMedium SourceData, TranslationContext Context, NameValueMap Options, out object TargetObject)
        {
            throw new InvalidOperationException("The stand-in host has no file translators");
        }
    }

    /// <summary>A file on disk and the files it references.</summary>
    public class File
    {
        internal File(string fullFileName, IEnumerable<File> referenced)
        {
            FullFileName = fullFileName;
            AllReferencedFiles = new FilesEnumerator(referenced);
        }

        public string FullFileName { get; private set; }
        public FilesEnumerator AllReferencedFiles { get; private set; }
    }

    public class FilesEnumerator : InventorCollection<File>
    {
        internal FilesEnumerator(IEnumerable<File> files) : base(files) { }
    }
}
