/*
 * Defines serializable image regions of interest (rectangle, circle, ellipse, segment, line and
 * point) on top of the shared ROI base. Each shape keeps its own size fields and exposes
 * text-tolerant setters that fall back to 0 when parsing fails. Shapes turn themselves into HALCON
 * objects through GetXld, and most also through GetHObject, reading position and angle from
 * members inherited from ROI. The Newtonsoft JSON constructors rebuild each shape from named
 * parameters, and their defaults differ from the parameterless constructors' field defaults.
 */
using HalconDotNet;

using Newtonsoft.Json;

using OpenCvSharp;

using System;

namespace AlviVan
{

    [Serializable]
    public class HRectangle2 : ROI
    {

        /// <summary>
        /// Half of the rectangle's extent along its first axis; Width and Height read and write
        /// these half-lengths, so the parameterless default of 200 gives a Width of 400.
        /// </summary>
        public double SemiLength1 = 200;
        public double SemiLength2 = 200;

        public HRectangle2()
        {
            Type = "HRectangle2";
        }

        [JsonConstructor]
        public HRectangle2(double X = 0, double Y = 0, double rotation = 0, double width = 800, double height = 800)
        {
            Type = "HRectangle2";
            this.X = X;
            this.Y = Y;
            this.Rotation = rotation;
            this.Width = width;
            this.Height = height;
        }


        public HObject GetHObject()
        {
            // HALCON takes half-lengths, so SemiLength1 and SemiLength2 are passed directly with
            // the inherited Row, Column and Phi.
            HOperatorSet.GenRectangle2(out HObject hObject, Row, Column, Phi, SemiLength1, SemiLength2);
            return hObject;
        }

        public double Width
        {
            get
            {
                return SemiLength1 * 2;
            }
            set
            {
                var result = 0.0;
                // The value is round-tripped through text; if parsing fails it becomes 0, and
                // setting Width to 300 stores SemiLength1 as 150.
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                SemiLength1 = value / 2;
            }
        }

        public double Height
        {
            get
            {
                return SemiLength2 * 2;
            }
            set
            {
                var result = 0.0;
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                SemiLength2 = value / 2;
            }
        }

        public HPoint[] Corners
        {
            get
            {
                // Corner offsets are taken around the centre at ±Width/2 and ±Height/2 before
                // rotation, in the order top-left, top-right, bottom-right, bottom-left.
                var offsets = new[]
                {
                    new HPoint(-this.Width / 2, -this.Height / 2 ,0),  // Top-Left
                    new HPoint(this.Width / 2, -this.Height / 2 ,0),   // Top-Right
                    new HPoint(this.Width / 2, this.Height / 2 ,0),    // Bottom-Right
                    new HPoint(-this.Width / 2, this.Height / 2 ,0)    // Bottom-Left
                };

                for (int i = 0; i < offsets.Length; i++)
                {
                    // Standard 2D rotation by Rotation in radians, then shifted by X and Y; with
                    // Width 200, Height 100, Rotation 0, X 10 and Y 20 the top-left corner is
                    // (-90, -30). Here the angle comes from Rotation, while the HALCON calls use
                    // Phi.
                    var rotatedX = offsets[i].X * Math.Cos(this.Rotation) - offsets[i].Y * Math.Sin(this.Rotation);
                    var rotatedY = offsets[i].X * Math.Sin(this.Rotation) + offsets[i].Y * Math.Cos(this.Rotation);
                    offsets[i] = new HPoint(rotatedX + this.X, rotatedY + this.Y,0);
                }

                return offsets;
            }
        }

        public override HObject GetXld()
        {
            // Any HALCON error is swallowed and null is returned, so callers must check the
            // result.
            try
            {
                HOperatorSet.GenRectangle2ContourXld(out HObject hObject, Row, Column, Phi, SemiLength1, SemiLength2);
                return hObject;
            }
            catch
            {
                return null;
            }

        }
    }

    [Serializable]
    public class HCircle : ROI
    {
        public double Radius = 100;

        public HCircle()
        {
            Type = "HCircle";
        }

        [JsonConstructor]
        public HCircle(double X = 0, double Y = 0, double radius = 100)
        {
            Type = "HCircle";
            this.X = X;
            this.Y = Y;
            this.Radius = radius;
        }

        public double Diameter
        {
            get
            {
                return Radius * 2;
            }
            set
            {
                var result = 0.0;
                // Diameter 50 stores Radius 25; text that fails to parse gives 0.
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                Radius = value / 2;
            }
        }



        public override HObject GetXld()
        {
            try
            {
                // The filled circle region is converted to its border contour and then disposed,
                // so only the returned contour is left for the caller to release.
                HOperatorSet.GenCircle(out HObject region, Row, Column, Radius);
                HOperatorSet.GenContourRegionXld(region, out HObject hObject, "border_holes");
                region.Dispose();
                return hObject;
            }
            catch
            {
                return null;
            }

        }
    }

    public class HEllipse : ROI
    {
        public double Radius1 = 100;
        public double Radius2 = 100;
        public double StartPhi = 0;
        /// <summary>
        /// The whole ellipse, in radians; the constructor's default is Math.PI, so the two
        /// construction paths give different arcs.
        /// </summary>
        public double EndPhi = 2 * Math.PI;


        public HEllipse()
        {
            Type = "HEllipse";
        }

        /// <summary>
        /// Parameter names match the JSON property names; when end_phi is absent, only half the
        /// ellipse, from 0 to π, is described.
        /// </summary>
        [JsonConstructor]
        public HEllipse(double x, double y, double phi, double radius1, double radius2, double start_phi = 0, double end_phi = Math.PI)
        {
            Type = "HEllipse";
            X = x;
            Y = y;
            Phi = phi;
            Radius1 = radius1;
            Radius2 = radius2;
            StartPhi = start_phi;
            EndPhi = end_phi;
        }

        public double StartAngle
        {
            get
            {
                return StartPhi * 180 / Math.PI;
            }
            set
            {
                var result = 0.0;
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                // Degrees are converted to radians for storage, so StartAngle 90 stores StartPhi
                // as π/2.
                StartPhi = value / 180 * Math.PI;
            }
        }

        public double EndAngle
        {
            get
            {
                return EndPhi * 180 / Math.PI;
            }
            set
            {
                var result = 0.0;
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                EndPhi = value / 180 * Math.PI;
            }
        }


    }

    [Serializable]
    public class HSegment : ROI
    {
        public double BeginColumn = 0;
        public double BeginRow = 0;
        public double EndColumn = 100;
        public double EndRow = 100;

        public HSegment()
        {
            Type = "HSegment";
        }

        [JsonConstructor]
        public HSegment(double startX = 0, double startY = 0, double endX = 0, double endY = 0)
        {
            Type = "HSegment";
            StartX = startX;
            StartY = startY;
            EndX = endX;
            EndY = endY;
        }

        public HSegment(HPoint startPoint, HPoint endPoint)
        {
            Type = "HSegment";
            // Row and column are read from each HPoint; the Start and End properties rebuild
            // HPoints as (column, row).
            BeginRow = startPoint.Row;
            BeginColumn = startPoint.Column;
            EndRow = endPoint.Row;
            EndColumn = endPoint.Column;
        }

        public HObject GetHObject()
        {
            HOperatorSet.GenRegionLine(out var region, this.BeginRow, this.BeginColumn, this.EndRow, this.EndColumn);
            return region;
        }

        public HPoint StartPoint
        {
            get { return new HPoint(this.BeginColumn, this.BeginRow, 0); }
            set { BeginRow = value.Row; BeginColumn = value.Column; }
        }

        public HPoint EndPoint
        {
            get { return new HPoint(this.EndColumn, this.EndRow, 0); }
            set { EndRow = value.Row; EndColumn = value.Column; }
        }


        public double StartX
        {
            get
            {
                return BeginColumn;
            }
            set
            {
                var result = 0.0;
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                // X is the column coordinate; StartY, EndX and EndY follow the same pattern for
                // row and end point.
                BeginColumn = value;
            }
        }

        public double StartY
        {
            get
            {
                return BeginRow;
            }
            set
            {
                var result = 0.0;
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                BeginRow = value;
            }
        }

        public double EndX
        {
            get
            {
                return EndColumn;
            }
            set
            {
                var result = 0.0;
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                EndColumn = value;
            }
        }

        public double EndY
        {
            get
            {
                return EndRow;
            }
            set
            {
                var result = 0.0;
                value = double.TryParse(value.ToString(), out result) ? result : 0.0;
                EndRow = value;
            }
        }

        public double MidX
        {
            get
            {
                // Midpoint of the two endpoints; a segment from (0, 0) to (4, 2) gives MidX 2 and
                // MidY 1.
                return (StartX + EndX) / 2;
            }
        }

        public double MidY
        {
            get
            {
                return (StartY + EndY) / 2;
            }

        }

        public double Length
        {
            get
            {
                // Euclidean distance between endpoints; (0, 0) to (3, 4) gives 5.
                return Math.Sqrt(Math.Pow(StartX - EndX, 2) + Math.Pow(StartY - EndY, 2));
            }
        }

        /// <summary>
        /// This read-only Phi is computed from the endpoints and hides the inherited Phi when used
        /// through an HSegment reference.
        /// </summary>
        public double Phi
        {
            get
            {
                try
                {
                    // AngleLx measures the segment's direction against the horizontal axis in
                    // radians; any HALCON failure yields 0.
                    HOperatorSet.AngleLx(BeginRow, BeginColumn, EndRow, EndColumn, out HTuple angle);
                    return angle.D;
                }
                catch { return 0; }
            }
        }

        public override HObject GetXld()
        {
            try
            {
                // Builds the same line region as GetHObject, but returns null instead of throwing
                // on failure.
                HOperatorSet.GenRegionLine(out HObject hObject, BeginRow, BeginColumn, EndRow, EndColumn);
                return hObject;
            }
            catch
            {
                return null;
            }
        }
    }

    [Serializable]
    public class HLine : ROI
    {
        public HLine()
        {
            Type = "HLine";
        }
        [JsonConstructor]
        public HLine(double x = 0, double y = 0, double phi = 0)
        {
            Type = "HLine";
            X = x;
            Y = y;
            Phi = phi;
        }

        public HLine(HPoint point, double phi = 0)
        {
            Type = "HLine";
            // The point's column becomes X and its row becomes Y, matching the X-is-column
            // convention used by HSegment.
            X = point.Column;
            Y = point.Row;
            Phi = phi;
        }

    }

    [Serializable]
    public class HPoint : ROI
    {
        public HPoint()
        {
            Type = "HPoint";
        }

        [JsonConstructor]
        public HPoint(double x,double y,double z = 0)
        {
            Type = "HPoint";
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public HPoint(OpenCvSharp.Point point)
        {
            Type = "HPoint";
            // Only X and Y are copied, so Z keeps whatever default the base gives it.
            X = point.X;
            Y = point.Y;
        }

        public HPoint(HPoint point)
        {
            Type = "HPoint";
            X = point.X;
            Y = point.Y;
            Z = point.Z;
        }

        public HObject GetHObject()
        {
            // Produces a one-pixel region at the point's row and column.
            HOperatorSet.GenRegionPoints(out HObject region, Row, Column);
            return region;
        }

        public Point2d ToPoint2d()
        {
            // Z is dropped in the OpenCV conversion.
            return new Point2d(X, Y);
        }

        public override HObject GetXld()
        {
            try
            {
                // The point is drawn as a filled circle region of radius 1 so it stays visible; it
                // is a region, not a contour, and null is returned on failure.
                HOperatorSet.GenCircle(out HObject ho_Region, Row, Column, 1);
                return ho_Region;
            }
            catch
            {
                return null;
            }
        }

    }
}
