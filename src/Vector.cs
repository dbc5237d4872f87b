/*
 * Represents a three-dimensional vector of doubles with per-axis tolerant equality, arithmetic
 * operators, normalization and axis selection. Axes are addressed by the integer constants 0, 1
 * and 2 through the indexer, so Extreme and ClearAndOrder can pick an axis and read it
 * generically. Equals compares each axis within Utils.precision, while IsZero and Normalized use
 * Utils.epsilon. SameDirection builds on Normalized and Equals, and ClearAndOrder sorts a list
 * along its widest axis before dropping near-duplicate neighbours.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace JalleTia.Manifold.Model
{
    public struct Vector
    {
        public const int _dymX = 0;
        public const int _dymY = 1;
        public const int _dymZ = 2;
        public double _x;
        public double _y;
        public double _z;

        public Vector(double x, double y, double z)
        {
            this._x = x;
            this._y = y;
            this._z = z;
        }

        /// <summary>
        /// Returns the two axes other than dir in ascending order; any value other than 0 or 1 is
        /// treated as the Z axis, giving (X, Y).
        /// </summary>
        public static Tuple<int, int> OtherDirections(int dir)
        {
            switch (dir)
            {
                case _dymX:
                    return new Tuple<int, int>(_dymY, _dymZ);
                case _dymY:
                    return new Tuple<int, int>(_dymX, _dymZ);
                default:
                    return new Tuple<int, int>(_dymX, _dymY);
            }
        }

        public override int GetHashCode()
        {
            // Equals allows 0.001 per axis, so only one shared code keeps equal vectors together.
            return 0;
        }

        public override bool Equals(object obj)
        {
            // The unboxing cast means obj must be a Vector.
            Vector v = (Vector)obj;
            return Math.Abs(v._x - this._x) < Utils.precision && Math.Abs(v._y - this._y) < Utils.precision && Math.Abs(v._z - this._z) < Utils.precision;
        }

        public double this[int i]
        {
            get
            {
                // Any index other than 1 or 2 reads X, and the setter below writes X for it too.
                return i.Equals(_dymY) ? _y : (i.Equals(_dymZ) ? _z : _x);
            }
            set
            {
                if (i.Equals(_dymY)) _y = value;
                else if (i.Equals(_dymZ)) _z = value;
                else _x = value;
            }
        }

        public double Size { get { return Math.Sqrt(_x * _x + _y * _y + _z * _z); } }

        public int SmallestDir { get { return Extreme(true); } }

        public int LargestDir { get { return Extreme(false); } }

        /// <summary>
        /// Compares absolute values, starting from X. For smallest the test is true when the value
        /// is less than or equal to the best, so ties go to the later axis; for largest a strict
        /// greater-than keeps the earlier axis. For (3, -5, 1), largest is Y and smallest is Z.
        /// </summary>
        private int Extreme(bool smallest)
        {
            int dir = _dymX;
            double bestValue = Math.Abs(this[dir]);
            for (int i = _dymY; i <= _dymZ; i++)
                if (smallest ^ (Math.Abs(this[i]) > bestValue))
                {
                    bestValue = Math.Abs(this[i]);
                    dir = i;
                }
            return dir;
        }

        public static void ClearAndOrder(ref List<Vector> vectors)
        {
            if (!vectors.Count.Equals(0))
            {
                // Builds a vector of the per-axis ranges and picks the axis with the largest
                // range. For points (0,0,0) and (1,4,2) the ranges are (1,4,2), so the sort uses
                // Y.
                int largestChangeDir = new Vector(
                    vectors.Max(v => v._x) - vectors.Min(v => v._x),
                    vectors.Max(v => v._y) - vectors.Min(v => v._y),
                    vectors.Max(v => v._z) - vectors.Min(v => v._z)).LargestDir;
                vectors = vectors.OrderBy(v => v[largestChangeDir]).ToList();
            }
            // Only neighbours are compared, so duplicates are removed only once the sort has
            // placed them next to each other. Scanning from the end means RemoveAt never shifts an
            // index the loop has yet to visit. An empty list skips both the sort and this loop.
            for (int i = vectors.Count - 1; i >= 1; i--) if (vectors[i].Equals(vectors[i - 1])) vectors.RemoveAt(i);
        }

        internal bool SameDirection(Vector vector, bool oppositeAlso)
        {
            Vector thisNormalized = Normalized;
            // A vector too short to normalize counts as sharing any direction. The same rule
            // applies to the argument on the next check.
            if (thisNormalized.IsZero) { return true; }
            Vector vectorNormalized = vector.Normalized;
            if (vectorNormalized.IsZero) { return true; }
            // Unit vectors are compared with the per-axis tolerance. With oppositeAlso set, an
            // antiparallel vector also matches.
            return thisNormalized.Equals(vectorNormalized) || (oppositeAlso && thisNormalized.Equals(-vectorNormalized));
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector { _x = a._x - b._x, _y = a._y - b._y, _z = a._z - b._z };
        }

        public static Vector operator *(double a, Vector b)
        {
            return new Vector { _x = a * b._x, _y = a * b._y, _z = a * b._z };
        }

        public static Vector operator /(Vector a, double b)
        {
            return new Vector { _x = a._x / b, _y = a._y / b, _z = a._z / b };
        }

        public static Vector operator /(Vector a, Vector b)
        {
            // Divides component by component.
            return new Vector { _x = a._x / b._x, _y = a._y / b._y, _z = a._z / b._z };
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector { _x = a._x + b._x, _y = a._y + b._y, _z = a._z + b._z };
        }

        public static Vector operator -(Vector a)
        {
            return new Vector { _x = -a._x, _y = -a._y, _z = -a._z };
        }

        internal static Vector Error()
        {
            // Sets every component to the most negative double.
            return new Vector(Double.MinValue, Double.MinValue, Double.MinValue);
        }

        internal Vector Normalized
        {
            get
            {
                // Returns the zero vector below epsilon length rather than dividing by a near-zero
                // size.
                if (Size < Utils.epsilon) return new Vector(0, 0, 0);
                else return this / Size;
            }
        }

        public bool IsZero { get { return Math.Abs(_x) < Utils.epsilon && Math.Abs(_y) < Utils.epsilon && Math.Abs(_z) < Utils.epsilon; } }

        internal double Dot(Vector d)
        {
            return _x * d._x + _y * d._y + _z * d._z;
        }

    }
}
