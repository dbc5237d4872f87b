/*
 * Checks CutOutsLib's results on small shapes whose expected edges and faces can be worked out by
 * hand, mostly a 10-unit cube with its high corner cut away. Each test first calls Cube, which
 * replaces the whole shape, so no test depends on what an earlier test left behind. Lines are
 * checked with tolerance-based matching, and read-outs follow the same pattern as the host: Init
 * first, then the indexed getter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using JalleTia.Manifold.Model;
using Xunit;

// CutOutsLib keeps one shape in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CutOutsLibTests
{
    static Vector V(double x, double y, double z) => new Vector(x, y, z);

    static void Cube() => CutOutsLib.SetManifold(V(0, 0, 0), V(10, 10, 10));

    static void CornerCut()
    {
        Cube();
        CutOutsLib.AddCutOutBlock(V(5, 5, 5), V(15, 15, 15));
    }

    // Hands the coordinates over as a host does: copied into unmanaged memory.
    static bool AddPolygon(double[] xs, double[] ys, double[] zs, int count, Vector size)
    {
        // Copies each managed array into unmanaged memory. The finally block frees the copies even
        // if the add call throws.
        IntPtr[] ptrs = new[] { xs, ys, zs }.Select(a =>
        {
            IntPtr p = Marshal.AllocHGlobal(sizeof(double) * a.Length);
            Marshal.Copy(a, 0, p, a.Length);
            return p;
        }).ToArray();
        try
        {
            return CutOutsLib.AddCutOutPolygon(ptrs[0], ptrs[1], ptrs[2], count, size);
        }
        finally
        {
            foreach (IntPtr p in ptrs)
                Marshal.FreeHGlobal(p);
        }
    }

    static List<CutOutsLib.RLine> Read(int count, Func<int, CutOutsLib.RLine> line)
        => Enumerable.Range(0, count).Select(line).ToList();

    /// <summary>
    /// The 0.01 tolerance lets expected points be written rounded, such as 3.688.
    /// </summary>
    static bool Near(Vector a, Vector b) => (a - b).Size < 0.01;

    /// <summary>
    /// A line matches in either direction, because the order of its two ends is not checked.
    /// </summary>
    static void Has(List<CutOutsLib.RLine> lines, Vector a, Vector b)
        => Assert.Contains(lines, l => (Near(l._v1, a) && Near(l._v2, b)) || (Near(l._v1, b) && Near(l._v2, a)));

    /// <summary>
    /// Puts the square from 0 to 10 into the two axes other than dir and leaves coordinate dir at
    /// 0. This matches the view lines, whose points lie in that plane, for example z = 0 in the
    /// tests with dir 2.
    /// </summary>
    static void HasOutline(List<CutOutsLib.RLine> lines, int dir)
    {
        var corners = new[] { (0.0, 0.0), (10.0, 0.0), (10.0, 10.0), (0.0, 10.0) }.Select(c =>
        {
            Vector v = V(0, 0, 0);
            Tuple<int, int> others = Vector.OtherDirections(dir);
            v[others.Item1] = c.Item1;
            v[others.Item2] = c.Item2;
            return v;
        }).ToList();
        for (int i = 0; i < 4; i++)
            Has(lines, corners[i], corners[(i + 1) % 4]);
    }

    /// <summary>
    /// An error point has all three components set to double.MinValue.
    /// </summary>
    static bool IsError(Vector v) => v._x == double.MinValue && v._y == double.MinValue && v._z == double.MinValue;

    [Fact]
    public void BaseBlockReplacesShapeAndDropsCutOuts()
    {
        CornerCut();
        Cube();
        // After the second Cube call, the earlier cut-out is gone: 6 faces with 4 points each. The
        // 24 lines equal six faces times four sides.
        int faces = CutOutsLib.Polygon3DInit();
        Assert.Equal(6, faces);
        for (int i = 0; i < faces; i++)
            Assert.Equal(4, CutOutsLib.Polygon3DPointCount(i));
        Assert.Equal(24, CutOutsLib.Lines3DInit());
    }

    [Fact]
    public void BlockCutOutGivesItsFaces()
    {
        CornerCut();
        // Nine faces: 3 untouched sides of the cube, 3 sides notched into an L, and 3 inner faces
        // of the removed corner.
        Assert.Equal(9, CutOutsLib.Polygon3DInit());

        // A through hole: the top and bottom faces walk the outline (40) and the hole (16), joined
        // by the shortest bridge (3), there and back.
        Cube();
        CutOutsLib.AddCutOutBlock(V(3, 3, -1), V(7, 7, 11));
        var caps = Enumerable.Range(0, CutOutsLib.Polygon3DInit())
            .Select(i => Enumerable.Range(0, CutOutsLib.Polygon3DPointCount(i)).Select(j => CutOutsLib.Polygon3D(i, j)).ToList())
            .Where(f => f.All(p => p._z == f[0]._z)).ToList();
        Assert.Equal(2, caps.Count);
        foreach (var f in caps)
            Assert.Equal(62, f.Select((p, j) => (p - f[(j + 1) % f.Count]).Size).Sum(), 6);
    }

    [Fact]
    public void ThreeDLinesAreTheEdgesOfTheResult()
    {
        CornerCut();
        var lines = Read(CutOutsLib.Lines3DInit(), CutOutsLib.Line3D);
        Has(lines, V(5, 5, 5), V(10, 5, 5));
        Has(lines, V(5, 5, 5), V(5, 5, 10));
        Assert.DoesNotContain(lines, l => Near(l._v1, V(10, 10, 10)) || Near(l._v2, V(10, 10, 10)));
    }

    [Fact]
    public void ViewHidesWhatLiesBehind()
    {
        CornerCut();
        var high = Read(CutOutsLib.LinesViewInit(2, false), CutOutsLib.LineView);
        // From above, the outline (4 lines) plus the two notch edges at x = 5 and y = 5 (2 lines)
        // gives 6. From below, the full bottom face hides the notch and leaves only the outline.
        Assert.Equal(6, high.Count);
        HasOutline(high, 2);
        Has(high, V(5, 10, 0), V(5, 5, 0));
        Has(high, V(5, 5, 0), V(10, 5, 0));

        var low = Read(CutOutsLib.LinesViewInit(2, true), CutOutsLib.LineView);
        Assert.Equal(4, low.Count);
        HasOutline(low, 2);
    }

    [Fact]
    public void CrossSectionIsAnL()
    {
        CornerCut();
        // At z = 7 the plane cuts through the notch, so the square loses its quadrant with x and y
        // from 5 to 10, leaving six edges.
        var lines = Read(CutOutsLib.LinesCrossInit(2, 7), CutOutsLib.LineCross);
        Assert.Equal(6, lines.Count);
        Has(lines, V(0, 0, 7), V(10, 0, 7));
        Has(lines, V(10, 0, 7), V(10, 5, 7));
        Has(lines, V(10, 5, 7), V(5, 5, 7));
        Has(lines, V(5, 5, 7), V(5, 10, 7));
        Has(lines, V(5, 10, 7), V(0, 10, 7));
        Has(lines, V(0, 10, 7), V(0, 0, 7));
    }

    [Fact]
    public void CrossSectionViewKeepsOneSide()
    {
        CornerCut();
        // z >= 7 seen from below: the L of the cut, nothing of the notch floor.
        var upper = Read(CutOutsLib.LinesCrossViewInit(2, true, 7), CutOutsLib.LineCrossView);
        Assert.Equal(6, upper.Count);
        Has(upper, V(10, 5, 0), V(5, 5, 0));
        // The corner (10, 10) is cut away at every z of at least 5, so it must not show in the
        // upper part.
        Assert.DoesNotContain(upper, l => Near(l._v1, V(10, 10, 0)) || Near(l._v2, V(10, 10, 0)));

        // z <= 7 seen from above: the outline with the notch floor inside it.
        var lower = Read(CutOutsLib.LinesCrossViewInit(2, false, 7), CutOutsLib.LineCrossView);
        Assert.Equal(6, lower.Count);
        HasOutline(lower, 2);
        // The notch floor at z = 5 lies inside the lower part. Seen from above, its edges show
        // inside the outline.
        Has(lower, V(5, 5, 0), V(10, 5, 0));
    }

    [Fact]
    public void TetrahedronThroughTunnelIsSeenThroughItsWindow()
    {
        Cube();
        Assert.True(CutOutsLib.AddCutOutBlock(V(-1, 5, 4), V(11, 8, 6)));
        Assert.True(CutOutsLib.AddCutOutTetrahedron(V(5, -3, 9), V(1, -3, 1), V(9, -3, 1), V(5, 7, 5)));
        var lines = Read(CutOutsLib.LinesViewInit(1, true), CutOutsLib.LineView);
        // 4 outline lines, 3 window lines where the tetrahedron meets y = 0, 3 inner lines where
        // it meets the tunnel wall at y = 5, and 3 lines joining them: 13 in all. For example, the
        // edge from (5, -3, 9) to (5, 7, 5) is at t = 0.3 at y = 0, giving z = 9 − 1.2 = 7.8. At y
        // = 5 it is at t = 0.8, giving z = 9 − 3.2 = 5.8, which lies within the tunnel's z range
        // of 4 to 6.
        Assert.Equal(13, lines.Count);
        HasOutline(lines, 1);
        Vector[] window = { V(5, 0, 7.8), V(2.2, 0, 2.2), V(7.8, 0, 2.2) };
        Vector[] inner = { V(5, 0, 5.8), V(4.2, 0, 4.2), V(5.8, 0, 4.2) };
        for (int i = 0; i < 3; i++)
        {
            Has(lines, window[i], window[(i + 1) % 3]);
            Has(lines, inner[i], inner[(i + 1) % 3]);
            Has(lines, window[i], inner[i]);
        }
    }

    [Fact]
    public void SlantedHoleIsSeenOnlyThroughItsWindow()
    {
        Cube();
        Assert.True(AddPolygon(new double[] { 3, 7, 7, 3 }, new double[] { -1, -1, -1, -1 }, new double[] { 3, 3, 7, 7 }, 4, V(2, 8, 1)));
        var view = Read(CutOutsLib.LinesViewInit(1, true), CutOutsLib.LineView);
        Assert.Equal(11, view.Count);
        Has(view, V(5, 0, 4), V(7.25, 0, 4));
        Has(view, V(5, 0, 4), V(5, 0, 7.125));

        var crossView = Read(CutOutsLib.LinesCrossViewInit(1, false, 4.5), CutOutsLib.LineCrossView);
        Has(crossView, V(4.375, 0, 7.125), V(7.25, 0, 7.125));
        Has(crossView, V(7.25, 0, 3.688), V(7.25, 0, 7.125));
    }

    [Fact]
    public void FaceNormalsPointOutwardWithTheirPlane()
    {
        CornerCut();
        int faces = CutOutsLib.Polygon3DInit();
        var normals = Enumerable.Range(0, faces).Select(CutOutsLib.Polygon3DNormal).ToList();
        for (int i = 0; i < faces; i++)
            for (int j = 0; j < CutOutsLib.Polygon3DPointCount(i); j++)
            {
                Vector n = normals[i].normal, p = CutOutsLib.Polygon3D(i, j);
                // Every face point p satisfies n · p + d = 0.
                Assert.Equal(0, n._x * p._x + n._y * p._y + n._z * p._z + normals[i].d, 6);
            }
        // For the face x = 10, the normal (1, 0, 0) gives d = −10. For the notch floor z = 5, the
        // normal (0, 0, 1) points up into the removed corner and gives d = −5.
        Assert.Contains(normals, n => Near(n.normal, V(1, 0, 0)) && Math.Abs(n.d + 10) < 1e-6);
        Assert.Contains(normals, n => Near(n.normal, V(0, 0, 1)) && Math.Abs(n.d + 5) < 1e-6);
    }

    [Fact]
    public void BadCallsGiveTheErrorMarkers()
    {
        Cube();
        // A negative count makes the add return false. The 24 lines after it show that the cube is
        // unchanged.
        Assert.False(AddPolygon(new double[] { 0 }, new double[] { 0 }, new double[] { 0 }, -1, V(1, 1, 1)));

        Assert.Equal(24, CutOutsLib.Lines3DInit());
        CutOutsLib.LinesViewInit(2, true);
        CutOutsLib.LinesCrossInit(2, 5);
        CutOutsLib.LinesCrossViewInit(2, true, 5);
        foreach (Func<int, CutOutsLib.RLine> line in new Func<int, CutOutsLib.RLine>[] { CutOutsLib.Line3D, CutOutsLib.LineView, CutOutsLib.LineCross, CutOutsLib.LineCrossView })
        {
            Assert.True(IsError(line(-1)._v1) && IsError(line(-1)._v2));
        }

        // The cube has faces 0 to 5, so 6 is out of range and gives −1. A bad face index gives a
        // zero normal with d = 0.
        Assert.Equal(-1, CutOutsLib.Polygon3DPointCount(6));
        Assert.True(IsError(CutOutsLib.Polygon3D(0, -1)));
        CutOutsLib.RNormal bad = CutOutsLib.Polygon3DNormal(-1);
        Assert.True(bad.normal.IsZero);
        Assert.Equal(0, bad.d);
    }
}
