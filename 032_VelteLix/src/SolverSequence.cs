/*
 * Declares a solver sequence that holds solver features and runs them all at once, up to or from
 * one feature, or between two features. It can be attached to a study and exposes its solution
 * data. U, UDot and PVals each have separate real and imaginary read and write methods. Their
 * overloads narrow the call by solnum, then uType, then uNum, and their block variants work over
 * positions. Size, mesh info and mesh queries can also be asked per iMulti.
 */
namespace VelteLix
{

	public interface SolverSequence : ModelEntity, PrimitiveModelEntity
	{
	  string[] getParamNames();
	  double[] getParamVals();
	  SolutionInfo getSolutioninfo();
	  SolverFeatureList feature();
	  SolverFeature feature(string tag);



		/// <summary>
		/// run has a form with no arguments and one that takes a feature name; runAll, continueRun,
		/// runFrom and runFromTo are further entry points.
		/// </summary>
		void run();
	  void runAll();
	  void continueRun();
	  void run(string fname);
	  void runFrom(string fname);
	  void copySolution(string fname);
	  void createAutoSequence(string aSequence);
	  void clearSolution();

	  string[] getPNames();
	  string getType();
	  int[] getSize();
	  int getNU(string uType);
	  /// <summary>
	  /// Each added argument narrows the read: first solnum, then uType, then uNum. getUImag
	  /// follows the same chain.
	  /// </summary>
	  double[] getU();
	  double[] getU(int solnum);
	  double[] getU(int solnum, string uType);
	  double[] getU(int solnum, string uType, int uNum);

		/// <summary>
		/// PVals and UDot overloads go only as far as solnum; they take no uType or uNum.
		/// </summary>
		double[] getPVals();
	  double[] getPVals(int solnum);
	  double[] getUDot();
	  double[] getUDot(int solnum);

	  double[] getUImag();
	  double[] getUImag(int solnum);
	  double[] getUImag(int solnum, string uType);
	  double[] getUImag(int solnum, string uType, int uNum);

		double[] getPValsImag();
	  double[] getPValsImag(int solnum);
	  double[] getUDotImag();
	  double[] getUDotImag(int solnum);
	  void attach(string study);
	  void detach();
	  void study(string tag);
	  string study();
	  void updateSolution();
	  /// <summary>
	  /// isRealU mirrors the getU overload chain, so each form of read has a matching real check.
	  /// </summary>
	  bool isRealU();
	  bool isRealU(int solnum);
	  bool isRealU(int solnum, string uType);
	  bool isRealU(int solnum, string uType, int uNum);
	  bool isRealPVals();
	  bool isRealUDot();
	  bool isRealUDot(int solnum);

	  /// <summary>
	  /// Block readers take the same solnum, uType and uNum arguments as getU, followed by start
	  /// and stop.
	  /// </summary>
	  double[] getUBlock(int start, int stop);
	  double[] getUBlock(int solnum, int start, int stop);
	  double[] getUBlock(int solnum, string uType, int start, int stop);
	  double[] getUBlock(int solnum, string uType, int uNum, int start, int stop);
	  double[] getUDotBlock(int start, int stop);
	  double[] getUDotBlock(int solnum, int start, int stop);

	  double[] getUImagBlock(int start, int stop);
	  double[] getUImagBlock(int solnum, int start, int stop);
	  double[] getUImagBlock(int solnum, string uType, int start, int stop);
	  double[] getUImagBlock(int solnum, string uType, int uNum, int start, int stop);

		double[] getUDotImagBlock(int start, int stop);
	  double[] getUDotImagBlock(int solnum, int start, int stop);

	  XmeshInfo xmeshInfo();
	  XmeshInfo xmeshInfo(string meshCase);
	  /// <summary>
	  /// Setters take a whole array, optionally for one solnum, and have no uType or uNum forms.
	  /// </summary>
	  void setU(double[] val);
	  void setU(int solnum, double[] val);

	  void setUImag(double[] val);
	  void setUImag(int solnum, double[] val);
	  void setPNames(string[] names);
	  void setPVals(double[] val);
	  void setPVals(int solnum, double[] val);

	  void setPValsImag(double[] val);
	  void setPValsImag(int solnum, double[] val);
	  void setUDot(double[] val);
	  void setUDot(int solnum, double[] val);

	  void setUDotImag(double[] val);
	  void setUDotImag(int solnum, double[] val);
	  void createSolution();
	  /// <summary>
	  /// Block setters take a start but no stop argument.
	  /// </summary>
	  void setUBlock(double[] val, int start);
	  void setUBlock(int solnum, double[] val, int start);

	  void setUImagBlock(double[] val, int start);
	  void setUImagBlock(int solnum, double[] val, int start);
	  void setUDotBlock(double[] val, int start);
	  void setUDotBlock(int solnum, double[] val, int start);

	  void setUDotImagBlock(double[] val, int start);
	  void setUDotImagBlock(int solnum, double[] val, int start);
	  int getDefaultSolnum();

	  /// <summary>
	  /// The iMulti overloads of getSize, xmeshInfo and getMesh pick one entry; getSizeMulti
	  /// returns an int array.
	  /// </summary>
	  int[] getSize(int iMulti);
	  int[] getSizeMulti();
	  XmeshInfo xmeshInfo(int iMulti);
	  string getMesh(string geom);
	  string getMesh(string geom, int iMulti);
	  bool isInitialized();
	  /// <summary>
	  /// This takes a start feature name and then a stop feature name.
	  /// </summary>
	  void runFromTo(string fstartname, string fstopname);
	  string getSequenceType();

	  SolverFeature create(string tag, string oper);
	}
}
