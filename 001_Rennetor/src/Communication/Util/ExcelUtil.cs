/*
 * Copies tab-separated text between a plain data file and a spreadsheet sheet through a native
 * helper object held in one static field and created on first use. Each public transfer opens the
 * workbook, selects the sheet and start cell, moves rows, always closes, and then throws a
 * CsException with the helper's last error and the filename if any step failed. Helper calls
 * report success as 0, and the chain of retVal && calls skips every step after the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Communication.Util
{
    /// <summary>
    /// To read and write from/to Excel spreadsheets. Entries in cells are separated by tabs.
    /// </summary>
    public class ExcelUtil
    {
        /// <summary>
        /// All methods of the class share this one instance, which every wrapper creates through
        /// loadLibrary if it is still null.
        /// </summary>
        private static csexcelcomm.ExcelComm comm;

        private static void loadLibrary() {
            if (comm == null) {
                comm = new csexcelcomm.ExcelComm();
            }
        }
        private static int openWrite(string filename, bool overwrite) {            
            loadLibrary();
            return comm.openwrite(filename, overwrite);
        }

        private static int openRead(string filename) {            
            loadLibrary();
            return comm.openread(filename);
        }

        private static int close() {
            loadLibrary();
            return comm.close();
        }

        private static string getLastError() {
            loadLibrary();
            return comm.getLastError();
        }

        private static int setSheet(String sheet) {
            loadLibrary();
            return comm.setsheet(sheet);
        }

        private static int setCell(String range) {
            loadLibrary();
            return comm.setcell(range);
        }

        private static int write(String str) {
            loadLibrary();
            return comm.writechars(str);
        }

        private static int getNumCols() {
            loadLibrary();
            return comm.getnumcols();
        }

        /// <summary>
        /// Splits the row text on tabs; an empty string yields one empty element, which
        /// ReadExcelSheet takes as the end of the data.
        /// </summary>
        private static String[] getRow(int n) {
            loadLibrary();
            String s = comm.getrow(n);
            return s.Split(new char[] { '\t' });
        }
        
        /// <summary>
        /// Each line of dataPath is passed to write in order, and a failed write skips the
        /// remaining lines. close runs even when an exception occurs, and a failure to read
        /// dataPath is thrown as a CsException before the helper error check.
        /// </summary>
        public static void WriteExcelSheet(String dataPath, String excelPath, String sheet, String range, bool overwrite) {
            bool retVal = openWrite(excelPath, overwrite) == 0;

            try {
                retVal = retVal && setSheet(sheet) == 0;
                
                retVal = retVal && setCell(range) == 0;
                if (retVal) {
                    try {
                        String[] lines = File.ReadAllLines(dataPath);
                        // Write it to Excel
                        foreach (String line in lines) {
                            retVal = retVal && write(line) == 0;
                        } 
                    } catch (IOException e) {
                        throw new Rennetor.Util.CsException(e.Message);
                    }
                }
            } finally {
                close();
            }

            if (!retVal) {
                Rennetor.Util.CsException e = new Rennetor.Util.CsException(getLastError());
                e.AddParameterPair("Filename", excelPath);
                throw e;
            }
        }

        /// <summary>
        /// Reads rows from the start cell until an empty row, so an empty row inside the data also
        /// stops the read. Each row is rejoined with tabs, and dataPath is written only when every
        /// helper step succeeded.
        /// </summary>
        public static void ReadExcelSheet(string dataPath, String excelPath, String sheet, String range) {
            List<String> lineList = new List<String>();

            bool retVal = openRead(excelPath) == 0;
            try {
                retVal = retVal && setSheet(sheet) == 0;
                retVal = retVal && setCell(range) == 0;
                if (retVal) {
                    while (true) {
                        int numCols = getNumCols();
                        // Read a row
                        String[] column = getRow(numCols);
                        
                        // A row whose text is empty, giving [""], ends the loop; a row such as
                        // "\t", giving ["", ""], is kept as a line.
                        if (column.Length == 0 || (column.Length == 1 && column[0] == "")) {
                            break; // reach the last row
                        }
                        StringBuilder buf = new StringBuilder();
                        for (int i = 0; i < column.Length; i++) {
                            if (i > 0) {
                                buf.Append('\t');
                            }
                            buf.Append(column[i]);
                        }
                        lineList.Add(buf.ToString());
                    }
                }    
            } finally {
                close();
            }

            // Globally check for errors
            if (!retVal) {
                Rennetor.Util.CsException e = new Rennetor.Util.CsException(getLastError());
                e.AddParameterPair("Filename", excelPath);
                throw e;
            }
            // Write it to file
            File.WriteAllLines(dataPath, lineList.ToArray());
        }

        /// <summary>
        /// Returns true only when the helper answers 1 for the "version" feature; this call also
        /// creates the helper if needed.
        /// </summary>
        public static Boolean HasExcel() {
            loadLibrary();
            return comm.queryFeatureVersion("version") == 1;
        }
    }
}
