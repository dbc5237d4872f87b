/*
 * Builds a 10-unit cube, removes a corner block, a tetrahedron and a hole made from a four-corner
 * polygon, then prints every line read-out and every face with its plane. Each read-out is used in
 * the same way: an Init call returns a count, and an indexed getter is then called for indexes 0
 * up to that count minus one. The three Add calls come before any Init call, so every read-out
 * shows the cube with all three cut-outs.
 */
using System;
using System.Runtime.InteropServices;
using JalleTia.Manifold.Model;

// Does the host's part: builds a shape through CutOutsLib's static entry points and prints every read-out.
static string P(Vector v) => $"({v._x:0.###}, {v._y:0.###}, {v._z:0.###})";
// Calls line(i) twice for each row, once for each end, so the getter has to return the same line
// for the same index.
static void Print(string title, int count, Func<int, CutOutsLib.RLine> line)
{
    Console.WriteLine($"{title}: {count}");
    for (int i = 0; i < count; i++)
        Console.WriteLine($"  {P(line(i)._v1)} - {P(line(i)._v2)}");
}

CutOutsLib.SetManifold(new Vector(0, 0, 0), new Vector(10, 10, 10));
CutOutsLib.AddCutOutBlock(new Vector(5, 5, 5), new Vector(15, 15, 15));
CutOutsLib.AddCutOutTetrahedron(new Vector(-1, -1, 3), new Vector(3, -1, -1), new Vector(-1, 3, -1), new Vector(-1, -1, -1));

// The host hands the polygon's coordinates as pointers to unmanaged arrays of doubles.
double[][] coords = { new double[] { 3, 7, 7, 3 }, new double[] { -1, -1, -1, -1 }, new double[] { 1, 1, 3, 3 } };
IntPtr[] ptrs = new IntPtr[3];
for (int k = 0; k < 3; k++)
{
    // Each unmanaged array holds four doubles, one coordinate for each polygon corner.
    ptrs[k] = Marshal.AllocHGlobal(sizeof(double) * 4);
    Marshal.Copy(coords[k], 0, ptrs[k], 4);
}
// The 4 is the number of values read through each pointer. The arrays are freed as soon as this
// call returns, and no later call here takes a pointer.
CutOutsLib.AddCutOutPolygon(ptrs[0], ptrs[1], ptrs[2], 4, new Vector(0, 5, 0));
foreach (IntPtr p in ptrs)
    Marshal.FreeHGlobal(p);

Print("3D lines", CutOutsLib.Lines3DInit(), CutOutsLib.Line3D);
Print("View along z from the high side", CutOutsLib.LinesViewInit(2, false), CutOutsLib.LineView);
Print("Cross-section at z = 7", CutOutsLib.LinesCrossInit(2, 7), CutOutsLib.LineCross);
Print("Cross-section view, y >= 2, seen from the low side", CutOutsLib.LinesCrossViewInit(1, true, 2), CutOutsLib.LineCrossView);

int faces = CutOutsLib.Polygon3DInit();
Console.WriteLine($"Faces: {faces}");
for (int i = 0; i < faces; i++)
{
    CutOutsLib.RNormal n = CutOutsLib.Polygon3DNormal(i);
    Console.Write($"  normal {P(n.normal)} d {n.d:0.###}:");
    // The inner loop bound asks for the point count of face i again on every pass.
    for (int j = 0; j < CutOutsLib.Polygon3DPointCount(i); j++)
        Console.Write($" {P(CutOutsLib.Polygon3D(i, j))}");
    Console.WriteLine();
}
