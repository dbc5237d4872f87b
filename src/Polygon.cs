/*
 * Models a polygon as an ordered vertex list with an implied closing edge from the last vertex
 * back to the first, and builds plane geometry and cutting on top of it. Most queries first pick
 * an axis to drop (IgnoreDir) and work in the remaining two: even-odd inside tests, plane fitting
 * from three well-spread vertices, and height lookups on that plane. Cutting runs in stages.
 * Crossing segments are found against an axis plane or another polygon's plane, chained into open
 * or closed paths by ToPolygons, and then used recursively by CutByPolygons to split the polygon
 * or bridge in a hole. Finding crossings inserts new vertices into _vs, so vertex indices taken
 * before a cross-line call can shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleTia.Manifold.Model
{
   public class Polygon
   {
      /// <summary>
      /// Vertices in order. A polygon that IsClosed repeats its first vertex at the end, which
      /// makes its implied closing edge zero-length.
      /// </summary>
      public List<Vector> _vs = new List<Vector>();

      /// <summary>
      /// Edge i runs from the previous vertex to vertex i, so edge 0 is the closing edge; for a
      /// triangle A,B,C the edges are C-A, A-B, B-C. visibleOnly passes the list through Line.Odd.
      /// </summary>
      public List<Line> GetLines(bool visibleOnly = false)
      {
         List<Line> lines = new List<Line>();
         for (int i = 0; i < _vs.Count; i++)
            lines.Add(new Line(_vs[GetIndex(i - 1)], _vs[i]));

         if (visibleOnly)
            lines = Line.Odd(lines);

         return lines;
      }

      /// <summary>
      /// Wraps an index into 0..Count-1 by adding or subtracting Count, so with four vertices -1
      /// maps to 3 and 9 maps to 1; the edge, split and hole loops rely on this to step past either
      /// end.
      /// </summary>
      protected int GetIndex(int index)
      {
         while (index >= Count)
            index -= Count;
         while (index < 0)
            index += Count;
         return index;
      }

      public Vector this[int i]
      {
         get => _vs[i];
         set => _vs[i] = value;
      }

      public int Count => _vs.Count;

      /// <summary>
      /// Component-wise bounding-box corners; an empty polygon yields the zero vector for both.
      /// </summary>
      public Vector Max => Count.Equals(0)
             ? new Vector(0, 0, 0)
             : new Vector(_vs.Max(v => v._x),
                          _vs.Max(v => v._y),
                          _vs.Max(v => v._z));

      public Vector Min => Count.Equals(0)
             ? new Vector(0, 0, 0)
             : new Vector(_vs.Min(v => v._x),
                          _vs.Min(v => v._y),
                          _vs.Min(v => v._z));

      /// <summary>
      /// Returns true as soon as any edge's Line.CloseBy accepts pos. GetPointInside uses it to
      /// reject candidates near the outline.
      /// </summary>
      private bool CloseBy(Vector pos)
      {
         foreach (var li in GetLines())
            if (li.CloseBy(pos))
               return true;

         return false;
      }

      /// <summary>
      /// Cuts with the axis plane whose coordinate dir equals value; passing a null polygon selects
      /// that branch in the private overload.
      /// </summary>
      internal List<Line> GetCrossLines(int dir, double value) => GetCrossLines(null, dir, value);
      /// <summary>
      /// Splits the polygon along the given paths and recurses on each piece with the paths not yet
      /// used. If no path applies, the result is just this polygon.
      /// </summary>
      protected List<Polygon> CutByPolygons(List<Polygon> crossLines)
      {
         List<Polygon> crossPolygons = crossLines.Where(cl => cl._vs.Count >= 2 &&
                                                              Within(cl._vs[0], true) &&
                                                              Within(cl._vs[1], true)).ToList();
         // An open path joining two distinct outline vertices splits the outline in two. For a
         // square v0..v3 and the path v0,v2, the halves are v0,v2,v1 and v0,v2,v3. Removing from
         // the list inside the foreach works only because the method returns right after.
         foreach (Polygon crossLine in crossPolygons)
            // Split at [0]
            if (_vs.FindIndex(v => (v - crossLine[0]).Size < Utils.precision) is int startIndex && !startIndex.Equals(-1))
               // From [0] to [last]
               if (_vs.FindIndex(v => (v - crossLine[crossLine.Count - 1]).Size < Utils.precision) is int endIndex &&
                   !endIndex.Equals(-1) && !startIndex.Equals(endIndex))
               {
                  crossPolygons.Remove(crossLine);
                  List<Polygon> result = new List<Polygon>();
                  Polygon half = new Polygon();
                  half._vs.AddRange(crossLine._vs);
                  // Walks back from the vertex before the path's end to just after its start; the
                  // implied closing edge then joins that last vertex back to the path's first
                  // point.
                  for (int i = endIndex - 1; GetIndex(i) != startIndex; i--)
                     half._vs.Add(_vs[GetIndex(i)]);
                  result.AddRange(half.CutByPolygons(crossPolygons));
                  half = new Polygon();
                  half._vs.AddRange(crossLine._vs);
                  for (int i = endIndex + 1; GetIndex(i) != startIndex; i++)
                     half._vs.Add(_vs[GetIndex(i)]);
                  result.AddRange(half.CutByPolygons(crossPolygons));
                  return result;
               }

         // A closed path is treated as a hole. It is bridged to the outline at the closest vertex
         // pair, giving an outline with a slit plus the hole itself. ToList copies the filter, so
         // removing cp from crossPolygons does not break the loop.
         foreach (Polygon cp in crossPolygons.Where(po => po.IsClosed).ToList())
         {
            double min = double.MaxValue;
            int minI = -1;
            int minJ = -1;
            for (int j = 0; j < cp.Count; j++)
               for (int i = 0; i < Count; i++)
               {
                  double dm = (cp[j] - _vs[i]).Size;
                  if (dm < min)
                  {
                     min = dm;
                     minI = i;
                     minJ = j;
                  }
               }

            // minI stays -1 only when this polygon has no vertices.
            if (!minI.Equals(-1))
            {
               // The duplicated closing vertex is dropped from the end, so minJ still names the
               // nearest vertex and cp wraps through GetIndex without repeating the start point.
               cp._vs.RemoveAt(cp.Count - 1);
               crossPolygons.Remove(cp);
               // left is the outline up to minI, then a full loop of the hole back to minJ, then
               // the outline again from minI, so the bridge is crossed once in each direction.
               Polygon left = new Polygon();
               for (int i = 0; i <= minI; i++)
                  left._vs.Add(_vs[i]);
               // The walk direction around the hole comes from comparing the partial outline's
               // Direction with the hole's. i runs to cp.Count inclusive, so minJ appears at both
               // ends of the loop.
               if (left.Direction != cp.Direction)
                  for (int i = 0; i <= cp.Count; i++)
                     left._vs.Add(cp._vs[cp.GetIndex(minJ + i)]);
               else
                  for (int i = 0; i <= cp.Count; i++)
                     left._vs.Add(cp._vs[cp.GetIndex(minJ - i)]);
               for (int i = minI; i < Count; i++)
                  left._vs.Add(_vs[i]);
               List<Polygon> result = new List<Polygon>();
               result.AddRange(left.CutByPolygons(crossPolygons));
               result.AddRange(cp.CutByPolygons(crossPolygons));
               return result;
            }
         }
         return new List<Polygon> { this };
      }

      internal List<Polygon> CutByLines(List<Line> lines)
         => CutByPolygons(ToPolygons(Line.Distinct(Line.RemoveLines(lines, GetLines(), out bool _), false)));

      /// <summary>
      /// Pairs each polygon that has a plane with a,b,c,d scaled by the length of the whole
      /// four-component vector, signed so that d ends non-negative; polygons without a plane are
      /// skipped. For a=0,b=0,c=2,d=-2 the length sqrt(8) is negated because d&lt;0, giving 0, 0,
      /// -0.707, 0.707.
      /// </summary>
      public static List<Tuple<Polygon, double, double, double, double>> GetPolygonEquations(List<Polygon> polygons)
      {
         List<Tuple<Polygon, double, double, double, double>> list = new List<Tuple<Polygon, double, double, double, double>>();
         foreach (Polygon po in polygons)
            if (po.GetPlane(out double a, out double b, out double c, out double d))
            {
               double length = Math.Sqrt(a * a + b * b + c * c + d * d);
               if (d < 0)
                  length = -length;
               list.Add(new Tuple<Polygon, double, double, double, double>(po,
                                                                           a / length,
                                                                           b / length,
                                                                           c / length,
                                                                           d / length));
            }
         return list;
      }

      /// <summary>
      /// Chains segments into paths by exact endpoint equality, emptying the caller's list.
      /// Zero-length segments are dropped. Each pass tries to extend every open path at either end
      /// from any remaining segment. Only when nothing attaches does lines[0] start a new two-point
      /// path. A path stops growing once its first and last vertices match; paths that never close
      /// are returned open.
      /// </summary>
      public static List<Polygon> ToPolygons(List<Line> lines)
      {
         List<Polygon> ret = new List<Polygon>();
         while (!lines.Count.Equals(0))
            if (!lines[0]._v1.Equals(lines[0]._v2))
            {
               bool added = false;
               foreach (Polygon p in ret)
                  if (!p.IsClosed)
                     for (int i = lines.Count - 1; i >= 0; i--)
                     {
                        bool contains;
                        if (contains = lines[i]._v1.Equals(p[0]))
                           p._vs.Insert(0, lines[i]._v2);
                        else if (contains = lines[i]._v2.Equals(p[0]))
                           p._vs.Insert(0, lines[i]._v1);
                        else if (contains = lines[i]._v1.Equals(p[p.Count - 1]))
                           p._vs.Add(lines[i]._v2);
                        else if (contains = lines[i]._v2.Equals(p[p.Count - 1]))
                           p._vs.Add(lines[i]._v1);

                        if (contains)
                        {
                           lines.RemoveAt(i);
                           added = true;
                           if (p.IsClosed)
                              break;
                        }
                     }

               if (!added)
               {
                  ret.Add(new Polygon { _vs = new List<Vector> { lines[0]._v1, lines[0]._v2 } });
                  lines.RemoveAt(0);
               }
            }
            else
               lines.RemoveAt(0);

         return ret;
      }
      /// <summary>
      /// Gives the segments where this polygon and the other overlap along the line where their
      /// planes meet; both polygons gain vertices at the crossings.
      /// </summary>
      internal List<Line> GetCrossLines(Polygon polygon) => GetCrossLines(polygon, 0, 0);
      /// <summary>
      /// Crosses this polygon's edges with the cutting plane and, when another polygon is given,
      /// that polygon's edges with this plane. The points are then ordered, and each consecutive
      /// pair is kept when its midpoint lies in or on both polygons. For dir 2 and value 5 the
      /// plane is z - 5 = 0.
      /// </summary>
      private List<Line> GetCrossLines(Polygon polygon, int dir, double value)
      {
         double a;
         double b;
         double c;
         double d;
         if (polygon == null)
         {
            Vector normal = new Vector(0, 0, 0);
            normal[dir] = 1;
            a = normal._x;
            b = normal._y;
            c = normal._z;
            d = -value;
         }
         else if (!polygon.GetPlane(out a, out b, out c, out d))
            return new List<Line>();

         List<Vector> crossPoints = GetCrossesWithPlane(a, b, c, d);
         if (polygon != null)
         {
            // a..d are reused for this polygon's own plane, after the first crossing set has
            // already been computed.
            if (!GetPlane(out a, out b, out c, out d))
               return new List<Line>();

            crossPoints.AddRange(polygon.GetCrossesWithPlane(a, b, c, d));
         }

         Vector.ClearAndOrder(ref crossPoints);
         List<Line> crossLines = new List<Line>();
         for (int i = 1; i < crossPoints.Count; i++)
         {
            Vector mid = (crossPoints[i - 1] + crossPoints[i]) / 2;
            if (polygon == null || polygon.Within(mid, true))
               if (Within(mid, true))
                  crossLines.Add(new Line(crossPoints[i - 1], crossPoints[i]));
         }
         return crossLines;
      }

      /// <summary>
      /// Edges are visited from the last vertex down, so inserting a crossing at index i, between
      /// vertex i-1 and vertex i, never shifts an unvisited vertex. Edge 0's crossing goes to the
      /// front, which is its place between the last vertex and the first. Crossings exactly on a
      /// vertex are reported but not inserted.
      /// </summary>
      private List<Vector> GetCrossesWithPlane(double a, double b, double c, double d)
      {
         List<Vector> crossPoints = new List<Vector>();
         for (int i = _vs.Count - 1; i >= 0; i--)
         {
            Vector? cross = new Line(_vs[GetIndex(i - 1)], _vs[i]).CrossWithPlane(a, b, c, d, out bool onVertex);
            if (cross != null)
            {
               if (!onVertex)
                  _vs.Insert(i, cross.Value);
               crossPoints.Add(cross.Value);
            }
         }
         return crossPoints;
      }

      /// <summary>
      /// Picks the axis to drop when treating the polygon as 2D. For each axis, the extreme pair of
      /// vertices along the first remaining axis forms a reference line, and the farthest vertex
      /// distance from it, with that axis zeroed, is recorded. The axis with the largest distance
      /// wins, and ties go to the lowest index. If a remaining axis spans less than epsilon, that
      /// axis is returned at once. With fewer than three vertices, the bounding box's SmallestDir
      /// is used.
      /// </summary>
      internal int IgnoreDir
      {
         get
         {
            if (_vs.Count >= 3)
            {
               List<double> maxDistance = new List<double> { double.MinValue, double.MinValue, double.MinValue };
               for (int dir = 0; dir <= 2; dir++)
               {
                  Tuple<int, int> others = Vector.OtherDirections(dir);
                  double min = double.MaxValue;
                  double max = double.MinValue;
                  int minI = -1;
                  int maxI = -1;
                  for (int i = 0; i < _vs.Count; i++)
                  {
                     double v = _vs[i][others.Item1];
                     if (v < min)
                     {
                        min = v;
                        minI = i;
                     }

                     if (v > max)
                     {
                        max = v;
                        maxI = i;
                     }
                  }
                  if (max - min < Utils.epsilon)
                     return others.Item1;

                  // Vector is a value type (it is used as Vector?), so zeroing coordinates here
                  // and on v below leaves _vs unchanged.
                  Line l = new Line(_vs[minI], _vs[maxI]);
                  l._v1[dir] = 0;
                  l._v2[dir] = 0;
                  for (int i = 0; i < _vs.Count; i++)
                  {
                     Vector v = _vs[i];
                     v[dir] = 0;
                     maxDistance[dir] = Math.Max(maxDistance[dir], l.Distance(v));
                  }
               }
               return maxDistance.FindIndex(di => di.Equals(maxDistance.Max()));
            }
            return (Max - Min).SmallestDir;
         }
      }

      /// <summary>
      /// A single vertex never counts as closed.
      /// </summary>
      public bool IsClosed => _vs.Count >= 2 && _vs[0].Equals(_vs[_vs.Count - 1]);
      /// <summary>
      /// Sign of the shoelace sum over x and y only. For (0,0),(1,0),(1,1),(0,1) only the edge
      /// (1,1)-&gt;(0,1) contributes, -1*2 = -2, so the result is false; the reverse order gives
      /// true, as does a zero sum.
      /// </summary>
      public bool Direction => GetLines().Select(li => (li._v2._x - li._v1._x) * (li._v2._y + li._v1._y)).Sum() >= 0;

      /// <summary>
      /// Recomputes IgnoreDir on every call.
      /// </summary>
      internal bool Within(Vector pos, bool inclBorder) => Within(pos, IgnoreDir, inclBorder);

      /// <summary>
      /// Even-odd test in the plane that drops dirIgnore: an odd count of edges that Line.InFront
      /// reports means inside. With inclBorder, an edge containing pos returns true at once.
      /// </summary>
      internal bool Within(Vector pos, int dirIgnore, bool inclBorder)
      {
         int v = 0;
         List<Line> lines = GetLines();
         for (int i = 0; i < lines.Count; i++)
         {
            if (inclBorder && lines[i].Contains(pos, dirIgnore))
               return true;
            if (lines[i].InFront(pos, dirIgnore))
               v++;
         }
         return Utils.IsOdd(v);
      }

      /// <summary>
      /// True when pos lies strictly inside the xy outline and the polygon's plane at pos's x and y
      /// lies below pos in z.
      /// </summary>
      internal bool InFront(Vector pos) => Within(pos, 2, false) &&
                                           GetCoordinate(2, pos, out double zCoord) &&
                                           zCoord < pos._z;

      /// <summary>
      /// Solves a*x+b*y+c*z+d=0 for the dir coordinate, taking the other two from pos; the plane
      /// z-5=0 with dir 2 gives (5-0-0)/1 = 5. It fails with 0 when there is no plane, when the dir
      /// coefficient is below epsilon (the plane is parallel to that axis), or when dir is outside
      /// 0..2.
      /// </summary>
      public bool GetCoordinate(int dir, Vector pos, out double coordinate)
      {
         if (!GetPlane(out double a, out double b, out double c, out double d))
         {
            coordinate = 0;
            return false;
         }
         double newPos = -d;
         if (!dir.Equals(0))
            newPos -= a * pos._x;
         if (!dir.Equals(1))
            newPos -= b * pos._y;
         if (!dir.Equals(2))
            newPos -= c * pos._z;
         double size = dir switch
         {
            0 => a,
            1 => b,
            2 => c,
            _ => 0,
         };
         if (Math.Abs(size) < Utils.epsilon)
         {
            coordinate = 0;
            return false;
         }
         else
            coordinate = newPos / size;
         return true;
      }

      /// <summary>
      /// Fits a plane through the lowest and highest vertices along the first kept axis, plus the
      /// vertex whose second kept coordinate deviates most from what Utils.Extrapolate gives from
      /// those two. That deviation must also exceed precision. It fails with zeros for two or fewer
      /// vertices or when no such third vertex exists, as with collinear points.
      /// </summary>
      public bool GetPlane(out double a, out double b, out double c, out double d)
      {
         if (_vs.Count <= 2)
         {
            a = b = c = d = 0;
            return false;
         }
         Tuple<int, int> others = Vector.OtherDirections(IgnoreDir);
         int belowI = -1;
         int aboveI = -1;
         for (int i = 0; i < _vs.Count; i++)
         {
            // Strict comparisons keep the first vertex among ties.
            if (belowI.Equals(-1) || _vs[i][others.Item1] < _vs[belowI][others.Item1])
               belowI = i;
            if (aboveI.Equals(-1) || _vs[i][others.Item1] > _vs[aboveI][others.Item1])
               aboveI = i;
         }

         int checkI = -1;
         double checkD = double.MinValue;
         for (int i = 0; i < _vs.Count; i++)
            if (!i.Equals(belowI) && !i.Equals(aboveI))
            {
               Utils.Extrapolate(_vs[i][others.Item1],
                                 _vs[belowI][others.Item1],
                                 _vs[aboveI][others.Item1],
                                 _vs[belowI][others.Item2],
                                 _vs[aboveI][others.Item2],
                                 out double extra);
               double distance = Math.Abs(_vs[i][others.Item2] - extra);
               if (distance > checkD && distance > Utils.precision)
               {
                  checkI = i;
                  checkD = distance;
               }
            }

         if (belowI.Equals(aboveI) || belowI.Equals(checkI) || aboveI.Equals(checkI) ||
             belowI.Equals(-1) || aboveI.Equals(-1) || checkI.Equals(-1))
         {
            a = b = c = d = 0;
            return false;
         }

         Utils.GetPlane(_vs[belowI], _vs[aboveI], _vs[checkI], out a, out b, out c, out d);

         return true;
      }

      /// <summary>
      /// Keeps each surviving piece paired with the polygon its line came from.
      /// </summary>
      internal List<Tuple<Polygon, Line>> RemoveFrom(List<Tuple<Polygon, Line>> lines, int dir)
      {
         List<Tuple<Polygon, Line>> ret = new List<Tuple<Polygon, Line>>();
         foreach (Tuple<Polygon, Line> line in lines)
            ret.AddRange(RemoveFrom(line.Item2, dir).Select(li => new Tuple<Polygon, Line>(line.Item1, li)));
         return ret;
      }

      /// <summary>
      /// Splits line where it crosses this polygon's edges when projected along dir. A piece is
      /// kept when its midpoint is not strictly inside, so pieces along the border survive.
      /// </summary>
      internal List<Line> RemoveFrom(Line line, int dir)
      {
         List<Vector> crossPoints = new List<Vector> { line._v1, line._v2 };
         foreach (Line li in GetLines())
         {
            Vector? cross = line.Cross(li, dir);
            if (cross != null)
               crossPoints.Add(cross.Value);
         }
         Vector.ClearAndOrder(ref crossPoints);
         List<Line> crossLines = new List<Line>();
         for (int i = 1; i < crossPoints.Count; i++)
         {
            Vector mid = (crossPoints[i - 1] + crossPoints[i]) / 2;
            if (!Within(mid, dir, false))
               crossLines.Add(new Line(crossPoints[i - 1], crossPoints[i]));
         }
         return crossLines;
      }

      /// <summary>
      /// Tries centroids of vertex triples in index order and returns the first that is strictly
      /// inside and not near any edge, or null; the search is cubic in the vertex count.
      /// </summary>
      internal Vector? GetPointInside()
      {
         int dir = IgnoreDir;
         for (int i = 0; i < _vs.Count; i++)
            for (int j = i + 1; j < _vs.Count; j++)
               for (int k = j + 1; k < _vs.Count; k++)
               {
                  Vector pos = (_vs[i] + _vs[j] + _vs[k]) / 3;
                  if (Within(pos, dir, false) && !CloseBy(pos))
                     return pos;
               }
         return null;
      }

      /// <summary>
      /// Places two points one precision step on either side of the plane along the unit normal
      /// from an inside point. It returns false, with default outputs, when there is no inside
      /// point or no normal.
      /// </summary>
      internal bool GetPointsInside(out Vector pos1, out Vector pos2)
      {
         pos1 = default;
         pos2 = default;
         Vector? check = GetPointInside();
         if (check != null)
         {
            if (!GetNormalVector(out Vector unit, out double d))
               return false;

            pos1 = Utils.precision * unit + check.Value;
            pos2 = -Utils.precision * unit + check.Value;
            return true;
         }
         return false;
      }

      /// <summary>
      /// Rescales the plane so the normal has unit length: a=0,b=0,c=2,d=-4 gives normal 0,0,1 and
      /// d=-2, and normal·p + d = 0 still holds.
      /// </summary>
      public bool GetNormalVector(out Vector normal, out double d)
      {
         if (GetPlane(out double x, out double y, out double z, out d))
         {
            normal = new Vector(x, y, z).Normalized;
            d /= new Vector(x, y, z).Size;
            return !normal.IsZero;
         }
         normal = default;
         return false;
      }

      /// <summary>
      /// The new list holds independent Vector values, so later vertex inserts into either polygon
      /// don't affect the other.
      /// </summary>
      internal Polygon Copy() => new Polygon { _vs = new List<Vector>(_vs) };
   }
}
