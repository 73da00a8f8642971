// Stand-in for HALCON's .NET interface: HObject, the iconic objects that an operator made.
using System;

namespace HalconDotNet
{
    public class HObject : IDisposable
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

        /// <summary>
        /// Managed arrays need no release here; HALCON frees the object's native memory.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
