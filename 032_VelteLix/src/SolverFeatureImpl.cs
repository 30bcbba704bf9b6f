/*
 * Proxies a solver feature held by the engine: child features, problem features, status flags, and
 * matrices and vectors named by a string. Each member forwards to APIEngine.RunMethod with its
 * name and a flat array holding a type tag then a value per argument. It casts the reply, or
 * discards it in the void members. Every matrix and vector call carries mName, so that one string
 * ties createSparseMatrix, the add and set calls and the getters to the same object on the engine
 * side. Imaginary parts travel through separate methods, and the Block forms add start, or start
 * and stop, to narrow a read or write.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class SolverFeatureImpl : PropFeatureImpl, SolverFeature
    {
        /// <summary>
        /// Internal constructor; both IDs pass unchanged to PropFeatureImpl.
        /// </summary>
        internal SolverFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        /// <summary>
        /// The no-argument form returns the whole child list; the overload below returns one child
        /// by tag.
        /// </summary>
        public SolverFeatureList feature()
        {
            return ((SolverFeatureList)APIEngine.RunMethod(this, "feature", new object[0]));
        }
        public SolverFeature feature(System.String tag)
        {
            return ((SolverFeature)APIEngine.RunMethod(this, "feature", new object[]{PrimitiveDataTypeSerializer.STRING, tag}));
        }
        public bool hasError()
        {
            // hasError, hasProblem and hasWarning are separate engine round trips, so checking all
            // three costs three calls.
            return ((bool)APIEngine.RunMethod(this, "hasError", new object[0]));
        }
        public bool hasProblem()
        {
            return ((bool)APIEngine.RunMethod(this, "hasProblem", new object[0]));
        }
        public bool hasWarning()
        {
            return ((bool)APIEngine.RunMethod(this, "hasWarning", new object[0]));
        }
        /// <summary>
        /// SolverProblemFeatureImpl derives from this class, so problem features carry the same
        /// members.
        /// </summary>
        public SolverProblemFeatureList problem()
        {
            return ((SolverProblemFeatureList)APIEngine.RunMethod(this, "problem", new object[0]));
        }
        public SolverProblemFeature problem(System.String fname)
        {
            return ((SolverProblemFeature)APIEngine.RunMethod(this, "problem", new object[]{PrimitiveDataTypeSerializer.STRING, fname}));
        }
        public bool isReal(System.String mName)
        {
            return ((bool)APIEngine.RunMethod(this, "isReal", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        /// <summary>
        /// getM, getN and getNnz each send only {STRING, mName} and unbox an int; a null reply
        /// throws NullReferenceException.
        /// </summary>
        public int getM(System.String mName)
        {
            return ((int)APIEngine.RunMethod(this, "getM", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public int getN(System.String mName)
        {
            return ((int)APIEngine.RunMethod(this, "getN", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public int getNnz(System.String mName)
        {
            return ((int)APIEngine.RunMethod(this, "getNnz", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public double[] getSparseMatrixVal(System.String mName)
        {
            // The Val, Col and Row getters are separate calls for the same mName. Their arrays
            // come back independently and are not combined here.
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixVal", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public int[] getSparseMatrixCol(System.String mName)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixCol", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public int[] getSparseMatrixRow(System.String mName)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixRow", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public double[] getVector(System.String mName)
        {
            return ((double[])APIEngine.RunMethod(this, "getVector", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public double[] getSparseMatrixValImag(System.String mName)
        {
            // Imaginary values have their own getter, so reading both parts of a matrix takes this
            // call and getSparseMatrixVal.
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixValImag", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public double[] getVectorImag(System.String mName)
        {
            return ((double[])APIEngine.RunMethod(this, "getVectorImag", new object[]{PrimitiveDataTypeSerializer.STRING, mName}));
        }
        public double[] getSparseMatrixValBlock(System.String mName, int start, int stop)
        {
            // start and stop go as two INT pairs after mName, six entries in all. Whether stop is
            // inclusive is decided by the engine, not here.
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixValBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, start, PrimitiveDataTypeSerializer.INT, stop}));
        }
        public int[] getSparseMatrixColBlock(System.String mName, int start, int stop)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixColBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, start, PrimitiveDataTypeSerializer.INT, stop}));
        }
        public int[] getSparseMatrixRowBlock(System.String mName, int start, int stop)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixRowBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, start, PrimitiveDataTypeSerializer.INT, stop}));
        }
        public double[] getVectorBlock(System.String mName, int start, int stop)
        {
            return ((double[])APIEngine.RunMethod(this, "getVectorBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, start, PrimitiveDataTypeSerializer.INT, stop}));
        }
        public double[] getSparseMatrixValImagBlock(System.String mName, int start, int stop)
        {
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixValImagBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, start, PrimitiveDataTypeSerializer.INT, stop}));
        }
        public double[] getVectorImagBlock(System.String mName, int start, int stop)
        {
            return ((double[])APIEngine.RunMethod(this, "getVectorImagBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, start, PrimitiveDataTypeSerializer.INT, stop}));
        }
        public XmeshInfo xmeshInfo()
        {
            return ((XmeshInfo)APIEngine.RunMethod(this, "xmeshInfo", new object[0]));
        }
        public XmeshInfo xmeshInfo(System.String meshCase)
        {
            // Adds one STRING pair for meshCase; the no-argument form above sends an empty array.
            return ((XmeshInfo)APIEngine.RunMethod(this, "xmeshInfo", new object[]{PrimitiveDataTypeSerializer.STRING, meshCase}));
        }
        public SolverFeature clearXmesh()
        {
            // Returns a SolverFeature from the engine rather than void.
            return ((SolverFeature)APIEngine.RunMethod(this, "clearXmesh", new object[0]));
        }
        public void createSparseMatrix(System.String mName, int M, int N, int Nnz, bool isReal)
        {
            // Sends five pairs, ten entries: mName as STRING, M, N and Nnz as INT, and isReal as
            // BOOLEAN. The reply is discarded, so only an exception from RunMethod signals
            // failure.
            APIEngine.RunMethod(this, "createSparseMatrix", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, M, PrimitiveDataTypeSerializer.INT, N, PrimitiveDataTypeSerializer.INT, Nnz, PrimitiveDataTypeSerializer.BOOLEAN, isReal});
        }
        public void createVector(System.String mName, int M, bool isReal)
        {
            APIEngine.RunMethod(this, "createVector", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INT, M, PrimitiveDataTypeSerializer.BOOLEAN, isReal});
        }
        public void addSparseMatrixVal(System.String mName, int[] row, int[] col, double[] val)
        {
            // row, col and val go as three separate array entries. Nothing here pairs them up or
            // compares their lengths; that is left to the engine.
            APIEngine.RunMethod(this, "addSparseMatrixVal", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INTARRAY, row, PrimitiveDataTypeSerializer.INTARRAY, col, PrimitiveDataTypeSerializer.DOUBLEARRAY, val});
        }
        public void addSparseMatrixValImag(System.String mName, int[] row, int[] col, double[] val)
        {
            // Same argument layout as addSparseMatrixVal, sent under its own name for the
            // imaginary part.
            APIEngine.RunMethod(this, "addSparseMatrixValImag", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.INTARRAY, row, PrimitiveDataTypeSerializer.INTARRAY, col, PrimitiveDataTypeSerializer.DOUBLEARRAY, val});
        }
        public void setVector(System.String mName, double[] val)
        {
            APIEngine.RunMethod(this, "setVector", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.DOUBLEARRAY, val});
        }
        public void setVectorImag(System.String mName, double[] val)
        {
            APIEngine.RunMethod(this, "setVectorImag", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.DOUBLEARRAY, val});
        }
        public void setVectorBlock(System.String mName, double[] val, int start)
        {
            // Argument order differs from the Block getters: the value array comes before a single
            // start, and no stop is sent.
            APIEngine.RunMethod(this, "setVectorBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.DOUBLEARRAY, val, PrimitiveDataTypeSerializer.INT, start});
        }
        public void setVectorImagBlock(System.String mName, double[] val, int start)
        {
            APIEngine.RunMethod(this, "setVectorImagBlock", new object[]{PrimitiveDataTypeSerializer.STRING, mName, PrimitiveDataTypeSerializer.DOUBLEARRAY, val, PrimitiveDataTypeSerializer.INT, start});
        }
        public SolverFeature create(System.String tag, System.String oper)
        {
            // Sends tag and oper as two STRING pairs, the same layout SolverFeatureListImpl.create
            // uses for tag and type.
            return ((SolverFeature)APIEngine.RunMethod(this, "create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper}));
        }
    }
}
