/*
 * Exposes a static, index-based interface over one shared Manifold: callers set a base block, add
 * tetrahedron, polygon or block cut-outs, then query the resulting structure. Each mutating call
 * clears the cached Structure, so the next query rebuilds it from the manifold. Line queries take
 * two steps: an Init call builds and stores a list and returns its count, and the matching
 * accessor then reads items by index. Failures come back as false, -1, or error or zero-valued
 * structs instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace JalleTia.Manifold.Model
{
    public class CutOutsLib
    {
        /// <summary>
        /// Pair of endpoints returned to callers; both are set to Vector.Error() when a line cannot
        /// be read.
        /// </summary>
        public struct RLine
        {
            public Vector _v1;
            public Vector _v2;

            public static RLine Error()
            {
                return new RLine { _v1 = Vector.Error(), _v2 = Vector.Error() };
            }

            public RLine(Line line)
            {
                this._v1 = line._v1;
                this._v2 = line._v2;
            }
        }

        /// <summary>
        /// Plane data for a polygon: a normal vector and the offset d as given by
        /// Polygon.GetNormalVector.
        /// </summary>
        public struct RNormal
        {
            public Vector normal;
            public double d;
        }

        /// <summary>
        /// Single process-wide manifold; every static method reads or changes this instance.
        /// </summary>
        protected static Manifold _manifold = new Manifold();

        /// <summary>
        /// Filled by the Init methods and indexed by the matching line accessors; each stays null
        /// until its Init call succeeds.
        /// </summary>
        protected static List<Line> _lines3D = null;
        protected static List<Line> _linesCross = null;
        protected static List<Line> _linesView = null;
        protected static List<Line> _linesCrossView = null;

        /// <summary>
        /// Cached result of Manifold.GetStructure, reset to null by each method that changes the
        /// manifold.
        /// </summary>
        protected static Structure _structure = null;

        /// <summary>
        /// Builds the structure lazily on first use. With copy set, the cache itself is replaced by
        /// the copy, so afterwards the returned instance and the cache are the same object.
        /// </summary>
        protected static Structure GetStructure(bool copy)
        {
            if (_structure == null)
            {
                _structure = _manifold.GetStructure();
            }
            if (copy)
            {
                _structure = _structure.Copy();
            }

            return _structure;
        }

        public static bool AddCutOutTetrahedron(Vector v1, Vector v2, Vector v3, Vector v4)
        {
            try
            {
                // Clearing the cache makes the next query include the new cut-out.
                _structure = null;
                _manifold._cutOutStructures.Add(Structure.FromTetrahedron( v1, v2, v3, v4));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// xs, ys and zs point to unmanaged double arrays of count values each, and point i is
        /// (xs[i], ys[i], zs[i]). A negative count or a failing copy lands in the catch and returns
        /// false.
        /// </summary>
        public static bool AddCutOutPolygon(IntPtr xs, IntPtr ys, IntPtr zs, int count, Vector size)
        {
            try
            {
                _structure = null;
                double[] rx = new double[count];
                Marshal.Copy(xs, rx, 0, count);
                double[] ry = new double[count];
                Marshal.Copy(ys, ry, 0, count);
                double[] rz = new double[count];
                Marshal.Copy(zs, rz, 0, count);
                Polygon polygon = new Polygon();
                for (int i = 0; i < count; i++)
                {
                    polygon._vs.Add(new Vector(rx[i], ry[i], rz[i]));
                }
                _manifold._cutOutStructures.Add( Structure.FromPolygon(polygon, size));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool AddCutOutBlock(Vector v1, Vector v2)
        {
            try
            {
                _structure = null;
                _manifold._cutOutStructures.Add( Structure.FromBlock(v1, v2));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool SetManifold(Vector v1, Vector v2)
        {
            try
            {
                // Replacing the base block also drops every earlier cut-out, so the manifold has
                // to be set before cut-outs are added.
                _structure = null;
                _manifold._cutOutStructures.Clear();
                _manifold._original = Structure.FromBlock(v1, v2);
                return true;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Must run before Line3D. Returns the line count, or -1 if building the structure or its
        /// lines throws.
        /// </summary>
        public static int Lines3DInit()
        {
            try
            {
                _lines3D = GetStructure(false).Get3DLines();
                return _lines3D.Count;
            }
            catch
            {
                return -1;
            }
        }

        public static int LinesCrossInit(int dir, double value)
        {
            try
            {
                // Passes copy as true, so the cross-section is taken from a fresh copy of the
                // cached structure.
                _linesCross = GetStructure(true).GetCrossLines(dir, value);
                return _linesCross.Count;
            }
            catch
            {
                return -1;
            }
        }

        public static int LinesCrossViewInit(int dir, bool pos, double value)
        {
            try
            {
                _linesCrossView = GetStructure(true).GetCrossViewLines(dir, pos, value);
                return _linesCrossView.Count;
            }
            catch
            {
                return -1;
            }
        }

        public static int LinesViewInit(int dir, bool pos)
        {
            try
            {
                _linesView = GetStructure(false).GetViewLines(dir, pos);
                return _linesView.Count;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Any exception, such as an out-of-range index or a call before Lines3DInit, yields an
        /// RLine whose endpoints are Vector.Error().
        /// </summary>
        public static RLine Line3D(int index)
        {
            try
            {
                return new RLine(_lines3D[index]);
            }
            catch
            {
                return RLine.Error();
            }
        }

        public static RLine LineView(int index)
        {
            try
            {
                return new RLine(_linesView[index]);
            }
            catch
            {
                return RLine.Error();
            }
        }

        public static RLine LineCross(int index)
        {
            try
            {
                return new RLine(_linesCross[index]);
            }
            catch
            {
                return RLine.Error();
            }
        }

        public static RLine LineCrossView(int index)
        {
            try
            {
                return new RLine(_linesCrossView[index]);
            }
            catch
            {
                return RLine.Error();
            }
        }

        public static int Polygon3DInit()
        {
            try
            {
                // Polygons are read straight from the cached structure, so indices may not match
                // once the manifold changes and the structure is rebuilt.
                return GetStructure(false)._polygons.Count;
            }
            catch
            {
                return -1;
            }
        }

        public static int Polygon3DPointCount(int polindex)
        {
            try
            {
                return GetStructure(false)._polygons[polindex]._vs.Count;
            }
            catch
            {
                return -1;
            }
        }

        public static Vector Polygon3D(int polindex, int pointindex)
        {
            try
            {
                return GetStructure(false)._polygons[polindex]._vs[pointindex];
            }
            catch
            {
                return Vector.Error();
            }
        }

        /// <summary>
        /// Orients the polygon's plane. A point inside the polygon is moved by Utils.precision
        /// along the normal. If that point lies inside the structure, the normal and d are negated,
        /// so the result points away from the solid.
        /// </summary>
        public static RNormal Polygon3DNormal(int polindex)
        {
            try
            {
                var poly = GetStructure(false)._polygons[polindex];
                if (poly.GetNormalVector(out Vector normal, out double d))
                {
                    var pos = poly.GetPointInside();
                    if (pos != null)
                    {
                        if (GetStructure(false).Contains(Utils.precision * normal + pos.Value))
                            return new RNormal { normal = -normal, d = -d };

                        return new RNormal { normal = normal, d = d };
                    }
                }
            }
            catch { }

            // Reached when no normal can be computed, no inside point exists, or anything throws;
            // callers then get a zero normal with d 0.
            return new RNormal { normal = new Vector(0.0, 0.0, 0.0), d = 0.0 };
        }
    }
}
