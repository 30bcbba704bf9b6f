using System;
using System.Collections.Generic;
using System.Linq;
using Rennetor.NData;
using System.Windows;

namespace IxteTia.FormEditor
{
    /*
     * Helper class that describes the dimension of a Grid layout and a set of
     * rules for its columns and rows */
    public class GridInfo
    {
        /* The number of columns */
        public int Width { get; set; }

        /* The number of rows */
        public int Height { get; set; }

        /* An array of grid lengths that describe the height of each row */
        public GridLength[] RowLengths { get; private set; }

        /* An array of grid lengths that describe the width of each column */
        public GridLength[] ColumnLengths { get; private set; }

        public GridInfo(NFormEditor nData)
        {
            Width = nData.Width;
            Height = nData.Height;

            RowLengths = initRowCols(nData.Rows, nData.FixedRows);
            ColumnLengths = initRowCols(nData.Columns, nData.FixedColumns);
        }

        private GridLength[] initRowCols(List<String> rc, int[] fix) 
        {
            List<GridLength> value = new List<GridLength>();
            int i = 0;
            foreach (string r in rc)
            {
                switch (r) 
                {
                    case "grow":
                        value.Add(new GridLength(1, GridUnitType.Star));
                        break;
                    case "none":
                        value.Add(new GridLength(1, GridUnitType.Auto));
                        break; 
                    case "fixed": 
                        value.Add(new GridLength(fix[i]));
                        break;
                    default: 
                        throw new Exception("Unknown grow policy: '" + r + "'.");
                }
                i++;
            }
            return value.ToArray();
        }
    }


}
