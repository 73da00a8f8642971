/*
 * Tests the ROI shapes against the HalconDotNet stub: their sizes and unit conversions, the points
 * of their contours and regions, and their JSON round trip. Points are read as (row, column), so a
 * shape's X shows up as the second value of each pair.
 */
using HalconDotNet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlviVan.Tests
{
    public class ShapeTests
    {
        /// <summary>
        /// The (row, column) points of the first object, rounded off float noise.
        /// </summary>
        private static (double, double)[] Points(HObject hObject)
        {
            // Rounding to six places lets results such as sin(π/2) products compare equal to whole
            // numbers.
            return hObject.Rows[0].Select((r, i) => (Math.Round(r, 6), Math.Round(hObject.Columns[0][i], 6))).ToArray();
        }

        [Fact]
        public void RectangleSizesCornersContourAndRegion()
        {
            // The corners below show the argument order: column X 100, row Y 50, rotation 0, width
            // 40 and height 20. Width and height are halved to 20 and 10.
            var rectangle = new HRectangle2(100, 50, 0, 40, 20);
            Assert.Equal(20, rectangle.SemiLength1);
            Assert.Equal(10, rectangle.SemiLength2);
            // The contour repeats its first corner to close, so Distinct leaves the four corners.
            Assert.Equal(new[] { (40.0, 80.0), (40.0, 120.0), (60.0, 80.0), (60.0, 120.0) },
                Points(rectangle.GetXld()).Distinct().OrderBy(p => p));

            var region = Points(rectangle.GetHObject());
            // At phi 0 the stub keeps pixels with |dc| ≤ 20 and |dr| ≤ 10, borders included. That
            // gives 41 columns times 21 rows.
            Assert.Equal(41 * 21, region.Length);
            Assert.Equal((40.0, 80.0), region.Min());
            Assert.Equal((60.0, 120.0), region.Max());

            // A quarter turn stands the width upright; Corners and the contour give the same four points.
            rectangle.Rotation = Math.PI / 2;
            var corners = rectangle.Corners.Select(p => (Math.Round(p.Y, 6), Math.Round(p.X, 6))).OrderBy(p => p);
            Assert.Equal(new[] { (30.0, 90.0), (30.0, 110.0), (70.0, 90.0), (70.0, 110.0) }, corners);
            Assert.Equal(corners, Points(rectangle.GetXld()).Distinct().OrderBy(p => p));

            // A negative width makes GetXld return null rather than throw.
            rectangle.Width = -10;
            Assert.Null(rectangle.GetXld());
        }

        [Fact]
        public void CircleDiameterAndBorderContour()
        {
            // The border test shows a centre at column 50 and row 40, and setting Diameter 20
            // gives Radius 10.
            var circle = new HCircle(50, 40, 0) { Diameter = 20 };
            Assert.Equal(10, circle.Radius);

            var border = Points(circle.GetXld());
            Assert.Equal(border.First(), border.Last());
            // The range from 9 to 11.5 allows a contour that follows pixel borders instead of the
            // exact circle.
            Assert.All(border, p => Assert.InRange(Math.Sqrt(Math.Pow(p.Item1 - 40, 2) + Math.Pow(p.Item2 - 50, 2)), 9, 11.5));

            circle.Diameter = -2;
            Assert.Null(circle.GetXld());
        }

        [Fact]
        public void EllipseAnglesShowDegreesAndHoldRadians()
        {
            // The parameterless ellipse ends at 360 degrees, while this five-argument constructor
            // gives 180.
            Assert.Equal(360, new HEllipse().EndAngle, 9);
            Assert.Equal(180, new HEllipse(0, 0, 0, 10, 5).EndAngle, 9);

            var ellipse = new HEllipse { StartAngle = 90, EndAngle = 270 };
            Assert.Equal(Math.PI / 2, ellipse.StartPhi, 9);
            Assert.Equal(Math.PI * 1.5, ellipse.EndPhi, 9);
        }

        [Fact]
        public void SegmentEndsMeasuresAngleAndLine()
        {
            var segment = new HSegment(new HPoint(10, 20), new HPoint(30, 60));
            Assert.Equal((10.0, 20.0, 30.0, 60.0), (segment.StartX, segment.StartY, segment.EndX, segment.EndY));
            Assert.Equal((20.0, 10.0, 60.0, 30.0), (segment.BeginRow, segment.BeginColumn, segment.EndRow, segment.EndColumn));
            Assert.Equal((10.0, 20.0, 30.0, 60.0), (segment.StartPoint.X, segment.StartPoint.Y, segment.EndPoint.X, segment.EndPoint.Y));
            // The midpoint averages the ends, (10 + 30) / 2 and (20 + 60) / 2, and the length is
            // √2000 ≈ 44.72.
            Assert.Equal((20.0, 40.0), (segment.MidX, segment.MidY));
            Assert.Equal(Math.Sqrt(20 * 20 + 40 * 40), segment.Length, 9);

            segment = new HSegment(0, 0, 100, 100);
            // Rows grow downward, so a segment running down and to the right has angle -π/4.
            Assert.Equal(-Math.PI / 4, segment.Phi, 9);
            var line = Points(segment.GetXld());
            // The line from (0, 0) to (100, 100) takes 100 steps, giving 101 pixels on the
            // diagonal.
            Assert.Equal(Enumerable.Range(0, 101).Select(i => ((double)i, (double)i)), line);
            Assert.Equal(line, Points(segment.GetHObject()));

            // HPoint takes the column first, so (0, 50) sets EndColumn 0 and EndRow 50.
            segment.EndPoint = new HPoint(0, 50);
            Assert.Equal((0.0, 50.0), (segment.EndColumn, segment.EndRow));
        }

        [Fact]
        public void LineAndPointFromPoints()
        {
            var line = new HLine(new HPoint(10, 20), 0.5);
            Assert.Equal((10.0, 20.0, 0.5), (line.X, line.Y, line.Phi));
            Assert.Null(line.GetXld());

            // Copying a point keeps its Z value as well as X and Y.
            var copy = new HPoint(new HPoint(1, 2, 3));
            Assert.Equal((1.0, 2.0, 3.0), (copy.X, copy.Y, copy.Z));
            // OpenCvSharp's X 7 becomes Column and its Y 5 becomes Row, and ToPoint2d maps them
            // back.
            var fromOpenCv = new HPoint(new OpenCvSharp.Point(7, 5));
            Assert.Equal((7.0, 5.0), (fromOpenCv.Column, fromOpenCv.Row));
            Assert.Equal(new OpenCvSharp.Point2d(7, 5), fromOpenCv.ToPoint2d());

            // As a region, the point is the single pixel at row 5, column 7.
            Assert.Equal(new[] { (5.0, 7.0) }, Points(fromOpenCv.GetHObject()));
            var dot = Points(fromOpenCv.GetXld());
            Assert.Equal(5, dot.Length);
            Assert.Contains((5.0, 7.0), dot);
        }

        [Fact]
        public void ShapesKeepTheirValuesThroughJson()
        {
            var shapes = new ROI[]
            {
                new HRectangle2(100, 50, 0.3, 40, 20) { Z = 1 },
                new HCircle(1, 2, 3) { Z = 2 },
                new HEllipse(1, 2, 0.5, 10, 5, 0.1, 2) { Z = 3 },
                new HSegment(1, 2, 3, 4) { Z = 4 },
                new HLine(1, 2, 0.5) { Z = 5 },
                new HPoint(1, 2, 6)
            };
            foreach (var shape in shapes)
            {
                // Each shape goes to JSON and back as its own runtime type. The Type string must
                // match, and every float value must agree to nine decimal places.
                var saved = JObject.FromObject(shape);
                var loaded = JObject.FromObject(JsonConvert.DeserializeObject(saved.ToString(), shape.GetType()));
                Assert.Equal(saved["Type"], loaded["Type"]);
                foreach (var value in saved.Properties().Where(p => p.Value.Type == JTokenType.Float))
                {
                    Assert.Equal((double)value.Value, (double)loaded[value.Name], 9);
                }
            }
            // A typed round trip of the rectangle must also restore the six values set in its
            // initializer.
            var rectangle = JsonConvert.DeserializeObject<HRectangle2>(JsonConvert.SerializeObject(shapes[0]));
            Assert.Equal((100.0, 50.0, 0.3, 40.0, 20.0, 1.0), (rectangle.X, rectangle.Y, rectangle.Rotation, rectangle.Width, rectangle.Height, rectangle.Z));
        }
    }
}
