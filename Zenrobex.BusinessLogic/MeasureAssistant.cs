using System;
using System.Linq;
using System.Windows.Media.Media3D;
using Welvidor.ACADUtils;
using Welvidor.LoggerLibrary;

namespace Zenrobex.BusinessLogic
{
    public class MeasureAssistant
    {
        /// <summary>
        /// Rounds up to the next multiple of 10. For example, 1234 becomes 1240 and 1240 stays
        /// 1240.
        /// </summary>
        public static Double RoundDimensionToNextCm(Double dimension)
        {
            return Math.Ceiling(dimension / 10) * 10;
        }       

        /// <summary>
        /// Asks the user to pick a distance in the drawing, then rounds it up with
        /// RoundDimensionToNextCm.
        /// </summary>
        public static Double MeasureWidth()
        {
            Double width = Welvidor.ACADUtils.ACADUtils.GetDistance("Measure width - Specify start point:");
            width = RoundDimensionToNextCm(width);
            return width;
        }

        public static Double MeasureDepth()
        {
            Double depth = Welvidor.ACADUtils.ACADUtils.GetDistance("Measure depth - Specify start point:");
            depth = RoundDimensionToNextCm(depth);
            return depth;
        }

        /// <summary>
        /// Converts radians to degrees; π gives 180.
        /// </summary>
        public static Double RadianToDegree(Double angle)
        {
            return (angle * (180.0 / Math.PI));
        }

        public static Double ToRadians(Double val)
	    {
	      return (Math.PI / 180) * val;
	    }

        /// <summary>
        /// Signed distance from point to the plane through the three surface points. The sign
        /// follows the winding of the points through the cross product. Collinear points give a
        /// zero normal and divide by zero.
        /// </summary>
        public static double GetDistanceFromSurface(Point3D point, Point3D surfacePoint1, Point3D surfacePoint2, Point3D surfacePoint3)
        {
            // Using the cross product, calculate the normal of the plane.
            Vector3D vec1 = new Vector3D(surfacePoint2.X - surfacePoint1.X, surfacePoint2.Y - surfacePoint1.Y, surfacePoint2.Z - surfacePoint1.Z);
            Vector3D vec2 = new Vector3D(surfacePoint3.X - surfacePoint1.X, surfacePoint3.Y - surfacePoint1.Y, surfacePoint3.Z - surfacePoint1.Z);             

            // Make a vector from one of the points.
            Vector3D vec3 = new Vector3D(point.X - surfacePoint1.X, point.Y - surfacePoint1.Y, point.Z - surfacePoint1.Z);
            
            // This is the normal to the plane.
            Vector3D normal = Vector3D.CrossProduct(vec1, vec2);

            // Compute the distance between the point and the base vertex.  
            // Computes the dot product of planeNormal and this Vector3D.            
            double planeNormalCurrentPos = Vector3D.DotProduct(vec3, normal);

            // Computes the square root of this Vector3D's squared length.
            double normalLength = Math.Sqrt(Vector3D.DotProduct(normal, normal));

            // This is the result.
            double distance = planeNormalCurrentPos / normalLength;
            // Example: for the points (0,0,0), (1,0,0) and (0,1,0), the normal is (0,0,1), so a
            // point at z = 5 gives 5 and one at z = -5 gives -5.
            return distance;
        }
    }
}
