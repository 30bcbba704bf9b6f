/*
 * Declares a nestable solver feature that reports error, problem and warning states and exposes
 * problem features. It also reads and writes named sparse matrices and vectors. Each matrix or
 * vector is addressed by an mName string. Real and imaginary values go through separate methods,
 * and the block variants restrict a transfer to a position range.
 */
namespace VelteLix
{

	public interface SolverFeature : PropFeature, SelectionEntity
	{
	  SolverFeatureList feature();
	  SolverFeature feature(string tag);
	  bool hasError();
	  bool hasProblem();
	  bool hasWarning();
	  SolverProblemFeatureList problem();
	  SolverProblemFeature problem(string fname);

	  /// <summary>
	  /// The matrix getters return values as a double array and columns and rows as int arrays;
	  /// sizes come from getM, getN and getNnz.
	  /// </summary>
	  bool isReal(string mName);
	  int getM(string mName);
	  int getN(string mName);
	  int getNnz(string mName);
	  double[] getSparseMatrixVal(string mName);
	  int[] getSparseMatrixCol(string mName);
	  int[] getSparseMatrixRow(string mName);
	  double[] getVector(string mName);
	  double[] getSparseMatrixValImag(string mName);
	  double[] getVectorImag(string mName);
	  /// <summary>
	  /// Block readers take both start and stop, while the block writers further down take only
	  /// start.
	  /// </summary>
	  double[] getSparseMatrixValBlock(string mName, int start, int stop);
	  int[] getSparseMatrixColBlock(string mName, int start, int stop);
	  int[] getSparseMatrixRowBlock(string mName, int start, int stop);
	  double[] getVectorBlock(string mName, int start, int stop);
	  double[] getSparseMatrixValImagBlock(string mName, int start, int stop);
	  double[] getVectorImagBlock(string mName, int start, int stop);
	  /// <summary>
	  /// xmeshInfo has a form with no arguments and one that takes a meshCase string.
	  /// </summary>
	  XmeshInfo xmeshInfo();
	  XmeshInfo xmeshInfo(string meshCase);
	  SolverFeature clearXmesh();

	  /// <summary>
	  /// The create methods take the sizes and an isReal flag. The add and set methods below then
	  /// address the same mName.
	  /// </summary>
	  void createSparseMatrix(string mName, int M, int N, int Nnz, bool isReal);
	  void createVector(string mName, int M, bool isReal);
	  void addSparseMatrixVal(string mName, int[] row, int[] col, double[] val);
	  void addSparseMatrixValImag(string mName, int[] row, int[] col, double[] val);
	  void setVector(string mName, double[] val);
	  void setVectorImag(string mName, double[] val);
	  void setVectorBlock(string mName, double[] val, int start);
	  void setVectorImagBlock(string mName, double[] val, int start);

	  SolverFeature create(string tag, string oper);
	}
}
