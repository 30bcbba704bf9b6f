/*
 * Places a template mesh. Transform scales, rotates and moves a TemplateSurface's flat coordinate
 * and normal arrays so that its stored direction points along a requested direction at a requested
 * position. The Convert helpers turn flat x,y,z arrays into WPF Point3D and Vector3D lists and
 * back, so that Media3D transforms can act on them. TransformedCoordinates carries the resulting
 * arrays, and the template's own arrays are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;


namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
    public class TransformedCoordinates
    {
        public double[] Coordinates { get; private set; }
        public double[] Normals { get; private set; }
        public TransformedCoordinates(double[] coordinates, double[] normals)
        {
            Coordinates = coordinates;
            Normals = normals;
        }
    }

    class StressMatrix
    {
        public List<double> M11 { get; set; }
        public List<double> M12 { get; set; }
        public List<double> M13 { get; set; }
    
        public List<double> M21 { get; set; }
        public List<double> M22 { get; set; }
        public List<double> M23 { get; set; }
    
        public List<double> M31 { get; set; }
        public List<double> M32 { get; set; }
        public List<double> M33 { get; set; }
    }


    public static class TransformExtensionMethods 
    {
        /// <summary>
        /// Sets how position relates to the template. StartAtBase puts the base point on position.
        /// CenterAtBase shifts back by half the scaled length so the template's midpoint along its
        /// direction lands there. CenterAtPoint first moves the mesh by one full length (see
        /// Transform). IgnoreBasePoint skips the base-point shift, so the template's own origin
        /// goes to position.
        /// </summary>
        public enum TemplateSurfacePositioning
        {
            StartAtBase,
            CenterAtBase,
            CenterAtPoint,
            IgnoreBasePoint,
          
        }

        /// <summary>
        /// Groups every three values into one point. The length must be a multiple of three;
        /// otherwise the last partial group indexes past the end and throws. An empty array gives
        /// an empty list.
        /// </summary>
        static public List<Point3D> ConvertToPoint3D(this double[] coordinates)
        {
            int numberOfCoordinates = coordinates.Length;
            List<Point3D> points = new List<Point3D>(numberOfCoordinates / 3);
            for (int i = 0; i < numberOfCoordinates; i += 3)
            {
                points.Add(new Point3D(coordinates[i], coordinates[i + 1], coordinates[i + 2]));
            }
            return points;
        }

        static public List<Vector3D> ConvertToVector3D(this double[] normals)
        {
            int numberOfNormals = normals.Length;
            List<Vector3D> points = new List<Vector3D>(numberOfNormals / 3);
            for (int i = 0; i < numberOfNormals; i += 3)
            {
                points.Add(new Vector3D(normals[i], normals[i + 1], normals[i + 2]));
            }
            return points;
        }

        /// <summary>
        /// The inverse of ConvertToPoint3D: lays the points out again as consecutive x, y, z
        /// triples.
        /// </summary>
        static public double[] ConvertToDouble(this Point3D[] points)
        {
            double[] coordinates = new double[points.Length * 3];
            int index = 0;
            foreach( var point in points)
            {
                coordinates[index] = point.X;
                coordinates[index + 1] = point.Y;
                coordinates[index + 2] = point.Z;
                index += 3;
            }
            return coordinates;
        }

        static public double[] ConvertToDouble(this Vector3D[] vector3Ds)
        {
            double[] normals = new double[vector3Ds.Length * 3];
            int index = 0;
            foreach (var vector in vector3Ds)
            {
                normals[index] = vector.X;
                normals[index + 1] = vector.Y;
                normals[index + 2] = vector.Z;
                index += 3;
            }
            return normals;
        }

        /// <summary>
        /// The group applies its children first to last: it moves the base point to the origin,
        /// then scales, then rotates, then translates to position. Normals get only a matching
        /// scale and the rotation, never a translation.
        /// </summary>
        static public TransformedCoordinates Transform(this TemplateSurface templateSurface, double[] direction, double[] position, double scale, TemplateSurfacePositioning templateSurfacePositioning = TemplateSurfacePositioning.StartAtBase, double[] directionalScale = null)
        {
            //Define the default direction of the uncaled arrow - in our case it is always along Y axis.
            Vector3D templateDirection = new Vector3D(templateSurface.DefaultDirection.X, templateSurface.DefaultDirection.Y, templateSurface.DefaultDirection.Z);

            //Define the direction of the arrow as double array
            Vector3D transformationDirection = new Vector3D(direction[0], direction[1], direction[2]);

            transformationDirection.Normalize();
            //Normalize the direction
            templateDirection.Normalize();
            RotateTransform3D rotateTransform =  new RotateTransform3D();
 
            
            // Rotates by the angle between the two unit directions, which AngleBetween gives in
            // degrees, about their cross product. For example, template (0,1,0) to direction
            // (1,0,0) gives axis (0,0,-1) and angle 90.
            AxisAngleRotation3D rotation =  new AxisAngleRotation3D(Vector3D.CrossProduct(templateDirection, transformationDirection), Vector3D.AngleBetween(templateDirection, transformationDirection));

            // Opposite directions give a zero cross product, which defines no axis, so an angle of
            // exactly 180 with a zero axis becomes a half turn about X. For a template along Y
            // this maps (0,1,0) to (0,-1,0).
            if (rotation.Angle == 180)
            {
                if (rotation.Axis.Length == 0)
                {
                    rotation = new AxisAngleRotation3D(new Vector3D(1,0,0), 180);
                }
            }


            rotateTransform.Rotation = rotation;
            ScaleTransform3D scaleTransform;
            if (directionalScale == null)
            {
                scaleTransform = new ScaleTransform3D(scale, scale, scale);
            }
            else
            {
                // directionalScale multiplies the uniform scale per axis in template space, before
                // rotation. For example, (1, 2, 1) stretches a Y-directed template along its own
                // length.
                scaleTransform = new ScaleTransform3D(scale*directionalScale[0], scale*directionalScale[1],
                    scale*directionalScale[2]);
            }


            TranslateTransform3D translateTransform = new TranslateTransform3D(position[0], position[1], position[2]);

            if (templateSurfacePositioning == TemplateSurfacePositioning.CenterAtBase)
            {
                // Half the template length along its direction, scaled and then rotated into
                // place. With length 50, scale 1 and direction (1,0,0) it is (25,0,0), so
                // subtracting it from position puts the midpoint on position.
                Vector3D centerOffset = rotateTransform.Transform(scaleTransform.Transform(templateDirection * (templateSurface.Length / 2)));
                translateTransform = new TranslateTransform3D(
                    position[0] - centerOffset.X,
                    position[1] - centerOffset.Y,
                    position[2] - centerOffset.Z);
            }

            Transform3DGroup composedTransfrom = new Transform3DGroup();
            if (templateSurfacePositioning != TemplateSurfacePositioning.IgnoreBasePoint)
            {
                composedTransfrom.Children.Add(new TranslateTransform3D(-templateSurface.BasePoint.X,
                    -templateSurface.BasePoint.Y, -templateSurface.BasePoint.Z));
            }
            composedTransfrom.Children.Add(scaleTransform);
            composedTransfrom.Children.Add(rotateTransform);
            composedTransfrom.Children.Add(translateTransform);

            // Point3D is a struct, so an array is needed for the in-place edits below and for
            // Transform3D.Transform(Point3D[]), which rewrites the array's elements.
            Point3D[] points = templateSurface.Coordinates.ConvertToPoint3D().ToArray();

            if(templateSurfacePositioning == TemplateSurfacePositioning.CenterAtPoint)
            {
                for(int i=0; i< points.Length;++i)
                {
                    // Shifts every point back by the stored direction times Length before any
                    // transform. After the base-point shift, the template's far end (base point
                    // plus Length along the direction) is the point that lands on position. For
                    // example, direction (0,1,0) with length 50 lowers every point by 50 in Y.
                    points[i].X -= templateSurface.DefaultDirection.X * templateSurface.Length;
                    points[i].Y -= templateSurface.DefaultDirection.Y * templateSurface.Length;
                    points[i].Z -= templateSurface.DefaultDirection.Z * templateSurface.Length;
                }
            }

            Vector3D[] normals = templateSurface.Normals.ConvertToVector3D().ToArray();

            composedTransfrom.Transform(points);
            // Normals need the inverse transpose of the scale, which for a diagonal scale is
            // proportional to (1/sx, 1/sy, 1/sz). Multiplying by sx·sy·sz gives (sy·sz, sx·sz,
            // sx·sy) with no division, and the normalization below removes the extra factor. With
            // scale (1,2,1), a normal (1,1,0) becomes (2,1,0) before normalizing.
            new ScaleTransform3D(scaleTransform.ScaleY * scaleTransform.ScaleZ, scaleTransform.ScaleX * scaleTransform.ScaleZ,
                scaleTransform.ScaleX * scaleTransform.ScaleY).Transform(normals);
            rotateTransform.Transform(normals);
            for (int i = 0; i < normals.Length; ++i)
            {
                // A normal scaled to zero length by a zero scale factor is left as zero rather
                // than normalized.
                if (normals[i].LengthSquared > 0) normals[i].Normalize();
            }

            return new TransformedCoordinates(points.ConvertToDouble(), normals.ConvertToDouble());
        }

    }
}
