// A plain stand-in for the host's .NET API (Bentley.GeometryNET), written from this add-in's
// calls: the host can't be had here. It does the plain maths that the add-in asks of it.
using System;

namespace Bentley.GeometryNET
{
    /// <summary>
    /// A point in three dimensions.
    /// </summary>
    public struct DPoint3d
    {
        public double X;
        public double Y;
        public double Z;

        #region Constructors
        public DPoint3d(double x, double y)
            : this(x, y, 0.0)
        {
        }
        public DPoint3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        #endregion

        public static DPoint3d Add(DPoint3d a, DPoint3d b)
        {
            return new DPoint3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
        public void ScaleInPlace(double scale)
        {
            X *= scale;
            Y *= scale;
            Z *= scale;
        }
    }

    /// <summary>
    /// A line segment between two points.
    /// </summary>
    public struct DSegment3d
    {
        public DSegment3d(DPoint3d start, DPoint3d end)
        {
            StartPoint = start;
            EndPoint = end;
        }
        public DPoint3d StartPoint { get; }
        public DPoint3d EndPoint { get; }
    }

    /// <summary>
    /// An angle, kept in radians.
    /// </summary>
    public struct Angle
    {
        private Angle(double radians)
        {
            Radians = radians;
        }
        public double Radians { get; }
        public static Angle FromDegrees(double degrees)
        {
            return new Angle(degrees * Math.PI / 180.0);
        }
    }

    /// <summary>
    /// A 3 by 3 matrix, row by row.
    /// </summary>
    public struct DMatrix3d
    {
        private readonly double[,] m_values;

        private DMatrix3d(double[,] values)
        {
            m_values = values;
        }
        public double this[int row, int column]
        {
            get { return m_values[row, column]; }
        }
        public static DMatrix3d Identity
        {
            get { return new DMatrix3d(new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } }); }
        }
        /// <summary>
        /// The right-handed rotation by angle about the x (0), y (1) or z (2) axis.
        /// </summary>
        public static DMatrix3d Rotation(int axis, Angle angle)
        {
            if (axis < 0 || axis > 2)
                throw new ArgumentOutOfRangeException("axis");
            double[,] values = new double[3, 3];
            int next = (axis + 1) % 3, last = (axis + 2) % 3;
            values[axis, axis] = 1.0;
            values[next, next] = values[last, last] = Math.Cos(angle.Radians);
            values[last, next] = Math.Sin(angle.Radians);
            values[next, last] = -Math.Sin(angle.Radians);
            return new DMatrix3d(values);
        }
        public static DMatrix3d Multiply(DMatrix3d a, DMatrix3d b)
        {
            double[,] values = new double[3, 3];
            for (int row = 0; row < 3; row++)
                for (int column = 0; column < 3; column++)
                    for (int k = 0; k < 3; k++)
                        values[row, column] += a[row, k] * b[k, column];
            return new DMatrix3d(values);
        }
        public DPoint3d Multiply(DPoint3d point)
        {
            return new DPoint3d(
                this[0, 0] * point.X + this[0, 1] * point.Y + this[0, 2] * point.Z,
                this[1, 0] * point.X + this[1, 1] * point.Y + this[1, 2] * point.Z,
                this[2, 0] * point.X + this[2, 1] * point.Y + this[2, 2] * point.Z);
        }
    }

    /// <summary>
    /// A matrix followed by a translation: point' = Matrix * point + Translation.
    /// </summary>
    public struct DTransform3d
    {
        private DTransform3d(DMatrix3d matrix, DPoint3d translation)
        {
            Matrix = matrix;
            Translation = translation;
        }
        public DMatrix3d Matrix { get; }
        public DPoint3d Translation { get; }
        /// <summary>
        /// The transform that applies the matrix about the fixed point, which stays where it is.
        /// </summary>
        public static DTransform3d FromMatrixAndFixedPoint(DMatrix3d matrix, DPoint3d fixedPoint)
        {
            DPoint3d moved = matrix.Multiply(fixedPoint);
            moved.ScaleInPlace(-1.0);
            return new DTransform3d(matrix, DPoint3d.Add(fixedPoint, moved));
        }
        public DPoint3d Multiply(DPoint3d point)
        {
            return DPoint3d.Add(Matrix.Multiply(point), Translation);
        }
    }
}
