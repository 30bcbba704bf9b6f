/*
 * Container for model values of several types: single values, one-dimensional arrays, and lists of
 * arrays for two-level data. The constructor gives every array an empty instance and every list an
 * empty list. Readers can therefore iterate without null checks, unless a setter later assigns
 * null.
 */
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NModelData {

        public int IntegerValue { get; set; }
        public int[] IntegerArray { get; set; }

        public bool BooleanValue { get; set; }
        public bool[] BooleanArray { get; set; }

        public float[] FloatArray { get; set; }

        public string StringValue { get; set; }
        public string[] StringArray { get; set; }

        public double DoubleValue { get; set; }
        public List<string[]> DoubleStringArray { get; set; }
        public List<double[]> DoubleDoubleArray { get; set; }
        public List<int[]> DoubleIntArray { get; set; }
        public List<bool[]> DoubleBooleanArray { get; set; }
        public double[] DoubleArray { get; set; }

        public NModelData() {
            DoubleStringArray = new List<string[]>();
            DoubleDoubleArray = new List<double[]>();
            DoubleIntArray = new List<int[]>();
            DoubleBooleanArray = new List<bool[]>();

            IntegerArray = new int[0];
            BooleanArray = new bool[0];
            FloatArray = new float[0];
            StringArray = new string[0];
            DoubleArray = new double[0];
        }
    }
}
