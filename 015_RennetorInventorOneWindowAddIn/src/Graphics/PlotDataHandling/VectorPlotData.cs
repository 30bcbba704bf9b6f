/*
 * Holds point positions and named value series for vector plots, either read from "%"-headed text
 * lines or passed in directly. Both paths then look for exactly nine series whose names start with
 * "Matrix". If found, they are gathered into MatrixData, and HasStressMatrix is set unless one of
 * them is null. Read errors are shown in a message box, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;

namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
    class VectorPlotData : IPlotData
    {
        public List<double> Coordinates { get; set; }
        public Dictionary<string, List<double>> Data { get; set; }
        public List<int> Elements { get; set; }
        public List<List<double>> MatrixData { get; private set; }//Is null by default
        public string ArrowBase { get; set; }
        public string ArrowScalingType { get; set; }
        public double ArrowLogRange { get; set; }
        public bool HasStressMatrix { get; private set; }

        private CultureInfo m_cultureInformation = new CultureInfo("en-US");

        
        /// <summary>
        /// Coordinates are copied, but the data dictionary is kept as given, and a null dictionary
        /// makes the Where call throw ArgumentNullException.
        /// </summary>
        public VectorPlotData(IEnumerable<double> coordinates, Dictionary<string, List<double>> data)
        {
            this.Coordinates = coordinates.ToList();
            this.Data = data;
            HasStressMatrix = false;

            var matrices = Data.Where(kvp => kvp.Key.StartsWith("Matrix")).ToList();
            // Any other count leaves MatrixData unset and HasStressMatrix false.
            if (matrices.Count == 9)
            {
                HasStressMatrix = true;
                MatrixData = new List<List<double>>(9);
                // The nine lists are taken in the dictionary's enumeration order; names are not
                // sorted.
                foreach (var m in matrices)
                    MatrixData.Add(m.Value);

                HasStressMatrix = true;

                // A null series clears the flag, but MatrixData still holds all nine entries.
                foreach (var m in MatrixData)
                    if (m == null)
                        HasStressMatrix = false;
        }

        }

        /// <summary>
        /// The flag is cleared first so it stays false if ReadVectorData fails before its matrix
        /// check.
        /// </summary>
        public VectorPlotData (string[] lines) {
            HasStressMatrix = false;
            ReadVectorData(lines);
        }

        public IPlotData CreateData(string[] lines)
        {
            return new VectorPlotData(lines);
        }

        /// <summary>
        /// Uses the same section dispatch as TrianglePlotData.ReadTriangleData2 but has no elements
        /// section. ArrowBase, ArrowScalingType and ArrowLogRange are not set here.
        /// </summary>
        public void ReadVectorData(string[] lines)
        {
            Coordinates = new List<double>();
            this.Data = new Dictionary<string, List<double>>();
            
            try
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].StartsWith("% Data ("))
                    {
                        int index1 = lines[i].IndexOf("(") + 1;
                        int index2 = lines[i].LastIndexOf(")");
                        // The name is the text between the first "(" and the last ")" of the
                        // header.
                        string name = lines[i].Substring(index1, index2 - index1);

                        // A duplicate series name makes Dictionary.Add throw, which jumps to the
                        // catch and skips the matrix check.
                        Data.Add(name, PlotDataSet.ReadDataValues(lines, ref i, m_cultureInformation));
                    }
                    else
                    {
                        switch (lines[i])
                        {
                            case "% Coordinates":
                                Coordinates = PlotDataSet.ReadCoordinates(lines, ref i, m_cultureInformation);
                                break;
                            default:
                                break;
                        }
                    }
                }

                var vectors = Data.Where(kvp => kvp.Key.StartsWith("Vector")).ToList();
                int count = vectors.Count;

                HasStressMatrix = false;
                var matrices = Data.Where(kvp => kvp.Key.StartsWith("Matrix")).ToList();
                if (matrices.Count == 9)
                {
                    HasStressMatrix = true;
                    MatrixData = new List<List<double>>(9);
                    foreach (var m in matrices)
                        MatrixData.Add(m.Value);

                    HasStressMatrix = true;

                    foreach (var m in MatrixData)
                        if (m == null)
                            HasStressMatrix = false;
                }

            }
            catch (Exception e){
                System.Windows.Forms.MessageBox.Show(e.Message);
            }



        }
    }
}
