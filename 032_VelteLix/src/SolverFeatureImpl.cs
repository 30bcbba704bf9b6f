using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class SolverFeatureImpl : PropFeatureImpl, SolverFeature
    {
        internal SolverFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public SolverFeatureList feature()
        {
            return ((SolverFeatureList)APIEngine.RunMethod(this, "feature", new object[0]));
        }
        public SolverFeature feature(System.String tag)
        {
            return ((SolverFeature)APIEngine.RunMethod(this, "feature", new object[]{0, tag}));
        }
        public bool hasError()
        {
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
        public SolverProblemFeatureList problem()
        {
            return ((SolverProblemFeatureList)APIEngine.RunMethod(this, "problem", new object[0]));
        }
        public SolverProblemFeature problem(System.String fname)
        {
            return ((SolverProblemFeature)APIEngine.RunMethod(this, "problem", new object[]{0, fname}));
        }
        public bool isReal(System.String mName)
        {
            return ((bool)APIEngine.RunMethod(this, "isReal", new object[]{0, mName}));
        }
        public int getM(System.String mName)
        {
            return ((int)APIEngine.RunMethod(this, "getM", new object[]{0, mName}));
        }
        public int getN(System.String mName)
        {
            return ((int)APIEngine.RunMethod(this, "getN", new object[]{0, mName}));
        }
        public int getNnz(System.String mName)
        {
            return ((int)APIEngine.RunMethod(this, "getNnz", new object[]{0, mName}));
        }
        public double[] getSparseMatrixVal(System.String mName)
        {
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixVal", new object[]{0, mName}));
        }
        public int[] getSparseMatrixCol(System.String mName)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixCol", new object[]{0, mName}));
        }
        public int[] getSparseMatrixRow(System.String mName)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixRow", new object[]{0, mName}));
        }
        public double[] getVector(System.String mName)
        {
            return ((double[])APIEngine.RunMethod(this, "getVector", new object[]{0, mName}));
        }
        public double[] getSparseMatrixValImag(System.String mName)
        {
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixValImag", new object[]{0, mName}));
        }
        public double[] getVectorImag(System.String mName)
        {
            return ((double[])APIEngine.RunMethod(this, "getVectorImag", new object[]{0, mName}));
        }
        public double[] getSparseMatrixValBlock(System.String mName, int start, int stop)
        {
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixValBlock", new object[]{0, mName, 5, start, 5, stop}));
        }
        public int[] getSparseMatrixColBlock(System.String mName, int start, int stop)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixColBlock", new object[]{0, mName, 5, start, 5, stop}));
        }
        public int[] getSparseMatrixRowBlock(System.String mName, int start, int stop)
        {
            return ((int[])APIEngine.RunMethod(this, "getSparseMatrixRowBlock", new object[]{0, mName, 5, start, 5, stop}));
        }
        public double[] getVectorBlock(System.String mName, int start, int stop)
        {
            return ((double[])APIEngine.RunMethod(this, "getVectorBlock", new object[]{0, mName, 5, start, 5, stop}));
        }
        public double[] getSparseMatrixValImagBlock(System.String mName, int start, int stop)
        {
            return ((double[])APIEngine.RunMethod(this, "getSparseMatrixValImagBlock", new object[]{0, mName, 5, start, 5, stop}));
        }
        public double[] getVectorImagBlock(System.String mName, int start, int stop)
        {
            return ((double[])APIEngine.RunMethod(this, "getVectorImagBlock", new object[]{0, mName, 5, start, 5, stop}));
        }
        public XmeshInfo xmeshInfo()
        {
            return ((XmeshInfo)APIEngine.RunMethod(this, "xmeshInfo", new object[0]));
        }
        public XmeshInfo xmeshInfo(System.String meshCase)
        {
            return ((XmeshInfo)APIEngine.RunMethod(this, "xmeshInfo", new object[]{0, meshCase}));
        }
        public SolverFeature clearXmesh()
        {
            return ((SolverFeature)APIEngine.RunMethod(this, "clearXmesh", new object[0]));
        }
        public void createSparseMatrix(System.String mName, int M, int N, int Nnz, bool isReal)
        {
            APIEngine.RunMethod(this, "createSparseMatrix", new object[]{0, mName, 5, M, 5, N, 5, Nnz, 3, isReal});
        }
        public void createVector(System.String mName, int M, bool isReal)
        {
            APIEngine.RunMethod(this, "createVector", new object[]{0, mName, 5, M, 3, isReal});
        }
        public void addSparseMatrixVal(System.String mName, int[] row, int[] col, double[] val)
        {
            APIEngine.RunMethod(this, "addSparseMatrixVal", new object[]{0, mName, 6, row, 6, col, 13, val});
        }
        public void addSparseMatrixValImag(System.String mName, int[] row, int[] col, double[] val)
        {
            APIEngine.RunMethod(this, "addSparseMatrixValImag", new object[]{0, mName, 6, row, 6, col, 13, val});
        }
        public void setVector(System.String mName, double[] val)
        {
            APIEngine.RunMethod(this, "setVector", new object[]{0, mName, 13, val});
        }
        public void setVectorImag(System.String mName, double[] val)
        {
            APIEngine.RunMethod(this, "setVectorImag", new object[]{0, mName, 13, val});
        }
        public void setVectorBlock(System.String mName, double[] val, int start)
        {
            APIEngine.RunMethod(this, "setVectorBlock", new object[]{0, mName, 13, val, 5, start});
        }
        public void setVectorImagBlock(System.String mName, double[] val, int start)
        {
            APIEngine.RunMethod(this, "setVectorImagBlock", new object[]{0, mName, 13, val, 5, start});
        }
        public SolverFeature create(System.String tag, System.String oper)
        {
            return ((SolverFeature)APIEngine.RunMethod(this, "create", new object[]{0, tag, 0, oper}));
        }
    }
}
