// Stand-in for HALCON's .NET interface: HTuple, a control value, holding one number or string.
using System;

namespace HalconDotNet
{
    public class HTuple
    {
        internal readonly object Value;

        private HTuple(object value)
        {
            Value = value;
        }

        public static implicit operator HTuple(double value)
        {
            return new HTuple(value);
        }

        public static implicit operator HTuple(string value)
        {
            return new HTuple(value);
        }

        public double D
        {
            get { return Convert.ToDouble(Value); }
        }
    }
}
