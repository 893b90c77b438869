// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry (acdbmgd.dll): points, vectors and 4x4
// matrices with the math the plug-in calls. Not Autodesk's code; written from the calls.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Only a few members of AutoCAD's Point3d are here; the real struct also has operators such as
    /// adding a Vector3d, which code built against this stub cannot call.
    /// </summary>
    public struct Point3d
    {
        public static readonly Point3d Origin = new Point3d(0, 0, 0);

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d TransformBy(Matrix3d m)
        {
            return new Point3d(m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3],
                               m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3],
                               m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3]);
        }

        public double DistanceTo(Point3d other) { return (other - this).Length; }

        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    }

    public struct Vector3d
    {
        /// <summary>
        /// AutoCAD's Vector3d also offers GetNormal, DotProduct and CrossProduct, which this stub
        /// leaves out.
        /// </summary>
        public static readonly Vector3d XAxis = new Vector3d(1, 0, 0);
        public static readonly Vector3d YAxis = new Vector3d(0, 1, 0);
        public static readonly Vector3d ZAxis = new Vector3d(0, 0, 1);

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        /// <summary>Vectors take the matrix's linear part only; a displacement leaves them as they are.</summary>
        public Vector3d TransformBy(Matrix3d m)
        {
            return new Vector3d(m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z,
                                m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z,
                                m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z);
        }

        /// <summary>Unsigned angle in [0, π].</summary>
        public double GetAngleTo(Vector3d other)
        {
            double cos = (X * other.X + Y * other.Y + Z * other.Z) / (Length * other.Length);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }
        public double Length { get { return Math.Sqrt(X * X + Y * Y); } }

        /// <summary>Unsigned angle in [0, π].</summary>
        public double GetAngleTo(Vector2d other)
        {
            double cos = (X * other.X + Y * other.Y) / (Length * other.Length);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }

        /// <summary>Counterclockwise rotation by angle (radians).</summary>
        public Vector2d RotateBy(double angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            return new Vector2d(X * cos - Y * sin, X * sin + Y * cos);
        }
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            Origin = origin; Xaxis = xAxis; Yaxis = yAxis; Zaxis = zAxis;
        }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis { get; }
    }

    /// <summary>
    /// A 4x4 matrix in row order, the translation in the last column.
    /// </summary>
    public struct Matrix3d
    {
        readonly double[] mValues;

        public Matrix3d(double[] values)
        {
            if (values == null || values.Length != 16) throw new ArgumentException("A matrix takes 16 values.");
            mValues = (double[])values.Clone();
        }

        public static Matrix3d Identity
        {
            get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
        }

        // A default (zero-filled) struct stands for the identity, as a new Matrix3d() does in AutoCAD.
        public double this[int row, int column]
        {
            get { return mValues == null ? (row == column ? 1 : 0) : mValues[row * 4 + column]; }
        }

        public CoordinateSystem3d CoordinateSystem3d
        {
            get
            {
                return new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]),
                                              new Vector3d(this[0, 0], this[1, 0], this[2, 0]),
                                              new Vector3d(this[0, 1], this[1, 1], this[2, 1]),
                                              new Vector3d(this[0, 2], this[1, 2], this[2, 2]));
            }
        }

        /// <summary>
        /// Only Identity, Displacement and AlignCoordinateSystem build matrices here, while
        /// AutoCAD's Matrix3d also has factories such as Rotation, Scaling and PlaneToWorld.
        /// </summary>
        public static Matrix3d Displacement(Vector3d vector)
        {
            return new Matrix3d(new double[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z, 0, 0, 0, 1 });
        }

        /// <summary>
        /// The matrix that takes the first coordinate system onto the second one.
        /// </summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
                                                     Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            return FromAxes(toOrigin, toXAxis, toYAxis, toZAxis) * FromAxes(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();
        }

        static Matrix3d FromAxes(Point3d origin, Vector3d x, Vector3d y, Vector3d z)
        {
            return new Matrix3d(new double[] { x.X, y.X, z.X, origin.X, x.Y, y.Y, z.Y, origin.Y, x.Z, y.Z, z.Z, origin.Z, 0, 0, 0, 1 });
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] result = new double[16];
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    for (int k = 0; k < 4; k++)
                        result[row * 4 + column] += a[row, k] * b[k, column];
            return new Matrix3d(result);
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting; a singular matrix throws.
        /// </summary>
        public Matrix3d Inverse()
        {
            double[,] work = new double[4, 8];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++) work[row, column] = this[row, column];
                work[row, 4 + row] = 1;
            }
            for (int column = 0; column < 4; column++)
            {
                int pivot = column;
                for (int row = column + 1; row < 4; row++)
                    if (Math.Abs(work[row, column]) > Math.Abs(work[pivot, column])) pivot = row;
                if (Math.Abs(work[pivot, column]) < 1e-12) throw new InvalidOperationException("The matrix is singular.");
                for (int k = 0; k < 8; k++)
                {
                    double swap = work[column, k]; work[column, k] = work[pivot, k]; work[pivot, k] = swap;
                }
                double divisor = work[column, column];
                for (int k = 0; k < 8; k++) work[column, k] /= divisor;
                for (int row = 0; row < 4; row++)
                {
                    if (row == column) continue;
                    double factor = work[row, column];
                    for (int k = 0; k < 8; k++) work[row, k] -= factor * work[column, k];
                }
            }
            double[] result = new double[16];
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++) result[row * 4 + column] = work[row, 4 + column];
            return new Matrix3d(result);
        }
    }
}
