// Stand-in for the Excel COM interop (Microsoft.Office.Interop.Excel): only the members csexcelcomm's
// ExcelComm calls. Workbooks, sheets and cells are kept in memory; a workbook is saved to and opened from
// a plain text file (one line per sheet, "#sheet<TAB>name", then one line per cell "row<TAB>col<TAB>kind<TAB>value").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public bool DisplayAlerts { get; set; }

        public string Name { get { return "Microsoft Excel"; } }

        public Workbooks Workbooks { get; private set; }

        public void Quit()
        {
            // DisplayAlerts is only stored. Quit forgets the open workbooks without saving and
            // never prompts, whereas Excel ends its process and, with alerts on, asks about
            // unsaved work.
            Workbooks.Clear();
        }
    }

    public class Workbooks
    {
        private readonly Application app;
        private readonly List<Workbook> books = new List<Workbook>();

        internal Workbooks(Application app)
        {
            this.app = app;
        }

        public Workbook Add()
        {
            Workbook book = new Workbook(app, null);
            book.Worksheets.Add();
            books.Add(book);
            return book;
        }

        public Workbook Open(string filename)
        {
            Workbook book = new Workbook(app, Path.GetFullPath(filename));
            book.Load();
            books.Add(book);
            return book;
        }

        internal void Remove(Workbook book)
        {
            books.Remove(book);
        }

        internal void Clear()
        {
            books.Clear();
        }
    }

    public class Workbook
    {
        internal Workbook(Application app, string fullName)
        {
            Application = app;
            FullName = fullName;
            Worksheets = new Sheets();
        }

        public Application Application { get; private set; }

        public string FullName { get; private set; }

        public Sheets Worksheets { get; private set; }

        public void Save()
        {
            SaveAs(FullName);
        }

        public void SaveAs(string filename)
        {
            FullName = Path.GetFullPath(filename);
            StringBuilder sb = new StringBuilder();
            foreach (Worksheet sheet in Worksheets)
            {
                sb.Append("#sheet\t").Append(sheet.Name).Append('\n');
                foreach (KeyValuePair<long, object> cell in sheet.Cells.Values)
                {
                    bool number = !(cell.Value is string);
                    sb.Append(cell.Key >> 32).Append('\t').Append(cell.Key & 0xffffffffL).Append('\t')
                      .Append(number ? "n" : "s").Append('\t')
                      .Append(number ? Convert.ToDouble(cell.Value).ToString("R", CultureInfo.InvariantCulture) : (string)cell.Value)
                      .Append('\n');
                }
            }
            File.WriteAllText(FullName, sb.ToString());
        }

        internal void Load()
        {
            Worksheet sheet = null;
            foreach (string line in File.ReadAllLines(FullName))
            {
                string[] parts = line.Split(new char[] { '\t' }, 4);
                if (parts[0] == "#sheet")
                {
                    sheet = Worksheets.Add();
                    sheet.Name = parts[1];
                }
                else if (parts.Length == 4 && sheet != null)
                {
                    object value = parts[2] == "n" ? (object)double.Parse(parts[3], CultureInfo.InvariantCulture) : parts[3];
                    sheet.Cells[int.Parse(parts[0]), int.Parse(parts[1])].Value2 = value;
                }
            }
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            Application.Workbooks.Remove(this);
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        public Worksheet this[int index]
        {
            get { return sheets[index - 1]; }
        }

        public Worksheet Add()
        {
            Worksheet sheet = new Worksheet();
            sheet.Name = "Sheet" + (sheets.Count + 1);
            sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator GetEnumerator()
        {
            return sheets.GetEnumerator();
        }
    }

    public class Worksheet
    {
        internal Worksheet()
        {
            Cells = new Range(new Dictionary<long, object>(), 0, 0);
        }

        public string Name { get; set; }

        public Range Cells { get; private set; }
    }

    public class Range
    {
        private readonly Dictionary<long, object> cells;
        private readonly long key;

        internal Range(Dictionary<long, object> cells, int row, int col)
        {
            this.cells = cells;
            key = ((long)row << 32) | (uint)col;
        }

        internal Dictionary<long, object> Values { get { return cells; } }

        public Range this[object RowIndex, object ColumnIndex]
        {
            // The row and column are always absolute on the sheet, whatever range this is called
            // on. In Excel they count from the range's own top-left cell, so Range("B2").Cells[1,
            // 1] is B2.
            get { return new Range(cells, Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)); }
        }

        public object Value2
        {
            get
            {
                object value;
                cells.TryGetValue(key, out value);
                return value;
            }
            set
            {
                if (value == null)
                    cells.Remove(key);
                else
                    cells[key] = value;
            }
        }

        public object Text
        {
            get
            {
                object value = Value2;
                // Excel's Text is the string the cell displays under its number format. Here it is
                // the stored value converted under the current culture, with no number format
                // applied.
                return value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }
    }
}
