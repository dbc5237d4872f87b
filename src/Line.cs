/*
 * Models a straight segment between two Vector endpoints and provides tolerant geometry for
 * cutting, cancelling and merging collinear segments. Per-axis parameters from Lambda are the
 * common basis. RemoveLine uses them to cut one segment out of another, and RemoveFrom and the two
 * RemoveLines overloads spread that cut over lists. Odd then pairs segments so that shared
 * stretches are removed from both. Relevant chains these steps: it groups segments by the plane of
 * their polygon, applies Odd, then merges what is left with Distinct. Tolerances come from
 * Utils.epsilon and Utils.precision, plus fixed 0.9999 and 1.0001 bounds near a segment's far end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleTia.Manifold.Model
{
    public class Line
    {
        /// <summary>
        /// Start point; every parameter from Lambda is measured from here, so parameter 0 is _v1
        /// and parameter 1 is _v2, and swapping the fields reverses all parameters.
        /// </summary>
        public Vector _v1;
        public Vector _v2;

        public Line(Vector v1, Vector v2)
        {
            _v1 = v1;
            _v2 = v2;
        }

        /// <summary>
        /// Index 1 selects _v2; every other index, including 0 and out-of-range values, selects
        /// _v1, for both reads and writes.
        /// </summary>
        public Vector this[int i]
        {
            get
            {
                if (i.Equals(1))
                {
                    return _v2;
                }
                return _v1;
            }
            set
            {
                if (i.Equals(1))
                {
                    _v2 = value;
                }
                else
                {
                    _v1 = value;
                }
            }
        }

        /// <summary>
        /// Works in the 2D projection without dirIgnore. It is true when pos's first remaining
        /// coordinate lies in the half-open range (min, max] of the segment and the segment,
        /// interpolated there, is strictly below pos in the second remaining coordinate. A position
        /// level with the lower end is not counted; one level with the upper end is. A segment with
        /// no spread in the first coordinate never qualifies because that range is empty.
        /// </summary>
        internal bool InFront(Vector pos, int dirIgnore)
        {
            Tuple<int, int> dim = Vector.OtherDirections(dirIgnore);
            if ((pos[dim.Item1] > Math.Min(_v1[dim.Item1], _v2[dim.Item1])) &&
                (pos[dim.Item1] <= Math.Max(_v1[dim.Item1], _v2[dim.Item1])))
            {
                double y;
                Utils.Extrapolate(pos[dim.Item1], _v1[dim.Item1], _v2[dim.Item1], _v1[dim.Item2], _v2[dim.Item2], out y);
                return y < pos[dim.Item2];
            }
            return false;

        }
        /// <summary>
        /// Parameters in [-epsilon, 1.0001] count, so points slightly past either end are accepted.
        /// A null Lambda means the point is off the line or no checked axis has extent, and it
        /// counts as not contained.
        /// </summary>
        internal bool Contains(Vector pos, int dirIgnore)
        {
            double? lambda = Lambda(pos, dirIgnore);
            return lambda != null && lambda.Value >= -Utils.epsilon && lambda.Value <= 1.0001;
        }
        internal Vector? CrossWithPlane(double a, double b, double c, double d, out bool atEnd)
        {
            atEnd = false;
            // Here (a, b, c, d) is the plane a*x + b*y + c*z + d = 0, and denum is the plane
            // normal dotted with the segment direction.
            double denum = a * (_v2._x - _v1._x) + b * (_v2._y - _v1._y) + c * (_v2._z - _v1._z);
            // A near-zero denominator means the segment runs parallel to the plane or lies in it,
            // and both cases give null.
            if(Math.Abs(denum) < Utils.epsilon)
            {
                return null;
            }
            // num is the parameter t where the plane meets v1 + t*(v2 - v1). Example: plane z = 0
            // given as (0, 0, 1, 0) and a segment from (0,0,-1) to (0,0,1) give denum 2, t 0.5 and
            // the point (0,0,0), with atEnd false.
            double num = (-a * _v1._x - b * _v1._y - c * _v1._z - d) / denum;
            if(num >= -Utils.epsilon && num <= 1.0001)
            {
                // atEnd marks hits within tolerance of either endpoint.
                atEnd = (num <= Utils.epsilon || num > 0.9999);
                return num * (_v2 - _v1) + _v1;
            }
            return null; 
        }

        /// <summary>
        /// Subtracts all of linesSub from each line of linesOrg independently and concatenates the
        /// surviving pieces in linesOrg order. overlap is true if any subtraction cut something. An
        /// empty linesSub returns linesOrg's own references.
        /// </summary>
        internal static List<Line> RemoveLines(List<Line> linesOrg, List<Line> linesSub, out bool overlap)
        {
            overlap = false;
            List<Line> ret = new List<Line>();
            foreach(Line line in linesOrg)
            {
                bool newOver;
                ret.AddRange(line.RemoveLines(linesSub, out newOver));
                overlap |= newOver;
            }
            return ret;
        }
        /// <summary>
        /// Starts from this segment alone and lets each cutter in turn remove itself from the
        /// current pieces, so a later cutter acts on the fragments left by earlier ones.
        /// </summary>
        internal List<Line> RemoveLines(List<Line> lines, out bool overlap)
        {
            overlap = false;
            List<Line> ret = new List<Line>() { this };
            foreach (Line line in lines)
            {
                bool newOverlap;
                ret = line.RemoveFrom(ret, out newOverlap);
                overlap |= newOverlap;
            }
            return ret;
        }
        /// <summary>
        /// Removes this segment from each entry; entries that are not collinear with it, or do not
        /// overlap it, pass through unchanged.
        /// </summary>
        internal List<Line> RemoveFrom(List<Line> lines, out bool overlap)
        {
            overlap = false;
            List<Line> ret = new List<Line>();
            foreach (Line line in lines)
            {
                bool newOverlap;
                ret.AddRange(line.RemoveLine(this, out newOverlap));
                overlap |= newOverlap;
            }
            return ret;
        }

        /// <summary>
        /// Have a point a, determine lambda that gives
        /// point a = v1 + lambda * (v2 - v1)
        /// </summary>
        internal double? Lambda(Vector pos, int? dirIgnore = null)
        {
            // Loop over directions
            double? lam0 = null;
            for (int i = 0; i <= 2; i++)
            {
                if (dirIgnore == null || !i.Equals(dirIgnore.Value))
                {
                    // Get lambda
                    double? lam = Lambda(i, pos[i]);
                    if (lam != null)
                    {
                        // Check not to far away  (line[i] fron line may devate from v[i] while v1 and v2 exactly on it)
                        if ((lam0 != null) && Math.Abs(lam.Value - lam0.Value) > Utils.epsilon)
                        {
                            return null;
                        }
                        lam0 = lam;
                    }
                    else
                    {
                        // Check if cordinated are close
                        if (Math.Abs(_v1[i] - pos[i]) > Utils.precision)
                        {
                            return null;
                        }
                    }
                }
            }
            // Example: v1 (0,0,0), v2 (2,4,0) and pos (1,2,0) give 0.5 on both x and y; z has no
            // extent and pos.z matches v1.z, so 0.5 is returned. pos (1,3,0) gives 0.75 on y and
            // returns null. If no checked axis has extent, the result is null even for a point at
            // v1.
            return lam0;
        }
        /// <summary>
        /// Per-axis parameter of pos along axis dir. It is null when the segment's extent on that
        /// axis is within epsilon, and the overload above then checks the coordinate directly
        /// instead.
        /// </summary>
        internal double? Lambda(int dir, double pos)
        {
            double den = _v2[dir] - _v1[dir];
            if (Math.Abs(den) > Utils.epsilon)
            {
                return (pos - _v1[dir]) / den;
            }
            return null;
        }
        /// <summary>
        /// Cuts the stretch covered by line out of this segment and returns 0, 1 or 2 pieces that
        /// keep this segment's direction.
        /// </summary>
        internal List<Line> RemoveLine(Line line, out bool overlap)
        {
            overlap = false;
            // Get lambdas
            double[] lambda = new double[2];
            for(int i = 0; i <= 1; i++)
            {
                // Both endpoints of the cutter must lie on this segment's line on all three axes;
                // otherwise this segment is returned whole and overlap stays false.
                double? la = Lambda(line[i]);
                if (la == null)
                {
                    return new List<Line>() { this };
                }
                lambda[i] = la.Value;
            }
            // Check overlap
            double l0 = Math.Min(lambda[0], lambda[1]);
            double l1 = Math.Max(lambda[0], lambda[1]);
            // The cutter lies wholly at or before _v1, or wholly at or past _v2, so nothing is
            // removed.
            if(l0 >= 0.9999 || l1 <= Utils.epsilon)
            {
                return new List<Line>() { this };
            }
            List<Line> ret = new List<Line>();
            // Keeps the part from _v1 to the cutter endpoint with the smaller parameter, unless
            // that endpoint is at or before _v1. Example: this (0,0,0)-(10,0,0) cut by
            // (3,0,0)-(6,0,0) gives parameters 0.3 and 0.6 and the pieces 0..3 and 6..10. A cutter
            // covering the whole segment gives an empty list with overlap true.
            if(l0 > Utils.epsilon)
            {
                ret.Add(new Line(_v1, lambda[0] < lambda[1] ? line._v1 : line._v2));
            }
            if (l1 < 0.9999)
            {
                ret.Add(new Line(lambda[0] > lambda[1] ? line._v1 : line._v2, _v2));
            }
            overlap = true;
            return ret;
        }
        /// <summary>
        /// Corner of the axis-aligned bounding box made from the smaller coordinate on each axis;
        /// Max gives the opposite corner.
        /// </summary>
        public Vector Min
        {
            get
            {
                return new Vector(Math.Min(_v1._x, _v2._x), Math.Min(_v1._y, _v2._y), Math.Min(_v1._z, _v2._z));
            }
        }
        public Vector Max
        {
            get
            {
                return new Vector(Math.Max(_v1._x, _v2._x), Math.Max(_v1._y, _v2._y), Math.Max(_v1._z, _v2._z));
            }
        }

        /// <summary>
        /// True when pos is within Utils.precision of the segment itself, not merely of its
        /// infinite line. The bounding-box test rejects points beyond the ends first.
        /// </summary>
        internal bool CloseBy(Vector pos)
        {
            // First eliminate when position outside line boundaries
            Vector min = Min;
            Vector max = Max;
            for(int dir = 0; dir <= 2; dir++)
            {
                double p = pos[dir];
                if (p < min[dir] - Utils.precision)
                {
                    return false;
                }
                if(p > max[dir] + Utils.precision)
                {
                    return false;
                }
            }
            // Determine to line equations
            Vector d = _v2 - _v1;
            // dk serves as the parameter axis, and the other two coordinates are interpolated from
            // it. When Extrapolate finds no usable spread along dk, that coordinate's check is
            // skipped, so a nearly zero-length segment is judged by the box test alone.
            int dk = d.LargestDir;
            Tuple<int,int> dirs = Vector.OtherDirections(dk);
            double eq1;
            if(Utils.Extrapolate(pos[dk], _v1[dk], _v2[dk], _v1[dirs.Item1], _v2[dirs.Item1], out eq1) &&
                Math.Abs(eq1 - pos[dirs.Item1]) > Utils.precision)
            {
                return false;
            }
            double eq2;
            if(Utils.Extrapolate(pos[dk], _v1[dk], _v2[dk], _v1[dirs.Item2], _v2[dirs.Item2], out eq2) &&
                Math.Abs(eq2 - pos[dirs.Item2]) > Utils.precision)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Per plane, the lines of one group cancel in pairs through Odd, and what remains is
        /// merged with Distinct. Groups are processed in the order GroupByPlane returns them.
        /// </summary>
        internal static List<Line> Relevant(List<Tuple<Polygon, Line>> lines)
        {
            // Group lines per plane
            List<List<Tuple<Polygon, Line>>> groups = GroupByPlane(lines);

            // Now we can check

            List<Line> ret = new List<Line>();
            foreach (List<Tuple<Polygon, Line>> group in groups)
            {
                ret.AddRange(Distinct(Odd(group.Select(pln => pln.Item2).ToList()), true));
            }
            return ret;
        }
        public static List<List<Tuple<Polygon, Line>>> GroupByPlane(List<Tuple<Polygon, Line>> lines)
        {
            // Get polygon equations
            List<Tuple<Polygon, double, double, double, double>> polyEquations =
                Polygon.GetPolygonEquations(lines.Select(pl => pl.Item1).Distinct().ToList());
            // Group planes
            List<Tuple<double, double, double, double, List<Tuple<Polygon, Line>>>> planes =
                new List<Tuple<double, double, double, double, List<Tuple<Polygon, Line>>>>();

            foreach (Tuple<Polygon, Line> line in lines)
            {
                Tuple<Polygon, double, double, double, double> plane = polyEquations.FirstOrDefault(
                pl => pl.Item1.Equals(line.Item1));
                // Pairs whose polygon yields no equation are left out of every group.
                if (plane != null)
                {
                    // Coefficients are compared as given, so equations of one plane that differ by
                    // a scale factor or sign form separate groups.
                    Tuple<double, double, double, double, List<Tuple<Polygon, Line>>> pl0 =
                    planes.FirstOrDefault(pl => Math.Abs(pl.Item1 - plane.Item2) < Utils.epsilon && Math.Abs(pl.Item2 - plane.Item3) < Utils.epsilon &&
                    Math.Abs(pl.Item3 - plane.Item4) < Utils.epsilon && Math.Abs(pl.Item4 - plane.Item5) < Utils.epsilon);
                    if (pl0 == null)
                    {
                        pl0 = new Tuple<double, double, double, double, List<Tuple<Polygon, Line>>>(
                        plane.Item2, plane.Item3, plane.Item4, plane.Item5, new List<Tuple<Polygon, Line>>());
                        planes.Add(pl0);
                    }
                    pl0.Item5.Add(line);
                }
            }
            // Groups come out in the order in which their first line appeared.
            return planes.Select(pl => pl.Item5).ToList();
        }

        /// <summary>
        /// Perpendicular distance to the infinite line through both endpoints; it is not clamped to
        /// the segment. Example: v1 (0,0,0), v2 (4,0,0) and pos (1,2,0) give the foot point (1,0,0)
        /// and distance 2, and pos (10,3,0) gives 3 even though it lies past v2.
        /// </summary>
        internal double Distance(Vector pos)
        {
            Vector d = (_v2 - _v1).Normalized;
            Vector s = pos - _v1;
            double lam = s.Dot(d);
            return ((_v1 + lam * d) - pos).Size;
        }

        /// <summary>
        /// Assumes all lines are colinear
        /// </summary>
        public static List<Line> Odd(List<Line> lines)
        {

            // Each line starts as its own piece list. For every pair that overlaps, the shared
            // stretch is cut from both. Example: three identical lines give A and B cancelling
            // each other, then C survives because the empty A and B cut nothing.
            List<List<Line>> linesSplit = lines.Select(li => new List<Line>() { li }).ToList();
            for (int l1 = 0; l1 < linesSplit.Count; l1++)
            {
                for (int l2 = l1 + 1; l2 < linesSplit.Count; l2++)
                {
                    bool overlap;
                    List<Line> lin1 = Line.RemoveLines(linesSplit[l1], linesSplit[l2], out overlap);
                    if (overlap)
                    {
                        // l2 must be cut by l1's pieces before l1 is replaced with lin1; otherwise
                        // l2 would be cut by already-reduced pieces and keep the shared stretch.
                        linesSplit[l2] = Line.RemoveLines(linesSplit[l2], linesSplit[l1], out _);
                        linesSplit[l1] = lin1;
                    }
                }
            }
            return linesSplit.SelectMany(lil => lil).ToList();
        }

        /// <summary>
        /// Groups lines that lie on a common carrier, then either merges overlapping ones (merge)
        /// or splits their union at every endpoint (no merge).
        /// </summary>
        internal static List<Line> Distinct(List<Line> lines, bool merge = true)
        {
            // First guess which part of the line gets removed (double casted), based on distance of
            // begin and end of all other lines
            List<List<Tuple<Line, double, double>>> linesMatched = new List<List<Tuple<Line, double, double>>>();
            foreach (Line line1 in lines)
            {
                bool matched = false;
                foreach (List<Tuple<Line, double, double>> matchedLine in linesMatched)
                {
                    // Parameters are measured on the group's first line, which is stored as (0,
                    // 1). A line joins the first group on whose carrier both its endpoints lie,
                    // and otherwise starts a new group.
                    double? lambdaStart = matchedLine[0].Item1.Lambda(line1._v1);
                    if (lambdaStart != null)
                    {
                        double? lambdaEnd = matchedLine[0].Item1.Lambda(line1._v2);
                        if (lambdaEnd != null)
                        {
                            matchedLine.Add(new Tuple<Line, double, double>(line1, lambdaStart.Value, lambdaEnd.Value));
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    linesMatched.Add(new List<Tuple<Line, double, double>>() { new Tuple<Line, double, double>(line1, 0.0, 1.0) });
                }
            }
            List<Line> ret = new List<Line>();
            // Now matched lines and check overlap
            foreach (List<Tuple<Line, double, double>> matchedLine in linesMatched)
            {
                if (merge)
                {
                    for (int i = 0; i < matchedLine.Count; i++)
                    {
                        bool overlapFound = false;
                        for (int j = i + 1; j < matchedLine.Count; j++)
                        {
                            // Parameter ranges are compared with Utils.precision of slack, so
                            // touching or nearly touching segments also merge.
                            if ((Math.Max(matchedLine[i].Item2, matchedLine[i].Item3) >=
                                Math.Min(matchedLine[j].Item2, matchedLine[j].Item3) - Utils.precision) &&
                                (Math.Min(matchedLine[i].Item2, matchedLine[i].Item3) <=
                                Math.Max(matchedLine[j].Item2, matchedLine[j].Item3) + Utils.precision))
                            {
                                List<Tuple<double, Vector>> pts = new List<Tuple<double, Vector>>()
                                {
                                    new Tuple<double, Vector>(matchedLine[i].Item2, matchedLine[i].Item1._v1),
                                    new Tuple<double, Vector>(matchedLine[i].Item3, matchedLine[i].Item1._v2),
                                    new Tuple<double, Vector>(matchedLine[j].Item2, matchedLine[j].Item1._v1),
                                    new Tuple<double, Vector>(matchedLine[j].Item3, matchedLine[j].Item1._v2),
                                };
                                pts = pts.OrderBy(tu => tu.Item1).ToList();
                                // The merged entry spans the lowest and highest of the four
                                // parameters. Example: A with (0, 1) and B with (0.5, 1.5) become
                                // one line from A's start to B's end with (0, 1.5), stored in B's
                                // slot.
                                matchedLine[j] = new Tuple<Line, double, double>(new Line(pts[0].Item2, pts[3].Item2), pts[0].Item1, pts[3].Item1);
                                overlapFound = true;
                                break;
                            }
                        }
                        if (!overlapFound)
                        {
                            // A line merged into a later entry is not emitted itself; the merged
                            // entry is emitted on its own turn unless it merges further.
                            ret.Add(matchedLine[i].Item1);
                        }
                    }
                }
                else
                {
                    // Each line gives a start event at its smaller parameter and an end event at
                    // its larger one. A sweep over the sorted events with a coverage count emits a
                    // piece between consecutive events wherever something covers them. Example:
                    // ranges 0..1 and 0.5..1.5 give the pieces 0..0.5, 0.5..1 and 1..1.5.
                    List<Tuple<double, Vector, bool>> pts = matchedLine.Select(lg => new Tuple<double, Vector, bool>(Math.Min(lg.Item2, lg.Item3), lg.Item2 < lg.Item3 ? lg.Item1._v1 : lg.Item1._v2, true)).ToList();
                    pts.AddRange(matchedLine.Select(lg => new Tuple<double, Vector, bool>(Math.Max(lg.Item2, lg.Item3), lg.Item2 < lg.Item3 ? lg.Item1._v2 : lg.Item1._v1, false)));
                    pts = pts.OrderBy(pt => pt.Item1).ToList();
                    int count = 0;
                    for (int i = 0; i < pts.Count; i++)
                    {
                        if ((!count.Equals(0)) && (pts[i].Item1 > pts[i - 1].Item1 + Utils.epsilon))
                        {
                            // Each piece runs from the current event point back to the previous
                            // one, so the pieces point toward decreasing parameter.
                            ret.Add(new Line(pts[i].Item2, pts[i - 1].Item2));
                        }
                        count += pts[i].Item3 ? 1 : -1;
                    }
                }

            }
            return ret;
        }

        /// <summary>
        /// Determine a and b such that x[dirk] = a * x[dirl] + b
        /// Returns true if a exists
        /// </summary>
        internal bool GetEquation(out double a, out double b, int dirk, int dirl)
        {
            // Example: endpoints at (dirl, dirk) = (0,1) and (2,5) give a = 4/2 = 2 and b = 1.
            a = this[1][dirl] - this[0][dirl];
            if (Math.Abs(a) < Utils.epsilon)
            {
                // With no spread along dirl the line is x[dirl] = b; a then holds that tiny
                // difference and is not a slope.
                b = this[0][dirl];
                return false;
            }
            else
            {
                a = (this[1][dirk] - this[0][dirk]) / a;
                b = -this[0][dirl] * a + this[0][dirk];
                return true;
            }
        }
        /// <summary>
        /// Finds the intersection in the 2D projection that drops ignoreDir. Returns null when both
        /// lines are near-parallel, when neither has a slope, or when the hit lies outside either
        /// segment. Every bound allows Utils.precision of slack at both ends.
        /// </summary>
        internal Vector? Cross(Line line, int ignoreDir)
        {
            // Get dirs
            Tuple<int, int> dims = Vector.OtherDirections(ignoreDir);
            double a1;
            double b1;
            bool hasSlopeLine = GetEquation(out a1, out b1, dims.Item1, dims.Item2);
            double a2;
            double b2;
            bool hasSlopeLine2 = line.GetEquation(out a2, out b2, dims.Item1, dims.Item2);
            // Check line intersect
            Vector cross = new Vector(0, 0, 0);
            if(hasSlopeLine)
            {
                if (hasSlopeLine2)
                {
                    double den = a1 - a2;
                    if(Math.Abs(den) < Utils.epsilon )
                    {
                        return null;
                    }
                    // With both lines sloped, a1*l + b1 = a2*l + b2 gives l = (b2 - b1)/(a1 - a2).
                    // Example: lines through (l,k) (0,0)-(2,2) and (0,2)-(2,0) have a1 1, b1 0, a2
                    // -1 and b2 2, so l = 1 and k = 1.
                    cross[dims.Item2] = (b2 - b1) / den; 
                    cross[dims.Item1] = a2 * cross[dims.Item2] + b2; 
                }
                else
                {
                    // This line has a slope and the other is fixed at x[l] = b2, so k follows from
                    // substituting b2 into this line's equation; the branch below is the mirror
                    // case.
                    cross[dims.Item1] = a1 * b2 + b1;
                    cross[dims.Item2] = b2; 
                }
            }
            else if(hasSlopeLine2)
            {
                cross[dims.Item1] = a2 * b1 + b2;
                cross[dims.Item2] = b1; 
            }
            else
            {
                // Neither line has a slope, so both are fixed in the second coordinate and no
                // single crossing is computed, even if they coincide.
                return null;
            }
            // Check bounds
            if((cross[dims.Item1] < Math.Min(_v1[dims.Item1], _v2[dims.Item1]) - Utils.precision || cross[dims.Item1] > Math.Max(_v1[dims.Item1], _v2[dims.Item1]) + Utils.precision) ||
                (cross[dims.Item2] < Math.Min(_v1[dims.Item2], _v2[dims.Item2]) - Utils.precision || cross[dims.Item2] > Math.Max(_v1[dims.Item2], _v2[dims.Item2]) + Utils.precision) ||
                ( cross[dims.Item1] < Math.Min(line._v1[dims.Item1], line._v2[dims.Item1]) - Utils.precision || cross[dims.Item1] > Math.Max(line._v1[dims.Item1], line._v2[dims.Item1]) + Utils.precision) ||
                (cross[dims.Item2] < Math.Min(line._v1[dims.Item2], line._v2[dims.Item2]) - Utils.precision || cross[dims.Item2] > Math.Max(line._v1[dims.Item2], line._v2[dims.Item2]) + Utils.precision))
            {
                return null;
            }
            // Determine thirds dir
            Vector len = Max - Min;
            // The dropped coordinate is interpolated along this segment using whichever in-plane
            // axis it spans more. If that spread is below epsilon, Extrapolate falls back to _v1's
            // value.
            int dir3 = Math.Abs(len[dims.Item1]) > Math.Abs(len[dims.Item2]) ? dims.Item1 : dims.Item2;
            double z;
            Utils.Extrapolate(cross[dir3], _v1[dir3], _v2[dir3], _v1[ignoreDir], _v2[ignoreDir], out z);
            cross[ignoreDir] = z;
            return cross;
        }
    }
}
