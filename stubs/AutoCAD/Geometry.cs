// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.Geometry: the 4x4 transform the add-in
// composes and writes out, and the point a block reference is placed at. Written from the callers in this repository.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        internal readonly double X, Y, Z;

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public struct Matrix3d
    {
        private readonly double[] _Elements;

        internal Matrix3d(double[] data)
        {
            _Elements = (double[])data.Clone();
        }

        public static Matrix3d Identity
        {
            get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
        }

        public double[] ToArray()
        {
            return _Elements == null ? Identity.ToArray() : (double[])_Elements.Clone();
        }

        /// <summary>leftSide * this.</summary>
        public Matrix3d PreMultiplyBy(Matrix3d leftSide)
        {
            var a = leftSide.ToArray();
            var b = ToArray();
            var result = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        result[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return new Matrix3d(result);
        }
    }
}
