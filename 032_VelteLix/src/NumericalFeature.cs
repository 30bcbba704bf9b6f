/*
 * A result feature that is run and then read back as real and imaginary double arrays,
 * coordinates, elements and per-expression data. Interpolation coordinates are set beforehand, and
 * setResult or appendResult hand the data on.
 */
using System;

namespace VelteLix {
	public interface NumericalFeature : ResultBaseFeature {
		void        setInterpolationCoordinates(double[][] value);
		void run();
		double[][]  getReal();
		double[][]  getReal(bool columnwise);
		double[][]  getReal(int outersolnum);
		double[][]  getReal(bool columnwise, int outersolnum);
		double[][]  getImag();
		double[][]  getImag(int outersolnum);
		/// <summary>
		/// Here allocate comes before columnwise, while getReal has no allocate flag; every getter
		/// has a variant taking an int outersolnum.
		/// </summary>
		double[][]  getImag(bool allocate, bool columnwise);
		double[][]  getImag(bool allocate, bool columnwise, int outersolnum);
		int         getNData();
		int         getNData(int outersolnum);
		bool        isComplex();
		bool        isComplex(int outersolnum);
		double[][]      getCoordinates();
		int[][]         getElements();
		int[]           getVertexElements();
		double[][][]  getData();
		double[][]   getData(int expressionIndex);
		double[][][] getImagData();
		double[][]   getImagData(int expressionIndex);
		void        setResult();
		void        appendResult();
	}

	public interface NumericalFeatureList : PropFeatureList, IListMove {
		void        run();
		NumericalFeature   create(String tag, String oper);
	}
}
