/*
 * Holds one template mesh as flat x,y,z coordinate and normal arrays with facet vertex indices,
 * plus the base point, direction and length used to place copies of it. The constructor stores the
 * given array references as they are.
 */
using Inventor;
using Point = Inventor.Point;

namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
    public class TemplateSurface
    {
        public readonly double[] Coordinates;
        public readonly int[] VerexIndices;
        public readonly double[] Normals;
        public readonly double Length;
        public readonly Point BasePoint;
        public readonly Vector DefaultDirection;

        public TemplateSurface(double[] coordinates, int[] vertexIndices, double[] normals, double length, Point basePoint, Vector defaultDirection)
        {
            Coordinates = coordinates;
            VerexIndices = vertexIndices;
            Normals = normals;
            Length = length;
            BasePoint = basePoint;
            DefaultDirection = defaultDirection;
        }
    }
}
