/*
 * Reads solution information held by the engine for one model entity. Every method names an engine
 * method, tags each argument with its PrimitiveDataTypeSerializer kind, forwards through
 * APIEngine.RunMethod and casts the reply. Int and bool replies are unboxed, so a null or
 * differently typed reply throws rather than defaulting. Overloads such as isValid, mapToLevel and
 * getISol share one name string and differ only in the tagged arguments sent.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class SolutionInfoImpl : ModelEntityImpl, SolutionInfo
    {
        /// <summary>
        /// Only code in this assembly constructs it; ModelID and ObjectID go straight to
        /// ModelEntityImpl, and each call passes this object to RunMethod.
        /// </summary>
        internal SolutionInfoImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public int getMaxLevels()
        {
            // This cast is an unbox. A null reply gives NullReferenceException, and a boxed long
            // or double gives InvalidCastException rather than a converted int.
            return ((int)APIEngine.RunMethod(this, "getMaxLevels", new object[0]));
        }
        public System.String[] getPNamesOuter()
        {
            // Reference-type casts let a null reply through as null, so callers may get null
            // rather than an empty array.
            return ((System.String[])APIEngine.RunMethod(this, "getPNamesOuter", new object[0]));
        }
        public bool isStructured()
        {
            return ((bool)APIEngine.RunMethod(this, "isStructured", new object[0]));
        }
        public System.String[] getPUnitsOuter()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getPUnitsOuter", new object[0]));
        }
        public int getLevels()
        {
            return ((int)APIEngine.RunMethod(this, "getLevels", new object[0]));
        }
        public System.String[] getLevelNames()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getLevelNames", new object[0]));
        }
        public System.String[] getSplitLevelNames()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitLevelNames", new object[0]));
        }
        public System.String[] getSplitLevelDescriptions()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitLevelDescriptions", new object[0]));
        }
        public System.String getName(int level)
        {
            // level is sent as {INT, level} with no range check here, so an out-of-range level is
            // left to the engine.
            return ((System.String)APIEngine.RunMethod(this, "getName", new object[]{PrimitiveDataTypeSerializer.INT, level}));
        }
        public System.String[] getSplitName(int level)
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitName", new object[]{PrimitiveDataTypeSerializer.INT, level}));
        }
        public System.String[] getSolDescriptions(int level, int[] levels, bool paramInclusion, bool indexInclusion)
        {
            // Sends four pairs, eight entries: {INT, level, INTARRAY, levels, BOOLEAN,
            // paramInclusion, BOOLEAN, indexInclusion}. The pair order follows the parameter order
            // and must match what the engine expects under this name.
            return ((System.String[])APIEngine.RunMethod(this, "getSolDescriptions", new object[]{PrimitiveDataTypeSerializer.INT, level, PrimitiveDataTypeSerializer.INTARRAY, levels, PrimitiveDataTypeSerializer.BOOLEAN, paramInclusion, PrimitiveDataTypeSerializer.BOOLEAN, indexInclusion}));
        }
        public int[] getIndicies(int level, int[] levels)
        {
            return ((int[])APIEngine.RunMethod(this, "getIndicies", new object[]{PrimitiveDataTypeSerializer.INT, level, PrimitiveDataTypeSerializer.INTARRAY, levels}));
        }
        public int[] getSolnum(int outersolnum, bool strict)
        {
            return ((int[])APIEngine.RunMethod(this, "getSolnum", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum, PrimitiveDataTypeSerializer.BOOLEAN, strict}));
        }
        public int[] getOuterSolnum()
        {
            return ((int[])APIEngine.RunMethod(this, "getOuterSolnum", new object[0]));
        }
        public double[][] getVals(int level, int[] levels)
        {
            return ((double[][])APIEngine.RunMethod(this, "getVals", new object[]{PrimitiveDataTypeSerializer.INT, level, PrimitiveDataTypeSerializer.INTARRAY, levels}));
        }
        public int[][] mapToSolnum(int[][] levelSetting, bool expandInput)
        {
            // levelSetting goes as one INTMATRIX entry. The reply is cast to int[][], so a
            // rectangular int[,] coming back would fail the cast.
            return ((int[][])APIEngine.RunMethod(this, "mapToSolnum", new object[]{PrimitiveDataTypeSerializer.INTMATRIX, levelSetting, PrimitiveDataTypeSerializer.BOOLEAN, expandInput}));
        }
        public int[][] mapToLevel(int[] outersolnum, int[] innersolnum, bool compressedOutput)
        {
            // Three pairs here. The four-pair overload further down adds checkNative, and because
            // both send "mapToLevel", only the argument array tells them apart.
            return ((int[][])APIEngine.RunMethod(this, "mapToLevel", new object[]{PrimitiveDataTypeSerializer.INTARRAY, outersolnum, PrimitiveDataTypeSerializer.INTARRAY, innersolnum, PrimitiveDataTypeSerializer.BOOLEAN, compressedOutput}));
        }
        public int[] getISol(int outersolnum, int innersolnum)
        {
            // The second argument is tagged INT here and DOUBLE for t in the overload below. This
            // form expects an int[] reply, and the other a single unboxed int.
            return ((int[])APIEngine.RunMethod(this, "getISol", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum, PrimitiveDataTypeSerializer.INT, innersolnum}));
        }
        public int getISol(int outersolnum, double t)
        {
            return ((int)APIEngine.RunMethod(this, "getISol", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum, PrimitiveDataTypeSerializer.DOUBLE, t}));
        }
        public int getMaxInner(int[] outersolnum)
        {
            // outersolnum goes as one INTARRAY entry and a single int is unboxed from the reply.
            return ((int)APIEngine.RunMethod(this, "getMaxInner", new object[]{PrimitiveDataTypeSerializer.INTARRAY, outersolnum}));
        }
        public bool isValid()
        {
            return ((bool)APIEngine.RunMethod(this, "isValid", new object[0]));
        }
        public System.String getLevelDescription(int level)
        {
            return ((System.String)APIEngine.RunMethod(this, "getLevelDescription", new object[]{PrimitiveDataTypeSerializer.INT, level}));
        }
        public System.String getSol(int outersolnum)
        {
            return ((System.String)APIEngine.RunMethod(this, "getSol", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum}));
        }
        public System.String[] getSplitLevelUnits()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitLevelUnits", new object[0]));
        }
        public bool isValid(bool checkNative)
        {
            // Same name as the no-argument isValid above; this form adds one BOOLEAN pair.
            return ((bool)APIEngine.RunMethod(this, "isValid", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, checkNative}));
        }
        public int[][] mapToLevel(int[] outersolnum, int[] innersolnum, bool compressedOutput, bool checkNative)
        {
            return ((int[][])APIEngine.RunMethod(this, "mapToLevel", new object[]{PrimitiveDataTypeSerializer.INTARRAY, outersolnum, PrimitiveDataTypeSerializer.INTARRAY, innersolnum, PrimitiveDataTypeSerializer.BOOLEAN, compressedOutput, PrimitiveDataTypeSerializer.BOOLEAN, checkNative}));
        }
        public System.String[] getSplitUnit(int level)
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitUnit", new object[]{PrimitiveDataTypeSerializer.INT, level}));
        }
        public System.String getUnit(System.String name)
        {
            // Unlike the level-indexed getters, this one is looked up by a STRING name.
            return ((System.String)APIEngine.RunMethod(this, "getUnit", new object[]{PrimitiveDataTypeSerializer.STRING, name}));
        }
    }
}
