/*
 * Evaluates expression strings into numbers by sending a ParseCommand, tagged with the wanted
 * return type, to the main window's command manager. Each method runs the command inside
 * x.Player.Execute, copies the needed fields of answer.ParseData into locals captured by the
 * delegate, and returns them once Execute has come back. Scalar, 1D and 2D inputs use the same
 * ParseCommand constructor; the matrix forms pass a property string as its third argument, and
 * complex matrices come back as separate real and imaginary grids that GetComplex2DArray pairs up.
 */
using Rennetor.Util;
using IxteTia.Bridge;
using System;
using System.Linq;

namespace IxteTia.XFiles
{
    public class XParseUtil
    {
        /// <summary>
        /// Real and imaginary parts arrive as two doubles, ComplexRe and ComplexIm, and are
        /// combined into a Complex only after Execute returns.
        /// </summary>
        public static Complex parseComplex(X x, string expr)
        {
            double re = 0;
            double im = 0;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.COMPLEX, expr, null));
                re = answer.ParseData.ComplexRe;
                im = answer.ParseData.ComplexIm;
            });
            return new Complex(re, im);
        }

        public static double parseDouble(X x, String expr)
        {
            double data = 0;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.DOUBLE, expr, null));
                data = answer.ParseData.DoubleValue;
            });
            return data;
        }

        public static double[] parseDouble(X x, String[] expr)
        {
            double[] data = null;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.DOUBLE, expr, null));
                data = answer.ParseData.DoubleArray;
            });
            return data;
        }

        /// <summary>
        /// Jagged input yields Double2DArray, which ToArray turns into a new outer array.
        /// </summary>
        public static double[][] parseDouble(X x, String[][] expr)
        {
            double[][] data = null;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.DOUBLE, expr, null));
                data = answer.ParseData.Double2DArray.ToArray();
            });
            return data;
        }

        /// <summary>
        /// value starts at -1 and keeps that only if the delegate does not reach the assignment.
        /// </summary>
        public static int parseInt(X x, String expr)
        {
            var value = -1;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.INT, expr, null));
                value = answer.ParseData.IntValue;
            });
            return value;
        }

        public static int[] parseInt(X x, String[] expr)
        {
            int[] data = null;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.INT, expr, null));
                data = answer.ParseData.IntArray;
            });
            return data;
        }


        /// <summary>
        /// property goes in as the third ParseCommand argument, where the scalar parsers pass null;
        /// the reply is read as Double2DArray under DOUBLEMATRIX.
        /// </summary>
        public static double[][] evalMatrix(X x, String[][] exprs, String property)
        {
            double[][] data = null;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.DOUBLEMATRIX, exprs, property));
                data = answer.ParseData.Double2DArray.ToArray();
            });
            return data;
        }

        /// <summary>
        /// Same as the overload above but for a flat array of expressions; the result is still a
        /// double[][].
        /// </summary>
        public static double[][] evalMatrix(X x, string[] exprs, string property)
        {
            double[][] data = null;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.DOUBLEMATRIX, exprs, property));
                data = answer.ParseData.Double2DArray.ToArray();
            });
            return data;
        }

        /// <summary>
        /// The real and imaginary grids are fetched inside the delegate and paired afterwards on
        /// the calling thread.
        /// </summary>
        public static Complex[][] evalComplexMatrix(X x, String[][] exprs)
        {
            double[][] re = null;
            double[][] im = null;
            x.Player.Execute((Action)delegate()
            {
                var answer = x.MainWindow.CommandManager.RunAndWait(new ParseCommand(ParseCommand.ReturnType.COMPLEXMATRIX, exprs, null));
                re = answer.ParseData.ComplexRe2DArray.ToArray();
                im = answer.ParseData.ComplexIm2DArray.ToArray();
            });
            return GetComplex2DArray(re, im);
        }

        /// <summary>
        /// Shape follows re: the outer length and each row length come from re, and im is indexed
        /// at the same positions, so im needs at least that shape. Example: re [[1,2]] with im
        /// [[3,4]] gives [[1+3i, 2+4i]].
        /// </summary>
        private static Complex[][] GetComplex2DArray(double[][] re, double[][] im)
        {
            Complex[][] complex2DArray = new Complex[re.Length][];
            for (int outerIndex = 0; outerIndex < re.Length; outerIndex++)
            {
                complex2DArray[outerIndex] = new Complex[re[outerIndex].Length];
                for (int innerIndex = 0; innerIndex < complex2DArray[outerIndex].Length; innerIndex++)
                {
                    complex2DArray[outerIndex][innerIndex] = new Complex(re[outerIndex][innerIndex], im[outerIndex][innerIndex]);
                }
            }
            return complex2DArray;
        }
    }
}
