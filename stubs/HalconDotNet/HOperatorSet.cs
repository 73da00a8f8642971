// Stand-in for HALCON's .NET interface: the operators that the library calls, computed from their
// input. Rows grow downwards and angles turn counter-clockwise as seen on the image.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    public static class HOperatorSet
    {
        public static void GenRectangle2(out HObject rectangle, HTuple row, HTuple column, HTuple phi, HTuple length1, HTuple length2)
        {
            double sin = Math.Sin(phi.D), cos = Math.Cos(phi.D);
            double l1 = NotNegative(length1), l2 = NotNegative(length2);
            // length1 runs along (-sin, cos) in (row, column), length2 across it along (cos, sin).
            rectangle = Region(row.D, column.D, Math.Sqrt(l1 * l1 + l2 * l2),
                (dr, dc) => Math.Abs(-dr * sin + dc * cos) <= l1 && Math.Abs(dr * cos + dc * sin) <= l2);
        }

        public static void GenRectangle2ContourXld(out HObject rectangle, HTuple row, HTuple column, HTuple phi, HTuple length1, HTuple length2)
        {
            double sin = Math.Sin(phi.D), cos = Math.Cos(phi.D);
            double l1 = NotNegative(length1), l2 = NotNegative(length2);
            var signs = new[] { (-1, -1), (1, -1), (1, 1), (-1, 1), (-1, -1) };
            rectangle = new HObject(
                new[] { signs.Select(s => row.D - s.Item1 * l1 * sin + s.Item2 * l2 * cos).ToArray() },
                new[] { signs.Select(s => column.D + s.Item1 * l1 * cos + s.Item2 * l2 * sin).ToArray() });
        }

        public static void GenCircle(out HObject circle, HTuple row, HTuple column, HTuple radius)
        {
            var r = NotNegative(radius);
            circle = Region(row.D, column.D, r, (dr, dc) => dr * dr + dc * dc <= r * r);
        }

        public static void GenRegionLine(out HObject regionLines, HTuple beginRow, HTuple beginCol, HTuple endRow, HTuple endCol)
        {
            double r0 = Math.Round(beginRow.D), c0 = Math.Round(beginCol.D);
            double r1 = Math.Round(endRow.D), c1 = Math.Round(endCol.D);
            var steps = (int)Math.Max(Math.Abs(r1 - r0), Math.Abs(c1 - c0));
            var rows = new double[steps + 1];
            var columns = new double[steps + 1];
            for (var i = 0; i <= steps; i++)
            {
                var t = steps == 0 ? 0 : (double)i / steps;
                rows[i] = Math.Round(r0 + t * (r1 - r0));
                columns[i] = Math.Round(c0 + t * (c1 - c0));
            }
            regionLines = new HObject(new[] { rows }, new[] { columns });
        }

        public static void GenRegionPoints(out HObject region, HTuple rows, HTuple columns)
        {
            // Only one point is made here because HTuple.D reads a single number, while HALCON's
            // gen_region_points takes tuples of rows and columns and builds one region from all of
            // the points.
            region = new HObject(new[] { new[] { Math.Round(rows.D) } }, new[] { new[] { Math.Round(columns.D) } });
        }

        public static void AngleLx(HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple angle)
        {
            angle = Math.Atan2(row1.D - row2.D, column2.D - column1.D);
        }

        /// <summary>
        /// Follows the pixel borders of the region: one closed contour for its outer border and,
        /// with "border_holes", one for each hole.
        /// </summary>
        public static void GenContourRegionXld(HObject regions, out HObject contours, HTuple mode)
        {
            // Only "border" and "border_holes" are accepted in this stub, so "center" throws here,
            // while HALCON also accepts "center" and follows the pixel centres.
            var withHoles = mode.Value as string == "border_holes";
            if (!withHoles && mode.Value as string != "border")
            {
                throw new ArgumentException("Wrong value of control parameter: mode");
            }
            // Corner (r, c) is the top-left corner of pixel (r, c). Every pixel side that faces no
            // pixel of the region is an edge, running clockwise round the region and
            // counter-clockwise round a hole.
            var pixels = new HashSet<(int, int)>(regions.Rows[0].Select((r, i) => ((int)r, (int)regions.Columns[0][i])));
            // Only the first object's pixels are read here, where HALCON's gen_contour_region_xld
            // makes contours for every region in its input.
            var edges = new Dictionary<(int, int), List<(int, int)>>();
            foreach (var (r, c) in pixels)
            {
                if (!pixels.Contains((r - 1, c))) AddEdge(edges, (r, c), (r, c + 1));
                if (!pixels.Contains((r, c + 1))) AddEdge(edges, (r, c + 1), (r + 1, c + 1));
                if (!pixels.Contains((r + 1, c))) AddEdge(edges, (r + 1, c + 1), (r + 1, c));
                if (!pixels.Contains((r, c - 1))) AddEdge(edges, (r + 1, c), (r, c));
            }
            var rows = new List<double[]>();
            var columns = new List<double[]>();
            foreach (var start in edges.Keys.OrderBy(k => k).ToList())
            {
                while (edges[start].Count > 0)
                {
                    var loop = new List<(int, int)> { start };
                    do
                    {
                        var next = edges[loop[loop.Count - 1]];
                        loop.Add(next[0]);
                        next.RemoveAt(0);
                    }
                    while (loop[loop.Count - 1] != start);
                    var area = 0.0;
                    for (var i = 1; i < loop.Count; i++)
                    {
                        area += loop[i - 1].Item2 * loop[i].Item1 - loop[i].Item2 * loop[i - 1].Item1;
                    }
                    if (area > 0 || withHoles)
                    {
                        rows.Add(loop.Select(p => p.Item1 - 0.5).ToArray());
                        columns.Add(loop.Select(p => p.Item2 - 0.5).ToArray());
                    }
                }
            }
            contours = new HObject(rows.ToArray(), columns.ToArray());
        }

        private static HObject Region(double row, double column, double reach, Func<double, double, bool> inside)
        {
            var rows = new List<double>();
            var columns = new List<double>();
            for (var r = Math.Ceiling(row - reach); r <= Math.Floor(row + reach); r++)
            {
                for (var c = Math.Ceiling(column - reach); c <= Math.Floor(column + reach); c++)
                {
                    if (inside(r - row, c - column))
                    {
                        rows.Add(r);
                        columns.Add(c);
                    }
                }
            }
            return new HObject(new[] { rows.ToArray() }, new[] { columns.ToArray() });
        }

        private static void AddEdge(Dictionary<(int, int), List<(int, int)>> edges, (int, int) from, (int, int) to)
        {
            if (!edges.TryGetValue(from, out var next))
            {
                edges[from] = next = new List<(int, int)>();
            }
            next.Add(to);
        }

        private static double NotNegative(HTuple value)
        {
            if (value.D < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "Wrong value of control parameter");
            }
            return value.D;
        }
    }
}
