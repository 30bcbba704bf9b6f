/*
 * Exposes a solver sequence by forwarding every method except the constructor to
 * APIEngine.RunMethod. Each call passes this as the target, then a method name string, then any
 * arguments as alternating ArgType tag and value pairs, and casts the returned object to the
 * declared type. The class declares no fields, so every result comes from whatever RunMethod
 * returns. Overloads share one name string and differ only in the number, order and tags of their
 * pairs, so each call's tag list has to match its parameters.
 */
using VelteLix.Engine;

namespace VelteLix
{
    /// <summary>
    /// Holds nothing beyond what the ModelEntityImpl base keeps from the constructor's ModelID and
    /// ObjectID.
    /// </summary>
    public class SolverSequenceImpl : ModelEntityImpl, SolverSequence
    {
		
        /// <summary>
        /// Internal, so instances can only be created inside this assembly; both IDs go straight to
        /// the base constructor.
        /// </summary>
        internal SolverSequenceImpl(int ModelID, int ObjectID) :
            base(ModelID, ObjectID)
        {
       }
	
		/// <summary>
		/// The result is cast to string[]. A null return stays null, and an object of any other
		/// type throws InvalidCastException here.
		/// </summary>
		public string[] getParamNames()
		{
			return (string[])APIEngine.RunMethod(this, "getParamNames");
		}
	
		public double[] getParamVals()
		{
			return (double[])APIEngine.RunMethod(this, "getParamVals");
		}
	
		/// <summary>
		/// The name sent is the literal "getSolutioninfo" with a lower-case i. Renaming the C#
		/// method does not change this string.
		/// </summary>
		public SolutionInfo getSolutioninfo()
		{
			return (SolutionInfo)APIEngine.RunMethod(this, "getSolutioninfo");
		}
	
		/// <summary>
		/// Both overloads send the name "feature". With no pairs the result is cast to
		/// SolverFeatureList; with one Str pair (below) it is cast to a single SolverFeature.
		/// </summary>
		public SolverFeatureList feature()
		{
			return (SolverFeatureList)APIEngine.RunMethod(this, "feature");
		}
	
		public SolverFeature feature(string tag)
		{
			return (SolverFeature)APIEngine.RunMethod(this, "feature", 
					ArgType.Str, tag);
		}
	
		/// <summary>
		/// Void methods like this one discard RunMethod's result. Nothing here catches, so any
		/// exception RunMethod throws reaches the caller.
		/// </summary>
		public void run()
		{
			APIEngine.RunMethod(this, "run");
		}
	
		public void runAll()
		{
			APIEngine.RunMethod(this, "runAll");
		}
	
		public void continueRun()
		{
			APIEngine.RunMethod(this, "continueRun");
		}
	
		/// <summary>
		/// Sends the same name "run" as the parameterless overload; the extra Str pair carrying
		/// fname is the only difference.
		/// </summary>
		public void run(string fname)
		{
			APIEngine.RunMethod(this, "run", 
					ArgType.Str, fname);
		}
	
		/// <summary>
		/// fname is sent as one Str pair with no null or empty check in this method.
		/// </summary>
		public void runFrom(string fname)
		{
			APIEngine.RunMethod(this, "runFrom", 
					ArgType.Str, fname);
		}
	
		public void copySolution(string fname)
		{
			APIEngine.RunMethod(this, "copySolution", 
					ArgType.Str, fname);
		}
	
		/// <summary>
		/// aSequence goes out as a single Str pair, exactly as the caller passed it.
		/// </summary>
		public void createAutoSequence(string aSequence)
		{
			APIEngine.RunMethod(this, "createAutoSequence", 
					ArgType.Str, aSequence);
		}
	
		public void clearSolution()
		{
			APIEngine.RunMethod(this, "clearSolution");
		}
	
		public string[] getPNames()
		{
			return (string[])APIEngine.RunMethod(this, "getPNames");
		}
	
		public string getType()
		{
			return (string)APIEngine.RunMethod(this, "getType");
		}
	
		public int[] getSize()
		{
			return (int[])APIEngine.RunMethod(this, "getSize");
		}
	
		/// <summary>
		/// The result is unboxed with (int). A null return throws NullReferenceException, and a
		/// boxed value of another type, such as long, throws InvalidCastException, because unboxing
		/// needs the exact type.
		/// </summary>
		public int getNU(string uType)
		{
			return (int)APIEngine.RunMethod(this, "getNU", 
					ArgType.Str, uType);
		}
	
		/// <summary>
		/// The four getU overloads add pairs from left to right: none, then solnum, then solnum and
		/// uType, then solnum, uType and uNum. For example, getU(2, "x", 1) sends Int 2, Str "x",
		/// Int 1 in that order.
		/// </summary>
		public double[] getU()
		{
			return (double[])APIEngine.RunMethod(this, "getU");
		}
	
		public double[] getU(int solnum)
		{
			return (double[])APIEngine.RunMethod(this, "getU", 
					ArgType.Int, solnum);
		}
	
		public double[] getU(int solnum, string uType)
		{
			return (double[])APIEngine.RunMethod(this, "getU", 
					ArgType.Int, solnum, 
					ArgType.Str, uType);
		}
	
		public double[] getU(int solnum, string uType, int uNum)
		{
			return (double[])APIEngine.RunMethod(this, "getU", 
					ArgType.Int, solnum, 
					ArgType.Str, uType, 
					ArgType.Int, uNum);
		}
	
		/// <summary>
		/// Follows the getU pattern with only two shapes, with and without an Int solnum pair.
		/// </summary>
		public double[] getPVals()
		{
			return (double[])APIEngine.RunMethod(this, "getPVals");
		}
	
		public double[] getPVals(int solnum)
		{
			return (double[])APIEngine.RunMethod(this, "getPVals", 
					ArgType.Int, solnum);
		}
	
		public double[] getUDot()
		{
			return (double[])APIEngine.RunMethod(this, "getUDot");
		}
	
		public double[] getUDot(int solnum)
		{
			return (double[])APIEngine.RunMethod(this, "getUDot", 
					ArgType.Int, solnum);
		}
	
		/// <summary>
		/// Mirrors the four getU argument shapes under the name "getUImag".
		/// </summary>
		public double[] getUImag()
		{
			return (double[])APIEngine.RunMethod(this, "getUImag");
		}
	
		public double[] getUImag(int solnum)
		{
			return (double[])APIEngine.RunMethod(this, "getUImag", 
					ArgType.Int, solnum);
		}
	
		public double[] getUImag(int solnum, string uType)
		{
			return (double[])APIEngine.RunMethod(this, "getUImag", 
					ArgType.Int, solnum, 
					ArgType.Str, uType);
		}
	
		public double[] getUImag(int solnum, string uType, int uNum)
		{
			return (double[])APIEngine.RunMethod(this, "getUImag", 
					ArgType.Int, solnum, 
					ArgType.Str, uType, 
					ArgType.Int, uNum);
		}
	
		public double[] getPValsImag()
		{
			return (double[])APIEngine.RunMethod(this, "getPValsImag");
		}
	
		public double[] getPValsImag(int solnum)
		{
			return (double[])APIEngine.RunMethod(this, "getPValsImag", 
					ArgType.Int, solnum);
		}
	
		public double[] getUDotImag()
		{
			return (double[])APIEngine.RunMethod(this, "getUDotImag");
		}
	
		public double[] getUDotImag(int solnum)
		{
			return (double[])APIEngine.RunMethod(this, "getUDotImag", 
					ArgType.Int, solnum);
		}
	
		/// <summary>
		/// attach sends the study string and detach sends nothing. This class keeps no record of
		/// which study is attached.
		/// </summary>
		public void attach(string study)
		{
			APIEngine.RunMethod(this, "attach", 
					ArgType.Str, study);
		}
	
		public void detach()
		{
			APIEngine.RunMethod(this, "detach");
		}
	
		/// <summary>
		/// Overloads on "study" split by argument count: with a tag nothing is returned, and
		/// without one the result is cast to string.
		/// </summary>
		public void study(string tag)
		{
			APIEngine.RunMethod(this, "study", 
					ArgType.Str, tag);
		}
	
		public string study()
		{
			return (string)APIEngine.RunMethod(this, "study");
		}
	
		public void updateSolution()
		{
			APIEngine.RunMethod(this, "updateSolution");
		}
	
		/// <summary>
		/// The bool unbox throws NullReferenceException on a null result and InvalidCastException
		/// on any non-bool object.
		/// </summary>
		public bool isRealU()
		{
			return (bool)APIEngine.RunMethod(this, "isRealU");
		}
	
		public bool isRealU(int solnum)
		{
			return (bool)APIEngine.RunMethod(this, "isRealU", 
					ArgType.Int, solnum);
		}
	
		public bool isRealU(int solnum, string uType)
		{
			return (bool)APIEngine.RunMethod(this, "isRealU", 
					ArgType.Int, solnum, 
					ArgType.Str, uType);
		}
	
		public bool isRealU(int solnum, string uType, int uNum)
		{
			return (bool)APIEngine.RunMethod(this, "isRealU", 
					ArgType.Int, solnum, 
					ArgType.Str, uType, 
					ArgType.Int, uNum);
		}
	
		public bool isRealPVals()
		{
			return (bool)APIEngine.RunMethod(this, "isRealPVals");
		}
	
		public bool isRealUDot()
		{
			return (bool)APIEngine.RunMethod(this, "isRealUDot");
		}
	
		public bool isRealUDot(int solnum)
		{
			return (bool)APIEngine.RunMethod(this, "isRealUDot", 
					ArgType.Int, solnum);
		}
	
		/// <summary>
		/// start and stop follow any leading pairs as two Int pairs. Nothing here checks their
		/// range or order, so start greater than stop is passed on as is.
		/// </summary>
		public double[] getUBlock(int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUBlock", 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUBlock(int solnum, int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUBlock", 
					ArgType.Int, solnum, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUBlock(int solnum, string uType, int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUBlock", 
					ArgType.Int, solnum, 
					ArgType.Str, uType, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		/// <summary>
		/// The widest form sends five pairs in the order solnum, uType, uNum, start, stop. Four of
		/// them are tagged Int, so swapped arguments at a call site still match the tags and go
		/// into the wrong slots.
		/// </summary>
		public double[] getUBlock(int solnum, string uType, int uNum, int start, 
					int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUBlock", 
					ArgType.Int, solnum, 
					ArgType.Str, uType, 
					ArgType.Int, uNum, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		/// <summary>
		/// getUDotBlock has only the two shapes without uType, unlike getUBlock and getUImagBlock.
		/// </summary>
		public double[] getUDotBlock(int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUDotBlock", 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUDotBlock(int solnum, int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUDotBlock", 
					ArgType.Int, solnum, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUImagBlock(int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUImagBlock", 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUImagBlock(int solnum, int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUImagBlock", 
					ArgType.Int, solnum, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUImagBlock(int solnum, string uType, int start, 
					int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUImagBlock", 
					ArgType.Int, solnum, 
					ArgType.Str, uType, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUImagBlock(int solnum, string uType, int uNum, 
					int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUImagBlock", 
					ArgType.Int, solnum, 
					ArgType.Str, uType, 
					ArgType.Int, uNum, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		/// <summary>
		/// getUDotImagBlock likewise offers only the start/stop and solnum/start/stop shapes.
		/// </summary>
		public double[] getUDotImagBlock(int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUDotImagBlock", 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		public double[] getUDotImagBlock(int solnum, int start, int stop)
		{
			return (double[])APIEngine.RunMethod(this, "getUDotImagBlock", 
					ArgType.Int, solnum, 
					ArgType.Int, start, 
					ArgType.Int, stop);
		}
	
		/// <summary>
		/// The three xmeshInfo overloads share one name: no pairs, a Str meshCase, or an Int iMulti
		/// (further down). The tag type is what separates the last two.
		/// </summary>
		public XmeshInfo xmeshInfo()
		{
			return (XmeshInfo)APIEngine.RunMethod(this, "xmeshInfo");
		}
	
		public XmeshInfo xmeshInfo(string meshCase)
		{
			return (XmeshInfo)APIEngine.RunMethod(this, "xmeshInfo", 
					ArgType.Str, meshCase);
		}
	
		/// <summary>
		/// The array is tagged ArgType.DoubleVar, as in every double[] setter in this class. This
		/// method passes the caller's reference on without copying it.
		/// </summary>
		public void setU(double[] val)
		{
			APIEngine.RunMethod(this, "setU", ArgType.DoubleVar, 
					val);
		}
	
		public void setU(int solnum, double[] val)
		{
			APIEngine.RunMethod(this, "setU", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val);
		}
	
		public void setUImag(double[] val)
		{
			APIEngine.RunMethod(this, "setUImag", 
					ArgType.DoubleVar, val);
		}
	
		public void setUImag(int solnum, double[] val)
		{
			APIEngine.RunMethod(this, "setUImag", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val);
		}
	
		/// <summary>
		/// This is the only StrArr-tagged call in the class.
		/// </summary>
		public void setPNames(string[] names)
		{
			APIEngine.RunMethod(this, "setPNames", 
					ArgType.StrArr, names);
		}
	
		public void setPVals(double[] val)
		{
			APIEngine.RunMethod(this, "setPVals", ArgType.DoubleVar, 
					val);
		}
	
		public void setPVals(int solnum, double[] val)
		{
			APIEngine.RunMethod(this, "setPVals", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val);
		}
	
		public void setPValsImag(double[] val)
		{
			APIEngine.RunMethod(this, "setPValsImag", 
					ArgType.DoubleVar, val);
		}
	
		public void setPValsImag(int solnum, double[] val)
		{
			APIEngine.RunMethod(this, "setPValsImag", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val);
		}
	
		public void setUDot(double[] val)
		{
			APIEngine.RunMethod(this, "setUDot", 
					ArgType.DoubleVar, val);
		}
	
		public void setUDot(int solnum, double[] val)
		{
			APIEngine.RunMethod(this, "setUDot", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val);
		}
	
		public void setUDotImag(double[] val)
		{
			APIEngine.RunMethod(this, "setUDotImag", 
					ArgType.DoubleVar, val);
		}
	
		public void setUDotImag(int solnum, double[] val)
		{
			APIEngine.RunMethod(this, "setUDotImag", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val);
		}
	
		/// <summary>
		/// Takes no arguments and returns nothing, so any outcome is visible only through later
		/// calls such as isInitialized or getSize.
		/// </summary>
		public void createSolution()
		{
			APIEngine.RunMethod(this, "createSolution");
		}
	
		/// <summary>
		/// The array pair comes before the start pair and no stop is sent, the reverse order from
		/// the getUBlock reads.
		/// </summary>
		public void setUBlock(double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUBlock", 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		public void setUBlock(int solnum, double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUBlock", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		public void setUImagBlock(double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUImagBlock", 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		public void setUImagBlock(int solnum, double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUImagBlock", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		public void setUDotBlock(double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUDotBlock", 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		public void setUDotBlock(int solnum, double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUDotBlock", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		public void setUDotImagBlock(double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUDotImagBlock", 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		public void setUDotImagBlock(int solnum, double[] val, int start)
		{
			APIEngine.RunMethod(this, "setUDotImagBlock", 
					ArgType.Int, solnum, 
					ArgType.DoubleVar, val, 
					ArgType.Int, start);
		}
	
		/// <summary>
		/// Unboxed with (int), so a null or non-int result throws here.
		/// </summary>
		public int getDefaultSolnum()
		{
			return (int)APIEngine.RunMethod(this, "getDefaultSolnum");
		}
	
		/// <summary>
		/// Shares the name "getSize" with the parameterless overload; the Int iMulti pair is the
		/// only difference.
		/// </summary>
		public int[] getSize(int iMulti)
		{
			return (int[])APIEngine.RunMethod(this, "getSize", 
					ArgType.Int, iMulti);
		}
	
		public int[] getSizeMulti()
		{
			return (int[])APIEngine.RunMethod(this, "getSizeMulti");
		}
	
		public XmeshInfo xmeshInfo(int iMulti)
		{
			return (XmeshInfo)APIEngine.RunMethod(this, "xmeshInfo", 
					ArgType.Int, iMulti);
		}
	
		/// <summary>
		/// geom is one Str pair; the two-argument overload appends iMulti as an Int pair after it.
		/// </summary>
		public string getMesh(string geom)
		{
			return (string)APIEngine.RunMethod(this, "getMesh", 
					ArgType.Str, geom);
		}
	
		public string getMesh(string geom, int iMulti)
		{
			return (string)APIEngine.RunMethod(this, "getMesh", 
					ArgType.Str, geom, 
					ArgType.Int, iMulti);
		}
	
		public bool isInitialized()
		{
			return (bool)APIEngine.RunMethod(this, "isInitialized");
		}
	
		/// <summary>
		/// Sends the start name first and the stop name second; reversing them is not detected
		/// here.
		/// </summary>
		public void runFromTo(string fstartname, string fstopname)
		{
			APIEngine.RunMethod(this, "runFromTo", 
					ArgType.Str, fstartname, 
					ArgType.Str, fstopname);
		}
	
		public string getSequenceType()
		{
			return (string)APIEngine.RunMethod(this, "getSequenceType");
		}
	
		/// <summary>
		/// Sends tag and oper as two Str pairs and casts the result to SolverFeature. A null result
		/// comes back as null.
		/// </summary>
		public SolverFeature create(string tag, string oper)
		{
			return (SolverFeature)APIEngine.RunMethod(this, "create", 
					ArgType.Str, tag, 
					ArgType.Str, oper);
		}
	}
}
