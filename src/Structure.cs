/*
 * Models a solid as a list of polygon faces, with factories for a box, a tetrahedron and an
 * extruded polygon. Sub subtracts one solid from another: it splits faces along the lines where
 * they cross, then keeps pieces according to point-in-solid tests, which Contains answers by
 * counting faces. GetCrossViewLines clips a solid with a huge block through Sub, then hands the
 * rest to GetViewLines for projected outlines. Other methods give cross-section lines, edges,
 * copies and merged coplanar faces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleTia.Manifold.Model
{
	public class Structure
	{
		/// <summary>
		/// Faces of the solid. Sub, Copy and the factories build new structures around fresh lists,
		/// and MergePolygons replaces this list in place.
		/// </summary>
		public List<Polygon> _polygons = new List<Polygon>();

		public static Structure FromBlock(Vector v1, Vector v2)
		{
			Structure b = new Structure();
			// Corners are sorted per axis, so any two opposite corners give the same box; e.g.
			// (2,0,5) and (0,3,1) give min (0,0,1) and max (2,3,5).
			Vector min = new Vector() { _x = Math.Min(v1._x, v2._x), _y = Math.Min(v1._y, v2._y), _z = Math.Min(v1._z, v2._z) };
			Vector max = new Vector() { _x = Math.Max(v1._x, v2._x), _y = Math.Max(v1._y, v2._y), _z = Math.Max(v1._z, v2._z) };
			// One quad per face, in the order x=min, z=min, x=max, z=max, y=min, y=max.
			b._polygons = new List<Polygon>()
			{
				new Polygon() { _vs = new List<Vector>() { new Vector() { _x = min._x, _y = max._y, _z = min._z }, new Vector() { _x = min._x, _y = max._y, _z = max._z }, new Vector() { _x = min._x, _y = min._y, _z = max._z }, new Vector() { _x = min._x, _y = min._y, _z = min._z } } },
				new Polygon() { _vs = new List<Vector>() { new Vector() { _x = min._x, _y = max._y, _z = min._z }, new Vector() { _x = min._x, _y = min._y, _z = min._z }, new Vector() { _x = max._x, _y = min._y, _z = min._z }, new Vector() { _x = max._x, _y = max._y, _z = min._z } } },
				new Polygon() { _vs = new List<Vector>() { new Vector() { _x = max._x, _y = min._y, _z = min._z }, new Vector() { _x = max._x, _y = min._y, _z = max._z }, new Vector() { _x = max._x, _y = max._y, _z = max._z }, new Vector() { _x = max._x, _y = max._y, _z = min._z } } },
				new Polygon() { _vs = new List<Vector>() { new Vector() { _x = min._x, _y = min._y, _z = max._z }, new Vector() { _x = min._x, _y = max._y, _z = max._z }, new Vector() { _x = max._x, _y = max._y, _z = max._z }, new Vector() { _x = max._x, _y = min._y, _z = max._z } } },
				new Polygon() { _vs = new List<Vector>() { new Vector() { _x = min._x, _y = min._y, _z = min._z }, new Vector() { _x = min._x, _y = min._y, _z = max._z }, new Vector() { _x = max._x, _y = min._y, _z = max._z }, new Vector() { _x = max._x, _y = min._y, _z = min._z } } },
				new Polygon() { _vs = new List<Vector>() { new Vector() { _x = max._x, _y = max._y, _z = min._z }, new Vector() { _x = max._x, _y = max._y, _z = max._z }, new Vector() { _x = min._x, _y = max._y, _z = max._z }, new Vector() { _x = min._x, _y = max._y, _z = min._z } } },
			};
			return b;
		}

		/// <summary>
		/// Each triangle leaves out one of the four vertices, giving the four faces.
		/// </summary>
		public static Structure FromTetrahedron(Vector v1, Vector v2, Vector v3, Vector v4)
		{
			return new Structure()
			{
				_polygons = new List<Polygon>()
				{
					new Polygon() { _vs = new List<Vector>() { v1, v2, v3 } },
					new Polygon() { _vs = new List<Vector>() { v1, v2, v4 } },
					new Polygon() { _vs = new List<Vector>() { v1, v3, v4 } },
					new Polygon() { _vs = new List<Vector>() { v2, v3, v4 } },
				}
			};
		}

		/// <summary>
		/// Extrudes the polygon along size: the original face, a copy shifted by size, and one side
		/// quad per edge; a square moved by (0,0,2) gives 2 caps plus 4 sides.
		/// </summary>
		public static Structure FromPolygon(Polygon polygon, Vector size)
		{
			Structure s = new Structure();
			s._polygons.Add(polygon);
			Polygon endPos = new Polygon();
			foreach (var item in polygon._vs)
			{
				endPos._vs.Add(item + size);
			}
			s._polygons.Add(endPos);

			foreach (var line in polygon.GetLines(false))
			{
				s._polygons.Add(new Polygon()
				{
					_vs = new List<Vector>()
					{
						line._v1,
						line._v2,
						line._v2 + size,
						line._v1 + size,
					}
				});
			}
			return s;
		}

		/// <summary>
		/// Returns a new structure holding this solid minus subStructure; neither input list is
		/// changed by this method itself.
		/// </summary>
		public Structure Sub(Structure subStructure)
		{
			// Maps each face of either structure to every crossing line found against faces of the
			// other structure.
			List<Tuple<Polygon, List<Line>>> newLinesPerPolygons = new List<Tuple<Polygon, List<Line>>>();
			foreach (var orgPol in _polygons)
			{
				foreach (var subPol in subStructure._polygons)
				{
					var cols = orgPol.GetCrossLines(subPol);
					if (cols.Count != 0)
					{
						var tup = newLinesPerPolygons.FirstOrDefault(tu => tu.Item1 == orgPol);
						if (tup == null)
						{
							newLinesPerPolygons.Add(new Tuple<Polygon, List<Line>>(orgPol, cols));
						}
						else
						{
							tup.Item2.AddRange(cols);
						}
						tup = newLinesPerPolygons.FirstOrDefault(tu => tu.Item1 == subPol);
						if (tup == null)
						{
							// The sub face gets its own copy because orgPol's entry may hold cols
							// itself, and a later AddRange on one entry must not grow the other.
							newLinesPerPolygons.Add(new Tuple<Polygon, List<Line>>(subPol, new List<Line>(cols)));
						}
						else
						{
							tup.Item2.AddRange(cols);
						}
					}
				}
			}
			// Faces that split into fewer than two pieces are dropped here, so the steps below
			// treat them as uncut faces.
			List<Tuple<Polygon, List<Polygon>>> newPolygonsPerPolygons = newLinesPerPolygons.Select(tu => new Tuple<Polygon, List<Polygon>>(tu.Item1, tu.Item1.CutByLines(tu.Item2))).Where(tu => tu.Item2.Count >= 2).ToList();

			List<Polygon> newPolygons = new List<Polygon>();
			// Faces of this solid, whole or split, are kept when they lie outside subStructure.
			// Faces of subStructure, whole or split, are kept when they lie inside this solid,
			// where they close the hole.
			newPolygons.AddRange(_polygons.Where(po => !newPolygonsPerPolygons.Any(tu => tu.Item1 == po) && CutAwayBy(po, subStructure)));
			newPolygons.AddRange(newPolygonsPerPolygons.Where(tu => _polygons.Contains(tu.Item1)).SelectMany(np => np.Item2).Where(po => CutAwayBy(po, subStructure)));
			newPolygons.AddRange(subStructure._polygons.Where(po => !newPolygonsPerPolygons.Any(tu => tu.Item1 == po) && Contains(po)));
			newPolygons.AddRange(newPolygonsPerPolygons.Where(tu => subStructure._polygons.Contains(tu.Item1)).SelectMany(np => np.Item2).Where(po => Contains(po)));

			return new Structure()
			{
				_polygons = newPolygons
			};
		}

		/// <summary>
		/// Samples two points from the polygon and tests the first one that lies inside this solid,
		/// or v2 if v1 is outside; the face is kept if that point is not inside subStructure.
		/// Without sample points the face is rejected.
		/// </summary>
		private bool CutAwayBy(Polygon polygon, Structure subStructure)
		{
			if (polygon.GetPointsInside(out Vector v1, out Vector v2))
			{
				if (Contains(v1))
					return !subStructure.Contains(v1);
				return !subStructure.Contains(v2);
			}
			return false;
		}

		private bool Contains(Polygon polygon)
		{
			// Both sample points must be inside this solid; a polygon without sample points counts
			// as outside.
			if (polygon.GetPointsInside(out Vector v1, out Vector v2))
				return Contains(v1) && Contains(v2);
			return false;
		}

		public bool Contains(Vector pos)
		{
			// Counts the faces for which InFront holds and reads the parity. An odd count means
			// inside, like one crossing from within a box; zero or two crossings mean outside.
			int count = 0;
			foreach (var polygon in _polygons)
			{
				if (polygon.InFront(pos))
					count++;
			}
			return Utils.IsOdd(count);
		}

		public List<Line> GetCrossViewLines(int dir, bool pos, double value)
		{
			// Subtracting a block that reaches Utils.large everywhere except at value along dir
			// keeps only one side; e.g. dir 2, pos true, value 5 removes everything with z up to
			// 5.
			Vector min = new Vector(-Utils.large, -Utils.large, -Utils.large);
			Vector max = new Vector(Utils.large, Utils.large, Utils.large);
			if (pos)
				max[dir] = value;
			else
				min[dir] = value;
			Structure cutStructure = Sub(FromBlock(min, max));
			return cutStructure.GetViewLines(dir, pos);
		}

		public List<Line> GetViewLines(int dir, bool pos)
		{
			List<Tuple<Polygon, double>> coordinates = new List<Tuple<Polygon, double>>();
			foreach (var p in _polygons)
			{
				// Each face gets a depth along dir, sampled at the centre of its bounds; faces for
				// which GetCoordinate fails are skipped.
				if (p.GetCoordinate(dir, (p.Max + p.Min) / 2.0, out double c))
					coordinates.Add(new Tuple<Polygon, double>(p, c));
			}
			if (pos)
				coordinates = coordinates.OrderByDescending(tu => tu.Item2).ToList();
			else
				coordinates = coordinates.OrderBy(tu => tu.Item2).ToList();

			List<Tuple<Polygon, Line>> allLines = new List<Tuple<Polygon, Line>>();
			// Faces are grouped by depth: a group runs while each depth stays within
			// Utils.precision of the group's first, e.g. depths 3, 3, 1 form groups {3,3} and {1}.
			for (int i = 0; i < coordinates.Count;)
			{
				double coo = coordinates[i].Item2;
				int endGroup = coordinates.Count;
				for (int j = i + 1; j < coordinates.Count; j++)
				{
					if (Math.Abs(coo - coordinates[j].Item2) > Utils.precision)
					{
						endGroup = j;
						break;
					}
				}
				// Every face in the group removes lines gathered from earlier groups before any of
				// the group's own edges are added, so faces at the same depth never remove one
				// another's edges.
				for (int j = i; j < endGroup; j++)
				{
					allLines = coordinates[j].Item1.RemoveFrom(allLines, dir);
				}
				for (int j = i; j < endGroup; j++)
				{
					allLines.AddRange(coordinates[j].Item1.GetLines(false).Select(li => new Tuple<Polygon, Line>(coordinates[j].Item1, li)));
				}
				i = endGroup;
			}
			var lines = Line.Relevant(allLines);

			foreach (var line in lines)
			{
				// Sets the dir coordinate to zero, projecting onto the view plane, so that
				// Distinct can merge lines that coincide there.
				line._v1[dir] = 0;
				line._v2[dir] = 0;
			}
			return Line.Distinct(lines, true);
		}

		public List<Line> GetCrossLines(int dir, double value)
		{
			// Joins each face's crossing with the plane at value on axis dir and merges duplicate
			// lines.
			return Line.Distinct(_polygons.SelectMany(po => po.GetCrossLines(dir, value)).ToList(), true);
		}

		public List<Line> Get3DLines()
		{
			// Edges keep their face alongside them for Line.Relevant to filter.
			return Line.Relevant(_polygons.SelectMany(p => p.GetLines(false).Select(li => new Tuple<Polygon, Line>(p, li))).ToList());
		}

		internal Structure Copy()
		{
			Structure s = new Structure();
			// Copies each face through Polygon.Copy into a new list.
			foreach (var polygon in _polygons)
			{
				s._polygons.Add(polygon.Copy());
			}
			return s;
		}

		public List<Tuple<Polygon, double, double, double, double>> GetPolygonEquations()
		{
			return Polygon.GetPolygonEquations(_polygons);
		}

		internal void MergePolygons()
		{
			// Each tuple pairs a polygon with four plane coefficients; two faces can merge only
			// when all four match within Utils.epsilon.
			var equations = GetPolygonEquations();
			var fusionEqs = new List<Tuple<Polygon, double, double, double, double>>();
			for (int i = 0; i < equations.Count; i++)
			{
				var eq = equations[i];
				bool added = false;
				for (int j = 0; j < fusionEqs.Count; j++)
				{
					var fus = fusionEqs[j];
					if (Math.Abs(eq.Item2 - fus.Item2) < Utils.epsilon
						&& Math.Abs(eq.Item3 - fus.Item3) < Utils.epsilon
						&& Math.Abs(eq.Item4 - fus.Item4) < Utils.epsilon
						&& Math.Abs(eq.Item5 - fus.Item5) < Utils.epsilon)
					{
						// Merges only when RemoveLines reports the two faces as the same flat.
						// Lines left over from both sides are rebuilt into polygons that take over
						// slot j.
						var removedLines1 = Line.RemoveLines(eq.Item1.GetLines(false), fus.Item1.GetLines(false), out bool sameFlat1);
						if (sameFlat1)
						{
							var removedLines2 = Line.RemoveLines(fus.Item1.GetLines(false), eq.Item1.GetLines(false), out _);
							var polygons = Polygon.ToPolygons(removedLines1.Concat(removedLines2).ToList());
							fusionEqs.RemoveAt(j);
							foreach (var p in polygons)
							{
								fusionEqs.Add(new Tuple<Polygon, double, double, double, double>(p, eq.Item2, eq.Item3, eq.Item4, eq.Item5));
							}
							added = true;
							// Stops at the first merge; the loop is left right after fusionEqs
							// changes, so the changed list is never iterated further.
							break;
						}
					}
				}
				// A face with no merge partner is kept unchanged.
				if (!added)
					fusionEqs.Add(eq);
			}
			_polygons = fusionEqs.Select(p => p.Item1).ToList();
		}
	}
}
