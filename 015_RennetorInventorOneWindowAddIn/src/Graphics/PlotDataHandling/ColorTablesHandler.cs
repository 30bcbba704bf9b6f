/*
 * Builds ColorTable instances from RGB control points, which are read from a text file or passed
 * in as a 2D array, and caches them in a static dictionary. Each pair of consecutive control rows
 * becomes a segment of linearly interpolated values. A segment has 512 entries, or 512 times an
 * optional fourth-column factor. Segments are appended in order to the red, green and blue lists
 * that back the table. Later requests with the same name and id return the cached instance.
 * ColorTableInfo carries a table name, id and min/max range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Rennetor.FendaTix.AddIn;
using System.Globalization;

#pragma warning disable 1591
namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
// ReSharper restore CheckNamespace
{
    class ColorTablesHandler:IDisposable
    {
        /// <summary>
        /// Static, so every handler instance and caller shares one cache. The key is the table name
        /// concatenated with the id, so one name can have several independent tables, each with its
        /// own range and reversal state.
        /// </summary>
        private static Dictionary<string, ColorTable> colorTables = new Dictionary<string, ColorTable>();

        /// <summary>
        /// Gets the colortable in text file of specified name
        /// </summary>
        public static ColorTable GetColorTable(string colorTableName,string id)
        {
            // A cache hit skips all file access, so edits to the file are not seen until
            // ClearColorTables is called.
            if (colorTables.ContainsKey(colorTableName + id))
            {
                return colorTables[colorTableName + id];
            }

            //Use the decimal format (and not the local user culture format)
            var cultureInformation = new CultureInfo("en-US");
            //Try to either get a color table of RENNETOR or (if it is not available) a user color table.
            FileInfo dataFile = new FileInfo(Path.Combine(CsPaths.CsRoot, "data\\colortables\\" + colorTableName + ".txt"));
            // The built-in location adds ".txt" to the name; the settings-folder fallback uses the
            // name exactly as given.
            if (!dataFile.Exists)
            {
                dataFile = new FileInfo(Path.Combine(CsPaths.CsSettingsFolder, colorTableName));
            }

            if (dataFile.Exists)
            {
                var fileContents = File.ReadAllLines(dataFile.FullName);

                var redTable = new List<double>();
                var greenTable = new List<double>();
                var blueTable = new List<double>();
                // The first line of the file is skipped. The last line only supplies the end point
                // of the segment before it.
                for (int j = 1; j < fileContents.Length - 1; j++)
                {
                    int tableSize;
                    const int TABLESIZE = 512;
                    tableSize = TABLESIZE;
                    // Fields are taken by position: red, green, blue, then an optional size
                    // factor.
                    var currentValues = fileContents[j].Split(new[] { ' ', '\t' });
                    var nextValues = fileContents[j + 1].Split(new[] { ' ', '\t' });

                    if (currentValues.Length == 4)
                    {
                        // A factor of 0.5 gives a segment of (int)(512 * 0.5) = 256 entries. The
                        // factor comes from the segment's starting row.
                        tableSize = (int)(tableSize * double.Parse(currentValues[3],cultureInformation));
                    }
                    //Red component
                    var redStart = double.Parse(currentValues[0],cultureInformation);
                    // The step divides by tableSize, not tableSize - 1, so a segment never reaches
                    // its end value. For red going from 0 to 1 over 512 entries, the last entry is
                    // 511/512 ≈ 0.998. The next segment then starts exactly at 1.
                    var redStep = (double.Parse(nextValues[0],cultureInformation) - redStart) / tableSize;
                    var redValues = new double[tableSize];
                    redValues[0] = redStart;
                    for (int i = 1; i < redValues.Length; i++)
                    {
                        redValues[i] = redValues[i - 1] + redStep;
                    }
                    //Green component
                    var greenStart = double.Parse(currentValues[1],cultureInformation);
                    var greenStep = (double.Parse(nextValues[1],cultureInformation) - greenStart) / tableSize;
                    var greenValues = new double[tableSize];
                    greenValues[0] = greenStart;
                    for (int i = 1; i < greenValues.Length; i++)
                    {
                        greenValues[i] = greenValues[i - 1] + greenStep;
                    }
                    //Blue component
                    var blueStart = double.Parse(currentValues[2],cultureInformation);
                    var blueStep = (double.Parse(nextValues[2],cultureInformation) - blueStart) / tableSize;
                    var blueValues = new double[tableSize];
                    blueValues[0] = blueStart;
                    for (int i = 1; i < blueValues.Length; i++)
                    {
                        blueValues[i] = blueValues[i - 1] + blueStep;
                    }

                    // Appending the segments in file order makes table position proportional to
                    // the scalar fraction used by ColorTable.GetTablePosition.
                    redTable.AddRange(redValues);
                    greenTable.AddRange(greenValues);
                    blueTable.AddRange(blueValues);
                }

                //Add color table to the table list, for faster access
                var colorTable = new ColorTable(colorTableName, redTable, greenTable, blueTable);
                // Add throws if the key is already present. This cannot happen here because the
                // cache was checked on entry.
                colorTables.Add(colorTableName + id, colorTable);
                return colorTable;
            }
            // Null means neither file location exists. Nothing is cached in that case, so the next
            // call looks on disk again.
            return null;
        }

        /// <summary>
        /// Works like GetColorTable but takes the control points from intervals. Each row is one
        /// point, and all rows are used, including row 0.
        /// </summary>
        public static ColorTable CreateColorTable(string colorTableName, double[,] intervals, string id)
        {
            if (colorTables.ContainsKey(colorTableName + id))
            {
                return colorTables[colorTableName + id];
            }
            var redTable = new List<double>();
            var greenTable = new List<double>();
            var blueTable = new List<double>();
            // With n rows there are n - 1 segments. A single row produces empty lists and
            // therefore a table without colors.
            for (int j = 0; j < intervals.GetLength(0) - 1; j++)
            {
                int tableSize = 512;
                // The fourth column is chosen by the array's width, so either every row has a size
                // factor or none does.
                if(intervals.GetLength(1) == 4)
                {
                    tableSize = (int)(tableSize * intervals[j, 3]);
                }
                //Red component
                var redStart = intervals[j, 0];
                var redStep = (intervals[j+1, 0] - redStart) / tableSize;
                var redValues = new double[tableSize];
                redValues[0] = redStart;
                for (int i = 1; i < redValues.Length; i++)
                {
                    redValues[i] = redValues[i - 1] + redStep;
                }
                //Green component
                var greenStart = intervals[j, 1];
                var greenStep = (intervals[j + 1, 1] - greenStart) / tableSize;
                var greenValues = new double[tableSize];
                greenValues[0] = greenStart;
                for (int i = 1; i < greenValues.Length; i++)
                {
                    greenValues[i] = greenValues[i - 1] + greenStep;
                }
                //Blue component
                var blueStart = intervals[j, 2];
                var blueStep = (intervals[j + 1, 2] - blueStart) / tableSize;
                var blueValues = new double[tableSize];
                blueValues[0] = blueStart;
                for (int i = 1; i < blueValues.Length; i++)
                {
                    blueValues[i] = blueValues[i - 1] + blueStep;
                }

                redTable.AddRange(redValues);
                greenTable.AddRange(greenValues);
                blueTable.AddRange(blueValues);
            }
            var colorTable = new ColorTable(colorTableName, redTable, greenTable, blueTable);
            colorTables.Add(colorTableName + id, colorTable);
            return colorTable;
        }

        /// <summary>
        /// Removes the entries without disposing them. Color bars cached inside those tables are
        /// not released by this call.
        /// </summary>
        public static void ClearColorTables()
        {
            colorTables.Clear();
        }

        /// <summary>
        /// Disposes each cached table, which frees its color bar bitmap. The dictionary itself
        /// keeps the tables, so GetColorTable can still return them afterwards.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (colorTables != null) 
                {
                    foreach (KeyValuePair<string, ColorTable> keyValPair in colorTables)
                    {
                        keyValPair.Value.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
        }  
    }

    /// <summary>
    /// Only stores values; nothing in this code links it to the cache. Max and Min are writable so
    /// a range can be set after construction.
    /// </summary>
    public class ColorTableInfo
    {
        public string ColorTableName { get; private set; }

        public double Max { get; set; }
        public double Min { get; set; }
        public string ID { get; private set; }

        public ColorTableInfo(string colorTableName, string id)
        {
            this.ColorTableName = colorTableName;
            this.ID = id;
        }

        public ColorTableInfo(string colorTableName, double max, double min, string id)
        {
            this.ColorTableName = colorTableName;
            this.Max = max;
            this.Min = min;
            this.ID = id;
        }
    }
}
