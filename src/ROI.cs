using HalconDotNet;

namespace AlviVan
{
    /// <summary>
    /// Base of the ROI shapes. X is the column and Y the row, so Row, Column and Phi read and
    /// write the same values as Y, X and Rotation.
    /// </summary>
    [Serializable]
    public class ROI
    {
        public string Type;
        public double X;
        public double Y;
        public double Z;
        public double Rotation;

        public double Row
        {
            get { return Y; }
            set { Y = value; }
        }

        public double Column
        {
            get { return X; }
            set { X = value; }
        }

        public double Phi
        {
            get { return Rotation; }
            set { Rotation = value; }
        }

        /// <summary>
        /// Shapes that draw no contour return null.
        /// </summary>
        public virtual HObject GetXld()
        {
            return null;
        }
    }
}
