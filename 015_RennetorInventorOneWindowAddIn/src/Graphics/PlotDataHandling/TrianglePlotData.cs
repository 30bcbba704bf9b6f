/*
 * Holds a triangle mesh for plotting: a flat x-y-z coordinate list, triangle node indices in
 * groups of three, named per-node value series and optional normals. An instance is built either
 * from ready-made sequences or from text lines split into sections by "%" header lines.
 * ReadTriangleData2 hands each section to a shared reader in PlotDataSet. Parse errors are shown
 * in a message box rather than thrown, so the object keeps whatever was read before the failure.
 * FilterElementsFromNaN then prunes triangles against one named series.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;

using Inventor;

namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
    class TrianglePlotData : IPlotData
    {
        /// <summary>
        /// Flat list of x, y, z values, three entries per node in reading order.
        /// </summary>
        public List<double> Coordinates { get; set; }
        public Dictionary<string, List<double>> Data { get; set; }
        /// <summary>
        /// Three indices per triangle; FilterElementsFromNaN treats them as 1-based positions into
        /// a data series.
        /// </summary>
        public List<int> Elements { get; set; }
        public IEnumerable<double> Normals { get; set; }
        public IEnumerable<int> NormalIndicies { get; private set; }
        public NormalBindingEnum NormalsBinding { get; private set; }

        public bool Selectable { get; set; }

        public string DisplayName { get; set; }
        public string RennetorLabel { get; set; }

        /// <summary>
        /// The fixed en-US culture makes numbers parse with '.' as the decimal mark whatever the
        /// machine's locale, which also leaves ',' free as the field separator in ReadTriangleData.
        /// </summary>
        private readonly CultureInfo m_cultureInformation = new CultureInfo("en-US");

        /// <summary>
        /// The instance is still created when parsing fails, holding only what was read up to the
        /// error.
        /// </summary>
        public TrianglePlotData(string[] lines)
        {
            ReadTriangleData2(lines);
        }

        /// <summary>
        /// Coordinates and indices are copied into new lists, while normals, normal indices and
        /// data keep the objects passed in.
        /// </summary>
        public TrianglePlotData(IEnumerable<double> coordinates, IEnumerable<int> triangleIndices, IEnumerable<double> normals, IEnumerable<int> normalIndicies, NormalBindingEnum normalsBinding = NormalBindingEnum.kPerVertexNormalBinding, Dictionary<string, List<double>> data = null, bool selectable = false, string displayName = null, string rennetorLabel = null)
        {
            this.Coordinates = new List<double>(coordinates);
            this.Elements = new List<int>(triangleIndices);

            // Without normals, NormalIndicies stays null and NormalsBinding keeps its default,
            // whatever normalsBinding was passed.
            if (normals != null)
            {
                this.Normals = normals;
                this.NormalsBinding = normalsBinding;
                this.NormalIndicies = normalIndicies;
            }

            // A null data argument leaves Data null.
            if (data != null)
            {
                this.Data = data;
            }

            this.Selectable = selectable;
            this.DisplayName = displayName;
            this.RennetorLabel = rennetorLabel;
        }

        /// <summary>
        /// Lets a caller that holds only an IPlotData create another instance of this type from
        /// text.
        /// </summary>
        public IPlotData CreateData(string[] lines)
        {
            return new TrianglePlotData(lines);
        }

        /// <summary>
        /// Resets Coordinates and Data but not Elements, so input without a "% Elements
        /// (triangles)" header leaves Elements unchanged, which is null when called from the
        /// constructor. Sections may come in any order.
        /// </summary>
        public void ReadTriangleData2(string[] lines)
        {
            Coordinates = new List<double>();
            this.Data = new Dictionary<string, List<double>>();

            try
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].StartsWith("% Data ("))
                    {
                        // The name lies between the first "(" and the last ")", so "% Data (Stress
                        // (MPa))" yields "Stress (MPa)".
                        int index1 = lines[i].IndexOf("(") + 1;
                        int index2 = lines[i].LastIndexOf(")");
                        string name = lines[i].Substring(index1, index2 - index1);

                        // The index is passed by reference so the reader can move it past the
                        // section it consumes. A repeated series name makes Dictionary.Add throw,
                        // which ends parsing through the catch below.
                        Data.Add(name, PlotDataSet.ReadDataValues(lines, ref i, m_cultureInformation));
                    }
                    else
                    {
                        // Other headers must match exactly; every other line is skipped.
                        switch (lines[i])
                        {
                            case "% Coordinates":
                                Coordinates = PlotDataSet.ReadCoordinates(lines, ref i, m_cultureInformation);
                                break;
                            case "% Elements (triangles)":
                                Elements = PlotDataSet.ReadElementIndexes(lines, ref i, m_cultureInformation);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message is shown and the remaining lines are not read.
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Reads a fixed-order layout. Coordinate rows come first, up to "% Elements (triangles)",
        /// then index rows up to a line starting "% Data", then one value per row stored under
        /// "Color". Lines starting with "%" are skipped in each part. Unlike ReadTriangleData2, it
        /// resets Elements.
        /// </summary>
        public void ReadTriangleData(string[] lines)
        {
            Coordinates = new List<double>();
            this.Data = new Dictionary<string, List<double>>();

            //This elements list is used to store indices of nodes that defines triangles 
            Elements = new List<int>();

            try
            {
                //Read x-y-z-coordinates
                int i = 0;
                for (i = 0; i < lines.Length; i++)
                {
                    string currentLine = lines[i];
                    // The break leaves i on the header line, and the later loops start one past
                    // it. If the header is missing, i ends at lines.Length and the later loops
                    // read nothing.
                    if (currentLine.Equals("% Elements (triangles)"))
                        break;

                    if (!currentLine.StartsWith("%"))
                    {
                        // Only the first three fields are read; a row with fewer fields raises
                        // IndexOutOfRangeException, which the catch reports.
                        string[] splitStrings = currentLine.Split(new char[] { ',' });
                        double x = double.Parse(splitStrings[0], m_cultureInformation);
                        double y = double.Parse(splitStrings[1], m_cultureInformation);
                        double z = double.Parse(splitStrings[2], m_cultureInformation);

                        Coordinates.Add(x);
                        Coordinates.Add(y);
                        Coordinates.Add(z);


                    }

                }

                //Read the indexes of the nodes for each triangles
                for (i = i + 1; i < lines.Length; i++)
                {
                    string currentLine = lines[i];
                    if (currentLine.StartsWith("% Data"))
                        break;

                    if (!currentLine.StartsWith("%"))
                    {
                        string[] splitStrings = currentLine.Split(new char[] { ',' });
                        int o1 = int.Parse(splitStrings[0], m_cultureInformation);
                        int o2 = int.Parse(splitStrings[1], m_cultureInformation);
                        int o3 = int.Parse(splitStrings[2], m_cultureInformation);

                        Elements.Add(o1);
                        Elements.Add(o2);
                        Elements.Add(o3);
                    }
                }

                int count = 1;

                //Read color datta
                Data.Add("Color", new List<double>());

                // Each remaining non-"%" row adds its first field. The "Color" entry exists even
                // when no rows follow, and is then empty.
                for (i = i + 1; i < lines.Length; i++)
                {
                    string currentLine = lines[i];

                    if (!currentLine.StartsWith("%"))
                    {
                        string[] splitStrings = currentLine.Split(new char[] { ',' });
                        double dataValue1 = double.Parse(splitStrings[0], m_cultureInformation);

                        Data["Color"].Add(dataValue1);

                        count++;
                    }

                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Drops each triangle whose three nodes all hold NaN in the named series, while a triangle
        /// with at least one valid node stays. For values [1, NaN, NaN, NaN] the NaN set is {2, 3,
        /// 4}, so triangle (2, 3, 4) is removed and (1, 2, 3) kept. An unknown series name throws
        /// KeyNotFoundException.
        /// </summary>
        public void FilterElementsFromNaN(string dataToFilter)
        {
            var nanDataIndex = new List<int>();
            int i = 0;
            for (i = 0; i < Data[dataToFilter].Count; i++)
            {
                if (double.IsNaN(Data[dataToFilter][i])) 
                {
                    // Adding 1 turns the 0-based list position into the 1-based node number stored
                    // in Elements.
                    nanDataIndex.Add(i + 1);
                }
            }

            var newElementsList = new List<int>();
            for (int x = 0; x < Elements.Count; x += 3)
            {
                // Expects Elements.Count to be a multiple of three, or x + 1 and x + 2 run past
                // the end.
                if (!nanDataIndex.Contains(Elements[x]) ||
                    !nanDataIndex.Contains(Elements[x + 1]) ||
                    !nanDataIndex.Contains(Elements[x + 2])) 
                {
                    newElementsList.Add(Elements[x]);
                    newElementsList.Add(Elements[x + 1]);
                    newElementsList.Add(Elements[x + 2]);
                }
            }

            // The list is replaced rather than edited, so a reference to the old Elements list
            // taken earlier still holds every triangle.
            Elements = newElementsList;
        }
    }
}
