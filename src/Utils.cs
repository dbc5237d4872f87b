/*
 * Shared tolerances and small numeric helpers for the model: angle conversion, linear
 * interpolation, a plane through three points and an odd test.
 */
using System;

namespace JalleTia.Manifold.Model
{
    public class Utils
    {
        /// <summary>
        /// precision is ten times epsilon and is the looser of the two tolerances.
        /// </summary>
        public const double precision = 0.001;
        public const double epsilon = 0.0001;
        public const double large = 9.999999999e+9;
        public static double DegToRad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
        public static double RadToDeg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }
        /// <summary>
        /// extrapolate
        /// </summary>
        public static bool Extrapolate(double valueIn, double in1, double in2, double out1, double out2, out double result)
        {
            // Evaluates the straight line through (in1, out1) and (in2, out2) at valueIn, also
            // outside the range: 3 on 2..4 mapped to 10..20 gives 15. Inputs closer than epsilon
            // return false with result out1.
            if(Math.Abs(in2 - in1)  < epsilon )
            {
                result = out1;
                return false;
            }
            result = (out2 - out1) * (valueIn - in1) / (in2 - in1) + out1;
            return true;
        }
        public static void GetPlane(Vector v1, Vector v2, Vector v3, out double a, out double b, out double c, out double d)
        {
            // (a, b, c) is the cross product (v2 - v1) x (v3 - v1); it is unnormalized and zero
            // for collinear points, and d puts v1 on the plane.
            a = (v2._y - v1._y) * (v3._z - v1._z) - (v3._y - v1._y) * (v2._z - v1._z);
            b = (v2._z - v1._z) * (v3._x - v1._x) - (v3._z - v1._z) * (v2._x - v1._x);
            c = (v2._x - v1._x) * (v3._y - v1._y) - (v3._x - v1._x) * (v2._y - v1._y);
            d = -a * v1._x - b * v1._y - c * v1._z;
        }
        public static bool IsOdd(int value)
        {
            // Uses != 0 so that negative odd values, whose remainder is -1, also count.
            return value % 2 != 0;
        }
    }
}
