// Stand-in for HALCON's .NET interface: HObject, the iconic objects that an operator made.
namespace HalconDotNet
{
    public class HObject
    {
        /// <summary>
        /// One array for each object: a region's pixels, or an XLD contour's points in order.
        /// </summary>
        public readonly double[][] Rows;
        public readonly double[][] Columns;

        public HObject(double[][] rows, double[][] columns)
        {
            Rows = rows;
            Columns = columns;
        }
    }
}
