#region "Information"
/* This "module" is based on some sample code found here:
	 http://msdn.microsoft.com/en-us/library/ms633574.aspx
	and here:
	 http://support.microsoft.com/kb/302084
	This code is mostly written with cut and paste src and macro recorder, hence the 
	"unneccessary" compilations

	The project must include a Reference to Microsoft.Office.Interop.Excel 

Public functions:
	ExcelComm(); constructor
	void Dispose();
	int openwrite (string filename, bool overwrite); 
	int writechar (string strings ); 
	int writechars (string strings); 
	int writedoublerow(int n,double[] values); 
	int writedoublearray(int nrows, int ncols, double[]values);
	int writeintrow(int n, int[] values) 
	int writeintarray(int nrows, int ncols, int[]values) 
	string getLastError ();
	int getnumrows()
	int getnumcols()
	string getrow(int n)
*/
#endregion
using System;
using System.Linq;
using System.Text;
using System.IO; 
using Excel = Microsoft.Office.Interop.Excel;  
using System.Runtime.InteropServices;        
using System.Diagnostics;



namespace  csexcelcomm
{

public class ExcelComm : IDisposable
{
    #region data member 

    public const int OK = 0;
    public const int ERROR = 1; 
    public const int CLOSED = 0; 
    public const int WRITE = 1; 
    public const int READ = 2; 
    bool overwrite;
    int state; 
    bool startedbyapi;
    bool newfile;
    string filename;   
    int colnum;
    int rownum;
    int numrows;
    int numcols;
    Excel.Application app;
    Excel.Workbook workbook;
    Excel.Worksheet sheet;
    string lasterror; 
    #endregion
    #region  Public functions
        
    /// <summary>
    /// Constructor
    /// </summary>
    public ExcelComm()
    {
    }
    public void Dispose()
    {
        releaseObject(sheet);
        sheet = null;
        releaseObject(workbook);
        workbook = null;
        if (app != null) {
            app.Quit();    
             releaseObject(app);
           app = null;
      }
        
    }

    /// <summary>
    /// Clears the state and the last error. 
    /// </summary>
    private void ClearState()
    {
        Debug.WriteLine("ClearState");
        state = CLOSED;
        lasterror = "";

    }

    /// <summary>
    /// Starts excel. 
    /// It sets the variable startedbyapi to true, 
    /// so that the CloseExcel() will quit Excel
    /// </summary>
    private void StartExcel()
    {
        Debug.WriteLine("StartExcel");
        app = new Excel.Application();
        app.DisplayAlerts = false;
        startedbyapi = true;
    }


    /// <summary>
    /// Closes the excel workbook and application if started be API
    /// </summary>
    private void CloseExcel()
    {
        Debug.WriteLine("CloseExcel");
        if (startedbyapi)
        {
            if (workbook != null)
            {
                Debug.WriteLine("Close workbook");
                workbook.Close(false, Type.Missing, Type.Missing);
            }
            if (app != null)
            {
                Debug.WriteLine("Quit");
                app.Quit();
            }
        }
        releaseObject(sheet);
        releaseObject(workbook);
        releaseObject(app);
        sheet = null;
        workbook = null;
        app = null;
    }

    #region releaseObject
    private static void releaseObject(object obj)
    {
        if (obj != null)
        {
            try
            {
                Debug.WriteLine("Releasing");
                Marshal.FinalReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception occured while releasing object " + ex.ToString());
                obj = null;
            }
            finally
            {
                GC.Collect();
            }
        }
    }
    #endregion //releaseObject

    /// <summary>
    /// get the last  error message
    /// </summary>
    /// <returns>Human readable text about what went wrong. 
    /// if no error occured ("" is returned</returns>
    public string getLastError()
    {
        if (lasterror == null)
        {
            lasterror = "";
        }
        Debug.WriteLine("getLastError: " + lasterror);
        return lasterror;
    }

    /// <summary>
    /// Opens an existing excel file
    /// </summary>
    /// <param name="filename">Name of file</param>
    /// <param name="overwrite">If true writing will overwrite,<br>
    /// if false only empty places will be changed</br>
    /// </param>
    /// <returns>0, OK<br>non zero if an error occured </br>
    /// </returns>
    public int openwrite(string filename, bool overwrite)
    {
        this.filename = filename;
        this.overwrite = overwrite;
        Debug.WriteLine(string.Format ("openwrite: {0}. {1}",filename,overwrite));
        ClearState();
        if (filename.Trim().Length == 0)
        {
            lasterror = "Illegal_filename";
            return ERROR;
        }

        if (File.Exists(filename + ".xlsx"))
        {
            filename += ".xlsx";
        }
        Debug.WriteLine(string.Format("openwrite: {0}. {1}", filename, overwrite));
        CloseExcel();
        Excel.Workbook w = CheckAlreadyOpenedFile(filename);
        if (w != null)
        {
            workbook = w;
            newfile = false;
        }
        else
        {
            StartExcel();
            if (File.Exists(filename))
            {
                try
                {
                    Debug.WriteLine("Open file: " + filename);
                    workbook = app.Workbooks.Open(filename);
                    newfile = false;
                }
                catch (Exception)
                {
                    lasterror = "Can_not_open_file_for_reading";
                    Debug.WriteLine("Error: " + lasterror);
                    return ERROR;
                }

            }
            else
            {
                Debug.WriteLine("File does not exist. Opening new workbook");
                workbook = app.Workbooks.Add();
                newfile = true;
            }
        }
        sheet = (Excel.Worksheet)workbook.Worksheets[1];
        state = WRITE;
        return OK;
    }

    /// <summary>
    /// Opens an existing excel file for reading
    /// </summary>
    /// <param name="filename">Name of file</param>
    /// <returns>0, OK<br>non zero if an error occured </br>
    /// </returns>
    public int openread(string filename)
    {
        this.filename = filename;
        Debug.WriteLine("openread: " + filename);
        ClearState();
        if (filename.Trim().Length == 0)
        {
            lasterror = "Illegal_filename";
            return ERROR;
        }

        if (File.Exists(filename + ".xlsx"))
        {
            filename += ".xlsx";
        }
        CloseExcel();
        Excel.Workbook w = CheckAlreadyOpenedFile(filename);
        if (w != null)
        {
            workbook = w;
        }
        else
        {
            try
            {
                if (!File.Exists(filename))
                {
                    throw new FileNotFoundException(filename);
                }
                StartExcel();
                Debug.WriteLine("Open file: " + filename);
                workbook = app.Workbooks.Open(filename);
            }
            catch (Exception)
            {
                lasterror = "Can_not_open_file_for_reading";
                Debug.WriteLine("Error: " + lasterror);
                return ERROR;
            }
        }
        sheet = (Excel.Worksheet)workbook.Worksheets[1];
        newfile = false;
        state = READ;
        return OK;
    }

    /// <summary>
    /// Saves a workbook opened for writing and closes it (and Excel if started by API).
    /// The last error is kept, so that it can be read after close.
    /// </summary>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int close()
    {
        Debug.WriteLine("close");
        int ret = OK;
        if (state == WRITE && workbook != null)
        {
            try
            {
                if (newfile)
                {
                    workbook.SaveAs(filename);
                }
                else
                {
                    workbook.Save();
                }
            }
            catch (Exception)
            {
                lasterror = "Can_not_save_file";
                Debug.WriteLine("Error: " + lasterror);
                ret = ERROR;
            }
        }
        CloseExcel();
        state = CLOSED;
        return ret;
    }

    /// <summary>
    /// Selects the sheet to read or write. An empty name selects the first sheet.
    /// When writing, a missing sheet is added.
    /// </summary>
    /// <param name="name">Name of sheet</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int setsheet(string name)
    {
        Debug.WriteLine("setsheet: " + name);
        if (state == CLOSED)
        {
            lasterror = "Internal error (SHEET)";
            return ERROR;
        }
        sheet = null;
        if (name == null || name.Trim().Length == 0)
        {
            sheet = (Excel.Worksheet)workbook.Worksheets[1];
        }
        else
        {
            foreach (Excel.Worksheet s in workbook.Worksheets)
            {
                if (s.Name == name)
                {
                    sheet = s;
                }
            }
        }
        if (sheet == null)
        {
            if (state != WRITE)
            {
                lasterror = "Sheet_not_found";
                return ERROR;
            }
            sheet = (Excel.Worksheet)workbook.Worksheets.Add();
            sheet.Name = name;
        }
        return OK;
    }

    /// <summary>
    /// Sets the current cell from where reading or writing starts, e.g. "B3".
    /// An empty range is the first cell. Of a range "B3:D5" the first cell is used.
    /// </summary>
    /// <param name="range">Cell name</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int setcell(string range)
    {
        Debug.WriteLine("setcell: " + range);
        string cell = range == null ? "" : range.Split(':')[0].Trim().ToUpperInvariant();
        int i = 0;
        int c = 0;
        while (i < cell.Length && cell[i] >= 'A' && cell[i] <= 'Z')
        {
            c = c * 26 + (cell[i] - 'A' + 1);
            i++;
        }
        int r;
        if (cell.Length == 0)
        {
            r = c = 1;
        }
        else if (c == 0 || !int.TryParse(cell.Substring(i), out r) || r < 1)
        {
            lasterror = "Illegal_cell";
            return ERROR;
        }
        rownum = r;
        colnum = c;
        return OK;
    }

    /// <summary>
    /// Gets the version of a feature of this interface
    /// </summary>
    /// <param name="feature">Name of feature, "version" is the version of the interface</param>
    /// <returns>The version, 0 if the feature is unknown</returns>
    public int queryFeatureVersion(string feature)
    {
        Debug.WriteLine("queryFeatureVersion: " + feature);
        return feature == "version" ? 1 : 0;
    }

    /// <summary>
    /// Checks whether a cell is empty.<br>
    /// Sets the variable lasterror= "Cell_is_not_empty", if cell is not empty</br>
    /// </summary>
    /// <param name="r">Row number, first row is number 1</param>
    /// <param name="c">Col number, first col is number 1</param>
    /// <returns>true if cell is clear, false if cell is no clear</returns>
    private bool IsClear(int r, int c)
    {   
        dynamic o;           
        o = ((Excel.Range)sheet.Cells[r, c]).Value2;
        if (o == null)
        {
            return true;
        }
        string s = o.ToString();
        if (s == null || s == "")
        {
            return true;
        }
        lasterror = "Cell_is_not_empty";
        Debug.WriteLine(string.Format("{0}. r={1}. c={2}",lasterror, r, c));
        return false;        
    }



    /// <summary>
    /// writes a string (one cell)
    /// </summary>
    /// <param name="str">The string to write to cell</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int writechar(string str)
    {
        Debug.WriteLine("writechar");
        if (state != WRITE)
        {
            lasterror = "Internal error (WRITE)";
            return ERROR;
        }
        if (overwrite)
        {
            Debug.Write("overwriting");
            sheet.Cells[rownum, colnum].Value2 = str;
        }
        else
        {
            if (!IsClear (rownum,colnum)) {
                return ERROR;
            }
            sheet.Cells[rownum, colnum].Value2 = str;
        }
        rownum++;
        Debug.WriteLine ("  DONE");
       return OK;
    }

    /// <summary>
    /// Writes a string seperated using tabs
    /// </summary>
    /// <param name="strs">the string containing cell values seperated with tabs</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int writechars(string strs)
    {
        Debug.WriteLine ("writechars");
        if (state != WRITE)
        {
            lasterror = "Internal error (WRITE)";
            return ERROR;
        }
        string[] chars = strs.Split('\t');
        int i,c;
        if (overwrite)
        {
            for (i = 0; i < chars.Length; i++)
            {
                sheet.Cells[rownum, colnum + i].Value2 = chars[i];
            }
        }
        else
        {
            bool allclear = true;
            for (c=0;c<chars.Length;c++) {
                if (!IsClear (rownum, colnum+c)) {
                    allclear = false;
                }
            }
            if (allclear) {
                for (c=0;c<chars.Length;c++) {
                    sheet.Cells[rownum, colnum + c].Value2 = chars[c];
                }
            }
            else {
                return ERROR;
            }
        }        
        rownum ++;
        Debug.WriteLine ("  DONE");
        return OK;
    }
    
    /// <summary>
    /// Write a doublearray to the excel file, starting at current row/col
    /// </summary>
    /// <param name="n">number of doubles to write</param>
    /// <param name="values">the array</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int writedoublerow(int n, double[] values)
    {
        Debug.WriteLine("writedoublerow");
        if (state != WRITE)
        {
            lasterror = "Internal error (WRITE)";
            return ERROR;
        }
        int i;
        if (overwrite)
        {
            for (i = 0; i < n; i++)
            {
                sheet.Cells[rownum, colnum + i].Value2 = values[i];
            }
        }
        else
        {

            bool allclear = true;
            for (i = 0; i < n; i++)
            {
                if (!IsClear(rownum, colnum + i))
                {
                    allclear = false;
                }
            }
            if (allclear)
            {
                for (i = 0; i < n; i++)
                {
                    sheet.Cells[rownum, colnum + i].Value2 = values[i];
                }
            }
            else
            {
                return ERROR;
            }
        }   
        rownum++;        
        Debug.WriteLine("  DONE");        
        return OK;
    }

    /// <summary>
    /// Write a doublearray to the excel file, starting at current row/col
    /// </summary>
    /// <param name="nrows">number of rows</param>
    /// <param name="ncols">number of cols</param>
    /// <param name="values">values to write,  the array is one dimensional</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int writedoublearray(int nrows, int ncols, double[] values)
    {
        Debug.WriteLine ("writedoublearray");
        if (state != WRITE)
        {
            lasterror = "Internal error (WRITE)";
            return ERROR;
        }
        int c, r;
        if (overwrite)
        {
            for (c = 0; c < ncols; c++)
            {
                for (r = 0; r < nrows; r++)
                {
                    sheet.Cells[rownum + r, colnum + c].Value2 = values[r + c * nrows];
                }
            }
        }
        else
        {
            bool allclear = true;
            for (c = 0; c < ncols; c++)
            {
                for (r = 0; r < nrows; r++)
                {
                    if (!IsClear(rownum+r, colnum + c))
                    {
                        allclear = false;
                    }
                }
            }
            if (allclear)
            {
                for (c = 0; c < ncols; c++)
                {
                    for (r = 0; r < nrows; r++)
                    {
                        sheet.Cells[rownum + r, colnum + c].Value2 = values[r + c * nrows];
                    }
                }
            }
            else {
                return ERROR;
            }
        }
        rownum += nrows;
        Debug.WriteLine("  DONE");            
        return OK;
    }

    /// <summary>
    /// Write a intarray to the excel file, starting at current row/col
    /// </summary>
    /// <param name="n">number of ints to write</param>
    /// <param name="values">the array</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int writeintrow(int n, int[] values)
    {
        Debug.WriteLine("writeintrow");
        if (state != WRITE)
        {
            lasterror = "Internal error (WRITE)";
            return ERROR;
        }
        int i;
        if (overwrite)
        {
            for (i = 0; i < n; i++)
            {
                sheet.Cells[rownum, colnum + i].Value2 = values[i];
            }
        }
        else
        {

            bool allclear = true;
            for (i = 0; i < n; i++)
            {
                if (!IsClear(rownum, colnum + i))
                {
                    allclear = false;
                }
            }
            if (allclear)
            {
                for (i = 0; i < n; i++)
                {
                    sheet.Cells[rownum, colnum + i].Value2 = values[i];
                }
            }
            else
            {
                return ERROR;
            }
        }
        rownum++;
        Debug.WriteLine("  DONE");        
        return OK;
    }

    /// <summary>
    /// Write a intarray to the excel file, starting at current row/col
    /// </summary>
    /// <param name="nrows">number of rows</param>
    /// <param name="ncols">number of cols</param>
    /// <param name="values">values to write,  the array is one dimensional</param>
    /// <returns>0, OK<br>non zero if an error occured </br></returns>
    public int writeintarray(int nrows, int ncols, int[] values)
    {
        Debug.WriteLine ("writeintarray");
        if (state != WRITE)
        {
            lasterror = "Internal error (WRITE)";            
            return ERROR;
        }
        int c, r;
        if (overwrite)
        {
            for (c = 0; c < ncols; c++)
            {
                for (r = 0; r < nrows; r++)
                {                    
                    sheet.Cells[rownum + r, colnum + c].Value2 = values[r + c * nrows];
                }
            }
        }
        else
        {
            bool allclear = true;
            for (c = 0; c < ncols; c++)
            {
                for (r = 0; r < nrows; r++)
                {
                    if (!IsClear(rownum + r, colnum + c))
                    {
                        allclear = false;
                    }
                }
            }
            if (allclear)
            {
                for (c = 0; c < ncols; c++)
                {
                    for (r = 0; r < nrows; r++)
                    {
                        sheet.Cells[rownum + r, colnum + c].Value2 = values[r + c * nrows];
                    }
                }
            }
            else {
                return ERROR;
            }
        }     
        rownum += nrows;
        Debug.WriteLine("  DONE");        
        return OK;
    }
    #endregion

    #region Private functions
    /// <summary>
    /// Check if the file already is open in excel.
    /// @see http://msdn.microsoft.com/en-us/library/ms633574.aspx
    /// </summary>
    /// <param name="filename">Filename</param>
    /// <returns>if the file is open it returns the open excel invariable, otherwise it returns null</returns>
    private Excel.Workbook CheckAlreadyOpenedFile(string filename)
    {   
        Debug.WriteLine("CheckAlreadyOpenedFile: " + filename);
        Excel.Workbook workbook = null;
        try
        {
            Process[] procs = Process.GetProcessesByName("Excel");
            Debug.WriteLine("procs: " + procs.Length);

            workbook = Marshal.BindToMoniker(filename) as Microsoft.Office.Interop.Excel.Workbook;
            Process[] procs2 = Process.GetProcessesByName("Excel");
            Debug.WriteLine("procs2: " + procs2.Length);
            if (workbook != null)
            {
                Debug.WriteLine("Workbook found. Name: " + workbook.FullName);
                startedbyapi = false;
                Excel.Application app2=null;
                if (procs2.Length > procs.Length)
                {
                  Debug.WriteLine("Excel opened by LiveLink for Excel");
                  app2 = workbook.Application;
                  if (app2 == null)
                  {
                      Debug.WriteLine("app2 is null");
                  }
                  else
                  {
                      Debug.WriteLine("LiveLink for Excel: has set the app variable");
                      Debug.WriteLine("app2.Name: " + app2.Name);
                      startedbyapi = true;
                  }
                }
                app = app2;
                
                
         
            }
        }
        catch (COMException ex)
        {
            Debug.WriteLine("Can not find file. " + ex.Message);                
            return null;
        }
        catch (NotImplementedException)
        {
            // No monikers under Mono: the file is not open
            return null;
        }
        return workbook;
    }

    /// <summary>
    /// gets the number of rows to be read. The current row from where readout starts should bve set
    /// </summary>
    /// <returns>number of rows, if an error occured it returns ERROR</returns>
    public int getnumrows()
    {
        Debug.WriteLine("getnumrows");
        if (state != READ)
        {
            lasterror = "Internal error (READ)";
            return ERROR;
        }
        numrows = 0;
        while ((string)((Excel.Range)sheet.Cells[rownum + numrows, colnum]).Text != "")
        {
            numrows++;
        }
        Debug.WriteLine ("numrows: " + numrows);
        return numrows;
    }
    /// <summary>
    /// gets the number of columns to be read. The current colwhere readout starts should bve set
    /// </summary>
    /// <returns>number of cols, if an error occured it returns ERROR</returns>
    public int getnumcols()
    {
        Debug.WriteLine("getnumcols");
        if (state != READ)
        {
            lasterror = "Internal error (READ)";
            return ERROR;
        }
        numcols = 0;
        while ((string)((Excel.Range)sheet.Cells[rownum, colnum + numcols]).Text != "")
        {
            numcols++;
        }
        Debug.WriteLine("numcols: " + numcols);
        return numcols;
    }

    /// <summary>
    /// Gets the n charcaters in the current row
    /// After all n cells has been read the current row is increased with one
    /// </summary>
    /// <param name="n">Number of cells. if n=0 all the colls is read. if n=0 the number of cols has 
    /// been found with the getnumcols() function which should have been called first
    /// </param>
    /// <returns>the characters seperated with tab. if n=5 then it could look like this
    /// 1.4   s   7.86   "jl og"   45</returns>
    public string getrow(int n)
    {
        Debug.WriteLine("getrow");
        if (state != READ)
        {
            lasterror = "Internal error (READ)";
            return "";
        }
        Debug.WriteLine("n: " + n);
        Debug.WriteLine("numcols: " + numcols);
        if (n == 0) {
            n = numcols;
        }
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < n; i++)
        {
            if (i > 0)
            {
                sb.Append("\t");
            }
            string s = "";
            dynamic o = ((Excel.Range)sheet.Cells[rownum, colnum+i]).Value2;
            if (o != null)
            {
                s = o.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            sb.Append(s);
        }
        rownum++;
        string ss = sb.ToString();
        Debug.WriteLine ("row: " + ss);
        return ss;
    }
    #endregion
};
}
