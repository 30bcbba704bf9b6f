/*
 * Declares a contract for a results table that holds real values and an optional separate
 * imaginary part. Rows and columns can be added, replaced, read back and removed, and the table
 * can be written to or read from files. Real-only overloads sit beside overloads that take both
 * parts, and the string readers take a fullPrecision flag.
 */
namespace VelteLix
{
    public interface TableFeature : ResultBaseFeature, PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer
    {

        string[] getColumnHeaders();

        void setColumnHeaders(string[] value);

        /// <summary>
        /// Each overload pairs a header array with a jagged data array, and the second overload
        /// takes separate real and imaginary arrays beside the headers.
        /// </summary>
        void addColumns(string[] headers, double[][] realData);

        void addColumns(string[] headers, double[][] realData, double[][] imagData);

        void addRow(double[] realData);

        void addRow(double[] realData, double[] imagData);

        double[][] getReal();

        double[][] getFilledReal();

        double[][] getImag();

        double[][] getFilledImag();

        double[] getRealRow(int index);

        double[] getImagRow(int index);

        void clearTableData();

        void setTableData(double[][] realData);

        void setTableData(double[][] realData, double[][] imagData);

        string[][] getTableData(bool fullPrecision);

        string[] getTableRow(int index, bool fullPrecision);

        int getNRows();

        bool isComplex();

        void removeRow(int index);

        void removeColumn(int index);

        void save(string filename);

        void save(string filename, bool fullPrecision);

        void importData(string filename);

        void loadFile(string path);

        void loadFile(string path, string sheet, string cell);

        void saveFile(string path);

        void saveFile(string path, string sheet, string cell, bool includeHeaders, bool overwrite);

    }

}
