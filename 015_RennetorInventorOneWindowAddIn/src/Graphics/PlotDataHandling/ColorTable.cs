using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using System.Globalization;

#pragma warning disable 1591
namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
// ReSharper restore CheckNamespace
{
    public class ColorTable: IDisposable
    {
        private readonly CultureInfo m_cultureInformation = new CultureInfo("en-US");

        /// <summary>
        /// Name of the color table.
        /// </summary>
        public string ColorTableName { get; private set; }

        /// <summary>
        /// List of the red components of the color table.
        /// </summary>
        private List<double> m_redValues;

        /// <summary>
        /// List of the green components of the color table.
        /// </summary>
        private List<double> m_greenValues;

        /// <summary>
        /// List of the blue components of the color table.
        /// </summary>
        private List<double> m_blueValues;

        /// <summary>
        /// The maximum of the range of values of the plottable.
        /// </summary>
        public double m_maxValue { get; private set; }

        /// <summary>
        /// The minimum of the range of values of the plottable.
        /// </summary>
        public double m_minValue { get; private set; }

        private byte[] m_lastColorBytes;

        private Bitmap scaledColorBar;

        private SortedDictionary<double, byte[]> colorScale = new SortedDictionary<double, byte[]>(); // scalar, colorbytes
        private bool isReverse;
        private bool isSymmetric;
        public List<int> m_tickLocations;
        public List<double> m_tickValues;

        /// <summary>
        /// Initializes the color table.
        /// </summary>
        /// <param name="colorTableName">Name of the color table.</param>
        /// <param name="redValues">List of red values.</param>
        /// <param name="greenValues">List of green values.</param>
        /// <param name="blueValues">List of blue values.</param>
        public ColorTable(string colorTableName, List<double> redValues, List<double> greenValues, List<double> blueValues)
        {
            ColorTableName = colorTableName;
            if (redValues == null || blueValues == null || greenValues == null)
            {
                throw new NullReferenceException("Color table has not been initialized correctly.");
            }
            if (redValues.Count != greenValues.Count || redValues.Count != blueValues.Count)
            {
                throw new ArgumentOutOfRangeException(string.Format("{0}, {1} and {2} do not have equal length.",
                    redValues, greenValues, blueValues));
            }
            m_redValues = redValues;
            m_greenValues = greenValues;
            m_blueValues = blueValues;
        }

        #region Documentation Comment

        /// <summary>
        /// Maps a list of scalar values to a list of color values according to the color table. The colors are saved in an array as bytes. The array will have 3 times the size of the list of scalars.
        /// </summary>
        /// <remarks>
        /// The range arguments are not used; the values are mapped using the current minimum and maximum of the table.
        /// Values outside of that range will be mapped to the values at its boundaries respectively.
        /// </remarks>
        /// <param name="scalars">List of values which should be mapped to the colors in the
        /// color table.</param>
        /// <param name="rangeMin">Not used.</param>
        /// <param name="rangeMax">Not used.</param>
        /// <returns>An array of bytes - which should be interpreted as three consecutive bytes - providing color values
        /// for each value in the scalar array.</returns>
        #endregion
        public byte[] GetColors(double[] scalars, double? rangeMin, double? rangeMax)
        {
            return GetColors(scalars,null);
        }

        public void SetMinMax(double min, double max)
        {
            m_maxValue = max;
            m_minValue = min;
        }

        public byte[] GetColors(double[] scalars, double[] colorRange = null)
        {
            double valueRange;
            try
            {
                //Determine the overall range
                if (colorRange != null)
                {
                    if (isSymmetric)
                    {
                        if (Math.Abs(colorRange[1]) > Math.Abs(colorRange[0]))
                        {
                            valueRange = 2 * Math.Abs(colorRange[1]);
                            m_maxValue = Math.Abs(colorRange[1]);
                            m_minValue = -Math.Abs(colorRange[1]);
                        }
                        else
                        {
                            valueRange = 2 * Math.Abs(colorRange[0]);
                            m_maxValue = Math.Abs(colorRange[0]);
                            m_minValue = -Math.Abs(colorRange[0]);
                        }
                    }
                    else
                    {
                        valueRange = colorRange[1] - colorRange[0];
                        m_maxValue = colorRange[1];
                        m_minValue = colorRange[0];
                    }
                }
                else
                {
                    valueRange = m_maxValue - m_minValue;
                }

                var colorBytes = new byte[scalars.Length * 3];
                int tableLength = m_redValues.Count;
                int offset = 0;
                int position;
                if (valueRange > 0)
                {
                    double scaledToTable;
                    foreach (var scalar in scalars)
                    {
                        double value = scalar;
                        if (
                            Double.IsNaN(value))
                        {
                            //Return a color from the table corresponding to the minimum value.
                            position = GetTablePosition(m_minValue, m_minValue, valueRange, tableLength);
                        }
                        else
                        {
                            //Determine the position in the table
                            if (value < m_minValue)
                            {
                                scaledToTable = m_minValue;
                            }
                            else if(value > m_maxValue)
                            {
                                scaledToTable = m_maxValue;
                            }
                            else
                            {
                                scaledToTable = value;
                            }
                            position = GetTablePosition(scaledToTable, m_minValue, valueRange, tableLength);
                        }
                        //3 bytes are added for each pixel. Values in the color table are between 0 and 1, represent a
                        //value between 0 and 255 in bytes.
                        colorBytes[offset++] = Convert.ToByte(255 * m_redValues[position],m_cultureInformation);
                        colorBytes[offset++] = Convert.ToByte(255 * m_greenValues[position],m_cultureInformation);
                        colorBytes[offset++] = Convert.ToByte(255 * m_blueValues[position],m_cultureInformation);
                    }
                }
                else
                {
                    foreach (var scalar in scalars)
                    {
                        colorBytes[offset++] = Convert.ToByte(255 * m_redValues[tableLength - 1],m_cultureInformation);
                        colorBytes[offset++] = Convert.ToByte(255 * m_greenValues[tableLength - 1],m_cultureInformation);
                        colorBytes[offset++] = Convert.ToByte(255 * m_blueValues[tableLength - 1],m_cultureInformation);
                    }
                }
                m_lastColorBytes = colorBytes;
            }
            catch (Exception)
            {
                
            }
            return m_lastColorBytes;
        }

        public bool SetColorBarColors(int intervalls)
        {
            try
            {
                if (intervalls <= 0)
                {
                    return false;
                }

                //Take care of constant plots
                if(m_maxValue == 1 && m_minValue == 1)
                {
                    m_minValue = 0;
                }

                double intervall = (m_maxValue - m_minValue) / (intervalls - 1);

                double[] scalars = new double[intervalls];

                int i;
                for (i = 0; i < intervalls; i++)
                {
                    scalars[i] = m_minValue + i * intervall;
                }

                //Determine the overall range
                double valueRange = m_maxValue - m_minValue;


                var colorBytes = new byte[scalars.Length * 3];
                colorScale.Clear();
                if (m_maxValue >m_minValue)
                {
                    int offset = 0;
                    int tableLength = m_redValues.Count;
                    
                    foreach (var scalar in scalars)
                    {
                        //Determine the position in the table
                        var position = GetTablePosition(scalar, m_minValue, valueRange, tableLength);

                        colorScale[scalar] = new byte[3];

                        //3 bytes are added for each pixel. Values in the color table are between 0 and 1, represent a
                        //value between 0 and 255 in bytes.
                        colorBytes[offset++] = Convert.ToByte(255 * m_redValues[position],m_cultureInformation);
                        colorScale[scalar][0] = colorBytes[offset - 1];
                        colorBytes[offset++] = Convert.ToByte(255 * m_greenValues[position],m_cultureInformation);
                        colorScale[scalar][1] = colorBytes[offset - 1];
                        colorBytes[offset++] = Convert.ToByte(255 * m_blueValues[position],m_cultureInformation);
                        colorScale[scalar][2] = colorBytes[offset - 1];
                    }
                    return true;
                }
                return false;
            }
            catch(Exception){
                return false;
            }
        }

        /// <summary>
        /// Returns the image of the color bar, creating it on first use.
        /// </summary>
        /// <param name="isoLevels">Levels to show in color; other rows are left blank. Null shows all colors.</param>
        /// <returns>The color bar image, or null if it could not be created.</returns>
        public Bitmap GetColorBar(double[] isoLevels = null)
        {
            if (scaledColorBar != null)
            {
                return scaledColorBar;
            }
            else
            {
                CreateColorBar(isoLevels);
                return scaledColorBar;
            }
        }

        private void CreateColorBar(double[] isoLevels)
        {
            int x = 25;
            int y = 400;
            int ticker = 4;
            m_tickLocations = new List<int>();

            if (!SetColorBarColors(y))
            {
                return;
            }
            if (colorScale.Count <= 1)
            {
                return;
            }
            var precision = (colorScale.Max(kvp => kvp.Key) - colorScale.Min(kvp => kvp.Key)) / 100;
            var posToValue = (colorScale.Max(kvp => kvp.Key) - colorScale.Min(kvp => kvp.Key)) / (double)y;
            var colors = new Bitmap(x, colorScale.Count);

            try
            {
                int position = 0;
                if (isoLevels != null)
                {
                    var isoL = isoLevels.ToList();
                    var comp = new NearDoubleEqualityComparer(precision);
                    foreach (var row in colorScale)
                    {
                        if (isoL.Contains(row.Key, comp))
                        {
                            for(int count = 0;count < x; count++)
                            {
                                colors.SetPixel(count, position, Color.FromArgb(Convert.ToInt32(row.Value[0], m_cultureInformation), Convert.ToInt32(row.Value[1], m_cultureInformation), Convert.ToInt32(row.Value[2], m_cultureInformation)));
                            }                            
                        }
                        else
                        {
                            for (int count = 0; count < x; count++)
                            {
                                colors.SetPixel(count, position, Color.FromArgb(255, 254, 253, 252));
                            }
                        }
                        position++;
                    }
                }
                else
                {
                    foreach (var row in colorScale.ToArray())
                    {
                        for(int count = 0;count < x; count++)
                        {
                            colors.SetPixel(count, position, Color.FromArgb(Convert.ToInt32(row.Value[0], m_cultureInformation), Convert.ToInt32(row.Value[1], m_cultureInformation), Convert.ToInt32(row.Value[2], m_cultureInformation)));
                        }
                        position++;
                    }
                }
                int? tikCounter = 0;
                position = 0;
                foreach (var row in colorScale.ToArray())
                {
                    if (tikCounter != null && Math.Abs(row.Key - m_tickValues[tikCounter.Value]) < posToValue)
                    {
                        for (int count = 0; count < ticker; count++)
                        {
                            colors.SetPixel(count, position, Color.Black);
                        }
                        for (int count = x - ticker; count < x; count++)
                        {
                            colors.SetPixel(count, position, Color.Black);
                        }
                        m_tickLocations.Add((y - position));

                        tikCounter = tikCounter + 1;
                        if (tikCounter > m_tickValues.Count - 1)
                            tikCounter = null;
                    }
                    position++;
                }
                m_tickLocations.Reverse();
                colors.RotateFlip(RotateFlipType.Rotate180FlipX);

                //Left upper corner
                var locationPoint = new Point(1,1);
                var size = new Size(x, y);

                scaledColorBar = new Bitmap(size.Width + 2, size.Height + 2);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(scaledColorBar))
                {
                    g.DrawImageUnscaled(colors, locationPoint);
                    using (var eraser = new SolidBrush(Color.Black))
                    using (var pen = new Pen(Color.Black, (float)0.5))
                    {
                        g.DrawRectangle(pen, new Rectangle(new Point(0, 0), new Size(x + 1, y + 1)));
                    }
                }
            }
            finally
            {
                if(colors != null)
                    colors.Dispose();
            }
        }

        public class NearDoubleEqualityComparer : IEqualityComparer<double>
        {
            private double buffer;
            public NearDoubleEqualityComparer(double buffer)
            {
                this.buffer = buffer;
            }

            public bool Equals(double d1, double d2)
            {
                if (Math.Abs(d1 - d2) <= buffer)
                {
                    return true;
                }

                return false;
            }

            public int GetHashCode(double d)
            {
                return d.GetHashCode();
            }
        }

        public int GetTablePosition(double scalar, double minScalar, double scalarsRange, int tableLength)
        {
            //The index needs to be a valid value, between 0 and tableLength, rounding of errors and unexpected
            //values might result in invalid values.
            var index = Convert.ToInt32((scalar - minScalar) / scalarsRange * (tableLength - 1),m_cultureInformation);
            if (index >= tableLength)
            {
                index = tableLength - 1;
            }
            if (index < 0)
            {
                index = 0;
            }
            return index;
        }

        public void ReverseColorTable(bool reverse)
        {
            if (isReverse != reverse)
            {
                isReverse = reverse;
                m_redValues.Reverse();
                m_greenValues.Reverse();
                m_blueValues.Reverse();
            }
        }

        public void SymmetricColorTable(bool symmetric)
        {
            isSymmetric = symmetric;
        }


        //---------------------------------------------------------------------
        # region IDisposable Support

        public void Dispose()
        {
            try
            {
                if (scaledColorBar != null)
                {
                    scaledColorBar.Dispose();
                    scaledColorBar = null;
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion
    }
}
